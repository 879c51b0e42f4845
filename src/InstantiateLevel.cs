/*
 * Builds the prefab name nivel-WW-LL from world and level (world 2, level 5 gives nivel-02-05). It
 * loads that prefab from the world's bundle when DownloadManager holds one, otherwise from
 * Resources under levels/prefabs/. It then instantiates it at the origin as LevelRoot and destroys
 * its own object.
 */
using UnityEngine;

public class InstantiateLevel : MonoBehaviour {

	public int world = 1;
	public int level = 1;

	// Use this for initialization
	void Start () {
		string levelName = string.Format("nivel-{0:00}-{1:00}", world, level);
		GameObject l;
		AssetBundle b = null;
		if (world == 1) {
			b = DownloadManager.world1Bundle;
		}
		else if (world == 2) {
			b = DownloadManager.world2Bundle;
		}
		else if (world == 3) {
			b = DownloadManager.world3Bundle;
		}

		if (b != null) {
			Debug.Log ("Instantiating from bundle");
			l = (GameObject)b.Load(levelName);
		}
		else {
			Debug.Log ("Instantiate from resources");
			l = (GameObject)Resources.Load("levels/prefabs/" + levelName);
		}
		GameObject root = (GameObject)Instantiate (l, Vector3.zero, Quaternion.identity);
		root.name = "LevelRoot";
		Destroy (this.gameObject);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
