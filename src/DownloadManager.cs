/*
 * Loads up to four asset bundles, one after another, through Unity's cache, shows connection,
 * progress and retry text, and then loads the next scene. The public statics are its input and
 * output: bundleToLoad to bundleToLoad4 name the bundles, the scene and retry fields say where to
 * go, and loaded bundles end up in musicBundle or a world bundle for other scenes. Update runs a
 * small state machine whose transitions fire their side effects once. The LoadAssetBundle
 * coroutine reports back through the assetBundleLoaded and error fields, and PlayerPrefs holds a
 * version and complete flag per bundle.
 */
using UnityEngine;
using System.Collections;
using System;

public class DownloadManager : MonoBehaviour {

	MeshCollider dummy;
	SphereCollider dummy2;

	/// <summary>
	/// These stay loaded across scenes until a later request names the same bundle and releases
	/// them.
	/// </summary>
	public static AssetBundle musicBundle;
	public static AssetBundle world1Bundle;
	public static AssetBundle world2Bundle;
	public static AssetBundle world3Bundle;
	/// <summary>
	/// These can be set before this scene starts; the first Start in a session fills them itself. A
	/// retryLimit of 0 means unlimited retries, and empty slots 2 to 4 are skipped.
	/// </summary>
	public static string bundleToLoad;
	public static string bundleToLoad2;
	public static string bundleToLoad3;
	public static string bundleToLoad4;
	public static string sceneToGoSuccess;
	public static int retryLimit;
	public static string sceneToGoError;
	public static bool useEmptyScene;

	string sceneToGo;
	/// <summary>
	/// initial is only the starting value, so the first Update always sees a change to
	/// loadAssetBundle.
	/// </summary>
	public enum State {
		initial,
		loadAssetBundle,
		gotoLevel,
		error
	}
	State state;
	State nextState;
	AssetBundle assetBundle;
	AssetBundle assetBundle2;
	AssetBundle assetBundle3;
	AssetBundle assetBundle4;
	/// <summary>
	/// One-frame signals from the coroutine that Update reads and then clears at its end.
	/// </summary>
	bool assetBundleLoaded;
	bool error;

	WWW www;
	public TextMesh message1;
	public TextMesh message2;
	public string[] textTitle;
	public string[] textTitleError;
	public string[] textConnection;
	public string[] textRetry;
	public string[] textNoRetryLeft;
	public string[] textProgress;

	/// <summary>
	/// Countdown lengths in seconds for the retry and give-up messages; both timers restart each
	/// time the error state is entered.
	/// </summary>
	public int retrySecs = 10;
	public int noRetrySecs = 3;
	float retryTimer;
	float noRetryTimer;
	int retryCount;

	public Transform white;
	public Transform whiteError;

	public Transform fondo;
	public float fondoSpeed = 1f;
	bool fondoScroll = true;

	/// <summary>
	/// Seconds during which the camera shows plain white with the child objects hidden, before the
	/// saved look returns.
	/// </summary>
	public float blankScreenLimit = 3f;
	float blankScreenTimer;
	Color savedBackground;
	bool blankScreenVisible;

	/// <summary>
	/// firstDownload is static, so only the first Start of the session fills the default request.
	/// baseCacheVersion is the version used for a bundle that has no saved record.
	/// </summary>
	static bool firstDownload = true;
	static int baseCacheVersion = 200;
	public static void DoCleanCache() {
		
		// Both records of each bundle are reset to baseCacheVersion. That value is nonzero, so the
		// complete flag then reads as set and the next load asks for version 200 unchanged, while
		// CleanCache has emptied the cache.
		PlayerPrefs.SetInt("CachedVersion" + Constants.musicAssetBundle, baseCacheVersion);
		PlayerPrefs.SetInt("CachedVersion" + Constants.world1AssetBundle, baseCacheVersion);
		PlayerPrefs.SetInt("CachedVersion" + Constants.world2AssetBundle, baseCacheVersion);
		PlayerPrefs.SetInt("CachedVersion" + Constants.world3AssetBundle, baseCacheVersion);
		PlayerPrefs.SetInt("CachedComplete" + Constants.musicAssetBundle, baseCacheVersion);
		PlayerPrefs.SetInt("CachedComplete" + Constants.world1AssetBundle, baseCacheVersion);
		PlayerPrefs.SetInt("CachedComplete" + Constants.world2AssetBundle, baseCacheVersion);
		PlayerPrefs.SetInt("CachedComplete" + Constants.world3AssetBundle, baseCacheVersion);
		
		Caching.CleanCache();
	}
	
