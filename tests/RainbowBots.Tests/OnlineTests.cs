// Online play through the game's VS classes, against the VS server stand-in started in-process for each test; the
// Funderdome's search and battle, its new opponents for nuts and the daily reward its wins earn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// OnlineTests names IDisposable again so that the interface maps to the `new` Dispose below, which
/// is the one xUnit's dispose call reaches; that method chains to GameTest's Dispose itself.
/// </summary>
public class OnlineTests : GameTest, IDisposable
{
	/// <summary>
	/// Port 0 lets the system pick a free port, read back as server.Port. As a field initializer,
	/// this runs before GameTest's constructor, so the server is up before the engine is reset.
	/// </summary>
	readonly VSServer.Server server = VSServer.Server.Start(0);

	static int Nuts => InventoryManager.Instance.GetCurrencyCount(CurrencyType.Nuts);

	public OnlineTests()
	{
		// Each test gets its own server and address. JsonReplyWithACharsetIsRead overrides the
		// address later, and Dispose clears it.
		Environment.SetEnvironmentVariable("RAINBOWBOTS_VS_HOST", "127.0.0.1:" + server.Port);
	}

	public new void Dispose()
	{
		// The engine and the data folder go first; only then is the host cleared and the server
		// stopped.
		base.Dispose();
		Environment.SetEnvironmentVariable("RAINBOWBOTS_VS_HOST", null);
		server.Dispose();
	}

	// The game started and logged in as a guest: that user.
	VSUser StartLoggedIn()
	{
		StartGame();
		// Null name and password log in as a guest. The answer comes on another thread, so Until
		// sleeps real time between frames, for at most 3 s.
		VSManager.Instance.Login(null, null);
		Until(VSManager.Instance.GetIsLoggedIn);
		return VSUserManager.Instance.CurrentUser;
	}

	// Another user, registered by the game's own service.
	VSUser NewRival()
	{
		VSUser rival = null;
		// The service sits on its own GameObject so that it runs in the engine's frames. Its
		// success callback is the only thing that fills rival.
		VSCreateUserService create = new GameObject("Rival").AddComponent<VSCreateUserService>();
		create.OnCreateUserSuccess = (user, password) => rival = user;
		create.CreateUser(new VSUserDetails { Name = "Rival" }, null);
		Until(() => rival != null);
		return rival;
	}

	[Fact]
	public void TurnBasedGameIsListedUpdatedAndDeleted()
	{
		VSUser me = StartLoggedIn();
		VSUser rival = NewRival();
		VSGamesListManager list = VSGamesListManager.Instance;
		// The list is loaded once while it is still empty, before any game exists.
		list.GetGames();
		Until(() => !list.IsLoading);

		VSGameManager.Instance.SubmitGame(me, rival, null, Encoding.UTF8.GetBytes("turn 1"), "one");
		Until(() => !VSGameManager.Instance.IsWorking);
		list.GetGames();
		Until(() => !list.IsLoading);
		// Assert.Single checks that exactly one game is listed and returns it.
		VSGame game = Assert.Single(list.CurrentGames);
		Assert.Equal(new[] { "Rival", "one" }, new[] { game.OtherName, game.ShortData });

		VSGameManager.Instance.gameObject.AddComponent<VSUpdateGameService>().UpdateGame(me, game, Encoding.UTF8.GetBytes("turn 2"), "Won");
		// GetGames is not called again, so the status has to reach the listed game through the
		// update itself.
		Until(() => list.CurrentGames[0].Status == "Won");

		VSGameManager.Instance.gameObject.AddComponent<VSDeleteGameService>().DeleteGame(me, game);
		Until(() => list.CurrentGames.Count == 0);
	}

	// A game submitted again once the first submission's answer has come, before a frame has handled it: the first
	// service is cancelled, so only the second submission's game is reported, and the manager works until it comes.
	[Fact]
	public void ResubmittedGameReportsOnlyTheLastSubmission()
	{
		VSUser me = StartLoggedIn();
		VSUser rival = NewRival();

		List<string> reported = new List<string>();
		VSGameManager.CreateGameSuccessDelegate report = game => reported.Add(game.ShortData);
		VSGameManager.OnCreateGameSuccess += report;
		try
		{
			VSGameManager.Instance.SubmitGame(me, rival, null, Encoding.UTF8.GetBytes("turn 1"), "one");
			VSCreateGameService first = VSGameManager.Instance.GetComponent<VSCreateGameService>();
			// SpinUntil steps no frames. Progress reaches 1 with the answer received but not yet
			// handled, and the wait gives up after 3000 ms.
			Assert.True(SpinWait.SpinUntil(() => first.progress == 1f, 3000));
			VSGameManager.Instance.SubmitGame(me, rival, null, Encoding.UTF8.GetBytes("turn 1"), "two");
			Until(() => !VSGameManager.Instance.IsWorking);
		}
		finally
		{
			// OnCreateGameSuccess is static, so the handler is removed even when the test fails;
			// otherwise it would keep recording in later tests.
			VSGameManager.OnCreateGameSuccess -= report;
		}
		// "one" must not be reported, because its service was cancelled before a frame handled its
		// answer.
		Assert.Equal(new[] { "two" }, reported);
	}

