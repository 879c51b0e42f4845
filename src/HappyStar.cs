using UnityEngine;

/// <summary>
/// Starts its animation at a random time so several stars don't play in sync.
/// </summary>
public class HappyStar : MonoBehaviour
{
	public string[] animations;
	public Transform position;

	// Use this for initialization
	void Start ()
	{
		Animation anim = position.animation;
		AnimationState state = anim[animations[animationIndex]];
		state.time = Random.Range(0.0f, state.length);
		anim.Play(animations[animationIndex]);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public int animationIndex;
}
