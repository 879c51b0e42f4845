/*
 * Holds process-wide settings as public static fields: scene names, physics and input tuning,
 * layer numbers, coin thresholds, asset bundle and download locations, app ids and font width
 * limits. None of the fields is readonly, so any code can reassign them at runtime.
 */
using System;
using UnityEngine;

public class Constants {

	
	/// <summary>
	/// Static fields keep their values across scene loads, so these two can carry a level choice
	/// and a just-completed flag from one scene to the next.
	/// </summary>
	public static string nivelACargar;
	public static bool nivelRecienCompletado;
	 
	//String de version
	public static string VersionString = "white 15";

	//Constantes de niveles
	public static string LEVEL_MAINMENU = "menu-main";
	public static string LEVEL_MAP = "menu-map";
	public static string LEVEL_EPILOGUE = "menu-epilogo";
	public static string LEVEL_INTRO = "menu-intro";
	public static string LEVEL_EMPTY = "vacio";
	public static string LEVEL_DOWNLOAD = "download";
	/// <summary>
	/// Holds 25 scene names in world-stage order, from 01-01 to 05-05. An entry's index is (world -
	/// 1) * 5 + (stage - 1); for example, world 2 stage 3 gives index 7, which is "nivel-02-03".
	/// </summary>
	public static string[] LEVEL_NAMES = new string[] {
			"nivel-01-01", "nivel-01-02", "nivel-01-03", "nivel-01-04",
			"nivel-01-05", "nivel-02-01", "nivel-02-02", "nivel-02-03",
			"nivel-02-04", "nivel-02-05", "nivel-03-01", "nivel-03-02",
			"nivel-03-03", "nivel-03-04", "nivel-03-05", "nivel-04-01",
			"nivel-04-02", "nivel-04-03", "nivel-04-04", "nivel-04-05",
			"nivel-05-01", "nivel-05-02", "nivel-05-03", "nivel-05-04", "nivel-05-05" };
	
	/// <summary>
	/// Parallel to LEVEL_NAMES: the same index gives the same world and stage with an "-empty"
	/// suffix.
	/// </summary>
	public static string[] BUNDLED_LEVEL_NAMES = new string[] {
			"nivel-01-01-empty", "nivel-01-02-empty", "nivel-01-03-empty", "nivel-01-04-empty",
			"nivel-01-05-empty", "nivel-02-01-empty", "nivel-02-02-empty", "nivel-02-03-empty",
			"nivel-02-04-empty", "nivel-02-05-empty", "nivel-03-01-empty", "nivel-03-02-empty",
			"nivel-03-03-empty", "nivel-03-04-empty", "nivel-03-05-empty", "nivel-04-01-empty",
			"nivel-04-02-empty", "nivel-04-03-empty", "nivel-04-04-empty", "nivel-04-05-empty",
			"nivel-05-01-empty", "nivel-05-02-empty", "nivel-05-03-empty", "nivel-05-04-empty", "nivel-05-05-empty" };
	
	//Economia
	public static float PIXEL_SIZE = 0.008f;
	/// <summary>
	/// The value is negative, so it points along -y in Unity's y-up world.
	/// </summary>
	public static float Gravity = -25;
	public static float ContactSpeed = -1;
	public static float NoGroundCheckTime = 0.01f;
	public static float joystickDeadzone = 0.4f;
	public static float TriggerSpeed = 0.001f;
	/// <summary>
	/// Unity layer indices must be in the range 0 to 31.
	/// </summary>
	public static int LayerPlayer = 8;
	public static int LayerSwitches = 14;
	public static int LayerScreen = 15;
	public static int LayerMovingPlatforms = 16;
	/// <summary>
	/// With these values, 3 worlds × 5 stages × 20 coins allows at most 300 coins, so all three
	/// thresholds below can be reached.
	/// </summary>
	public static int StagesPerWorld = 5;
	public static int Worlds = 3;
	public static int CoinsPerStage = 20;
	/// <summary>
	/// The three thresholds rise in order: 70, then 160, then 250.
	/// </summary>
	public static int CoinsNeeded1 = 70;
	public static int CoinsNeeded2 = 160;
	public static int CoinsNeeded3 = 250;
	
	//Profundidad
	public static float ZOFFSET_UNIT_SIZE = 0.1f;
	
	//Layers
	public static int LayerMoveCamera = 17;
	public static int LayerSolidPlatforms = 18;
	public static int LayerOneWayPlatforms = 19;
	/// <summary>
	/// LayerBoxes has the same value as LayerScreen (15), and LayerWhite has the same value as
	/// LayerPlayer (8), so each pair names the same Unity layer.
	/// </summary>
	public static int LayerBoxes = 15;
	public static int LayerWhite = 8;
	
	//iphoneHUDShift 0 indicates iphone 4, 1 indicates old devices
	public static float iPhoneHUDShift = 0.5f;
	 
	
	//UI de niveles
	public static string FacebookManagerName = "xFacebookManager";
	
	//Links externos
	public static string landingPageUrl = "http://studio.example/white";
	public static string FWIBaseURL = "http://studio.example/white/_fwi";
	public static string buyUrl = "https://play.google.com/store/apps/details?id=com.Zalsania.white2";
	
	//Niveles del lite
	public static int liteVersionMaxWorld = 1;
	/// <summary>
	/// Together with liteVersionMaxWorld, this caps the lite build at world 1, stage 4.
	/// </summary>
	public static int liteVersionMaxStage = 4;
	
	//assetBundles generales
	public static string musicAssetBundle = "music.unity3d";
	
	//assetBundles por mundo
    public static string world1AssetBundle = "world1.unity3d";
    /// <summary>
    /// There is one bundle per world, named worldN.unity3d.
    /// </summary>
    public static string world2AssetBundle = "world2.unity3d";
    public static string world3AssetBundle = "world3.unity3d";
	
	//OBBs
	public static string obbAssetBundleName = "audioresources.unity3d";
    public static string obbUrl = "http://www.studio.example/white/android/main.3.com.Zalsania.whiteAndroid.obb";
    public static int obbCacheNumber = 8;
	
	//URLs de campaña
	public static string assetBundlesBaseUrl = "http://www.studio.example/white/_assetbundles/android";
	
	//Constantes de aplicación
	public static string appId = "com.Zalsania.white2";
	public static string appIdLite = "com.Zalsania.whiteLITE2";
	
	//Limites de ancho de pantalla para la fuente secundaria
	public static int useSmallFontIfWidthBelow = 700;
	/// <summary>
	/// These are screen widths in pixels. A width below 700 selects the small font and a width over
	/// 5000 selects the big one; a width such as 1280 falls between the two limits and meets
	/// neither condition.
	/// </summary>
	public static int useBigFontIfWidthOver = 5000;
}
