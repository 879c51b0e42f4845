/*
 * Runs the credits menu. Back returns to the main menu, animation ends are forwarded upward one
 * frame later, and on a language change the body, about and back-button textures are swapped.
 */
using UnityEngine;

public class MenuCredits : MonoBehaviour {
	
	bool animEnd;
	public Texture2D[] traduccionesCuerpo;
	public Texture2D[] traduccionesAbout;
	public Texture2D[] traduccionesBotonBack;
	public Texture2D[] traduccionesBotonBack2;
	
	public Transform cuerpo;
	public Transform about;
	public Transform back;
	
	// Use this for initialization
	void Start () {
		animEnd = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (animEnd){
			SendMessageUpwards("OnAnimEnd", transform);
			animEnd = false;
		}
	}
	
	public void OnMenuInit(){
		Debug.Log("Menu credits init");
	}
	
	public void OnMenuStart(){
		Debug.Log("Menu credits start");
	}
	
	public void OnMenuEnd(){
		Debug.Log("Menu credits end");
	}
	
	public void OnButtonDown(ButtonId id){
		// Other ids are ignored.
		if (id == ButtonId.Back){
			SendMessageUpwards("TransitionTo", MenuManager.State.mainMenu);
		}
	}
	
	public void OnAnimEnd(){
		animEnd = true;
	}
	
	/// <summary>
	/// id indexes all four texture arrays, so each array needs an entry for every language id.
	/// </summary>
	public void OnLanguageChanged2(int id){
		cuerpo.renderer.material.mainTexture = traduccionesCuerpo[id];
		about.renderer.material.mainTexture = traduccionesAbout[id];
		// The back button takes two textures per language: one from each of the two back-button
		// arrays.
		Utils2.SetButtonLanguage(back.GetComponent<Boton>(), traduccionesBotonBack, traduccionesBotonBack2, id);
	}
}
