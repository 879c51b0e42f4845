/*
 * Runs the title screen: the lite marker is hidden in full builds, the animation end is passed
 * upward without needing a receiver, letsGo asks the parent for the main menu, and a language
 * change moves the lets-go sprite to that language's frame offset.
 */
using UnityEngine;

public class MenuTitle : MonoBehaviour {
	
	private bool animEnd;
	
	public Transform moscaLite;
	
	// momentanea, para el boton de letsgo
	private bool languageChanged;
	private int languageId;
	public Sprite botonLetsgo;
	public int[] offsetsLetsGo;
	
	// Use this for initialization
	void Start () {
		animEnd = false;
		
		if (!Flags.isLiteVersion)
		{
			moscaLite.gameObject.SetActiveRecursively(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (animEnd) {
			SendMessageUpwards("OnAnimEnd", transform, SendMessageOptions.DontRequireReceiver);
			
			animEnd = false;
		}
		
		if (languageChanged)
		{
			// offsetsLetsGo needs an entry for every language id that can arrive.
			botonLetsgo.frameOffset = offsetsLetsGo[languageId];
		}
		
		languageChanged = false;
	}
	
	public void OnButton2Down(Button2.ButtonId id)
	{
		if (id == Button2.ButtonId.letsGo)
		{
			SendMessageUpwards("TransitionTo", MenuManager.State.mainMenu);
		}
	}
	
	public void OnMenuInit()
	{
		Debug.Log("Menu title init");
	}
	
	public void OnMenuStart()
	{
		Debug.Log("Menu title starts");
	}
	
	public void OnMenuEnd()
	{
		Debug.Log("Menu title ends");
	}
	
	public void OnAnimEnd()
	{
		animEnd = true;
	}
	
	public void OnLanguageChanged2(int id)
	{
		languageId = id;
		languageChanged = true;
	}
}
