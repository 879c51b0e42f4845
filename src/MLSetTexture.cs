using UnityEngine;

public class MLSetTexture : MonoBehaviour
{
	/// <summary>
	/// Set for screens that stay open while the language changes, such as the pause menu.
	/// </summary>
	public bool continously;

	public Texture2D[] textures;

	private void Start()
	{
		// Set texture en lenguaje
		int language = PlayerPrefs.GetInt("language", 0);
		// textures must have one entry per language, in LanguageId order.
		renderer.material.mainTexture = textures[language];
	}

	private void Update()
	{
		// Para el menu de pausa (para que se actualice cuando cambie el lenguaje)
		if (continously)
		{
            int language = PlayerPrefs.GetInt("language", 0);
            renderer.material.mainTexture = textures[language];
		}
	}
}
