/*
 * Global static switches for build options, cheats and preferences. Fields without an initializer
 * start as false, following C# defaults.
 */
using UnityEngine;

public class Flags {

	//Flags
	public static bool isLiteVersion;
	
	public static bool noIntro;
	public static bool noEpilogue;
	public static bool hasFacebookLocks;
	public static bool hasFacebookButton = true;
	public static bool clearCacheEveryTime;
	public static bool usesRateScreen = true;
	public static bool clearCacheWhenOpeningCredits;
	public static bool usesAssetBundles = true;
	public static bool resetRateDialog;
	
	/// <summary>
	/// This group of fields covers cheats and debug shortcuts.
	/// </summary>
	public static bool enableCheats;
	public static bool allLevelsUnlocked;
	public static bool noCoinLocks;
	public static bool hasAllCoins;
	public static bool has100Coins;
	public static bool has200Coins;
	public static bool has300Coins;
	public static bool powerSpeed;
	public static bool powerJump;
	public static bool powerFire;
	public static bool invulnerable;
	public static bool instantKills;
	public static bool traverseDoors;
	public static bool fly;
	public static bool completeLevelWithSpace;
	public static bool noSound;
	
	//Preferences
	public static bool publishAchievementLevelCoins = true;
	public static bool publishAchievementLevelCompleted = true;
	
}