	// A server that types its JSON with a charset (application/json; charset=utf-8), as most do: the reply is read.
	[Fact]
	public void JsonReplyWithACharsetIsRead()
	{
		StartGame();
		// A free port is found by binding a listener to port 0, reading the port and stopping it;
		// HttpListener then takes that port.
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		string host = "127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		HttpListener server = new HttpListener();
		server.Prefixes.Add("http://" + host + "/");
		server.Start();
		// Only the first request is answered, with a body whose Content-Type carries a charset.
		server.GetContextAsync().ContinueWith(request =>
		{
			HttpListenerResponse response = request.Result.Response;
			byte[] body = Encoding.UTF8.GetBytes("{\"Uuid\":\"u1\",\"Name\":\"Rival\"}");
			response.ContentType = "application/json; charset=utf-8";
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		});
		// The address is set after StartGame, so only the service in NewRival uses this listener.
		Environment.SetEnvironmentVariable("RAINBOWBOTS_VS_HOST", host);
		// The listener is disposed when the test ends, whether the assertion passes or fails.
		using (server)
		{
			Assert.Equal("Rival", NewRival().Name);
		}
	}

	[Fact]
	public void FunderdomeSearchShowsThreeOpponentsAndAClickBattlesOne()
	{
		KeychainPrefs.SetInt(DataKeys.PLAYER_LEVEL_KEY, GameConstants.arenaUnlockLevel);
		KeychainPrefs.SetInt(DataKeys.TUTORIAL_FINISHED_KEY, 1);
		StartGame();
		ArenaModePanel arena = ArenaModePanel.Instance;
		// Three other players (new guests) have searched before, so the opponents are theirs, one each.
		foreach (string rival in new[] { "ALPHA", "BETA", "GAMMA" })
		{
			// With the stored guest UUID deleted and the session logged out, Login registers a new
			// guest. This makes the three rivals three different users.
			KeychainPrefs.DeleteKey("VSService_Guest_UUID");
			VSManager.Instance.Logout();
			VSManager.Instance.Login(null, null);
			Until(VSManager.Instance.GetIsLoggedIn);
			KeychainPrefs.SetString(DataKeys.USER_NAME_KEY, rival);
			// Only GAMMA has the Green power. It is checked below through its Cyan-Energy-Symbol
			// sprite, the same sprite ComboPowerIsChanged expects for Green.
			KeychainPrefs.SetInt(DataKeys.USER_POWERTYPE_KEY, (int)(rival == "GAMMA" ? PlayerActivatorType.Green : PlayerActivatorType.Red));
			// The search is made under this guest's name and power, which is what the later search
			// shows for it.
			arena.gameObject.SendMessage("FindOpponents");
			Until(() => arena.opponentDisplay.activeSelf);
		}
		// The last guest is forgotten too, so the player's own visit logs in as a fourth user, not
		// one of the three rivals.
		KeychainPrefs.DeleteKey("VSService_Guest_UUID");
		VSManager.Instance.Logout();
		KeychainPrefs.SetString(DataKeys.USER_NAME_KEY, "ZAPPY");

		Click("MainMenuPanel/arenaButton");
		Until(() => arena.searchButton.activeSelf);
		Click("ArenaModePanel/views/searchButton");
		Until(() => arena.opponentDisplay.activeSelf);
		string[] names = Array.ConvertAll(arena.opponentDisplays, d => d.opponentNameDisplay.text);
		// The names are sorted before comparing, so only the set of opponents is checked, not
		// their order on screen.
		Assert.Equal(new[] { "ALPHA", "BETA", "GAMMA" }, names.OrderBy(n => n));
		ArenaOpponentDisplay gamma = Array.Find(arena.opponentDisplays, d => d.opponentNameDisplay.text == "GAMMA");
		Assert.Equal(new[] { "Cyan-Energy-Symbol" }, gamma.GetComponentsInChildren<UISprite>().Select(s => s.spriteName));

		// Opponent2 is expected to be the second display, which is why the opponent's name is
		// checked against names[1].
		Click("ArenaModePanel/views/opponentDisplay/Opponent2");
		RunUntil(() => MainGameGUIPanel.Instance.IsShowing());
		Assert.Equal("FUNDERDOME", VSScreenPanel.Instance.matchTypeLabel.text);
		Assert.Equal(names[1], MainGameGUIPanel.Instance.opponentInfoDisplay.playerName.text);
	}

