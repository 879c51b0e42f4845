/*
 * A transit scene that loads the level named in Constants.nivelACargar. When asset bundles are in
 * use, it finds the level's world and swaps the name for its bundled one. If that world's bundle
 * has not been downloaded yet, it goes to the download scene instead, after filling in the
 * settings DownloadManager needs.
 */
using UnityEngine;

public class EscenaVacia : MonoBehaviour {

	public int downloadRetries = 1;

	// Use this for initialization
	void Start () {
		
		Debug.LogWarning("PASA POR ESCENA VACIA");

		if(Flags.usesAssetBundles) {

			string bundle = string.Empty;
			
			for(int i = 0; i < Constants.Worlds; i++) {
				
				for(int j = 0; j < Constants.StagesPerWorld; j++) {
					
					// Level names are stored world by world; if StagesPerWorld were 3, world index
					// 1 and stage 0 would be entry 3.
					if(Constants.LEVEL_NAMES[i * Constants.StagesPerWorld + j] == Constants.nivelACargar) {
						
						//esta el nivelacargar en este mundo
						
						if(i == 0 && DownloadManager.world1Bundle == null) {
							
							bundle = Constants.world1AssetBundle;
							
						}
						
						else if(i == 1 && DownloadManager.world2Bundle == null) {
							
							bundle = Constants.world2AssetBundle;
							
						}
						
						else if(i == 2 && DownloadManager.world3Bundle == null) {
							
							bundle = Constants.world3AssetBundle;
							
						}
						
						// The name is swapped even when the world's bundle is already loaded; in
						// that case bundle stays empty and the level loads directly.
						Constants.nivelACargar = Constants.BUNDLED_LEVEL_NAMES[i * Constants.StagesPerWorld + j];
						
					}
					
				}
				
			}
			
			// Only a missing bundle sends the player to the download scene; on success it goes on
			// to the bundled level, and on failure to the map.
			if(!Utils2.IsEmpty(bundle)) {
				
				DownloadManager.bundleToLoad = bundle;
				DownloadManager.sceneToGoSuccess = Constants.nivelACargar;
				DownloadManager.sceneToGoError = Constants.LEVEL_MAP;
				DownloadManager.retryLimit = downloadRetries;
				DownloadManager.useEmptyScene = true;
				
				Constants.nivelACargar = Constants.LEVEL_DOWNLOAD;
				
			}

		}

		//parche para opengl/ios en unity 4
		Camera.main.aspect = 4f/3f;
		//termino parche para opengl/ios en unity 4

		Application.LoadLevel(Constants.nivelACargar);
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
}
