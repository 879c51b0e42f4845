using UnityEngine;

/// <summary>
/// Cycles through the textures as a looping animation at a fixed frame rate, updating the
/// renderer's main texture every frame.
/// </summary>
public class WhiteLoading : MonoBehaviour {

    public Texture2D[] textures;
    int textureIndex = 0;
    float timer = 0;
    float framerate = 20;

    // Use this for initialization
    void Start () {
    
    }
	
    // Update is called once per frame
    void Update ()
    {
        timer += Time.deltaTime;

        // Change textures index after enough time has passed.
        while (timer > 1.0f / framerate)
        {
            textureIndex++;
            if (textureIndex >= textures.Length)
                textureIndex = 0;

            timer -= 1.0f / framerate;
        }

        // Change the texture on the material.
        if (textureIndex < textures.Length)
            transform.renderer.material.mainTexture = textures[textureIndex];
    }

}
