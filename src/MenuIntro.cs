using UnityEngine;
using System.Collections;

/// <summary>
/// Intro scene: starts the intro music, fades in, and on skip fades out and loads the map level.
/// </summary>
public class MenuIntro : MonoBehaviour {
	public GameObject planoFade;
	
	private bool transitando = true;
	private bool introCanceled;
	
	public int introMusic;
	
	private GameObject musicManager;
	
    private bool skip;
	
	// Use this for initialization
	IEnumerator Start () {
		// Attaches the music object to the camera so it follows the listener; it is detached
		// before leaving the scene.
		GameObject m = GameObject.Find("Musica");
		m.transform.parent = Camera.main.transform;
		m.transform.localPosition = new Vector3(0,0,0);
		musicManager = m;
		// The current clip is saved here and restored in cancelarIntro before the map loads.
		musicManager.SendMessage("SaveClip");
		musicManager.SendMessage("PlayClip", introMusic);
		
		Camera.main.aspect = 1.33333333f;
		
		planoFade.animation.Play("FadeIN");
		
		yield return new WaitForSeconds(planoFade.animation["FadeIN"].clip.length);
		planoFade.renderer.enabled = false;
		transitando = false;
	}
	
	// Update is called once per frame
	void Update () {
        // Skip is only honoured after the opening fade has finished, and introCanceled keeps the
        // coroutine from being started twice.
        if (skip && !transitando && !introCanceled)
        {
            StartCoroutine("cancelarIntro");
        }
	}
	
	IEnumerator transitar() {
		// Positions with x between 150 and 200 fade through white; any other position fades
		// through black.
		if(transform.position.x > 150 && transform.position.x < 200) {
            planoFade.renderer.material.color = new Color(1,1,1,1);
		}
		else {
			planoFade.renderer.material.color = new Color(0,0,0,1);
		}
		
		transitando = true;
		planoFade.renderer.enabled = true;
		
		planoFade.animation.Play("FadeOUT");
		yield return new WaitForSeconds(planoFade.animation["FadeOUT"].clip.length);
		
		print("mitad");
		
		planoFade.animation.Play("FadeIN");
		yield return new WaitForSeconds(planoFade.animation["FadeOUT"].clip.length);
		
		planoFade.renderer.enabled = false;
		
		transitando = false;
	}
	
	IEnumerator cancelarIntro() {
		print("cancelar");
		
		transitando = true;
		introCanceled = true;
		 
		Camera.main.animation.Stop();
		
		planoFade.renderer.enabled = true;
		planoFade.animation.Play("FadeOUT");
		yield return new WaitForSeconds(planoFade.animation["FadeOUT"].clip.length);
		
		musicManager.SendMessage("RestoreClip");
		musicManager.transform.parent = null;
		Application.LoadLevel(Constants.LEVEL_MAP);
	}
	
	void OnButtonDown(ButtonId id)
    {
        if (id == ButtonId.INTRO_SKIP)
        {
            skip = true;
        }
	}
}