	void Start () {

		// Without bundles this scene is skipped and the main menu is loaded at once.
		if (!Flags.usesAssetBundles) {
			Application.LoadLevel(Constants.LEVEL_MAINMENU);
			return;
		}

		state = State.initial;

		// Clearing first makes every bundle below count as not cached.
		if (Flags.clearCacheEveryTime) {
			DoCleanCache();
		}


		int versionMusic = PlayerPrefs.GetInt("CachedVersion" + Constants.musicAssetBundle, baseCacheVersion);
		int versionWorld1 = PlayerPrefs.GetInt("CachedVersion" + Constants.world1AssetBundle, baseCacheVersion);
		int versionWorld2 = PlayerPrefs.GetInt("CachedVersion" + Constants.world2AssetBundle, baseCacheVersion);
		int versionWorld3 = PlayerPrefs.GetInt("CachedVersion" + Constants.world3AssetBundle, baseCacheVersion);

		// A missing complete key reads as 0, so a bundle that never finished downloading counts as
		// not cached.
		bool completeMusic = PlayerPrefs.GetInt("CachedComplete" + Constants.musicAssetBundle, 0) != 0;
		bool completeWorld1 = PlayerPrefs.GetInt("CachedComplete" + Constants.world1AssetBundle, 0) != 0;
		bool completeWorld2 = PlayerPrefs.GetInt("CachedComplete" + Constants.world2AssetBundle, 0) != 0;
		bool completeWorld3 = PlayerPrefs.GetInt("CachedComplete" + Constants.world3AssetBundle, 0) != 0;

		// Cached here means the saved complete flag is set and Unity's cache holds that exact URL
		// at that version.
		bool musicCached = completeMusic && Caching.IsVersionCached(Constants.assetBundlesBaseUrl + "/" + Constants.musicAssetBundle, versionMusic);
		bool world1Cached = completeWorld1 && Caching.IsVersionCached(Constants.assetBundlesBaseUrl + "/" + Constants.world1AssetBundle, versionWorld1);
		bool world2Cached = completeWorld2 && Caching.IsVersionCached(Constants.assetBundlesBaseUrl + "/" + Constants.world2AssetBundle, versionWorld2);
		bool world3Cached = completeWorld3 && Caching.IsVersionCached(Constants.assetBundlesBaseUrl + "/" + Constants.world3AssetBundle, versionWorld3);


		bool allMainBundlesCached = musicCached && world1Cached && world2Cached && world3Cached;

		if (musicCached) {
			Debug.Log ("Music cached");
		}

		if (world1Cached) {
			Debug.Log ("World1 cached");
		}

		if (world2Cached) {
			Debug.Log ("World2 cached");
		}

		if (world3Cached) {
			Debug.Log ("World3 cached");
		}

		// The default request always puts music in slot 1 and adds each world that is already
		// cached, so startup reopens cached worlds but starts no new world download.
		if (firstDownload) {

			bundleToLoad = Constants.musicAssetBundle;
			if (world1Cached) {
				bundleToLoad2 = Constants.world1AssetBundle;
			}
			if (world2Cached) {
				bundleToLoad3 = Constants.world2AssetBundle;
			}
			if (world3Cached) {
				bundleToLoad4 = Constants.world3AssetBundle;			
			}			

			sceneToGoSuccess = Constants.LEVEL_MAINMENU;
			sceneToGoError = string.Empty;
			retryLimit = 0;
			useEmptyScene = false;

			firstDownload = false;
		}

		// These needs flags, like allCached below, only feed the log.
		bool needsMusic = (bundleToLoad == Constants.musicAssetBundle);
		needsMusic = needsMusic || (bundleToLoad2 == Constants.musicAssetBundle);
		needsMusic = needsMusic || (bundleToLoad3 == Constants.musicAssetBundle);
		needsMusic = needsMusic || (bundleToLoad4 == Constants.musicAssetBundle);


		bool needsWorld1 = bundleToLoad == Constants.world1AssetBundle;
		needsWorld1 = needsWorld1 || (bundleToLoad2 == Constants.world1AssetBundle);
		needsWorld1 = needsWorld1 || (bundleToLoad3 == Constants.world1AssetBundle);
		needsWorld1 = needsWorld1 || (bundleToLoad4 == Constants.world1AssetBundle);


		bool needsWorld2 = bundleToLoad == Constants.world2AssetBundle;
		needsWorld2 = needsWorld2 || (bundleToLoad2 == Constants.world2AssetBundle);
		needsWorld2 = needsWorld2 || (bundleToLoad3 == Constants.world2AssetBundle);
		needsWorld2 = needsWorld2 || (bundleToLoad4 == Constants.world2AssetBundle);


		bool needsWorld3 = bundleToLoad == Constants.world3AssetBundle;
		needsWorld3 = needsWorld3 || (bundleToLoad2 == Constants.world3AssetBundle);
		needsWorld3 = needsWorld3 || (bundleToLoad3 == Constants.world3AssetBundle);
		needsWorld3 = needsWorld3 || (bundleToLoad4 == Constants.world3AssetBundle);

		if (needsMusic) {
			Debug.Log ("Needs music");
		}
		if (needsWorld1) {
			Debug.Log ("Needs world1");
		}
		if (needsWorld2) {
			Debug.Log ("Needs world2");
		}
		if (needsWorld3) {
			Debug.Log ("Needs world3");
		}


		// allCached ends up true only when every requested bundle is already cached. It is only
		// logged.
		bool allCached = true;

		if (!musicCached && needsMusic) {
			allCached = false;
		}
		if (!world1Cached && needsWorld1) {
			allCached = false;
		}
		if (!world2Cached && needsWorld2) {
			allCached = false;
		}
		if (!world3Cached && needsWorld3) {
			allCached = false;
		}

		Debug.Log ("All cached: " + allCached);

		// The current camera background is saved so Update can restore it when the timer runs out.
		this.blankScreenTimer = this.blankScreenLimit;
		this.savedBackground = SetBlankScreen(Color.white, false);
		this.blankScreenVisible = true;

		// state is still initial, so the first Update runs the loadAssetBundle transition and
		// starts the download.
		nextState = State.loadAssetBundle;

		message1.text = MLUtils.GetText(textTitle);
		message2.text = string.Empty;

		this.white.renderer.enabled = true;
		this.whiteError.renderer.enabled = false;
		retryCount = 0;
	}
	
