/*
 * Holds static helpers for posing and playing animations, converting world points to GUI space,
 * combining collider bounds, checking for blank strings and applying language textures to buttons.
 */
using System;
using UnityEngine;

public class Utils2 {
	
	public static void RewindAndStop(Animation anim, string animName){
		AnimationState state = anim[animName];
		// A speed of 0 at time 0 holds the clip on its first frame.
		state.speed = 0;
		state.time = 0;
		anim.Play(animName);			
	}
	
	public static void ForwardAndStop(Animation anim, string animName){
		AnimationState state = anim[animName];
		state.speed = 0;
		state.time = state.length;
		anim.Play(animName);			
	}
	
	public static void Play(Animation anim, string animName, float animTime = 1.0f){
		AnimationState state = anim[animName];
		// animTime scales the duration: 2 gives a speed of 0.5, so the clip takes twice its
		// length.
		state.speed = 1 / animTime;
		state.time = 0;
		anim.Play(animName);			
	}
	
	public static void ReversePlay(Animation anim, string animName, float animTime = 1.0f){
		AnimationState state = anim[animName];
		// A negative speed starting at the clip's end plays it backward.
		state.speed = -1 / animTime;
		state.time = state.length;
		anim.Play(animName);		
	}
	
	public static Vector2 WorldToGUI(Vector3 position){
		Vector3 pos =  Camera.mainCamera.WorldToScreenPoint(position);
		return new Vector2(pos.x, Screen.height - pos.y);
	}
	
	public static Bounds GetBounds(Transform t) {
	    // Starts from an empty Bounds at the transform's own position.
	    return GetBoundsRecursively(t, new Bounds(t.position, Vector3.zero));
	}
	
	private static Bounds GetBoundsRecursively(Transform t, Bounds b) {
	    // Only enabled colliders count, on t and all its descendants.
	    if(t.collider != null && t.collider.enabled) {
	        b.Encapsulate(t.collider.bounds.min);
	        b.Encapsulate(t.collider.bounds.max);
 	   }
    	foreach(Transform t2 in t) {
        	b = GetBoundsRecursively(t2, b);
   		 }
    	return b;
	}
	
	public static bool IsEmpty(string s)
	{
	    // Strings that are null, empty or whitespace-only all count as empty.
	    return (s == null || s.Length == 0 || s.Trim() == String.Empty);
	}
	
	public static void SetButtonLanguage(Boton boton, Texture2D[] textures1, Texture2D[] textures2, int _languageId){
		// _languageId must be a valid index into both arrays.
		boton.renderer.material.mainTexture = textures1[_languageId];
		boton.texture1 = textures1[_languageId];
		boton.texture2 = textures2[_languageId]; 
	}
}
