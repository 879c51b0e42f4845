using UnityEngine;

public class SetButtonLanguage : MonoBehaviour {
	
	public Texture2D[] textures;
	public Texture2D[] textures2;
	
	// Use this for initialization
	void Start () {
		Boton boton = gameObject.GetComponent<Boton>();
		// Uses language 0 when no preference is stored.
		int lang = PlayerPrefs.GetInt("language", 0);
		
		Utils2.SetButtonLanguage(boton, textures, textures2, lang);
	}
	
	// Update is called once per frame
	void Update () {
	}
}
