/*
 * Holds inspector-editable tables of textures with pixel offsets, sizes and a depth offset, either
 * grouped into framesets or as single frames; the class has no behavior of its own.
 */
using UnityEngine;

public class FramesObject : MonoBehaviour
{
	[System.Serializable]
	public class Frameset
	{
		public Texture2D[] textures;
		public int offsetX;
		public int offsetY;
		public int width;
		public int height;
		public int offsetZ;
	}
	public Frameset[] framesets;
	
	[System.Serializable]
	public class Frame
	{
		public Texture2D texture;
		public int offsetX;
		public int offsetY;
		public int width;
		public int height;
		public int offsetZ;
	}
	public Frame[] frames;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
