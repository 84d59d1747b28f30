// Balances, energy (the Funderdome's Enerjuice with network time), levels and the back key, through the panels
// that show and use them.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class ProgressTests : GameTest
{
	static DialogueDisplayPanel Dialogue => DialogueDisplayPanel.Instance;
	static int Bolts => InventoryManager.Instance.GetCurrencyCount(CurrencyType.Bolts);
	static int Energy => SinglePlayerEnergyManager.Instance.GetCurrentEnergy();

	// Spends energy as LevelSelectPanel does when a level starts on full energy.
	static void SpendEnergy(int amount)
	{
		// The fill time is set before spending, so regeneration is counted from this moment.
		SinglePlayerEnergyManager.Instance.SetLastFillTimeToNow();
		SinglePlayerEnergyManager.Instance.ConsumeEnergy(amount);
	}

	// The energy dialog from the level map, its refill button, then yes.
	void BuyRefill(int bolts)
	{
		InventoryManager.Instance.AwardCurrency(CurrencyType.Bolts, CurrencyAwardType.Purchased, bolts);
		// Energy is left below full so the dialog offers a refill instead of reporting that energy
		// is full.
		SpendEnergy(6);
		Click("WorldSelectPanel/energyButton");
		Click("DialogueDisplayPanel/dialogs/energyMessage/buyButton");
		Step();
		Click("DialogueDisplayPanel/dialogs/yesNoMessage/yesButton");
		Step();
	}

	[Fact]
	public void EnergyRefillIsBoughtWithBolts()
	{
		StartGame();
		BuyRefill(10);
		Assert.Equal("PURCHASE COMPLETED!", Dialogue.msgTitle.text);
		// The bolts awarded minus the refill cost, so this needs a cost of at most 10.
		Assert.Equal(10 - GameConstants.energyRefillCost, Bolts);
		Assert.Equal(GameConstants.energyStartingValue, Energy);
	}

	[Fact]
	public void EnergyRefillIsRefusedWithTooFewBolts()
	{
		StartGame();
		// One bolt short of the price.
		BuyRefill(GameConstants.energyRefillCost - 1);
		Assert.Equal("NOT ENOUGH BOLTS", Dialogue.msgTitle.text);
		Assert.Equal(GameConstants.energyRefillCost - 1, Bolts);
		// A refused purchase leaves the 6 spent units unspent.
		Assert.Equal(GameConstants.energyStartingValue - 6, Energy);
	}

	// A time server on 127.0.0.1:123 that answers one SNTP request with this machine's clock (its transmit time).
	static void AnswerOneTimeRequest()
	{
		// The socket is bound here on the calling thread, before the game can send its request, so
		// the request cannot arrive before the port is open.
		UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 123));
		new Thread(() =>
		{
			using (server)
			{
				IPEndPoint client = null;
				// Only one request is answered; a later one finds no server and can get no reply.
				server.Receive(ref client);
				byte[] reply = new byte[48];
				// SNTP header byte for a server reply. The other header fields stay zero.
				reply[0] = 0x1C;
				// NTP counts seconds from 1900, not 1970. Only the whole seconds are written; the
				// fraction at bytes 44-47 stays zero.
				uint seconds = (uint)(DateTime.UtcNow - new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
				// Byte 40 starts the transmit timestamp, big-endian. The int cast keeps the uint's
				// bits for HostToNetworkOrder.
				BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)seconds)).CopyTo(reply, 40);
				server.Send(reply, reply.Length, client);
			}
		}) { IsBackground = true }.Start();
	}

	// A level-5 player's start, on into the Funderdome.
	void StartInTheFunderdome()
	{
		KeychainPrefs.SetInt(DataKeys.PLAYER_LEVEL_KEY, GameConstants.arenaUnlockLevel);
		StartGame();
		Click("MainMenuPanel/arenaButton");
	}

	// The Funderdome's Enerjuice counter needs network time: without a time server it says NO CONNECTION; with one
	// (RAINBOWBOTS_NTP_HOST) it says full, and once a battle has used some it sells a refill for bolts.
	[Fact]
	public void ArenaEnerjuiceIsRefilledForBoltsWithNetworkTime()
	{
		StartInTheFunderdome();
		Click("ArenaModePanel/arenaEnergy");
		// The first process has no RAINBOWBOTS_NTP_HOST, so no network time is available.
		Assert.Equal("NO CONNECTION!", Dialogue.msgTitle.text);

		AnswerOneTimeRequest();
		// Set before NewProcess and the new start, and cleared in finally so later tests start
		// without a time server.
		Environment.SetEnvironmentVariable("RAINBOWBOTS_NTP_HOST", "127.0.0.1");
		try
		{
			NewProcess();
			StartInTheFunderdome();
			// Waits for the single reply from AnswerOneTimeRequest.
			Until(FetchTime.GetInstance().NtpAvailable);
		}
		finally
		{
			Environment.SetEnvironmentVariable("RAINBOWBOTS_NTP_HOST", null);
		}
		Click("ArenaModePanel/arenaEnergy");
		Assert.Equal("ENERJUICE FULL!", Dialogue.msgTitle.text);
		Click("DialogueDisplayPanel/dialogs/okMessage/okMessageButton");

		// Same order as SpendEnergy: the fill time first, then the spend.
		ArenaEnergyManager.Instance.SetLastFillTimeToNow();
		ArenaEnergyManager.Instance.ConsumeEnergy(1);
		// Exactly the price, so the refill is affordable.
		InventoryManager.Instance.AwardCurrency(CurrencyType.Bolts, CurrencyAwardType.Purchased, GameConstants.arenaEnergyRefillCost);
		int bolts = Bolts;
		Click("ArenaModePanel/arenaEnergy");
		Click("DialogueDisplayPanel/dialogs/energyMessage/buyButton");
		Click("DialogueDisplayPanel/dialogs/yesNoMessage/yesButton");
		Assert.Equal(bolts - GameConstants.arenaEnergyRefillCost, Bolts);
		Assert.True(ArenaModePanel.Instance.EnergyIsFull());
	}

	[Fact]
	public void SpentEnergyComesBackOneUnitPerInterval()
	{
		StartGame();
		WorldSelectPanel worlds = WorldSelectPanel.Instance;
		// Full energy is 10 here, so spending 3 leaves 7.
		SpendEnergy(3);
		worlds.Show();
		Step();
		Assert.Equal("7", worlds.energyLabel.text);
		// Ten seconds short of one interval: still 7.
		Step(GameConstants.energyRefillRate - 10f);
		Assert.Equal("7", worlds.energyLabel.text);
		// Ten seconds past the interval: one unit back, 8.
		Step(20f);
		Assert.Equal("8", worlds.energyLabel.text);
		Click("WorldSelectPanel/energyButton");
		// Five more intervals would give 13, but the count is capped at 10.
		Step(5 * GameConstants.energyRefillRate);
		Assert.Equal("10", worlds.energyLabel.text);
		// the energy dialog, open meanwhile, gives way to the message that energy is full
		Assert.Equal("ENERGY FULL!", Dialogue.msgTitle.text);
		Assert.False(Dialogue.energyMessage.gameObject.activeInHierarchy);
		Assert.False(Dialogue.currencyCounter.nutCount.gameObject.activeInHierarchy);
	}

	// The cloud save's question, once answered, is not shown again under the dialog's later messages.
	[Fact]
	public void AnsweredSaveQuestionStaysAwayFromLaterMessages()
	{
		StartGame();
		Dialogue.ShowGameSaveMessage(string.Empty, "A newer save game has been found", null, null);
		Click("DialogueDisplayPanel/dialogs/gameSaveMessage/noButton");
		Click("WorldSelectPanel/energyButton");
		Assert.Equal("ENERGY FULL!", Dialogue.msgTitle.text);
		Assert.False(Dialogue.gameSaveMessage.gameObject.activeInHierarchy);
	}

	[Fact]
	public void LevelUpGrantsItsRewardOnce()
	{
		StartGame();
		PlayerLevelManager levels = PlayerLevelManager.Instance;
		int reward = levels.GetLevelupRewardData(1).rewardAmount;
		// Level 1 needs 10 XP, so 12 XP reaches level 2 with 2 carried over.
		levels.GainExperience(12);
		Assert.Equal(2, levels.GetCurrentLevel());
		Assert.Equal(2, levels.GetCurrentXP());
		Assert.Equal(reward, Bolts);
		// 7 XP of the 20 needed, so there is no second level-up and no second reward.
		levels.GainExperience(5);
		Assert.Equal(2, levels.GetCurrentLevel());
		Assert.Equal(reward, Bolts);
	}

	[Fact]
	public void EnergyRewardRaisesTheMaximum()
	{
		StartGame();
		// Exactly the XP for levels 2, 3 and 4, with none left over.
		PlayerLevelManager.Instance.GainExperience(10 + 20 + 30);
		Assert.Equal(4, PlayerLevelManager.Instance.GetCurrentLevel());
		Dialogue.ShowEnergyMessage(false);
		// A level reward has raised the maximum from 10 to 11.
		Assert.Equal("BUY FULL ENERGY (11) RECHARGE FOR 8 BOLTS?", Dialogue.energyCostLabel.text);
	}

	[Fact]
	public void ProfileShowsBalancesLevelAndXP()
	{
		StartGame();
		InventoryManager.Instance.AwardCurrency(CurrencyType.Bolts, CurrencyAwardType.Purchased, 7);
		PlayerLevelManager.Instance.GainExperience(15);
		ProfileEditPanel profile = ProfileEditPanel.Instance;
		profile.Show();
		Step();
		Assert.Equal("LEVEL 2", profile.level.text);
		// 15 XP less the 10 for level 2 leaves 5 of the 20 that level 3 needs.
		Assert.Equal("5/20", profile.exp.text);
		Assert.Equal("100", profile.nuts.text);
		// The 7 awarded plus the level-up reward of 5.
		Assert.Equal("12", profile.bolts.text);
	}

	[Fact]
	public void BackKeyClosesThePopupFirstThenTheScreen()
	{
		StartGame();
		ProfileEditPanel.Instance.Show();
		Dialogue.ShowMessage("HELLO", "THERE");
		// The first press closes only the popup.
		Engine.PressKey(KeyCode.Escape);
		Step();
		Assert.False(Dialogue.IsShowingMessage());
		Assert.True(ProfileEditPanel.Instance.IsShowing());
		// The second press closes the screen and returns to the main menu.
		Engine.PressKey(KeyCode.Escape);
		Step();
		Assert.False(ProfileEditPanel.Instance.IsShowing());
		Assert.True(MainMenuPanel.Instance.IsShowing());
	}
}
