/*
 * Central table of tuning values, resource paths and labels, read as static members. Most are
 * static fields that code may reassign at runtime, while those marked const are fixed. Several
 * arrays are parallel to each other or sized to match other values, so editing one usually means
 * editing its partners.
 */
using System;
using UnityEngine;

public static class GameConstants
{
	public static bool VERBOSE_DEBUGGING = true;

	//store patforms/////////////////
	public static bool GOOGLE_STORE_IS_SANDBOXED = false;//MUST SET TO FALSE WHEN GOING LIVE WITH THE BUILD!
	public static string googlePublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	//end store platforms/////////////


	public static int maxCardLevel = 5;//change this to change the amount of times a card can be upgraded. NOTE: this will destroy the game for number
	public static int baseCardLevel = 1;
	/// <summary>
	/// Four entries, the same count as the rarities Common, Uncommon, Rare and Epic handled in
	/// LevelRewardDisplay.
	/// </summary>
	public static int[] rarityStatIncrementVals = new int[]{1,2,3,4};//this is the sum of rarity level mod

#region DeckEditor Settings
	public static int funderdomeOpponentRefreshCost = 20;

	/// <summary>
	/// Paired with minDeckSize, so keep maxDeckSize at or above it.
	/// </summary>
	public static int maxDeckSize = 100;
	public static int minDeckSize = 25;
	public static int maxOfSingleCardInDeck = 3;
	/// <summary>
	/// Being const, this value cannot be reassigned at runtime, unlike the static fields around it.
	/// </summary>
	public const int deckVersion = 1; //update this when new cards are added so that all users get new decks
#endregion
	
#region HUD Settings
	/// <summary>
	/// Plain white at full opacity, since Color's three-argument constructor sets alpha to 1.
	/// </summary>
	public static Color noComboPowerColor = new Color(1.0f, 1.0f, 1.0f);

	/// <summary>
	/// comboPowerColors, comboPowerNames and comboSpriteNames are parallel arrays: index 0 is the
	/// magenta sprite and EXTRA DAMAGE, 1 the yellow sprite and FAB SHIELD, and 2 the cyan sprite
	/// and POWER BOOST, so reorder all three together. Channels are written as 0 to 255 values
	/// divided by 255 because Color takes 0 to 1. PlayerInformationDisplay uses index 1 to tint the
	/// HP bar when healing.
	/// </summary>
	public static Color[] comboPowerColors = new Color[] {
		new Color(224f/255f, 34f/255f, 161f/255f),
		new Color(203f/255f, 227f/255f, 56f/255f),
		new Color(81f/255f, 208f/255f, 231f/255f)
	};
	
	public static string[] comboPowerNames = new string[] {
		"EXTRA DAMAGE",
		"FAB SHIELD",
		"POWER BOOST"
	};

	/// <summary>
	/// PlayerInformationDisplay writes these same sprite names as literals for each activator type,
	/// so a rename here must be repeated there.
	/// </summary>
	public static string[] comboSpriteNames = new string[] {
		"Magenta-Energy-Symbol",
		"Yellow-Energy-Symbol",
		"Cyan-Energy-Symbol"
	};
	
	public static int maxCardsInHand = 5;
	public static int maxComboPoints = 5;
#endregion
	
#region End Game Settings
	public static float fireworksSoundDelay = .7f;
#endregion
	
#region General Game Settings
	/// <summary>
	/// Three time scales in descending order: 4x, 2.5x and the normal 1x.
	/// </summary>
	public static float superSpeedTimeScale = 4.0f;
	public static float medSpeedTimeScale = 2.5f;
	public static float baseSpeedTimeScale = 1.0f;
	/// <summary>
	/// Pack odds are fractions: 0.25 is 25 percent, 0.05 is 5 percent and 0.0025 is a quarter of
	/// one percent.
	/// </summary>
	public static float randomPackUncommonChance = 0.25f;
	public static float randomPackRareChance = 0.05f;
	public static float randomPackEpicChance = .0025f;
	public const int AIHandicap = -1; 
	
	/// <summary>
	/// Each of these six tables has five entries, the same as maxCardLevel, and every upgrade table
	/// ends in 0.
	/// </summary>
	public static int[] bronzeUpgradeCosts = new int[]{5,10,15,25,0};
	public static int[] silverUpgradeCosts = new int[]{10,15,25,30,0};
	public static int[] goldUpgradeCosts = new int[]{15,25,30,35,0};
	
