/*
 * Plays menu music on the attached AudioSource and button sounds at the camera, ignoring
 * out-of-range indices.
 */
using UnityEngine;

public class MusicManagerMenu : MonoBehaviour
{

	public AudioClip[] clips;
	private int clipIndex = -1;
	
	public AudioClip[] buttonSounds;
	int storedClip;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	public void PlayClip(int _index)
	{
		if (_index >= 0 && _index < clips.Length) {
			audio.clip = clips[_index];
			audio.Play();
			clipIndex = _index;
		}
	}

	/// <summary>
	/// clipIndex stays -1 until a clip plays, and restoring -1 plays nothing; RestoreClip without
	/// SaveClip plays clip 0.
	/// </summary>
	public void SaveClip()
	{
		storedClip = clipIndex;
	}

	public void RestoreClip()
	{
		PlayClip (storedClip);
	}

	public void PlayMenuButton(int index)
	{
		if (index < 0 || index >= buttonSounds.Length) {
			return;
		}
		AudioSource.PlayClipAtPoint(buttonSounds[index], Camera.main.transform.position, 1);
	}
}
