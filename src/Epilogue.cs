/*
 * Plays a scripted end cutscene and then returns to the main menu. Start creates the sound manager
 * and sets the faders, camera, slides and captions to their first poses. It starts music track 1
 * and launches a coroutine. The coroutine then steps through three slides with captions, a final
 * scene with a second track, and thunder and laugh sounds, using timed waits. At the end it routes
 * to the main menu through the empty scene.
 */
using UnityEngine;
using System.Collections;

public class Epilogue : MonoBehaviour {

	public Transform diapositivas;

	public Transform mainCamera;

	public Transform cortinas;

	public Transform fader;
	public Transform blackFader;

	public Transform textos;

	public float lineReadTime = 4.0f;

	public float lookDiapositivaTime1 = 3.0f;

	public float lookDiapositivaTime2 = 5.0f;

	private GameObject soundManager;
	
	// Use this for initialization
	void Start () {

		// The prefab from Resources is the fallback; a downloaded music bundle, when present,
		// takes its place.
		GameObject soundManagerPrefab = (GameObject) Resources.Load("audio/prefabs/Epilogue");

		if(DownloadManager.musicBundle != null) {

			soundManagerPrefab = (GameObject) DownloadManager.musicBundle.Load("Epilogue");

		}

		GameObject soundManagerInst = (GameObject) Instantiate(soundManagerPrefab, Vector3.zero, Quaternion.identity);

		soundManagerInst.name = "SoundManager";

		// Parenting ties the sound manager's lifetime to this object.
		soundManagerInst.transform.parent = transform;

		soundManager = soundManagerInst;


		fader.animation.Play("epilogue-fade-on");

		blackFader.animation.Play("epilogue-fadeblack-off");

		mainCamera.animation.Play("epilogue-camera-diapositivas");

		soundManager.SendMessage("PlayMusic", 1);

		textos.animation.Play("texto-off");
		diapositivas.animation.Play("diapositiva-off");
		
		StartCoroutine(EpilogueScript());
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// With the defaults (lookDiapositivaTime1 3, lineReadTime 4, lookDiapositivaTime2 5) each
	/// slide takes 3 + 12 + 5 = 20 s, and the whole script runs about 91.5 s.
	/// </summary>
	IEnumerator EpilogueScript() {

		yield return new WaitForSeconds(0.5f);

		fader.animation.Play("epilogue-fade-in");

		cortinas.animation.Play("epilogue-curtains-enter");
		diapositivas.animation.Play("diapositiva-1-in");
		
		yield return new WaitForSeconds(lookDiapositivaTime1);
		
		textos.animation.Play("texto-1-in");
		
		// Each slide caption stays up for three line-reading times, 12 s with the default of 4.
		yield return new WaitForSeconds(lineReadTime * 3);
		
		textos.animation.Play("texto-1-out");
		
		yield return new WaitForSeconds(lookDiapositivaTime2);

		diapositivas.animation.Play("diapositiva-2-in");
		
		yield return new WaitForSeconds(lookDiapositivaTime1);
		
		textos.animation.Play("texto-2-in");
		
		yield return new WaitForSeconds(lineReadTime * 3);
		
		textos.animation.Play("texto-2-out");
		
		yield return new WaitForSeconds(lookDiapositivaTime2);

		diapositivas.animation.Play("diapositiva-3-in");
		
		yield return new WaitForSeconds(lookDiapositivaTime1);
		
		textos.animation.Play("texto-3-in");
		
		yield return new WaitForSeconds(lineReadTime * 3);
		
		textos.animation.Play("texto-3-out");
		
		yield return new WaitForSeconds(lookDiapositivaTime2);

		blackFader.animation.Play("epilogue-fadeblack-out");

		yield return new WaitForSeconds(1.5f);
		
		textos.animation.Play("texto-4a-in");
		
		yield return new WaitForSeconds(lineReadTime);
		
		textos.animation.Play("texto-4a-out");
		
		yield return new WaitForSeconds(3f);

		cortinas.animation.Play("epilogue-curtains-off");

		mainCamera.animation.Play("epilogue-camera-finalscene-1");

		blackFader.animation.Play("epilogue-fadeblack-in");
		
		soundManager.SendMessage("PlayMusic", 2);
		
		yield return new WaitForSeconds(1.5f);
		
		textos.animation.Play("texto-4b-in");
		
		yield return new WaitForSeconds(1.5f);
		
		mainCamera.animation.Play("epilogue-camera-finalscene-1-to-2");
		
		yield return new WaitForSeconds(lineReadTime / 2);
		
		textos.animation.Play("texto-4b-out");
		
		// Together with the previous wait this always totals 10 s between the two camera moves,
		// whatever lineReadTime is, as long as it is at most 20.
		yield return new WaitForSeconds(10f - lineReadTime / 2);

		fader.animation.Play("epilogue-fade-thunder");

		yield return new WaitForSeconds(1f);

		soundManager.SendMessage("Play", "epilogue-thunder");

		yield return new WaitForSeconds(2f);

		soundManager.SendMessage("Play", "epilogue-risa");

		yield return new WaitForSeconds(lookDiapositivaTime2);

		fader.animation.Play("epilogue-fade-out");
		
		yield return new WaitForSeconds(1.5f);

		// The empty scene reads nivelACargar to pick which level to load next.
		Constants.nivelACargar = Constants.LEVEL_MAINMENU;
		Application.LoadLevel(Constants.LEVEL_EMPTY);

	}

}
