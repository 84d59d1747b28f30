// Online play through the game's VS classes, against the VS server stand-in started in-process for each test.
using System;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class OnlineTests : GameTest, IDisposable
{
	readonly VSServer.Server server = VSServer.Server.Start(0);

	public OnlineTests()
	{
		Environment.SetEnvironmentVariable("RAINBOWBOTS_VS_HOST", "127.0.0.1:" + server.Port);
	}

	public new void Dispose()
	{
		base.Dispose();
		Environment.SetEnvironmentVariable("RAINBOWBOTS_VS_HOST", null);
		server.Dispose();
	}

	// Frames until the server has answered (the requests run on other threads).
	void Until(Func<bool> done)
	{
		for (int i = 0; i < 300 && !done(); i++)
		{
			Thread.Sleep(10);
			Step();
		}
		Assert.True(done());
	}

	[Fact]
	public void TurnBasedGameIsListedUpdatedAndDeleted()
	{
		StartGame();
		VSManager.Instance.Login(null, null);
		Until(VSManager.Instance.GetIsLoggedIn);
		VSUser me = VSUserManager.Instance.CurrentUser;
		VSUser rival = null;
		VSCreateUserService create = new GameObject("Rival").AddComponent<VSCreateUserService>();
		create.OnCreateUserSuccess = (user, password) => rival = user;
		create.CreateUser(new VSUserDetails { Name = "Rival" }, null);
		VSGamesListManager list = VSGamesListManager.Instance;
		list.GetGames();
		Until(() => rival != null && !list.IsLoading);

		VSGameManager.Instance.SubmitGame(me, rival, null, Encoding.UTF8.GetBytes("turn 1"), "one");
		Until(() => !VSGameManager.Instance.IsWorking);
		list.GetGames();
		Until(() => !list.IsLoading);
		VSGame game = Assert.Single(list.CurrentGames);
		Assert.Equal(new[] { "Rival", "one" }, new[] { game.OtherName, game.ShortData });

		VSGameManager.Instance.gameObject.AddComponent<VSUpdateGameService>().UpdateGame(me, game, Encoding.UTF8.GetBytes("turn 2"), "Won");
		Until(() => list.CurrentGames[0].Status == "Won");

		VSGameManager.Instance.gameObject.AddComponent<VSDeleteGameService>().DeleteGame(me, game);
		Until(() => list.CurrentGames.Count == 0);
	}

	[Fact]
	public void FunderdomeLogsInAsNewGuestAndShowsThreeOpponents()
	{
		StartGame();
		KeychainPrefs.SetString(DataKeys.USER_NAME_KEY, "ZAPPY");
		ArenaModePanel arena = ArenaModePanel.Instance;
		arena.Show();
		Until(() => arena.searchButton.activeSelf);
		Assert.True(KeychainPrefs.HasKey("VSService_Guest_UUID"));

		arena.gameObject.SendMessage("FindOpponents");
		Until(() => arena.opponentDisplay.activeSelf);
		// No one else has uploaded arena data, so all three opponents are built from the player's own.
		foreach (ArenaOpponentDisplay display in arena.opponentDisplays)
			Assert.Equal("ZAPPY", display.opponentNameDisplay.text);
	}

	[Fact]
	public void WrongStoredGuestPasswordMakesTheClientRegisterAnew()
	{
		StartGame();
		ArenaModePanel arena = ArenaModePanel.Instance;
		arena.Show();
		Until(VSManager.Instance.GetIsLoggedIn);
		string oldUuid = KeychainPrefs.GetString("VSService_Guest_UUID");
		VSManager.Instance.Logout();
		KeychainPrefs.SetString("VSService_Guest_HashedPassword", "0123456789abcdef0123456789abcdef");
		arena.Hide();

		// The server refuses the stored password: the Funderdome forgets the guest...
		arena.Show();
		Until(() => !KeychainPrefs.HasKey("VSService_Guest_UUID"));
		Assert.False(VSManager.Instance.GetIsLoggedIn());
		// ...and the next visit registers a new one.
		arena.Hide();
		arena.Show();
		Until(() => arena.searchButton.activeSelf);
		Assert.NotEqual(oldUuid, KeychainPrefs.GetString("VSService_Guest_UUID"));
	}
}
