/// <summary>
/// Names of saved values, kept in one place so each writer and reader of a value agrees on it.
/// Several are KeychainPrefs keys read and written by GameController and EnergyManager. Changing a
/// constant's string leaves any value already stored under the old name unread, so a read falls
/// back to its default.
/// </summary>
public static class DataKeys
{
	//profile
	public const string USER_NAME_KEY = "UserName";
	public const string USER_AVATARID_KEY = "UserAvatarId";
	public const string USER_POWERTYPE_KEY = "UserPowerType";
	/// <summary>
	/// GameController adds one per Adventure win, starting from 0 when unset, and passes the new
	/// total to GameServicesManager.AdventureWins when that instance exists.
	/// </summary>
	public const string USER_WINSSINGLEPLAYER_KEY = "UserWinsSinglePlayer";
	/// <summary>
	/// Counted up the same way for each Arena win; the total goes to GameServicesManager.ArenaWins.
	/// </summary>
	public const string USER_WINSARENA_KEY = "UserWinsArena";
	/// <summary>
	/// Counted up for any Arena match end other than Quit, so losses and ties count as well as
	/// wins.
	/// </summary>
	public const string USER_ARENAGAMES_COMPLETED = "UserArenaGamesCompleted";
	public const string AVATARS_UNLOCKED_KEY = "AvatarsUnlocked";
	public const string AVATAR_TO_UNLOCK = "AvatarToUnlock";

	//single player progress (prefix + world [+ LEVELINFIX + level])
	public const string CURRENT_SINGLEPLAYER_WORLD = "CurrentSinglePlayerWorld";
	public const string CURRENT_SINGLEPLAYER_LEVEL = "CurrentSinglePlayerLevel";
	public const string SINGLEPLAYER_MAXLEVEL_WORLD = "SinglePlayerMaxLevel_World";
	public const string SINGLEPLAYER_STARS_APPEND_WORLD = "SinglePlayerStars_World";
	public const string LEVELINFIX = "_Level";
	public const string HAS_FOUGHT_IN_WORLD = "HasFoughtIn_World";
	public const string IS_SINGLEPLAYER_GAME = "IsSinglePlayerGame";
	public const string SINGLEPLAYER_OPPONENTNAME = "SinglePlayerOpponentName";
	public const string REWARD_KEY = "RandomCardReward";
	public const string MAXENERGY_KEY = "MaxEnergy";
	public const string ENERGY_KEY = "Energy";
	public const string ENERGY_FILLTIME_KEY = "EnergyLastFillTime";
	/// <summary>
	/// Arena energy count; when unset it reads as ArenaEnergyManager's MaxEnergy, that is, full.
	/// </summary>
	public const string ARENA_ENERGY_KEY = "ArenaEnergy";
	/// <summary>
	/// Last arena refill time as a round-trip "o" string; a missing or unparsable one reads as
	/// DateTime.MinValue, so the next Refill restores any missing energy at once.
	/// </summary>
	public const string ARENA_ENERGY_FILLTIME_KEY = "ArenaEnergyLastFillTime";

	//inventory and level (CURRENCY_KEY + CurrencyType name)
	public const string CURRENCY_KEY = "Currency_";
	public const string NO_ADS_KEY = "NoAds";
	public const string PLAYER_LEVEL_KEY = "PlayerLevel";
	public const string PLAYER_XP_KEY = "PlayerXP";

	//daily reward
	public const string DAILYREWARD_CURRENTREWARD_KEY = "DailyRewardCurrentReward";
	public const string DAILYREWARD_LASTTIMECOLLECTED_KEY = "DailyRewardLastTimeCollected";
	public const string DAILYREWARD_GAMEWASARENAGAME_KEY = "DailyRewardGameWasArenaGame";

	//cards
	public const string NEW_DECK_CARDS_KEY = "NewDeckCards";

	//options
	public const string OPTIONS_MUSIC_KEY = "OptionsMusic";
	public const string OPTIONS_SOUNDFX_KEY = "OptionsSoundFX";
	public const string OPTIONS_PUSHNOTES_KEY = "OptionsPushNotes";
	public const string OPTIONS_TUTORIAL_KEY = "OptionsTutorial";
	public const string AUTO_COMBO = "AutoCombo";
	public const string PREVIOUS_SMART_MESSAGE = "PreviousSmartMessage";
	public const string LANGUAGE = "Language";

	//tutorial
	public const string TUTORIAL_SEQUENCE_MAIN = "TutorialSequenceMain";
	public const string TUTORIAL_SEQUENCE_ARENA = "TutorialSequenceArena";
	public const string TUTORIAL_SEQUENCE_MATCH = "TutorialSequenceMatch";
	public const string TUTORIAL_SEQUENCE_STORE = "TutorialSequenceStore";
	public const string TUTORIAL_SEQUENCE_RESEARCH = "TutorialSequenceResearch";
	public const string TUTORIAL_SEQUENCE_UPGRADE = "TutorialSequenceUpgrade";
	public const string TUTORIAL_SEQUENCE_EDITOR = "TutorialSequenceEditor";
	public const string TUTORIAL_STARTED_KEY = "TutorialStarted";
	/// <summary>
	/// Set to 1 together with TUTORIAL_MATCH_FINISHED when a tutorial match ends at stage 2 and is
	/// not a replay.
	/// </summary>
	public const string TUTORIAL_FINISHED_KEY = "TutorialFinished";
	public const string TUTORIAL_CURRENT_STEP = "TutorialCurrentStep";
	public const string TUTORIAL_MATCH_STARTED = "TutorialMatchStarted";
	public const string TUTORIAL_MATCH_FINISHED = "TutorialMatchFinished";
	/// <summary>
	/// Stage 2 marks the practice match as the tutorial's last step: leaving it shows the
	/// tutorial's last message, while any other stage resumes the main sequence.
	/// </summary>
	public const string TUTORIAL_MATCH_STAGE = "TutorialMatchStage";
	public const string TUTORIAL_CARD = "TutorialCard";
	public const string TUTORIAL_TYPE_CHOSEN_KEY = "TutorialTypeChosen";
	public const string TUTORIAL_DECK_CHOSEN_KEY = "TutorialDeckChosen";
	public const string TUTORIAL_RESEARCHING = "TutorialResearching";
	public const string TUTORIAL_EDITED = "TutorialEdited";
	public const string TUTORIAL_UPGRADED = "TutorialUpgraded";
	public const string TUTORIAL_BOLT_AWARDED = "TutorialBoltAwarded";
}
