/*
 * Keeps per-stage achievement flags for "all coins collected" and "stage completed", and posts a
 * localized message through a FacebookMessaging component the first time each one is earned. The
 * first instance loads every flag from PlayerPrefs in Start, keeps its object across scene loads
 * and becomes the static instance; later copies destroy themselves. OnCoinCollected and
 * OnLevelCompleted read and set the in-memory arrays, and the singleton's OnDestroy writes them
 * all back. Both handlers take 1-based world and stage numbers and need Start to have run first,
 * because the arrays are allocated there.
 */
using UnityEngine;
using System.Collections;

public class AchievementsManager : MonoBehaviour {
	
	public static AchievementsManager instance;

	/// <summary>
	/// One slot per stage across all worlds, indexed StagesPerWorld*(world-1)+stage-1, and saved
	/// under a key ending in the two-digit 1-based number, so slot 0 uses "01".
	/// </summary>
	bool[] allCoinsCollected;
	
	public MLClasses.LocalizedString facebookAllCoinsMessage;
	/// <summary>
	/// Indexed by stage-1 for worlds 1, 2 and 3, so each array needs an entry for every stage that
	/// can be completed.
	/// </summary>
	public MLClasses.LocalizedString[] facebookStageMessageW1;
	public MLClasses.LocalizedString[] facebookStageMessageW2;
	public MLClasses.LocalizedString[] facebookStageMessageW3;

	bool[] stageCompletedW1;
	bool[] stageCompletedW2;
	bool[] stageCompletedW3;

	void Start () {

		if (instance == null) {
			allCoinsCollected = new bool[Constants.Worlds*Constants.StagesPerWorld];
			for (int i=0;i<Constants.Worlds*Constants.StagesPerWorld;i++) {
				string key = "achievementAllCoinsCollected" + string.Format ("{0:00}", i+1);
				this.allCoinsCollected[i] = PlayerPrefs.GetInt(key, 0) != 0;
			}
			
			
			this.stageCompletedW1 = new bool[Constants.StagesPerWorld];
			this.stageCompletedW2 = new bool[Constants.StagesPerWorld];
			this.stageCompletedW3 = new bool[Constants.StagesPerWorld];
			
			
			for (int i=0;i<Constants.StagesPerWorld;i++) {
				string key = "achievementStageCompletedW1" + string.Format ("{0:00}", i+1);
				this.stageCompletedW1[i] = PlayerPrefs.GetInt(key, 0) != 0;
			}

			for (int i=0;i<Constants.StagesPerWorld;i++) {
				string key = "achievementStageCompletedW2" + string.Format ("{0:00}", i+1);
				this.stageCompletedW2[i] = PlayerPrefs.GetInt(key, 0) != 0;
			}
			
			for (int i=0;i<Constants.StagesPerWorld;i++) {
				string key = "achievementStageCompletedW3" + string.Format ("{0:00}", i+1);
				this.stageCompletedW3[i] = PlayerPrefs.GetInt(key, 0) != 0;
			}
			
			this.gameObject.name = "xAchievementsManager";
			DontDestroyOnLoad(this.gameObject);
			instance = this;
		} else {

			Destroy(this.gameObject);
		}
	}

	void Update () {
	
	}
	
	public void OnCoinCollected(int world, int stage) {

		// With the flag off nothing is recorded either, so a later call with the flag on can still
		// earn the achievement.
		if (!Flags.publishAchievementLevelCoins) {
			return;
		}

		// For example, if StagesPerWorld were 10, world 2 stage 3 gives 13, which is kept in slot
		// 12.
		int index = Constants.StagesPerWorld*(world-1)+stage;
		
		if (this.allCoinsCollected[index-1]) {
			return;
		}
		
		int collected = GameState.GetTotalCoinsCollected(world, stage);
		// The flag is set before the post and stays set even when no manager object is found, so
		// the message goes out at most once per stage.
		if (collected >= Constants.CoinsPerStage) {
			this.allCoinsCollected[index-1] = true;
			Debug.Log("Achievement: All coins collected in world " + world + " stage " + stage);
			
			GameObject fm = GameObject.Find(Constants.FacebookManagerName);
			if (fm != null) {
				
				// The localized text may hold "[world]" and "[stage]" placeholders, which are
				// replaced with the numbers.
				string msg = this.facebookAllCoinsMessage.GetString().Replace("[world]", world.ToString()).Replace("[stage]", stage.ToString());
				
				FacebookMessaging s = fm.GetComponent<FacebookMessaging>();
				
				Hashtable properties = new Hashtable();
				properties.Add("message", msg);
				properties.Add ("link", Constants.landingPageUrl);
				
				FacebookMessaging.SendMessageOptions options = new FacebookMessaging.SendMessageOptions();
				options.doLoginIfNeeded = false;
				
				s.SendMessage(FacebookMessaging.MessageTarget.user, properties, null, options);
			}
			
		} else {
			Debug.Log ("Coins collected " + GameState.GetTotalCoinsCollected(world, stage));
		}
	}
	
