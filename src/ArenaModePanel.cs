/*
 * Drives the arena screen, from getting three opponents from the arena server to starting a fight
 * against one of them. OnShow reuses opponents kept in storedOpponentData, or logs in; the search
 * button calls FindOpponents, which sends the player's deck and profile through VSManager. The
 * success callback unpacks the easy, medium and hard entries, and OnServerResponse fills the
 * displays and keeps the array for BattleOpponent. A 401 sets refreshingLogin, logs out, logs back
 * in and searches again. The three Set* methods switch which overlay or button is visible, and
 * energy checks gate each fight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArenaModePanel : BasePanel
{
	public static ArenaModePanel Instance;

	/// <summary>
	/// Set to true in the constructor, so searches go to the arena server; the coroutine branch in
	/// FindOpponents only runs when it is false.
	/// </summary>
	private bool USE_ARENASERVER;

	public GameObject waitingOverlay;

	public GameObject opponentDisplay;

	public GameObject searchButton;

	public GameObject noInternetWarning;

	public GameObject refreshSearchBtn;

	public UILabel newOpponentText;

	public ArenaOpponentDisplay[] opponentDisplays;

	public UILabel arenaEnergy;

	/// <summary>
	/// Set on a 401 so that LogInOutSuccess runs the logout, login and search steps of the refresh
	/// instead of only updating the panel.
	/// </summary>
	private bool refreshingLogin;

	/// <summary>
	/// True between OnShow and CloseArenaMode; only then does a successful response set
	/// foundOpponents.
	/// </summary>
	private bool viewingArena;

	private ArenaOpponentInformation opponentInfo;

	/// <summary>
	/// Always three entries once filled, in easy, medium, hard order; BattleOpponent indexes it
	/// directly and OnShow reuses it when it holds at least three.
	/// </summary>
	private ArenaOpponentInformation[] storedOpponentData;

	/// <summary>
	/// While true, OnShow returns before rebuilding the display, so the opponents already shown
	/// stay as they are.
	/// </summary>
	public bool foundOpponents;

	public ArenaModePanel()
	{
		USE_ARENASERVER = true;
	}

	/// <summary>
	/// Registers the VSManager callbacks, so VSManager.Instance must already exist when this panel
	/// wakes.
	/// </summary>
	private void Awake()
	{
		Instance = this;
		VSManager.Instance.SetCurrentUserUpdatedCB(LogInOutSuccess);
		VSManager.Instance.SetLoginErrorCB(LoginFailed);
		VSManager.Instance.SetOnArenaOpponentGetSuccessCB(ArenaOpponentRequestSuccess);
		VSManager.Instance.SetOnArenaOpponentGetFailureCB(ArenaOpponentRequestFailure);
		newOpponentText.text = "NEW OPPONENT " + GameConstants.funderdomeOpponentRefreshCost;
	}

	/// <summary>
	/// Refreshes the energy label every frame from GetCurrentEnergy; the fight checks read the
	/// CurrentEnergy property through GetEnergyTotal instead.
	/// </summary>
	private void Update()
	{
		if (arenaEnergy != null)
		{
			arenaEnergy.text = GetArenaEnergyTotal().ToString();
		}
	}

	private int GetArenaEnergyTotal()
	{
		return ArenaEnergyManager.Instance.GetCurrentEnergy();
	}

	private void CloseArenaMode()
	{
		SoundManager.GetInstance.PlaySoundFromResources(GameConstants.xSoundPath, SoundManager.SoundType.GUISounds, 1f, 1f);
		viewingArena = false;
		// When the arena tutorial key reads 0, the key is deleted and foundOpponents is cleared,
		// so the next OnShow rebuilds the display.
		if (KeychainPrefs.GetInt(DataKeys.TUTORIAL_SEQUENCE_ARENA) == 0)
		{
			KeychainPrefs.DeleteKey(DataKeys.TUTORIAL_SEQUENCE_ARENA);
			foundOpponents = false;
		}
		Hide();
		MainMenuPanel.Instance.Show();
	}

	private void ArenaOpponentRequestSuccess(string jsonData)
	{
		Debug.Log("[ArenaModePanel] - ArenaOpponentRequestSuccess ");
		ArenaOpponentInformation[] opponentData = UnpackOpponentJsonData(jsonData);
		// Any null slot sends the player back to the search button with an error, so no display is
		// built from partial data.
		if (opponentData[0] == null || opponentData[1] == null || opponentData[2] == null || opponentData == null)
		{
			DialogueDisplayPanel.Instance.ShowMessage("Error: 0001".ToUpper(), "Opponent invalid, Try again later.".ToUpper());
			SetReadyToFindOpponent();
		}
		else
		{
			Debug.Log("[ArenaModePanel] - Proper Json Data Recieved");
			if (viewingArena)
			{
				foundOpponents = true;
				if (TutorialPanel.Instance.IsArenaSequence())
				{
					TutorialPanel.Instance.ArenaSequence();
				}
			}
			OnServerResponse(opponentData);
		}
	}

	private void ArenaOpponentRequestFailure(int code, string msg)
	{
		Debug.Log("[ArenaModePanel] - ArenaOpponentRequestFailure");
		Debug.Log("[ERROR] - " + msg);
		// A 401 starts the re-login path: Logout triggers LogInOutSuccess with isLoggedIn false,
		// which calls Login, and the later logged-in callback runs FindOpponents.
		if (code == 401)
		{
			Debug.Log("[ArenaModePanel] - 401 WE NEED TO RELOG");
			refreshingLogin = true;
			VSManager.Instance.Logout();
			SetWaiting();
		}
		else
		{
			DialogueDisplayPanel.Instance.ShowMessage(("Error: " + code).ToUpper(), msg.ToUpper(), false);
			SetReadyToFindOpponent();
		}
	}

	public void ClearOpponents()
	{
		storedOpponentData = null;
	}

	private void LogInOutSuccess(bool isLoggedIn, string user, bool isRefresh)
	{
		if (isLoggedIn)
		{
			Debug.Log("Logged In");
			// Clears the flag before FindOpponents, so a second login update does not start
			// another search.
			if (refreshingLogin)
			{
				refreshingLogin = false;
				FindOpponents();
				SetWaiting();
			}
			else
			{
				SetReadyToFindOpponent();
			}
		}
		else
		{
			Debug.Log("Logged Out");
			if (refreshingLogin)
			{
				Debug.Log("[ArenaModePanel] - Refreshing login");
				// Passing null for both credentials lets VSManager choose how to log in again.
				VSManager.Instance.Login(null, null);
				SetWaiting();
			}
		}
	}

	private void LoginFailed(int errCode, string errMsg)
	{
		Debug.Log("[ArenaModePanel] - Login Failed");
		// Code 0 is treated as no connection and shows the offline warning instead of a dialogue.
		if (errCode == 0)
		{
			SetNoInternetWarningActive();
			return;
		}
		switch (errCode)
		{
		case 400:
			// A 400 deletes the stored guest id and hashed password keys and shows no message.
			KeychainPrefs.DeleteKey("VSService_Guest_UUID");
			KeychainPrefs.DeleteKey("VSService_Guest_HashedPassword");
			break;
		case 401:
			Debug.Log("[ArenaModePanel] - 401 WE NEED TO RELOG");
			refreshingLogin = true;
			VSManager.Instance.Logout();
			SetWaiting();
			break;
		default:
			DialogueDisplayPanel.Instance.ShowMessage(("Error: " + errCode).ToUpper(), errMsg.ToUpper(), false);
			break;
		}
	}

	private void FindNewOpponents()
	{
		// Nuts are checked before anything is spent; with too few, only a dialogue is shown and no
		// request is made.
		if (InventoryManager.Instance.GetCurrencyCount(CurrencyType.Nuts) >= GameConstants.funderdomeOpponentRefreshCost)
		{
			InventoryManager.Instance.SpendCurrency(CurrencyType.Nuts, -GameConstants.funderdomeOpponentRefreshCost);
			SoundManager.GetInstance.PlaySoundFromResources(GameConstants.coinsSoundPath, SoundManager.SoundType.GUISounds, 1f, 1f);
			FindOpponents();
		}
		else
		{
			DialogueDisplayPanel.Instance.ShowMessage("NEED MORE NUTS", "YOU WILL NEED MORE NUTS TO FIND NEW OPPONENTS. GET THEM FROM ADVENTURE MODE!", false);
		}
	}

	private void FindOpponents()
	{
		// Checks reachability before the waiting overlay is shown, so an offline search never
		// leaves the panel waiting.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			SetNoInternetWarningActive();
			return;
		}
		SetWaiting();
		// Clears opponentInfo so no value from an earlier search is left in it.
		opponentInfo = null;
		if (USE_ARENASERVER)
		{
			Debug.Log("[ArenaModePanel] - Making Arena Opponent Request");
			VSArenaUserInfo arenaUserInfo = new VSArenaUserInfo();
			DeckEditor.LoadDeck(GameConstants.MainUserDeckName);
			arenaUserInfo.Data = GetPlayerJsonData();
			arenaUserInfo.Name = KeychainPrefs.GetString(DataKeys.USER_NAME_KEY, "FRIEND BOT");
			arenaUserInfo.Version = 1;
			arenaUserInfo.Rank = 0;
			// The power is computed from the deck loaded just above, so LoadDeck must run before
			// GetLoadedDeck.
			arenaUserInfo.userPower = (int)ComboManager.Instance.GetUserDeckPower(DeckEditor.GetLoadedDeck());
			arenaUserInfo.completed = KeychainPrefs.GetInt(DataKeys.USER_ARENAGAMES_COMPLETED, 0);
			VSManager.Instance.FindArenaOpponent(arenaUserInfo);
			if (TutorialPanel.Instance.IsArenaSequence())
			{
				TutorialPanel.Instance.CloseMessage();
			}
		}
		else
		{
			StartCoroutine(WaitingForServerResponse());
			StartCoroutine(SendServerResponse(UnityEngine.Random.Range(0.5f, 2f)));
		}
	}

	/// <summary>
	/// Builds a flat string-to-string map of deck, combos, name, avatar id, power type and a fixed
	/// rank of 0, then serializes it to JSON. ReadOpponentData reads the same keys back from the
	/// Data field of each opponent.
	/// </summary>
	private string GetPlayerJsonData()
	{
		DeckEditor.LoadDeck(GameConstants.MainUserDeckName);
		Dictionary<string, string> playerData = new Dictionary<string, string>();
		DeckEditor.LoadDeck(GameConstants.MainUserDeckName);
		playerData.Add("Deck", StorageConstants.SerializeObject(DeckEditor.GetLoadedDeck()));
		playerData.Add("Combos", StorageConstants.SerializeObject(ComboManager.Instance.GetDiscoveredComboList()));
		playerData.Add("Name", KeychainPrefs.GetString(DataKeys.USER_NAME_KEY, "FRIEND BOT"));
		playerData.Add("Tex", KeychainPrefs.GetString(DataKeys.USER_AVATARID_KEY, "HotBot"));
		playerData.Add("PowerType", KeychainPrefs.GetInt(DataKeys.USER_POWERTYPE_KEY).ToString());
		playerData.Add("Rank", 0.ToString());
		return VSService.Json.Serialize(playerData);
	}

	/// <summary>
	/// Expects a top-level object with easy, medium and hard keys; a missing key throws from the
	/// Dictionary indexer rather than leaving a null slot.
	/// </summary>
	private ArenaOpponentInformation[] UnpackOpponentJsonData(string data)
	{
		ArenaOpponentInformation[] opponents = new ArenaOpponentInformation[3];
		Dictionary<string, object> response = (Dictionary<string, object>)VSService.Json.Deserialize(data);
		opponents[0] = ReadOpponentData(response["easy"]);
		opponents[1] = ReadOpponentData(response["medium"]);
		opponents[2] = ReadOpponentData(response["hard"]);
		return opponents;
	}

	private ArenaOpponentInformation ReadOpponentData(object json)
	{
		ArenaOpponentInformation arenaOpponentInformation = new ArenaOpponentInformation();
		Dictionary<string, object> opponent = (Dictionary<string, object>)json;
		// With no Data key, an empty info object is returned rather than null.
		if (!opponent.ContainsKey("Data"))
		{
			return arenaOpponentInformation;
		}
		Dictionary<string, object> playerData = (Dictionary<string, object>)VSService.Json.Deserialize((string)opponent["Data"]);
		RawDeck deck = new RawDeck();
		// Deck, Name and Tex are required; a missing key throws, while Combos, Reward and
		// PowerType fall back to defaults.
		deck = (RawDeck)StorageConstants.DeserializeObject((string)playerData["Deck"], deck);
		List<CardCombo> combosDiscovered = null;
		if (playerData.ContainsKey("Combos"))
		{
			combosDiscovered = new List<CardCombo>();
			combosDiscovered = (List<CardCombo>)StorageConstants.DeserializeObject((string)playerData["Combos"], combosDiscovered);
		}
		int reward = GameConstants.baseArenaModeCoinReward;
		if (opponent.ContainsKey("Reward"))
		{
			// Parsing the ToString text accepts the reward whether the JSON held it as a number or
			// as a string.
			reward = int.Parse(opponent["Reward"].ToString());
		}
		// Random.Range with int bounds excludes the upper bound, so the fallback power type is 0,
		// 1 or 2.
		int powerType = UnityEngine.Random.Range(0, 3);
		if (playerData.ContainsKey("PowerType"))
		{
			powerType = int.Parse((string)playerData["PowerType"]);
		}
		arenaOpponentInformation.deck = deck;
		arenaOpponentInformation.combosDiscovered = combosDiscovered;
		arenaOpponentInformation.name = (string)playerData["Name"];
		arenaOpponentInformation.texID = (string)playerData["Tex"];
		arenaOpponentInformation.rewardAmnt = reward;
		arenaOpponentInformation.activatorType = (PlayerActivatorType)powerType;
		return arenaOpponentInformation;
	}

	private void OnServerResponse(ArenaOpponentInformation[] opponentData)
	{
		if (TutorialPanel.Instance.IsArenaSequence())
		{
			// During the arena tutorial the easy slot is replaced by a copy of the player's own
			// deck, combos and power type.
			opponentData[0] = SetupTutorialOpponent();
		}
		// Loops over the display array, so opponentData needs at least as many entries as there
		// are displays.
		for (int i = 0; i < opponentDisplays.Length; i++)
		{
			opponentDisplays[i].SetupOpponentDisplay(opponentData[i].name, opponentData[i].activatorType, opponentData[i].texID, opponentData[i].rewardAmnt);
		}
		// Stored so that BattleOpponent can use it and a later OnShow can show the same opponents
		// without a new request.
		storedOpponentData = opponentData;
		opponentDisplay.gameObject.SetActive(true);
		waitingOverlay.SetActive(false);
		refreshSearchBtn.SetActive(true);
	}

	private ArenaOpponentInformation SetupTutorialOpponent()
	{
		Debug.LogError("Setup arena opponent");
		ArenaOpponentInformation arenaOpponentInformation = new ArenaOpponentInformation();
		DeckEditor.LoadDeck(GameConstants.MainUserDeckName);
		arenaOpponentInformation.deck = DeckEditor.GetLoadedDeck();
		arenaOpponentInformation.name = GameConstants.ArenaTutorialOpponentName;
		arenaOpponentInformation.combosDiscovered = ComboManager.Instance.GetDiscoveredComboList();
		arenaOpponentInformation.texID = "SportBot";
		arenaOpponentInformation.activatorType = (PlayerActivatorType)KeychainPrefs.GetInt(DataKeys.USER_POWERTYPE_KEY);
		arenaOpponentInformation.rewardAmnt = GameConstants.baseArenaModeCoinReward;
		return arenaOpponentInformation;
	}

	private string GetRandomTestName()
	{
		string[] names = new string[11]
		{
			"TESTER 01",
			"TESTER 02",
			"TESTER 03",
			"TESTER 04",
			"TESTER 05",
			"TESTER 06",
			"TESTER 07",
			"TESTER 08",
			"TESTER 09",
			"TESTER 10",
			"TESTER 11"
		};
		// The exclusive upper bound of Random.Range lets every index from 0 to Length - 1 be
		// picked.
		return names[UnityEngine.Random.Range(0, names.Length)];
	}

	private RawDeck GetRandomTestDeck()
	{
		string[] deckNames = new string[3]
		{
			"Arena_01",
			"Arena_02",
			"Arena_03"
		};
		DeckEditor.LoadDeck(deckNames[UnityEngine.Random.Range(0, deckNames.Length)]);
		return DeckEditor.GetLoadedDeck();
	}

	private string GetRandomTestImageID()
	{
		string[] imageIDs = new string[15]
		{
			"ArtBot",
			"BuildBot",
			"CookBot",
			"CoolBot",
			"DanceBot",
			"FamilyBot",
			"HotBot",
			"KnowledgeBot",
			"LoveBot",
			"MusicBot",
			"PartyBot",
			"ReligionBot",
			"ScienceBot",
			"SportBot",
			"TVBot"
		};
		return imageIDs[UnityEngine.Random.Range(0, imageIDs.Length)];
	}

	/// <summary>
	/// Runs only on the non-server branch of FindOpponents; it waits and then loads the main deck.
	/// </summary>
	private IEnumerator SendServerResponse(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		DeckEditor.LoadDeck(GameConstants.MainUserDeckName);
		yield break;
	}

	private IEnumerator WaitingForServerResponse()
	{
		yield break;
	}

	public void OpponentsFound()
	{
		waitingOverlay.SetActive(false);
		opponentDisplay.gameObject.SetActive(true);
	}

	protected override void OnShow()
	{
		viewingArena = true;
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			SetNoInternetWarningActive();
		}
		else if (foundOpponents)
		{
			return;
		}
		else if (USE_ARENASERVER)
		{
			if (VSManager.Instance.GetIsLoggedIn())
			{
				// Logged-in players with three stored opponents get them back at once and skip the
				// search button.
				if (storedOpponentData != null && storedOpponentData.Length >= 3)
				{
					foundOpponents = true;
					OnServerResponse(storedOpponentData);
				}
				else
				{
					SetReadyToFindOpponent();
				}
			}
			else
			{
				VSManager.Instance.Login(null, null);
				SetWaiting();
			}
			if (TutorialPanel.Instance.IsArenaSequence())
			{
				TutorialPanel.Instance.ArenaSequence();
			}
		}
		else
		{
			SetReadyToFindOpponent();
		}
		BackButtonManager.Instance.OnBackButtonPressed(CloseArenaMode);
	}

	public void BattleOpponent(int opponent)
	{
		if (HasEnergyForFight())
		{
			// When energy is full, the fill time is reset to now before one unit is consumed.
			if (EnergyIsFull())
			{
				ArenaEnergyManager.Instance.SetLastFillTimeToNow();
			}
			if (TutorialPanel.Instance.IsArenaSequence())
			{
				TutorialPanel.Instance.CloseMessage();
			}
			// Cleared so that the next OnShow rebuilds the display from storedOpponentData.
			foundOpponents = false;
			ArenaEnergyManager.Instance.ConsumeEnergy(1f);
			// opponent must be 0, 1 or 2; the AI gets that opponent's combos before the match
			// starts.
			AiCardController.Instance.SetComboList(storedOpponentData[opponent].combosDiscovered);
			KeychainPrefs.SetInt(DataKeys.DAILYREWARD_GAMEWASARENAGAME_KEY, 1);
			Main.Instance.StartArenaModeGame(storedOpponentData[opponent]);
			Hide();
		}
		else
		{
			DialogueDisplayPanel.Instance.ShowMessage("NEED MORE ENERJUICE", "YOU NEED ENERJUICE TO FIGHT IN THE FUNDERDOME. " + GetTimeUntilNextEnergyRecharge() + " UNTIL NEXT RECHARGE!", false);
		}
	}

	public bool HasEnergyForFight()
	{
		// GetEnergyTotal truncates, so 0.9 energy counts as 0 and blocks a fight.
		return GetEnergyTotal() >= 1;
	}

	public bool EnergyIsFull()
	{
		return GetEnergyTotal() >= GameConstants.arenaMaxEnergy;
	}

	public int GetEnergyTotal()
	{
		return (int)ArenaEnergyManager.Instance.CurrentEnergy;
	}

	/// <summary>
	/// Splits SecondsToFill into minutes and seconds. For example, 125 seconds gives 2.08 minutes,
	/// floored to 2, leaving 5 seconds; hours floor to 0 and leave minutes unchanged; the result is
	/// "2 Mins 5 Sec ". Minutes above 10 are then reduced in steps of 10, and zero parts are left
	/// out.
	/// </summary>
	private string GetTimeUntilNextEnergyRecharge()
	{
		float seconds = ArenaEnergyManager.Instance.SecondsToFill();
		float minutes = seconds / 60f;
		float hours = minutes / 60f;
		if (minutes > 0f)
		{
			minutes = Mathf.Floor(minutes);
			seconds -= minutes * 60f;
		}
		if (hours > 0f)
		{
			hours = Mathf.Floor(hours);
			minutes -= hours * 60f;
		}
		string timeLeft = string.Empty;
		while (minutes > 10f)
		{
			minutes -= 10f;
		}
		if (minutes > 0f)
		{
			timeLeft = timeLeft + (int)minutes + " Mins ";
		}
		if (seconds > 0f)
		{
			timeLeft = timeLeft + (int)seconds + " Sec ";
		}
		return timeLeft;
	}

	public void ShowEnergyExplanation()
	{
		if (!FetchTime.GetInstance().NtpAvailable())
		{
			DialogueDisplayPanel.Instance.ShowMessage("NO CONNECTION!", "YOU NEED A NETWORK CONNECTION TO BATTLE IN THE FUNDERDOME.", false);
		}
		else if (EnergyIsFull())
		{
			DialogueDisplayPanel.Instance.ShowMessage("ENERJUICE FULL!", "USE ENERJUICE TO BATTLE IN THE ARENA!", false);
		}
		else if (HasEnergyForFight())
		{
			DialogueDisplayPanel.Instance.ShowEnergyMessage(false, true);
		}
		else
		{
			DialogueDisplayPanel.Instance.ShowEnergyMessage(true, true);
		}
	}

	/// <summary>
	/// Refreshes the dialogue once per second while it reports isUpdating, and stops with the full
	/// text as soon as energy is full.
	/// </summary>
	private IEnumerator UpdateTime(bool energyIsEmpty)
	{
		while (DialogueDisplayPanel.Instance.isUpdating)
		{
			if (EnergyIsFull())
			{
				DialogueDisplayPanel.Instance.UpdateTitle("ENERJUICE FULL!");
				DialogueDisplayPanel.Instance.UpdateMessage("USE ENERJUICE TO BATTLE IN THE FUNDERDOME!");
				yield break;
			}
			DialogueDisplayPanel.Instance.UpdateTitle("YOU HAVE " + GetEnergyTotal() + " ENERJUICE");
			DialogueDisplayPanel.Instance.UpdateMessage("YOUR NEXT ENERJUICE WILL RECHARGE IN\n" + GetTimeUntilNextEnergyRecharge());
			yield return new WaitForSeconds(1f);
		}
	}

	public void SetNoInternetWarningActive()
	{
		// All five references must be set; if any one is null, none of the objects change.
		if (noInternetWarning != null && waitingOverlay != null && opponentDisplay != null && refreshSearchBtn != null && searchButton != null)
		{
			noInternetWarning.SetActive(true);
			waitingOverlay.SetActive(false);
			opponentDisplay.gameObject.SetActive(false);
			searchButton.SetActive(false);
			refreshSearchBtn.SetActive(false);
		}
	}

	public void SetReadyToFindOpponent()
	{
		if (noInternetWarning != null && waitingOverlay != null && opponentDisplay != null && refreshSearchBtn != null && searchButton != null)
		{
			noInternetWarning.SetActive(false);
			waitingOverlay.SetActive(false);
			opponentDisplay.gameObject.SetActive(false);
			refreshSearchBtn.SetActive(false);
			searchButton.SetActive(true);
		}
	}

	private void SetWaiting()
	{
		if (noInternetWarning != null && waitingOverlay != null && opponentDisplay != null && refreshSearchBtn != null && searchButton != null)
		{
			noInternetWarning.SetActive(false);
			waitingOverlay.SetActive(true);
			opponentDisplay.gameObject.SetActive(false);
			refreshSearchBtn.SetActive(false);
			searchButton.SetActive(false);
		}
	}

	public void ShowDailyRewards()
	{
		DailyRewardPanel.Instance.Show();
	}

	protected override void OnHide()
	{
	}
}
