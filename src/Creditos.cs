/*
 * Plays a fade-in on the credits screen. Once the fade-in finishes, any touch fades the screen out
 * and loads the main menu.
 */
using UnityEngine;
using System.Collections;

public class Creditos : MonoBehaviour {
	
	public GameObject planoFade;
	/// <summary>
	/// Starts true so that touches are ignored until the fade-in ends. It is set back to true on
	/// cancel so the coroutine starts only once.
	/// </summary>
	private bool transitando = true;

	// Use this for initialization
	IEnumerator Start () {
		planoFade.animation.Play("FadeIN");
		
		// Waits exactly one clip length of the fade animation.
		yield return new WaitForSeconds(planoFade.animation["FadeIN"].clip.length);
		
		planoFade.renderer.enabled = false;
		transitando = false;
		
	}
	
	// Update is called once per frame
	void Update () {
	
		if(Input.touchCount > 0 && !transitando)
		{
			StartCoroutine(cancelarCreditos());
		}
	
	}
	
	IEnumerator cancelarCreditos()
	{
		transitando = true;
		planoFade.renderer.enabled = true;
		planoFade.animation.Play("FadeOUT");
		
		yield return new WaitForSeconds(planoFade.animation["FadeOUT"].clip.length);
		
		Application.LoadLevel(Constants.LEVEL_MAINMENU);
		
		
		
	}
}