	void Update () {
		
		if (blankScreenVisible) {
			// The restore happens on the frame where the remaining time would reach zero; with the
			// default 3 seconds that is about three seconds after Start.
			if (this.blankScreenTimer - Time.deltaTime <= 0) {
				SetBlankScreen(this.savedBackground, true);
				this.blankScreenVisible = false;
			}
			else {
				this.blankScreenTimer -= Time.deltaTime;
			}
		}
		
		if (state == State.loadAssetBundle) {
			// On failure the coroutine sets error and assetBundleLoaded together; error is tested
			// first, so a failed batch never counts as loaded.
			if (error) {
				nextState = State.error;
			}
			else {

				// www is the request running now, so the percentage starts over for each bundle; a
				// progress of 0.45 shows as 45 through textProgress.
				if (www != null) {
					if (www.progress == 0) {
						this.message2.text = MLUtils.GetText(this.textConnection);
					}
					else {
						this.message2.text = string.Format (MLUtils.GetText (this.textProgress), www.progress*100f);
					}
				}

				if (assetBundleLoaded) {

					// Each slot is matched to the static named after its bundle, and a slot whose
					// name matches none of them changes no static.
					if (bundleToLoad == Constants.world1AssetBundle) {
						world1Bundle = assetBundle;
					}
					else if (bundleToLoad == Constants.world2AssetBundle) {
						world2Bundle = assetBundle;
					}
					else if (bundleToLoad == Constants.world3AssetBundle) {
						world3Bundle = assetBundle;
					}
					else if (bundleToLoad == Constants.musicAssetBundle) {
						musicBundle = assetBundle;
					}

					if (bundleToLoad2 == Constants.world1AssetBundle) {
						world1Bundle = assetBundle2;
					}
					else if (bundleToLoad2 == Constants.world2AssetBundle) {
						world2Bundle = assetBundle2;
					}
					else if (bundleToLoad2 == Constants.world3AssetBundle) {
						world3Bundle = assetBundle2;
					}
					else if (bundleToLoad2 == Constants.musicAssetBundle) {
						musicBundle = assetBundle2;
					}

					if (bundleToLoad3 == Constants.world1AssetBundle) {
						world1Bundle = assetBundle3;
					}
					else if (bundleToLoad3 == Constants.world2AssetBundle) {
						world2Bundle = assetBundle3;
					}
					else if (bundleToLoad3 == Constants.world3AssetBundle) {
						world3Bundle = assetBundle3;
					}
					else if (bundleToLoad3 == Constants.musicAssetBundle) {
						musicBundle = assetBundle3;
					}

					if (bundleToLoad4 == Constants.world1AssetBundle) {
						world1Bundle = assetBundle4;
					}
					else if (bundleToLoad4 == Constants.world2AssetBundle) {
						world2Bundle = assetBundle4;
					}
					else if (bundleToLoad4 == Constants.world3AssetBundle) {
						world3Bundle = assetBundle4;
					}
					else if (bundleToLoad4 == Constants.musicAssetBundle) {
						musicBundle = assetBundle4;
					}

					nextState = State.gotoLevel;
					sceneToGo = sceneToGoSuccess;
				}
			}
		}
		else if (state == State.error) {

			// A retryLimit of 0 retries without end. With 2, the first and second failures retry
			// after the countdown and the third goes to the give-up branch, since retryCount is
			// reset only in Start.
			bool retry = (retryLimit == 0) || (retryCount < retryLimit);

			if (retry) {
			
				this.retryTimer -= Time.deltaTime;
				if (this.retryTimer > 0) {
					// textRetry is formatted with the remaining seconds as a float.
					this.message2.text = string.Format (MLUtils.GetText (this.textRetry), retryTimer);
				}
				else {
					retryCount++;
					nextState = State.loadAssetBundle;
				}
			}
			else {

				this.noRetryTimer -= Time.deltaTime;
				if (this.noRetryTimer > 0) {
					this.message2.text = MLUtils.GetText(this.textNoRetryLeft);
				}
				else {
					nextState = State.gotoLevel;
					// sceneToGoError is used only when it holds non-blank text.
					sceneToGo = NullOrEmpty(sceneToGoError) ? sceneToGo : sceneToGoError;
				}
			}
		}
		
		// The side effects below run once for each change of state, not every frame.
		if (state != nextState) {

			// Leaving the error screen restores the normal title, background and scrolling.
			if (state == State.error) {
				this.white.renderer.enabled = true;
				this.whiteError.renderer.enabled = false;
				this.fondoScroll = true;
				this.message1.text = MLUtils.GetText(this.textTitle);
			}

			// Any previously loaded copy of a requested bundle is unloaded first, because the same
			// bundle cannot be loaded twice at once; that includes the bundles a failed batch had
			// loaded. Unload(true) also destroys objects that were instantiated from it.
			if (nextState == State.loadAssetBundle) {
				if (assetBundle != null) assetBundle.Unload(true);
				if (assetBundle2 != null) assetBundle2.Unload(true);
				if (assetBundle3 != null) assetBundle3.Unload(true);
				if (assetBundle4 != null) assetBundle4.Unload(true);
				assetBundle = null;
				assetBundle2 = null;
				assetBundle3 = null;
				assetBundle4 = null;
				// Slots 2 to 4 get an empty URL when they have no name, and the coroutine skips
				// those; slot 1 is always requested.
				string url = Constants.assetBundlesBaseUrl + "/" + bundleToLoad;
				string url2 = NullOrEmpty(bundleToLoad2) ? string.Empty : Constants.assetBundlesBaseUrl + "/" + bundleToLoad2;
				string url3 = NullOrEmpty(bundleToLoad3) ? string.Empty : Constants.assetBundlesBaseUrl + "/" + bundleToLoad3;
				string url4 = NullOrEmpty(bundleToLoad4) ? string.Empty : Constants.assetBundlesBaseUrl + "/" + bundleToLoad4;

				// These flags limit the release to bundles named in this request, so statics for
				// other bundles stay loaded.
				bool unloadMusic = (bundleToLoad == Constants.musicAssetBundle);
				unloadMusic = unloadMusic || (bundleToLoad2 == Constants.musicAssetBundle);
				unloadMusic = unloadMusic || (bundleToLoad3 == Constants.musicAssetBundle);
				unloadMusic = unloadMusic || (bundleToLoad4 == Constants.musicAssetBundle);

				bool unloadWorld1 = (bundleToLoad == Constants.world1AssetBundle);
				unloadWorld1 = unloadWorld1 || (bundleToLoad2 == Constants.world1AssetBundle);
				unloadWorld1 = unloadWorld1 || (bundleToLoad3 == Constants.world1AssetBundle);
				unloadWorld1 = unloadWorld1 || (bundleToLoad4 == Constants.world1AssetBundle);

				bool unloadWorld2 = (bundleToLoad == Constants.world2AssetBundle);
				unloadWorld2 = unloadWorld2 || (bundleToLoad2 == Constants.world2AssetBundle);
				unloadWorld2 = unloadWorld2 || (bundleToLoad3 == Constants.world2AssetBundle);
				unloadWorld2 = unloadWorld2 || (bundleToLoad4 == Constants.world2AssetBundle);


				bool unloadWorld3 = (bundleToLoad == Constants.world3AssetBundle);
				unloadWorld3 = unloadWorld3 || (bundleToLoad2 == Constants.world3AssetBundle);
				unloadWorld3 = unloadWorld3 || (bundleToLoad3 == Constants.world3AssetBundle);
				unloadWorld3 = unloadWorld3 || (bundleToLoad4 == Constants.world3AssetBundle);

				if (unloadMusic && musicBundle != null) {
					musicBundle.Unload(true);
					musicBundle = null;
				}
				if (unloadWorld1 && world1Bundle != null) {
					world1Bundle.Unload(true);
					world1Bundle = null;
				}
				if (unloadWorld2 && world2Bundle != null) {
					world2Bundle.Unload(true);
					world2Bundle = null;
				}
				if (unloadWorld3 && world3Bundle != null) {
					world3Bundle.Unload(true);
					world3Bundle = null;
				}


				StartCoroutine(this.LoadAssetBundle(url, url2, url3, url4));
			}
			else if (nextState == State.gotoLevel) {

				// With useEmptyScene the target name is handed over in Constants.nivelACargar and
				// LEVEL_EMPTY is loaded instead.
				if (useEmptyScene) {
					Constants.nivelACargar = sceneToGo;
					Application.LoadLevel(Constants.LEVEL_EMPTY);
				}
				else {
					Application.LoadLevel(sceneToGo);
				}
			}
			else if (nextState == State.error) {
				this.white.renderer.enabled = false;
				this.whiteError.renderer.enabled = true;
				this.message1.text = MLUtils.GetText(this.textTitleError);
				// The timers restart on each entry into error, so every failure gets the full
				// countdown.
				this.retryTimer = this.retrySecs;
				this.noRetryTimer = this.noRetrySecs;
				this.fondoScroll = false;
			}
			
			state = nextState;
		}
		
		if (fondoScroll) {
			// The background texture moves sideways by fondoSpeed UV units per second, and this
			// stops while the error screen shows.
			Vector2 textureOffset = this.fondo.renderer.material.GetTextureOffset("_MainTex");
			textureOffset += new Vector2(fondoSpeed, 0) * Time.deltaTime;
			this.fondo.renderer.material.SetTextureOffset("_MainTex", textureOffset);
		}
		
		// Cleared after use, so each signal from the coroutine is acted on once.
		this.assetBundleLoaded = false;
		this.error = false;
	}
	