	public static int[] bronzeSalvageCosts = new int[]{2,2,8,15,30};
	public static int[] silverSalvageCosts = new int[]{5,5,13,25,45};
	public static int[] goldSalvageCosts = new int[]{10,10,20,35,60};
#endregion
	
#region GUI Bar Settings
	/// <summary>
	/// PlayerInformationDisplay uses this as slider fraction per second, so a drop from 1.0 to 0.8
	/// takes 0.2 / 0.75, about 0.27 seconds.
	/// </summary>
	public const float hpBarTweenSpeed = .75f;
	public const float expBarTweenSpeed = .75f;
	public const float currencyTweenSpeed = 20.0f;
#endregion
	
#region Player UI Constants
	public const string MainUserCollectionName = "PlayerCollection";
	public static string MainUserDeckName = "BaseUserDeck";
	public const string defaultPlayerName = "FRIEND BOT";
	public const string defaultPlayerAvatar = "HotBot";
	/// <summary>
	/// This is a Resources.Load prefix. PlayerInformationDisplay appends the texture id and
	/// "_head", so "HotBot" becomes "Art/Characters/HotBot_head".
	/// </summary>
	public const string playerAvatarStoragePath = "Art/Characters/";
	public const string powerIconStoragePath = "Art/Textures/Icons/";
	public static string ArenaTutorialOpponentName = "9-IRON";
#endregion

#region Rewards and Loses
	public const int baseArenaModeCoinReward = 25;
	public const int baseArenaModeExpReward = 0;
	public const int baseLoseConsolationCoins = 5;
	public const int baseLoseConsolationExp = 25;
	public const string coinRewardLabel = "GOLD";
	public const string expRewardLabel = "EXP";
	public const string boltRewardLabel = "BOLT";
	/// <summary>
	/// Default for PlayerData.baseHP, which PlayerInformationDisplay divides by to get HP bar
	/// fractions, so keep it above zero.
	/// </summary>
	public const int baseUserHPVal = 30;
#endregion


#region Resource Managment
	/// <summary>
	/// GamePlatform.app_platform starts as PLATFORM_GOOGLE.
	/// </summary>
	public const string PLATFORM_GOOGLE = "Google";
	public const string PLATFORM_AMAZON = "Amazon";
	public const string PLATFORM_IOS_FREE = "IOSFree";
	public const string PLATFORM_IOS_PAYED = "IOSPayed";

	/// <summary>
	/// One to four spaces each appear as a separate entry alongside the prompt text.
	/// </summary>
	public static string[] illegalNames = new string[] {
		"",
		" ",
		"  ",
		"   ",
		"    ",
		"ENTER NAME"
	};
#endregion
	
#region Sounds & Music Paths
	public static string introVideoName = "Intro Animation";
	/// <summary>
	/// Volume factors where 1.0 is full; music starts at 0.3.
	/// </summary>
	public static float guiSoundVolume = 1.0f;	
	public static float soundVolume = 1.0f;
	public static float musicVolume = 0.3f;
	
	/// <summary>
	/// Several paths are shared. cardPackOpenSoundPath and shieldTingPath both name wrapper_01, and
	/// combo_up, combo_lost, choir_ahh and impact_heavy1 each back more than one field.
	/// </summary>
	public static string cardPackOpenSoundPath = "Sound/wrapper_01";
	public static string mainMenuSoundPath = "Sound/aha_01";
	public static string matchStartSoundPath = "Sound/ooh_LaLa";
	public static string choirSoundPath = "Sound/choir_ahh";
	public static string dissapointedSoundPath = "Sound/aww_01";
	public static string cheerSoundPath = "Sound/hooray";
	public static string kissSoundPath = "Sound/kiss_01";
	public static string levelUpSoundPath = "Sound/levelUp";
	public static string warpSoundPath = "Sound/warp_01";
	
	public static string hitSoundPath = "Sound/rock_hit_bear1";
	public static string hitHeavySoundPath = "Sound/impact_heavy1";
	public static string attackKissSoundPath = "Sound/plunger_hit1";
	public static string fireworksSoundPath = "Sound/fireworks_01";
	public static string vsScreenSoundPath = "Sound/vs_intro";
	public static string elecSoundPath = "Sound/electric_fence_arc1";
	public static string elec2SoundPath = "Sound/electric_fence_arc2";
	
	public static string mainMenuMusicPath = "Music/menu_loop";
	public static string inGameMusicPath = "Music/battle_loop_01";
	public static string defeatMusicPath = "Music/defeat_loop";
	/// <summary>
	/// These two loops point into Sound/ rather than Music/.
	/// </summary>
	public static string spaceMusicPath = "Sound/space_loop";
	public static string whiteNoiseMusicPath = "Sound/whiteNoise_loop";
	
