/*
 * Shows the end-of-match screen: it picks a tint, a title and a reward list from the match result,
 * applies those rewards to inventory, level and deck, then runs a timed coroutine that animates
 * the two player portraits, the loser effect and each reward container in turn. The coroutine
 * calls GivePlayerRewards before anything is displayed, caching before-and-after values in
 * addedCoins and addedExp so DisplayRewardsWithDelay can count up from the old totals to the new
 * ones. Level-up rewards are announced through OnLevelUpReward and may spawn a card held in
 * displayCard, which is destroyed on the next setup or when the player leaves. The back-button
 * handler is passed null on show, and DoneViewingEndGame is registered only once the sequence
 * finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class EndGamePanel: BasePanel
{
	/// <summary>
	/// Snapshot of one currency reward: the balance read before the award and the amount added, so
	/// the display can count up from the old balance.
	/// </summary>
	private class CurrencyInformation
	{
		public CurrencyType type;
		public int baseCurrency;
		public int currencyAdded;		
	}

	/// <summary>
	/// Snapshot of an experience reward taken around GainExperience: level, XP and XP required
	/// before the gain, the amount gained, and whether the level changed.
	/// </summary>
	private class ExpInformation
	{
		public int baseXP;
		public int baseLevel;
		public int baseExpToLevel;
		public int totalExpGained;
		public bool didLevel;
	}

	/// <summary>
	/// Assigned in Awake; if several instances awake, the last one is kept.
	/// </summary>
	public static EndGamePanel Instance;

	//Public Variables//////////////////////////
	public UISprite bg;
	public UILabel title;
	public UILabel endGameText;
	public GameObject continueBtn;
	
	public UITexture background;

	public Transform winnerDisplayAnchor;
	public Transform opponentOffscreenAnchor;
	public Transform userOffscreenAnchor;
	public Transform rewardDisplayAnchor;

	public Transform userDisplayStartAnchor;
	public Transform opponentDisplayStartAnchor;
	public Transform centerDisplayAnchor;

	public Transform smartDefeatOffscreenAnchor;

	public EndGamePlayerDisplay userDisplay;
	public EndGamePlayerDisplay opponentDisplay;

	public LevelupContainerEndGame levelupContainer;
	public CurrencyContainerEndGame currencyContainer;
	public SmartDefeatScreen smartDefeatContainer;

	public Transform rewardContainerOnScreen;
	public Transform rewardContainerOffScreen;

	/// <summary>
	/// Filled by GivePlayerRewards only when the reward list has a matching entry;
	/// DisplayRewardsWithDelay reads them under the same label checks, so rewards must be granted
	/// before display starts.
	/// </summary>
	private CurrencyInformation addedCoins;
	private CurrencyInformation addedGems;
	private ExpInformation addedExp;
	private string addedCard;

	/// <summary>
	/// Card spawned for a level-up card reward; destroyed at the next SetupPanel and in
	/// DoneViewingEndGame so it does not outlive the screen.
	/// </summary>
	private GameCard displayCard;

	/// <summary>
	/// Background tints for loss (also used for forfeit), win and tie; each alpha is 134/255, so
	/// the backdrop stays partly see-through.
	/// </summary>
	private Color		lossColor= new Color(77f/255f, 0f, 8f/255f, 134f/255f),
						winColor = new Color(5f/255f, 154f/255f, 0f, 134f/255f),
						tieColor = new Color(64f/255f, 64f/255f, 64f/255f, 134f/255f);


	///////////////////////
	// Main Functions
	///////////////////////
	void Awake()
	{
		Instance = this;
	}

	protected override void OnShow()
	{
		// Hidden until the reward sequence ends; only a win turns it back on.
		continueBtn.SetActive( false);

		// A tie shows the loss rewards and a forfeit gets none, so the reward sequence falls back
		// to a fixed 2 s pause; a result outside these four never calls SetupPanel.
		if (CurrentGameData.Instance.gameData.gameEnd == GameEndType.Tie) 
		{
			SetupPanel(tieColor, "TIE!", CurrentGameData.Instance.gameData.lossRewards); 
		}
		else if (CurrentGameData.Instance.gameData.gameEnd == GameEndType.Loss)
		{
			SetupPanel(lossColor, "DEFEAT!", CurrentGameData.Instance.gameData.lossRewards);
			SoundManager.GetInstance.PlaySoundFromResources( GameConstants.dissapointedSoundPath, SoundManager.SoundType.GUISounds, 1.0f, 1.0f);
		}
		else if (CurrentGameData.Instance.gameData.gameEnd == GameEndType.Win)
		{
			SetupPanel(winColor, "VICTORY!", CurrentGameData.Instance.gameData.winRewards);
			SoundManager.GetInstance.PlaySoundFromResources( GameConstants.cheerSoundPath, SoundManager.SoundType.GUISounds, 1.0f, 1.0f);
		}
		else if (CurrentGameData.Instance.gameData.gameEnd == GameEndType.Quit)
		{
			SetupPanel(lossColor, "FORFEIT!", null);
			SoundManager.GetInstance.PlaySoundFromResources( GameConstants.dissapointedSoundPath, SoundManager.SoundType.GUISounds, 1.0f, 1.0f);
		}
		
		// Passes null as the back-button handler while the animation runs; EndGameDisplayProcedure
		// registers DoneViewingEndGame at its end.
		BackButtonManager.Instance.OnBackButtonPressed(null);
	}

	protected override void OnHide()
	{
	}

	/// <summary>
	/// Raises the cached starting coin balance, so the count-up begins from a total that already
	/// includes the daily amount; addedCoins exists only after a coin reward has been granted.
	/// </summary>
	public void AddDailyCurrency(int amount)
	{
		Debug.Log("Added " + amount + " to base currency " + addedCoins.baseCurrency);
		addedCoins.baseCurrency += amount;
	}

	public void SetupPanel(Color col, string titleText, List<Reward> rewards)
	{
		// Rebuilds every visual element from CurrentGameData so a reused panel keeps nothing from
		// the previous match.
		SetupBackground(CurrentGameData.Instance.gameData.currentMatchType);
		
		userDisplay.SetupDisplay(CurrentGameData.Instance.userData.playerName, CurrentGameData.Instance.userData.userImage);
		opponentDisplay.SetupDisplay(CurrentGameData.Instance.opponentData.playerName, CurrentGameData.Instance.opponentData.userImage);
		
		userDisplay.transform.position = userDisplayStartAnchor.position;
		opponentDisplay.transform.position = opponentDisplayStartAnchor.position;
		smartDefeatContainer.transform.position = smartDefeatOffscreenAnchor.position;

		levelupContainer.nextLevelUpRewardTitle.text = "NEXT LEVEL REWARD";
		levelupContainer.playerLevel.text = "LEVEL " + PlayerLevelManager.Instance.GetCurrentLevel();
		
		// Both reward containers start off-screen; DisplayRewardsWithDelay tweens them in one at a
		// time.
		levelupContainer.transform.position = rewardContainerOffScreen.position;
		currencyContainer.transform.position = rewardContainerOffScreen.position;
		
		// Runs before the coroutine grants experience, so this is the reward for the pre-match
		// level; after a single level-up, OnLevelUpReward reads level minus one to report that
		// same reward.
		levelupContainer.levelRewardDisplay.SetupDisplay(PlayerLevelManager.Instance.GetLevelupRewardData(PlayerLevelManager.Instance.GetCurrentLevel()));

		if (displayCard != null)
		{
			InGameCardContainer.Instance.DestroyCard(displayCard.gameObject);
			displayCard = null;
		}

		bg.color = col;
		title.text = titleText;
		endGameText.text = string.Empty;

		// Unity runs a coroutine synchronously up to its first yield, so rewards are granted
		// during this call.
		StartCoroutine(EndGameDisplayProcedure(rewards));
	}

	public void SetupBackground( MatchType type)
	{
		// Any other match type leaves the previous texture in place.
		if (type == MatchType.Adventure)
		{
			background.mainTexture = Resources.Load("Backgrounds/" + GameConstants.adventureBackgroundTexID) as Texture2D;
		}
		else if (type == MatchType.Arena)
		{
			background.mainTexture = Resources.Load("Backgrounds/" + GameConstants.arenaBackgroundTexID) as Texture2D;
		}
		else if (type == MatchType.Tutorial)
		{
			background.mainTexture = Resources.Load("Backgrounds/" + GameConstants.tutorialBackgroundTexID) as Texture2D;
		}		
	}

	public void DoneViewingEndGame()
	{
		if (displayCard != null)
		{
			InGameCardContainer.Instance.DestroyCard(displayCard.gameObject);
			displayCard = null;
		}

		// The flag tells GameEvents whether the exit came from the smart-defeat screen; this path
		// passes false.
		GameEvents.Instance.DoneViewingEndGame(false);
	}

	public void DoneViewingEndGameFromSmartDefeat()
	{
		// Same exit as DoneViewingEndGame but flagged true.
		GameEvents.Instance.DoneViewingEndGame(true);
	}

	///////////////////////
	// Coroutine Functions 
	///////////////////////
	private IEnumerator EndGameDisplayProcedure(List<Reward> rewards)
	{
		// Granted before the first yield, so the caches read by DisplayRewardsWithDelay exist
		// before it runs.
		GivePlayerRewards(rewards);

		// Once the tutorial is done, marks the current single-player world as fought in, using a
		// key formed by appending the world number.
		if( KeychainPrefs.HasKey( DataKeys.TUTORIAL_FINISHED_KEY) )
		{
			int world = KeychainPrefs.GetInt( DataKeys.CURRENT_SINGLEPLAYER_WORLD);
			KeychainPrefs.SetInt( DataKeys.HAS_FOUGHT_IN_WORLD + world, 1);
		}

		// On a win, the daily-reward check runs only if the marker key exists; otherwise showing
		// is forced false so the wait below exits at once. The marker is deleted either way, so it
		// applies to one game only.
		if(CurrentGameData.Instance.gameData.gameEnd == GameEndType.Win)
		{	
			if( KeychainPrefs.HasKey( DataKeys.DAILYREWARD_GAMEWASARENAGAME_KEY) == false)
				DailyRewardPanel.Instance.showing = false;
			else
			{
				Debug.Log("Had Key");
				DailyRewardPanel.Instance.CheckIfEarnedDailyReward();
			}

			KeychainPrefs.DeleteKey( DataKeys.DAILYREWARD_GAMEWASARENAGAME_KEY);

			// Polls once per frame until the daily-reward panel stops showing.
			while(DailyRewardPanel.Instance.showing)
				yield return null;
		}

		EndGamePlayerDisplay winningPlayerDisplay = null;
		EndGamePlayerDisplay losingPlayerDisplay = null;
		Transform loserOffscreenAnchor = null;

		// Tie, loss and forfeit all take the else branch, so the opponent is treated as the winner
		// and the user's portrait is the one sent off-screen.
		if (CurrentGameData.Instance.gameData.gameEnd == GameEndType.Win)
		{
			winningPlayerDisplay = userDisplay;
			losingPlayerDisplay = opponentDisplay;
			loserOffscreenAnchor = opponentOffscreenAnchor;
		}
		else
		{
			winningPlayerDisplay = opponentDisplay;
			losingPlayerDisplay = userDisplay;
			loserOffscreenAnchor = userOffscreenAnchor;
		}

		// Timeline: 0.2 s pause, shake, 0.1 s, loser effect, 0.5 s, robot-lost sound, 1.3 s, then
		// the defeated state and a 1 s slide apart.
		yield return new WaitForSeconds(0.2f);

		// Started, not awaited, so the electric sounds overlap the shake.
		StartCoroutine(ElecSounds());

		TweenController.Instance.ShakeTransformRot(losingPlayerDisplay.transform, new Vector3(0.0f, 0.0f, 0.3f), 40.0f, 1f);
		yield return new WaitForSeconds(0.1f);

		// Placed at the loser's position shifted by -1 on z plus a small y and z offset.
		GameEffectController.Instance.PlayEffect(losingPlayerDisplay.transform.position + Vector3.forward*-1 + new Vector3(0f, 0.2f, 0.3f), EffectId.RobotLoser, losingPlayerDisplay.transform);

		yield return new WaitForSeconds(0.5f);
		
		SoundManager.GetInstance.PlaySoundFromResources( GameConstants.robotLostPath, SoundManager.SoundType.GUISounds, 1.0f, 0.8f);
		yield return new WaitForSeconds(1.3f);

		losingPlayerDisplay.SetDefeated(true);
		
		TweenController.Instance.TweenTransToPos(winningPlayerDisplay.transform, winnerDisplayAnchor.position, 1.0f);
		TweenController.Instance.TweenTransToPos(losingPlayerDisplay.transform, loserOffscreenAnchor.position, 1.0f);

		yield return new WaitForSeconds(1.0f);

		if (CurrentGameData.Instance.gameData.gameEnd == GameEndType.Win)
		{
			// The parentheses make ToUpper cover the opponent's name as well as the greeting; the
			// final "!" is appended afterwards.
			endGameText.text = ("Congratulations! You Defeated " + CurrentGameData.Instance.opponentData.playerName).ToUpper() + "!";
		}
		else
		{
			endGameText.text = CurrentGameData.Instance.opponentData.victoryMessage.ToUpper();
		}

		yield return new WaitForSeconds(2.5f);

		TweenController.Instance.TweenTransToPos(winningPlayerDisplay.transform, rewardDisplayAnchor.position, 1.0f);
		// Waits for the whole reward sequence before choosing the ending.
		yield return StartCoroutine(DisplayRewardsWithDelay(rewards, 1.0f));
		
		// Non-win endings clear both reward containers, slide the winner off on the loser's side
		// and bring in the smart-defeat screen; the continue button stays hidden.
		if (CurrentGameData.Instance.gameData.gameEnd != GameEndType.Win)
		{
			endGameText.text = string.Empty;

			smartDefeatContainer.SetDefeatMessage();

			TweenController.Instance.TweenTransToPos(currencyContainer.transform, rewardContainerOffScreen.position, 0.5f);
			TweenController.Instance.TweenTransToPos(levelupContainer.transform, rewardContainerOffScreen.position, 0.5f);
			yield return new WaitForSeconds(0.5f);

			TweenController.Instance.TweenTransToPos(winningPlayerDisplay.transform, loserOffscreenAnchor.position, 1.0f);
			TweenController.Instance.TweenTransToPos(smartDefeatContainer.transform, centerDisplayAnchor.position, 1.0f);

			yield return new WaitForSeconds(1.0f);
			continueBtn.SetActive(false);
		}
		else
		{
			continueBtn.SetActive(true);
			endGameText.text = string.Empty;
		}

		// Only at this point is DoneViewingEndGame registered as the back handler.
		BackButtonManager.Instance.OnBackButtonPressed(DoneViewingEndGame);
	}

	/// <summary>
	/// Six clips alternating two electric sounds with different last arguments, about 0.88 s in
	/// total (0.13 + 0.27 + 0.15 + 0.2 + 0.13).
	/// </summary>
	private IEnumerator ElecSounds()
	{
		SoundManager.GetInstance.PlaySoundFromResources(GameConstants.elecSoundPath, SoundManager.SoundType.GUISounds, 1f, 0.8f);
		yield return new WaitForSeconds(0.13f);

		SoundManager.GetInstance.PlaySoundFromResources(GameConstants.elec2SoundPath, SoundManager.SoundType.GUISounds, 1f, 1f);
		yield return new WaitForSeconds(0.27f);

		SoundManager.GetInstance.PlaySoundFromResources(GameConstants.elec2SoundPath, SoundManager.SoundType.GUISounds, 1f, 1.2f);
		yield return new WaitForSeconds(0.15f);

		SoundManager.GetInstance.PlaySoundFromResources(GameConstants.elecSoundPath, SoundManager.SoundType.GUISounds, 1f, 1f);
		yield return new WaitForSeconds(0.2f);

		SoundManager.GetInstance.PlaySoundFromResources(GameConstants.elecSoundPath, SoundManager.SoundType.GUISounds, 1f, 0.7f);
		yield return new WaitForSeconds(0.13f);

		SoundManager.GetInstance.PlaySoundFromResources(GameConstants.elec2SoundPath, SoundManager.SoundType.GUISounds, 1f, 0.8f);
	}

	/// <summary>
	/// A null list (forfeit) grants nothing. Each entry is matched by label: coins, experience, or
	/// otherwise looked up as a card name.
	/// </summary>
	private void GivePlayerRewards(List<Reward> rewards)
	{
		if(rewards == null)
			return;

		for (int i = 0; i < rewards.Count; i ++)
		{
			if (rewards[i].rewardedThing == GameConstants.coinRewardLabel)
			{
				// The balance is read before AwardCurrency so the display can count from old to
				// new; 120 owned plus 30 earned counts from 120 to 150.
				addedCoins = new CurrencyInformation();
				addedCoins.type = CurrencyType.Nuts;
				addedCoins.baseCurrency = InventoryManager.Instance.GetCurrencyCount(addedCoins.type);
				addedCoins.currencyAdded = rewards[i].numberOfRewardedThings;
				InventoryManager.Instance.AwardCurrency(CurrencyType.Nuts, CurrencyAwardType.Earned,rewards[i].numberOfRewardedThings);
			}
			else if (rewards[i].rewardedThing == GameConstants.expRewardLabel)
			{
				// Level, XP and requirement are read before GainExperience and the level compared
				// after it; didLevel records only that the level changed, not by how much.
				addedExp = new ExpInformation();
				addedExp.baseLevel = PlayerLevelManager.Instance.GetCurrentLevel();
				addedExp.baseXP = PlayerLevelManager.Instance.GetCurrentXP();
				addedExp.baseExpToLevel = PlayerLevelManager.Instance.GetRequiredXPtoLevelUp();
				addedExp.totalExpGained = rewards[i].numberOfRewardedThings;
				PlayerLevelManager.Instance.GainExperience(rewards[i].numberOfRewardedThings);
				addedExp.didLevel = PlayerLevelManager.Instance.GetCurrentLevel() != addedExp.baseLevel;
			}
			else if (rewards[i].rewardedThing != null && rewards[i].rewardedThing.Length > 0 && rewards[i].numberOfRewardedThings != 0)
			{
				CardInfo card = CardContainer.Instance.GetCard(rewards[i].rewardedThing);

				if(card != null)
				{
					// Load, add one copy, save: the user's collection is written back with the new
					// card included.
					DeckEditor.LoadDeck(GameConstants.MainUserCollectionName);
					DeckEditor.AddCardToDeck(card.card.name, 1, 0,false);
					DeckEditor.SaveDeckChanges();
					addedCard = card.card.name;
				}
			}
		}
	}

	/// <summary>
	/// Shows each reward in list order, sliding the previous container off before the next comes
	/// on; entries with no matching branch below, such as a card name, only cost the delay. A null
	/// list just waits 2 s.
	/// </summary>
	private IEnumerator DisplayRewardsWithDelay(List<Reward> rewards, float delay)
	{
		Transform lastShowedContainer = null;

		if (rewards == null)
		{
			yield return new WaitForSeconds(2.0f);
			yield break;
		}

		for (int i = 0; i < rewards.Count; i++)
		{
			yield return new WaitForSeconds(delay);
			
			if (lastShowedContainer != null)
			{
				TweenController.Instance.TweenTransToPos(lastShowedContainer, rewardContainerOffScreen.position, 0.5f);
				yield return new WaitForSeconds(0.5f);
			}

			

			if (rewards[i].rewardedThing == GameConstants.coinRewardLabel)
			{
				lastShowedContainer = currencyContainer.transform;

				currencyContainer.currencyTitle.text = ( "YOU GOT " + CurrencyType.Nuts.ToString()).ToUpper() + "!";
				currencyContainer.totalCurrencyAmnt.text = addedCoins.baseCurrency.ToString();
				currencyContainer.currencyAddedAmnt.gameObject.SetActive(false);

				TweenController.Instance.TweenTransToPos(currencyContainer.transform, rewardContainerOnScreen.position, 0.5f);

				yield return new WaitForSeconds(0.75f);
				
				SoundManager.GetInstance.PlaySoundFromResources(GameConstants.coinsSoundPath, SoundManager.SoundType.GUISounds, 1.0f, 1.0f);
				currencyContainer.currencyAddedAmnt.gameObject.SetActive(true);
				currencyContainer.currencyAddedAmnt.text = "+" + addedCoins.currencyAdded.ToString();

				// Duration grows with the amount added, GameConstants.currencyTweenSpeed being the
				// amount covered per second.
				float sliderTweenSpeed = addedCoins.currencyAdded / GameConstants.currencyTweenSpeed;
				
				TweenController.Instance.TweenLabelToValue(currencyContainer.totalCurrencyAmnt, addedCoins.baseCurrency, addedCoins.currencyAdded + addedCoins.baseCurrency, sliderTweenSpeed, string.Empty);
				yield return new WaitForSeconds(sliderTweenSpeed);
				currencyContainer.currencyAddedAmnt.gameObject.SetActive(false);

				yield return new WaitForSeconds(0.5f);
			}
			else if (rewards[i].rewardedThing == GameConstants.expRewardLabel)
			{
				lastShowedContainer = levelupContainer.transform;

				// The bar starts at the pre-gain fraction, e.g. 80/100 = 0.8.
				levelupContainer.expSlider.sliderValue = (float)addedExp.baseXP / (float)addedExp.baseExpToLevel;
				levelupContainer.expAddedAmnt.gameObject.SetActive(false);
				levelupContainer.totalExpAmnt.text = addedExp.baseXP + "/" + addedExp.baseExpToLevel;
				levelupContainer.playerLevel.text = "LEVEL " + addedExp.baseLevel.ToString();
				
				TweenController.Instance.TweenTransToPos(levelupContainer.transform, rewardContainerOnScreen.position, 0.5f);

				yield return new WaitForSeconds(0.5f);

				levelupContainer.expAddedAmnt.gameObject.SetActive(true);
				levelupContainer.expAddedAmnt.text = "+" + addedExp.totalExpGained;
				
				// Splits the gain at the level boundary. Example: baseXP 80, required 100, gained
				// 50 gives expLeft = max(50 - 100, 0) = 0 and expToGain = 50; finalValue = min(80
				// + 50, 100) = 100, so the bar fills to 1.0 and the label stops at 100/100.
				int expLeft = addedExp.totalExpGained;
				int expToGain = expLeft;
				expLeft = Mathf.Clamp(expLeft - addedExp.baseExpToLevel, 0, int.MaxValue);
				expToGain -= expLeft;

				int finalValue = addedExp.baseXP + expToGain < addedExp.baseExpToLevel ? addedExp.baseXP + expToGain : addedExp.baseExpToLevel;

				// Saved because the level-up branch overwrites addedExp; prevExpToGain is the XP
				// total after the gain, 130 in the example above.
				int prevBaseExpToLevel = addedExp.baseExpToLevel;
				int prevExpToGain = addedExp.baseXP + addedExp.totalExpGained;

				float sliderVal = (float)finalValue / (float)addedExp.baseExpToLevel;

				AudioSource audSrc = null;
				// The out parameter returns the fill sound's source so it can be stopped when the
				// tween ends.
				SoundManager.GetInstance.PlaySoundFromResources(GameConstants.expBarFillPath, SoundManager.SoundType.GUISounds, out audSrc, 1.0f, 1.0f);

				// Duration is the bar distance divided by GameConstants.expBarTweenSpeed; Abs
				// keeps it positive if the bar moves down.
				float sliderTweenSpeed = (sliderVal - levelupContainer.expSlider.sliderValue) / GameConstants.expBarTweenSpeed;
				sliderTweenSpeed = System.Math.Abs(sliderTweenSpeed);

				TweenController.Instance.TweenLabelToValue(levelupContainer.totalExpAmnt, addedExp.baseXP, finalValue, sliderTweenSpeed, "/" + addedExp.baseExpToLevel);
				TweenController.Instance.TweenSliderToValue(levelupContainer.expSlider, sliderVal, sliderTweenSpeed);
				
				yield return new WaitForSeconds(sliderTweenSpeed);

				if (audSrc != null)
					audSrc.Stop();

				// Only one level-up is animated: the bar resets to 0 and fills with the overflow,
				// e.g. 130 - 100 = 30 XP tweened against the new requirement.
				if (addedExp.didLevel == true)
				{
					OnLevelUpReward();

					GameEffectController.Instance.PlayEffect(levelupContainer.levelUpEffectAnchor.transform.position, EffectId.PlayerLevelUpEffect);
					SoundManager.GetInstance.PlaySoundWithDelay( GameConstants.fireworksSoundPath, SoundManager.SoundType.GUISounds, GameConstants.fireworksSoundDelay);
					SoundManager.GetInstance.PlaySoundFromResources( GameConstants.levelUpSoundPath, SoundManager.SoundType.GUISounds, 1.0f, 1.0f);
					
					levelupContainer.expSlider.sliderValue = 0f;
					addedExp.baseLevel = PlayerLevelManager.Instance.GetCurrentLevel();
					addedExp.baseXP = 0;
					addedExp.baseExpToLevel = PlayerLevelManager.Instance.GetRequiredXPtoLevelUp();
					levelupContainer.playerLevel.text = "LEVEL UP " + PlayerLevelManager.Instance.GetCurrentLevel() + "!";
					levelupContainer.totalExpAmnt.text = addedExp.baseXP + "/" + addedExp.baseExpToLevel;

					// Overflow past the old requirement, taken from the saved values since
					// addedExp now describes the new level.
					expToGain = prevExpToGain - prevBaseExpToLevel;

					sliderVal = (float)(addedExp.baseXP + expToGain) / (float)addedExp.baseExpToLevel;

					sliderTweenSpeed = (sliderVal - levelupContainer.expSlider.sliderValue) / GameConstants.expBarTweenSpeed;
					sliderTweenSpeed = System.Math.Abs(sliderTweenSpeed);

					TweenController.Instance.TweenLabelToValue(levelupContainer.totalExpAmnt, addedExp.baseXP, addedExp.baseXP + expToGain, sliderTweenSpeed, "/" + addedExp.baseExpToLevel);
					TweenController.Instance.TweenSliderToValue(levelupContainer.expSlider, sliderVal, sliderTweenSpeed);

					levelupContainer.expAddedAmnt.gameObject.SetActive(false);

					int currLevel = PlayerLevelManager.Instance.GetCurrentLevel();

					// A dialogue appears only at these levels, with the body from the first
					// matching check below; the coroutine waits until the message closes.
					if ( currLevel == 4 || currLevel == 6 || currLevel == 8 || currLevel == GameConstants.arenaUnlockLevel)
					{	
						string title = "FABULOUS!";
						string body = string.Empty;
						
						if (PlayerLevelManager.Instance.GetCurrentLevel() == GameConstants.upgradeUnlockLevel)
						{
							body = "FOR REACHING LEVEL 3 YOU HAVE UNLOCKED CARD UPGRADES!";
						}
						
						else if (PlayerLevelManager.Instance.GetCurrentLevel() == 4)
						{
							body = "FOR REACHING LEVEL 4 YOU HAVE UNLOCKED A NEW RESEARCH SLOT!";
						}
						
						else if (PlayerLevelManager.Instance.GetCurrentLevel() == 6)
						{
							body = "FOR REACHING LEVEL 6 YOU HAVE UNLOCKED SUPER SPEED!";
						}
						
						else if (PlayerLevelManager.Instance.GetCurrentLevel() == 8)
						{
							body = "FOR REACHING LEVEL 8 YOU HAVE UNLOCKED A NEW RESEARCH SLOT!";
						}
						
						else if (PlayerLevelManager.Instance.GetCurrentLevel() == GameConstants.arenaUnlockLevel)
						{
							body = "FOR REACHING LEVEL 5 YOU HAVE UNLOCKED THE FUNDERDOME!";
						}
						
						DialogueDisplayPanel.Instance.ShowMessage(title, body, false);
						
						while (DialogueDisplayPanel.Instance.IsShowingMessage())
							yield return null;
					}
					

					// Waits for the overflow tween started above.
					yield return new WaitForSeconds(sliderTweenSpeed);
				}
				else
				{
					levelupContainer.expAddedAmnt.gameObject.SetActive(false);
					yield return new WaitForSeconds(0.5f);
				}
				yield return new WaitForSeconds(0.5f);
			}
			else if (rewards[i].rewardedThing == "Avatar")
			{
				// Waits while the avatar dialogue is shown.
				DialogueDisplayPanel.Instance.ShowMessage("New Avatar", "You have unlocked a new avatar for earning 6 stars!", false);
				while (DialogueDisplayPanel.Instance.IsShowingMessage())
					yield return null;
			}
		}
		// Final pause of half the delay before the caller decides the ending.
		yield return new WaitForSeconds(delay * 0.5f);
	}

	/// <summary>
	/// Reports the reward for level minus one, the level left by the level-up, in the title that
	/// showed the next-level reward; a card reward also spawns the card. Reward types without a
	/// case leave the title unchanged.
	/// </summary>
	public void OnLevelUpReward()
	{
		int lvl = PlayerLevelManager.Instance.GetCurrentLevel() - 1;
		
		LevelReward reward = PlayerLevelManager.Instance.GetLevelupRewardData(lvl);

		switch (reward.rewardType)
		{
			case RewardType.Bolts:
			{
				// Amounts above 1 use the plural text; 1 or less uses the singular.
				levelupContainer.nextLevelUpRewardTitle.text = "YOU GOT " + reward.rewardAmount + (reward.rewardAmount > 1 ? " BOLTS!" : " BOLT! ");
				break;
			}
			case RewardType.Energy:
			{
				// Shows the energy maximum read now, after the level-up has been applied.
				levelupContainer.nextLevelUpRewardTitle.text = "ENERGY INCREASED TO " + SinglePlayerEnergyManager.Instance.MaxEnergy + "!";
				break;
			}
			case RewardType.Nuts:
			{
				levelupContainer.nextLevelUpRewardTitle.text = "YOU GOT " + reward.rewardAmount + (reward.rewardAmount > 1 ? " NUTS!" : " NUT!");
				break;
			}
			case RewardType.Card:
			{
				levelupContainer.nextLevelUpRewardTitle.text = "YOU GOT " + PlayerLevelManager.Instance.GetLastCardRewardedName().ToUpper() + "!";
				ShowCardReward(reward);
				break;
			}
		}
	}

	/// <summary>
	/// Picks the display anchor matching the card's rarity; a rarity without a case shows no card.
	/// </summary>
	private void ShowCardReward(LevelReward reward)
	{
		switch (reward.rewardCardRarity)
		{
			case CardRarity.Common:
			{
				DisplayCardAtAnchor(levelupContainer.levelRewardDisplay.card_C.transform, PlayerLevelManager.Instance.GetLastCardRewardedName());
				break;
			}
			case CardRarity.Uncommon:
			{
				DisplayCardAtAnchor(levelupContainer.levelRewardDisplay.card_U.transform, PlayerLevelManager.Instance.GetLastCardRewardedName());
				break;
			}
			case CardRarity.Rare:
			{
				DisplayCardAtAnchor(levelupContainer.levelRewardDisplay.card_R.transform, PlayerLevelManager.Instance.GetLastCardRewardedName());
				break;
			}
			case CardRarity.Epic:
			{
				DisplayCardAtAnchor(levelupContainer.levelRewardDisplay.card_E.transform, PlayerLevelManager.Instance.GetLastCardRewardedName());
				break;
			}
		}
	}

	/// <summary>
	/// Takes a card from InGameCardContainer, parents it to the anchor at local z -0.25 with unit
	/// scale, sets it up from the named card and stores it in displayCard for later destruction. A
	/// null anchor or name shows nothing.
	/// </summary>
	private void DisplayCardAtAnchor(Transform anchor, string cardName)
	{
		if (anchor == null || cardName == null)
			return;

		GameCard card = InGameCardContainer.Instance.GetCard().GetComponent<GameCard>();
		card.transform.parent = anchor;
		card.transform.localPosition = Vector3.zero - Vector3.forward*0.25f;
		card.transform.localScale = new Vector3(1, 1, 1);
		card.SetupCard(CardContainer.Instance.GetCard(cardName));
		displayCard = card;
	}
}
