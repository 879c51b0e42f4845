/*
 * Each test gets its own temporary folder of bundle files, with the bundle base URL pointed at it,
 * plus builders for the empty scene and the download scene. Dispose puts the URL back, clears the
 * static bundles DownloadManager keeps, deletes the folder and then resets the engine. The tests
 * take the download scene through success, a retry and giving up, and check how the empty scene
 * routes a stage to its pack. They also spawn a stage from a pack or from resources, and drive the
 * world map's locks, coin totals and buttons.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1, 2, 3 and 8: downloads, level routing, stage spawn and the world map.</summary>
public class MapTests : MenuScene
{
	/// <summary>
	/// A new GUID for each test instance keeps the folders of separate tests apart.
	/// </summary>
	readonly string folder = Path.Combine(Path.GetTempPath(), "white-bundles-" + System.Guid.NewGuid().ToString("N"));
	/// <summary>
	/// Field initializers run before any constructor body, so this holds the URL from before the
	/// constructor overwrites it.
	/// </summary>
	readonly string savedUrl = Constants.assetBundlesBaseUrl;

	public MapTests()
	{
		Directory.CreateDirectory(folder);
		Constants.assetBundlesBaseUrl = "file://" + folder;
		foreach (string scene in new[] { "nivel-01-02-empty", "nivel-02-03-empty" })
			Engine.RegisterScene(scene, () => { });
		Engine.RegisterScene(Constants.LEVEL_EMPTY, () => Stage.Camera("Main Camera", null).AddComponent<EscenaVacia>());
		Engine.RegisterScene(Constants.LEVEL_DOWNLOAD, BuildDownload);
	}

	public override void Dispose()
	{
		Constants.assetBundlesBaseUrl = savedUrl;
		DownloadManager.musicBundle = DownloadManager.world1Bundle = DownloadManager.world2Bundle = DownloadManager.world3Bundle = null;
		Directory.Delete(folder, true);
		base.Dispose();
	}

	/// <summary>
	/// One asset name per line, the layout that WWW here turns into an AssetBundle.
	/// </summary>
	void Bundle(string name, params string[] assets) { File.WriteAllLines(Path.Combine(folder, name), assets); }


	static void BuildDownload()
	{
		Stage.Camera("Main Camera", null);
		GameObject go = new GameObject("DownloadManager");
		DownloadManager dm = go.AddComponent<DownloadManager>();
		dm.message1 = Stage.Child(go, "Message1").AddComponent<TextMesh>();
		dm.message2 = Stage.Child(go, "Message2").AddComponent<TextMesh>();
		dm.white = Plain(go, "White").transform;
		dm.whiteError = Plain(go, "WhiteError").transform;
		dm.fondo = Plain(go, "Fondo").transform;
		dm.textTitle = Texts("Downloading");
		dm.textTitleError = Texts("Download failed");
		dm.textConnection = Texts("Connecting");
		dm.textProgress = Texts("{0:0}%");
		dm.textRetry = Texts("Retry in {0:0}");
		dm.textNoRetryLeft = Texts("No retries left");
		// Waits of one second keep the retry and give-up timings short enough for the Run calls
		// below.
		dm.retrySecs = 1;
		dm.noRetrySecs = 1;
	}

	static string Message(int i)
	{
		DownloadManager dm = GameObject.Find("DownloadManager").GetComponent<DownloadManager>();
		return (i == 1 ? dm.message1 : dm.message2).text;
	}

	[Fact]
	public void DownloadsFetchPacksRetryAndFailOver()
	{
		Bundle(Constants.musicAssetBundle, "Menu", "nivel-01");
		Bundle(Constants.world1AssetBundle, "nivel-01-01", "nivel-01-02");
		Application.LoadLevel(Constants.LEVEL_DOWNLOAD);
		// WWW here reports done only once the frame count is more than one past its start frame,
		// so the screen shows the connecting text for a few steps before it shows 100%.
		Engine.Step(Frame);
		Engine.Step(Frame);
		Engine.Step(Frame);
		Assert.Equal("Downloading", Message(1));
		Assert.Equal("Connecting", Message(2));
		Engine.Step(Frame);
		Assert.Equal("100%", Message(2));
		Run(0.1f);
		Assert.NotNull(DownloadManager.musicBundle);
		Assert.Equal(1, PlayerPrefs.GetInt("CachedComplete" + Constants.musicAssetBundle));
		// Caching keys a download by its URL and version together, so this checks the exact
		// version the download used.
		Assert.True(Caching.IsVersionCached(Constants.assetBundlesBaseUrl + "/" + Constants.musicAssetBundle, 201));
		Assert.Equal(Constants.LEVEL_MAINMENU, Application.loadedLevelName);

		Constants.nivelACargar = "nivel-01-02";
		Application.LoadLevel(Constants.LEVEL_EMPTY);
		Run(0.3f);
		Assert.NotNull(DownloadManager.world1Bundle);
		Assert.Equal("nivel-01-02-empty", Application.loadedLevelName);

		Constants.nivelACargar = "nivel-02-03";
		Application.LoadLevel(Constants.LEVEL_EMPTY);
		// No world 2 file was written, so this download fails and the download scene takes over
		// with its error texts.
		Run(0.2f);
		Assert.Equal(Constants.LEVEL_DOWNLOAD, Application.loadedLevelName);
		Assert.Equal("Download failed", Message(1));
		Assert.StartsWith("Retry in", Message(2));
		// With one retry allowed and one-second waits, 1.2 s is enough for the retry to fail too,
		// which leaves no retries.
		Run(1.2f);
		Assert.Equal(202, PlayerPrefs.GetInt("CachedVersion" + Constants.world2AssetBundle));
		Assert.Equal("No retries left", Message(2));
		Run(1.5f);
		Assert.Equal(Constants.LEVEL_MAP, Application.loadedLevelName);
		Assert.Null(DownloadManager.world2Bundle);
	}

	[Fact]
	public void TheEmptySceneRoutesStagesThroughTheirPacks()
	{
		Constants.nivelACargar = "nivel-02-03";
		Application.LoadLevel(Constants.LEVEL_EMPTY);
		// This is registered after LoadLevel but before the route runs, so the download scene is
		// empty and DownloadManager's static settings stay as the route set them.
		Engine.RegisterScene(Constants.LEVEL_DOWNLOAD, () => { });
		Run(0.1f);
		Assert.Equal(Constants.world2AssetBundle, DownloadManager.bundleToLoad);
		Assert.Equal("nivel-02-03-empty", DownloadManager.sceneToGoSuccess);
		Assert.Equal(Constants.LEVEL_MAP, DownloadManager.sceneToGoError);
		Assert.Equal(1, DownloadManager.retryLimit);
		Assert.True(DownloadManager.useEmptyScene);
		Assert.Equal(Constants.LEVEL_DOWNLOAD, Application.loadedLevelName);

		Bundle(Constants.world2AssetBundle, "nivel-02-03");
		WWW www = WWW.LoadFromCacheOrDownload(Constants.assetBundlesBaseUrl + "/" + Constants.world2AssetBundle, 1);
		// Two frames is how long WWW here takes to finish, so assetBundle is ready on the next
		// line.
		Run(2 * Frame);
		DownloadManager.world2Bundle = www.assetBundle;
		Constants.nivelACargar = "nivel-02-03";
		Application.LoadLevel(Constants.LEVEL_EMPTY);
		Run(0.1f);
		Assert.Equal("nivel-02-03-empty", Application.loadedLevelName);
		// The map needs no pack, so the empty scene loads it directly.
		Constants.nivelACargar = Constants.LEVEL_MAP;
		Application.LoadLevel(Constants.LEVEL_EMPTY);
		Run(0.1f);
		Assert.Equal(Constants.LEVEL_MAP, Application.loadedLevelName);
	}

	[Fact]
	public void TheStageSpawnsFromItsPackElseFromResources()
	{
		GameObject fromResources = new GameObject("resources");
		Engine.RegisterAsset("levels/prefabs/nivel-01-02", fromResources);
		new GameObject("Spawn").AddComponent<InstantiateLevel>().level = 2;
		Run(0.1f);
		// With no world 1 bundle set, the spawner falls back to the registered resource and
		// removes its own Spawn object.
		Assert.True(Logged("Instantiate from resources"));
		Assert.NotNull(GameObject.Find("LevelRoot"));
		Assert.Null(GameObject.Find("Spawn"));

		Bundle(Constants.world1AssetBundle, "nivel-01-02");
		WWW www = WWW.LoadFromCacheOrDownload(Constants.assetBundlesBaseUrl + "/" + Constants.world1AssetBundle, 1);
		Run(2 * Frame);
		DownloadManager.world1Bundle = www.assetBundle;
		new GameObject("Spawn").AddComponent<InstantiateLevel>().level = 2;
		Run(0.1f);
		Assert.True(Logged("Instantiating from bundle"));
	}


	[Fact]
	public void TheMapShowsLocksCoinsAndLoadsOpenStages()
	{
		GameState.SetStageLock(1, 2, Enums.StageLock.Unlocked);
		GameState.SetStageLock(1, 5, Enums.StageLock.Unlocked);
		// Twelve coins in 1-1 and one in 1-2 give the labels checked below: 12, 01 and the total
		// 013.
		for (int c = 1; c <= 12; c++) GameState.CoinCollected(1, 1, c);
		GameState.CoinCollected(1, 2, 1);
		GameState.SetCurrentStage(1, 2);
		PlayerPrefs.SetInt("canShowRateScreen", 1);
		Engine.RegisterScene(Constants.LEVEL_DOWNLOAD, () => { });
		GameObject rate = new GameObject("xRateApp");
		RateApp ra = rate.AddComponent<RateApp>();
		ra.title = ra.message = ra.rateButton = ra.remindMeButton = ra.cancelButton = Texts("rate");
		BuildMap();
		Run(1);
		// Icon returns the first icon, in child order, whose renderer is enabled.
		Assert.Equal("Unlocked", Icon(1, 1));
		Assert.Equal("Unlocked", Icon(1, 2));
		Assert.Equal("Locked", Icon(1, 3));
		Assert.Equal("Coins1", Icon(1, 5));
		Assert.Equal("mosca-current", GameObject.Find("BotonNivel-1-2").GetComponent<Boton>().texture1.name);
		Assert.Contains(GUI.drawn, d => d.text == "12");
		Assert.Contains(GUI.drawn, d => d.text == "01");
		Assert.Contains(GUI.drawn, d => d.text == "013");
		Assert.True(Logged("RateMe.askToRate com.Zalsania.white2 | rate"));

		Press("Next");
		Run(0.5f);
		Press("Next");
		Run(0.5f);
		// The third Next wraps from world 3 back to world 1, so Previous then plays the world 1 to
		// 3 animation.
		Press("Next");
		Run(0.5f);
		Press("Previous");
		Engine.Step(Frame);
		Assert.True(GameObject.Find("MenuMap").animation.IsPlaying("menu-map-world-1-to-3"));
		Run(0.5f);
		Press("Next");
		Run(0.5f);

		Press("BotonNivel-1-3");
		Run(0.5f);
		Assert.Equal("", Application.loadedLevelName);
		Press("BotonNivel-1-5");
		Run(0.5f);
		Assert.True(Logged("Needs more coins True"));
		// While the not-enough-coins popup shows, the total label is not drawn, and confirming the
		// popup brings it back.
		Assert.DoesNotContain(GUI.drawn, d => d.text == "013");
		Press("NoCoinsYes");
		Run(0.5f);
		Assert.Contains(GUI.drawn, d => d.text == "013");
		Press("Exit");
		Run(0.5f);
		Press("ConfirmNo");
		Run(0.5f);
		Assert.Equal("", Application.loadedLevelName);

		Press("BotonNivel-1-2");
		Run(0.5f);
		Assert.True(Logged("Loading level nivel-01-02"));
		Assert.True(Logged("PASA POR ESCENA VACIA"));
		Assert.Equal("nivel-01-02-empty", DownloadManager.sceneToGoSuccess);
		// Musica is gone once a stage loads, while exiting to the main menu leaves it in place.
		Assert.Null(GameObject.Find("Musica"));
	}

	[Fact]
	public void ExitConfirmedGoesToTheMainMenu()
	{
		BuildMap();
		Run(1);
		Press("Exit");
		Run(0.5f);
		Press("ConfirmYes");
		Run(1);
		Assert.Equal(Constants.LEVEL_MAINMENU, Application.loadedLevelName);
		Assert.True(GameObject.Find("Musica"));
	}
}