	/// <summary>
	/// Loads the named bundles in order, each only if no earlier one failed, and finally sets
	/// assetBundleLoaded even after a failure. When a bundle's complete flag is not set, the
	/// requested version is raised by one. Example: saved version 200 with no complete flag
	/// requests 201; success saves 201 as complete, so the next run asks for 201 and can take it
	/// from the cache; failure saves 201 as incomplete, so the next attempt asks for 202.
	/// </summary>
	IEnumerator LoadAssetBundle(string url, string url2 = "", string url3 = "", string url4 = "") {
		{
			// The records are keyed by bundle name, not by URL.
			int version = PlayerPrefs.GetInt("CachedVersion" + bundleToLoad, baseCacheVersion);
			bool complete = PlayerPrefs.GetInt("CachedComplete" + bundleToLoad, 0) != 0;
			if (!complete) {
				version++;
			}
			this.www = WWW.LoadFromCacheOrDownload(url, version);
			yield return www;
			
			bool setVersionAsComplete = false;
			
			if (www.error != null) {
				Debug.Log (www.error);
				this.error = true;
			}
			else {
				Debug.Log ("Downloaded bundle 1: " + url);
				this.assetBundle = www.assetBundle;
				
				// Only a finished request marks the version complete; any other outcome saves the
				// complete flag as 0.
				if (www.progress >= 1f) {
					setVersionAsComplete = true;
				}
			}
			
			if (setVersionAsComplete) {
				PlayerPrefs.SetInt("CachedComplete" + bundleToLoad, 1);
			}
			else {
				PlayerPrefs.SetInt("CachedComplete" + bundleToLoad, 0);
			}
			
			// The raised version is saved even on failure, so the next attempt raises it again.
			PlayerPrefs.SetInt("CachedVersion" + bundleToLoad, version);
		}
		
		// Slots 2 to 4 follow the same steps, and an error in an earlier slot skips all later
		// ones.
		if (!NullOrEmpty(url2) && !this.error) {
			int version2 = PlayerPrefs.GetInt("CachedVersion" + bundleToLoad2, baseCacheVersion);
			bool complete2 = PlayerPrefs.GetInt("CachedComplete" + bundleToLoad2, 0) != 0;
			if (!complete2) {
				version2++;
			}
			this.www = WWW.LoadFromCacheOrDownload(url2, version2);
			bool setVersionAsComplete2 = false;
			yield return www;
			
			if (www.error != null) {
				Debug.Log (www.error);
				this.error = true;
			}
			else {
				Debug.Log ("Downloaded bundle 2: " + url2);
				this.assetBundle2 = www.assetBundle;
				
				if (www.progress >= 1f) {
					setVersionAsComplete2 = true;
				}
			}
			
			if (setVersionAsComplete2) {
				PlayerPrefs.SetInt("CachedComplete" + bundleToLoad2, 1);
			}
			else {
				PlayerPrefs.SetInt("CachedComplete" + bundleToLoad2, 0);
			}
			
			PlayerPrefs.SetInt("CachedVersion" + bundleToLoad2, version2);
		}
		
		if (!NullOrEmpty(url3) && !this.error) {
			int version3 = PlayerPrefs.GetInt("CachedVersion" + bundleToLoad3, baseCacheVersion);
			bool complete3 = PlayerPrefs.GetInt("CachedComplete" + bundleToLoad3, 0) != 0;
			if (!complete3) {
				version3++;
			}
			this.www = WWW.LoadFromCacheOrDownload(url3, version3);
			bool setVersionAsComplete3 = false;
			yield return www;
			
			if (www.error != null) {
				Debug.Log (www.error);
				this.error = true;
			}
			else {
				Debug.Log ("Downloaded bundle 3: " + url3);
				this.assetBundle3 = www.assetBundle;
				
				if (www.progress >= 1f) {
					setVersionAsComplete3 = true;
				}
			}
			
			if (setVersionAsComplete3) {
				PlayerPrefs.SetInt("CachedComplete" + bundleToLoad3, 1);
			}
			else {
				PlayerPrefs.SetInt("CachedComplete" + bundleToLoad3, 0);
			}
			
			PlayerPrefs.SetInt("CachedVersion" + bundleToLoad3, version3);
		}
		
		if (!NullOrEmpty(url4) && !this.error) {
			int version4 = PlayerPrefs.GetInt("CachedVersion" + bundleToLoad4, baseCacheVersion);
			bool complete4 = PlayerPrefs.GetInt("CachedComplete" + bundleToLoad4, 0) != 0;
			if (!complete4) {
				version4++;
			}
			this.www = WWW.LoadFromCacheOrDownload(url4, version4);
			bool setVersionAsComplete4 = false;
			yield return www;
			
			if (www.error != null) {
				Debug.Log (www.error);
				this.error = true;
			}
			else {
				Debug.Log ("Downloaded bundle 4: " + url4);
				this.assetBundle4 = www.assetBundle;
				
				if (www.progress >= 1f) {
					setVersionAsComplete4 = true;
				}
			}
			
			if (setVersionAsComplete4) {
				PlayerPrefs.SetInt("CachedComplete" + bundleToLoad4, 1);
			}
			else {
				PlayerPrefs.SetInt("CachedComplete" + bundleToLoad4, 0);
			}
			
			PlayerPrefs.SetInt("CachedVersion" + bundleToLoad4, version4);
		}
		
		// Set on success and failure alike; Update tells them apart through the error field.
		this.assetBundleLoaded = true;
	}
	
	private bool NullOrEmpty(string s) {
		// A name of only whitespace counts as empty.
		return (s == null) || (s.Trim().Length == 0);
	}
	
	private Color SetBlankScreen(Color backgroundColor, bool active) {
		// Only direct children are toggled; the previous background colour is returned so the
		// caller can restore it later.
		foreach (Transform t in transform) {
			t.gameObject.active = active;
		}
		
		Color old = Camera.main.backgroundColor;
		Camera.main.backgroundColor = backgroundColor;
		
		return old;
	}
}