	[Fact]
	public void SearchBeforeTheLoginEndsSearchesOnceLoggedIn()
	{
		StartGame();
		ArenaModePanel arena = ArenaModePanel.Instance;
		arena.Show();
		// SEARCH while the login is under way (the screen hides its button then, so the handler is called by name)
		arena.gameObject.SendMessage("FindOpponents");
		// This assertion runs right after the search is sent, so the search is known to have
		// started before the login ended.
		Assert.False(VSManager.Instance.GetIsLoggedIn());
		Until(() => arena.opponentDisplay.activeSelf);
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
		// The stored hashed password is overwritten while the UUID is kept, so the next login
		// sends a pair that the server refuses.
		KeychainPrefs.SetString("VSService_Guest_HashedPassword", "0123456789abcdef0123456789abcdef");
		arena.Hide();

		// The server refuses the stored password: the Funderdome forgets the guest...
		arena.Show();
		// The guest UUID key disappearing is the sign that the Funderdome has forgotten the guest.
		Until(() => !KeychainPrefs.HasKey("VSService_Guest_UUID"));
		Assert.False(VSManager.Instance.GetIsLoggedIn());
		// ...and the next visit registers a new one.
		arena.Hide();
		arena.Show();
		Until(() => arena.searchButton.activeSelf);
		Assert.NotEqual(oldUuid, KeychainPrefs.GetString("VSService_Guest_UUID"));
	}

	[Fact]
	public void DailyRewardIsEarnedByAnArenaWin()
	{
		KeychainPrefs.SetInt(DataKeys.PLAYER_LEVEL_KEY, GameConstants.arenaUnlockLevel);
		KeychainPrefs.SetInt(DataKeys.TUTORIAL_FINISHED_KEY, 1);
		StartGame();
		DailyRewardPanel daily = DailyRewardPanel.Instance;
		Send("MainMenuPanel", "ShowArenaMode");
		ArenaModePanel arena = ArenaModePanel.Instance;
		Until(() => arena.searchButton.activeSelf);
		Send("ArenaModePanel", "FindOpponents");
		Until(() => arena.opponentDisplay.activeSelf);
		// The expected nuts are the current count plus the reward shown on the first opponent's
		// label.
		int nuts = Nuts + int.Parse(arena.opponentDisplays[0].opponentRewardDisplay.text);
		Click("ArenaModePanel/views/opponentDisplay/Opponent1");
		RunUntil(() => MainGameGUIPanel.Instance.IsShowing());
		Click("MainGameGUIPanel/winButton");

		RunUntil(() => daily.okayButton.activeInHierarchy);
		// The win pays the opponent's reward and then baseReward on top of it; the reward screen
		// shows 20.
		Assert.Equal(nuts + DailyRewardPanel.baseReward, Nuts);
		Assert.Equal("20", RewardPanel.Instance.currencyRewardScreen.label.text);
		Assert.True(daily.rewardBoxes[0].onSprite.gameObject.activeSelf);
		// The daily reward counter moves from 0 to 1 after this first collected reward.
		Assert.Equal(1, KeychainPrefs.GetInt(DataKeys.DAILYREWARD_CURRENTREWARD_KEY));
		Click("RewardPanel/views/currencyRewardScreen/continueBtn");
		Click("DailyRewardPanel/buttons/okayButton");
		RunUntil(() => EndGamePanel.Instance.continueBtn.activeSelf);
		Assert.Equal("VICTORY!", EndGamePanel.Instance.title.text);
		Assert.False(daily.IsShowing());
	}

	[Fact]
	public void NewArenaOpponentsCostNuts()
	{
		KeychainPrefs.SetInt(DataKeys.PLAYER_LEVEL_KEY, GameConstants.arenaUnlockLevel);
		KeychainPrefs.SetInt(DataKeys.TUTORIAL_FINISHED_KEY, 1);
		StartGame();
		ArenaModePanel arena = ArenaModePanel.Instance;
		Click("MainMenuPanel/arenaButton");
		Until(() => arena.searchButton.activeSelf);
		Click("ArenaModePanel/views/searchButton");
		// The refresh button appears only once a search has shown opponents; it is the signal that
		// each search is done.
		Until(() => arena.refreshSearchBtn.activeSelf);
		int nuts = Nuts;
		Send("ArenaModePanel", "FindNewOpponents");
		Until(() => arena.refreshSearchBtn.activeSelf);
		Assert.Equal(nuts - GameConstants.funderdomeOpponentRefreshCost, Nuts);

		// The argument is the negative of one less than the current nuts, to leave a single nut,
		// as the check of 1 below expects. For example, with 250 nuts the argument is -249.
		InventoryManager.Instance.SpendCurrency(CurrencyType.Nuts, -(Nuts - 1));
		Send("ArenaModePanel", "FindNewOpponents");
		// The refusal shows at once, without frames, and the one remaining nut is not spent.
		Assert.Equal("NEED MORE NUTS", DialogueDisplayPanel.Instance.msgTitle.text);
		Assert.Equal(1, Nuts);
	}
}