	public void OnLevelCompleted(int world, int stage) {

		if (!Flags.publishAchievementLevelCompleted) {
			return;
		}

		// Any world other than 1 to 3 leaves alreadyCompleted false and the message empty, and no
		// flag is recorded.
		bool alreadyCompleted = false;
		// Each term can be true only for its own world, so the OR reads just the array that
		// matches.
		alreadyCompleted |= (world == 1) && this.stageCompletedW1[stage-1];
		alreadyCompleted |= (world == 2) && this.stageCompletedW2[stage-1];
		alreadyCompleted |= (world == 3) && this.stageCompletedW3[stage-1];
		
		if (!alreadyCompleted) {
			Debug.Log("Achievement: Stage completed W" + world + " S" + stage);
			string msg = string.Empty;
			if (world == 1) {
				msg = this.facebookStageMessageW1[stage-1].GetString();
			} else if (world == 2) {
				msg = this.facebookStageMessageW2[stage-1].GetString();
			} else if (world == 3) {
				msg = this.facebookStageMessageW3[stage-1].GetString();
			}
			
			GameObject fm = GameObject.Find(Constants.FacebookManagerName);
			if (fm != null) {

				FacebookMessaging s = fm.GetComponent<FacebookMessaging>();
				
				Hashtable properties = new Hashtable();
				properties.Add("message", msg);
				properties.Add ("link", Constants.landingPageUrl);
				
				FacebookMessaging.SendMessageOptions options = new FacebookMessaging.SendMessageOptions();
				options.doLoginIfNeeded = false;
				
				s.SendMessage(FacebookMessaging.MessageTarget.user, properties, null, options);
			}
			
			// The flag is recorded after the send attempt, whether or not the manager object was
			// found.
			if (world == 1) {
				this.stageCompletedW1[stage-1] = true;
			} else if (world == 2) {
				this.stageCompletedW2[stage-1] = true;
			} else if (world == 3) {
				this.stageCompletedW3[stage-1] = true;
			}
		}
		
	}
	

	void OnDestroy () {

		// A copy destroyed in Start never loaded the arrays, so it must not overwrite the saved
		// flags.
		if (instance != this) {
			return;
		}

		// Flags are written only here, so a session's progress reaches PlayerPrefs when the
		// singleton itself is destroyed.
		for (int i=0;i<Constants.Worlds*Constants.StagesPerWorld;i++) {
			string key = "achievementAllCoinsCollected" + string.Format ("{0:00}", i+1);
			PlayerPrefs.SetInt(key, allCoinsCollected[i]?1:0);
		}
		
		for (int i=0;i<Constants.StagesPerWorld;i++) {
			string key = "achievementStageCompletedW1" + string.Format ("{0:00}", i+1);
			PlayerPrefs.SetInt(key, this.stageCompletedW1[i] ?1:0);
		}

		for (int i=0;i<Constants.StagesPerWorld;i++) {
			string key = "achievementStageCompletedW2" + string.Format ("{0:00}", i+1);
			PlayerPrefs.SetInt(key, this.stageCompletedW2[i] ?1:0);
		}
		
		for (int i=0;i<Constants.StagesPerWorld;i++) {
			string key = "achievementStageCompletedW3" + string.Format ("{0:00}", i+1);
			PlayerPrefs.SetInt(key, this.stageCompletedW3[i] ?1:0);
		}
	}
}