	//other shiet
	public static string shieldTingPath = "Sound/wrapper_01";
	public static string shieldExplodePath = "Sound/shield_explode";
	public static string laser1Path = "Sound/laser_01";
	public static string laser2Path = "Sound/laser_02";
	public static string laser3Path = "Sound/laser_03";
	public static string fireEffectPath = "Sound/fire_effect";
	public static string boostEffectPath = "Sound/boost_effect";
	public static string healEffectPath = "Sound/heal_effect";
	public static string comboUpPath = "Sound/combo_up";
	public static string comboLostPath = "Sound/combo_lost";
	public static string activatorSlidePath = "Sound/combo_up";
	public static string expBarFillPath = "Sound/exp_gain";
	public static string robotLostPath = "Sound/combo_lost";
	public static string activatorCardLand = "Sound/choir_ahh";
	/// <summary>
	/// Three impact clips, the first of which is also hitHeavySoundPath.
	/// </summary>
	public static string[] cardLandSounds = new string[]{"Sound/impact_heavy1","Sound/impact_heavy2","Sound/impact_heavy3"};
	public static string cardFlipPath = "Sound/card_flip";
	public static string uiButtonTap = "Sound/ui_tap";
	public static string shipCloseSoundPath = "Sound/ship_close";
	public static string shipOpenSoundPath = "Sound/ship_open";
	
	public static string transformSoundPath = "Sound/transform";
	public static string transformDownSoundPath = "Sound/transform_down";
	public static string salvageSoundPath = "Sound/salvage_01";
	public static string alienSoundPath = "Sound/alien_saucer";
	public static string upgradeSoundPath = "Sound/card_upgrade";
	public static string coinsSoundPath = "Sound/coins_01";
	
	public static string checkSoundPath = "Sound/beep_01";
	public static string xSoundPath = "Sound/beep_02";
	public static string oohSoundPath = "Sound/ooh_01";
	public static string alertSoundPath = "Sound/alert_01";
	public static string oohExtendedSoundPath = "Sound/ooh_extended";
#endregion
	
#region Single player Assets
	
	/// <summary>
	/// 15 avatar ids, three fewer than the 18 entries of singlePlayerOpponentNames.
	/// </summary>
	public static string[] singlePlayerOpponentAvatars = new string[] {
		"BuildBot",//cookie cutter
		"CoolBot",//shake sauce
		"LoveBot",//romance
		"ScienceBot",//cookie cutter
		"ArtBot",//painter
		"CookBot",//cook
		"PartyBot",//combo
		"DanceBot",//equalizer
		"TVBot",//tween
		"MusicBot",//execute
		"PartyBotB",//donator
		"FamilyBot",//wise man
		"FaithBot",//transformer/agent 7
		"CoolBotB",//shake
		"SportBot"	//accumulator/accumulator
	};
	
	public static string[] singlePlayerOpponentNames = new string[]{
		"",
		"",
		"",
		"HARD BODY",
		"PUMP JUMP",
		"LONG WEIGHT",
		"SCREW WELL",
		"PAINTED NAIL",
		"SERVING WRENCH",
		"SHOW STOPPER",
		"COUNT CHOREO",
		"SPOTLIGHT",
		"SWEET TRACK",
		"BACK BEAT",
		"SURROUND",
		"HIPPOCHROME",
		"LONG YARD",
		"TOUCHDOWN"
	};
	public const int numberOfSinglePlayerWorlds = 5;
	
#endregion
	
#region Avatar Menu Settings //5 avatars are added per sector
	public static int startingNumberOfAvatars = 3;
	/// <summary>
	/// 18 characters of 1 or 0. The three leading 1s match startingNumberOfAvatars of 3, and the
	/// length equals 3 plus the 15 singlePlayerOpponentAvatars.
	/// </summary>
	public static string defaultAvatarsUnlockedString = "111000000000000000";
#endregion
	
#region Energy Constants
	/// <summary>
	/// Four rising values, the same count as rarityStatIncrementVals, but stored as doubles unlike
	/// the int tables.
	/// </summary>
	public static double[] rarityResearchOffsets = new double[]{
		1.0,
		6.0,
		24.0,
		48.0
	};

	public static int energyRefillCost = 8;
	/// <summary>
	/// Refill intervals are written as minutes times 60: 300 seconds here and 600 for the arena.
	/// </summary>
	public static float energyRefillRate = (60*5);//seconds
	public static int energyStartingValue = 10;

	public static int arenaEnergyRefillCost = 5;
	public static float arenaEnergyRefillRate = (60*10);//seconds
	public static int arenaMaxEnergy = 5;
#endregion
	public static int arenaUnlockLevel = 5;
	public static int upgradeUnlockLevel = 3;
	
	//Store progression
	public const string levelUpRewardsName = "LevelUpRewards";
	//end store
	
#region GRID Square Colors
	public static string arenaBackgroundTexID = "Arena_Background";
	/// <summary>
	/// Adventure and tutorial use the same background id.
	/// </summary>
	public static string adventureBackgroundTexID = "MainBattle_Background";
	public static string tutorialBackgroundTexID = "MainBattle_Background";
#endregion
}
