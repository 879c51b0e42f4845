/*
 * Plays named sound effects and background music. Play maps a name to a clip index in sounds, then
 * PlayAudioClip spawns a temporary AudioSource object at the main camera, parented to it so the
 * sound follows, and destroys it after the clip's length. Music uses the main camera's own
 * AudioSource, with a one-time start offset that SetPlayMusicOffset stores and PlayMusic consumes,
 * so the offset must be set before that call.
 */
using System;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public AudioClip[] sounds;
    /// <summary>
    /// Alternates footstep clips; it starts false, so the first step plays sounds[16] and the next
    /// sounds[15].
    /// </summary>
    private bool lastStepWasLeft;
    /// <summary>
    /// Object of the latest footstep, used to skip a new step while that one is still playing.
    /// </summary>
    private GameObject stepSound;
	
	public AudioClip[] musics;
	private float offset = 0.0f;

    

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public void Play(string soundName)
    {
        AudioClip toPlay = null;

        float volume = 1.0f;

        // A name with no case leaves toPlay null, so nothing plays; some names share a clip, e.g.
        // "menu-1" and "epilogue-risa" both use sounds[18].
        switch (soundName)
        {
            case "coin":
                toPlay = sounds[0];
                volume = 0.7f;
                break;
            case "enemyJump":
                toPlay = sounds[1];
                break;
            case "Fire":
            case "Speed":
                toPlay = sounds[2];
                break;
            case "Jump":
                toPlay = sounds[3];
                break;
            case "enemyDie":
                toPlay = sounds[4];
                volume = 0.7f;
                break;
            case "enemyHitted":
                // Picks sounds[5] or sounds[6] evenly, then about one time in three replaces the
                // pick with sounds[8], giving roughly 33% for sounds[8] and 33.5% for each of the
                // other two.
                toPlay = (UnityEngine.Random.value > 0.5f) ? sounds[5] : sounds[6];
                toPlay = (UnityEngine.Random.value < 0.33) ? sounds[8] : toPlay;
                volume = 0.7f;
                break;


            case "palanca":
                toPlay = sounds[7];
                break;
            case "whiteJump":
                toPlay = sounds[9];
                break;
            case "whiteAttack":
                toPlay = sounds[10];
                break;
            case "whiteHitted":
                toPlay = sounds[11];
                break;
            case "whiteHitted2":
                toPlay = sounds[12];
                break;
            case "whiteDie":
                toPlay = sounds[13];
                break;
            case "whiteIsGrounded":
                toPlay = sounds[14];
                break;
            case "whiteWalking":
                // Also true once the previous step's object has been destroyed, because a
                // destroyed Unity object compares equal to null.
                if (stepSound == null || !stepSound.audio.isPlaying)
                {
                    toPlay = (lastStepWasLeft) ? sounds[15] : sounds[16];
                    lastStepWasLeft = !lastStepWasLeft;
                }
                else
                {
                    toPlay = null;   
                }
                break;
            case "hitSparks":
                toPlay = sounds[17];
                break;

            case "epilogue-thunder":
                toPlay = sounds[19];
                break;
            case "epilogue-risa":
                toPlay = sounds[18];
                break;
            case "menu-1":
                toPlay = sounds[18];
                break;

            case "menu-2":
                toPlay = sounds[19];
                break;
            case "menu-3":
                toPlay = sounds[20];
                break;

            case "finalboss-risa":
                toPlay = sounds[21];
                break;

            case "finalboss-muere":
                toPlay = sounds[22];
                break;

            case "finalboss-ataca":
                toPlay = sounds[23];
                break;

            case "level-end":
                toPlay = sounds[24];
                break;
                    
        }
        AudioSource src = null;
        if (toPlay != null)
        {
            src = PlayAudioClip(toPlay, Camera.main.transform.position, volume);
            src.transform.parent = Camera.main.transform;
            if (soundName == "whiteWalking")
            {
                stepSound = src.gameObject;
                // Besides the clip-length destruction scheduled in PlayAudioClip, the step object
                // is scheduled for destruction after 0.3 s, after which the null check above lets
                // the next step play.
                UnityEngine.Object.Destroy(stepSound, 0.3f);
            }
        }
    }
    private AudioSource PlayAudioClip(AudioClip clip, Vector3 position, float volume)
    {
        GameObject gameObj = new GameObject("One shot audio");
        gameObj.transform.position = position;
        AudioSource audioSource = gameObj.AddComponent<AudioSource>();
        audioSource.clip = clip;
        audioSource.volume = volume;
        audioSource.Play();
        UnityEngine.Object.Destroy(gameObj, clip.length);
        return audioSource;
    }
    
	public void SetPlayMusicOffset(float _offset) {
		offset = _offset;
	}
	
	public void PlayMusic(int index) {
		AudioSource audio = Camera.main.audio;
		
		// Music indices are 1-based: index 1 plays musics[0], and zero or a negative index stops
		// the music.
		if (index <= 0) {
			StopMusic();
			return;
		}
		audio.clip = musics[index-1];
		Debug.Log("Music offset " + offset);
		audio.Play();
		// Set after Play, then cleared so the offset applies to this call only.
		audio.time = offset;
		offset = 0.0f;
	}
	
	public void StopMusic() {
		AudioSource audio = Camera.main.audio;
		audio.Stop();
	}
}
