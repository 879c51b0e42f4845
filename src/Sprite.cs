/*
 * Renders an animated sprite by putting one texture on its material each frame and sizing and
 * placing the transform from that frame's pixel metrics. The texture comes from the frameset
 * chosen by framesetIndex in the tagged FramesObject, or straight from its flat frames list when
 * no valid frameset is chosen. Facing mirrors the texture scale and the x offset, and an
 * end-of-animation signal is passed up the hierarchy as SpriteEndAnim.
 */
using UnityEngine;

public class Sprite : MonoBehaviour {
	public int framesetIndex = -1;
	public float frame = 0;
	public Enums.Facing facing = Enums.Facing.RIGHT;
	public bool dontAdjust = false;
	public bool dontAdjustZ = false;
	public int frameOffset = 0;
	
	private FramesObject framesObject;
	private FramesObject.Frameset frameset;
	private bool endAnimFlag;
	
	// Use this for initialization
	void Start () {
		framesObject = GameObject.FindWithTag("FramesObject").GetComponent<FramesObject>();
		endAnimFlag = false;
		SetFrameset(framesetIndex);
		SetFacing(facing);
	}
	
	// Update is called once per frame
	void Update () {		
		if (frameset != null) {
			// frame is truncated, then shifted: frame 2.7 with frameOffset 1 gives index 3; an
			// out-of-range index keeps the previous texture.
			int index = (int)frame + frameOffset;
			if (index >= 0 && index < frameset.textures.Length) {
				renderer.material.mainTexture = frameset.textures[index];
			}
		}
		else {
			int index = (int)frame + frameOffset;
			if (index >= 0 && index < framesObject.frames.Length) {
				renderer.material.mainTexture = framesObject.frames[index].texture;
			}
		}
		
		float width = 1;
		float height = 1;
		float offsetX = 0;
		float offsetY = 0;
		float offsetZ = 0;
		
		// A frameset gives one size and offset for all its frames; without one, each flat frame
		// has its own, and an out-of-range index falls back to 1 by 1 pixels at zero offset.
		if (frameset != null) {
			width = frameset.width;
			height = frameset.height;
			offsetX = frameset.offsetX;
			offsetY = frameset.offsetY;
			offsetZ = frameset.offsetZ;
		}
		else {
			int index = (int)frame + frameOffset;
			if (index >= 0 && index < framesObject.frames.Length) {
				width = framesObject.frames[index].width;
				height = framesObject.frames[index].height;
				offsetX = framesObject.frames[index].offsetX;
				offsetY = framesObject.frames[index].offsetY;
				offsetZ = framesObject.frames[index].offsetZ;
			}
		}
		if (!dontAdjust) {
			transform.localScale = new Vector3(width * Constants.PIXEL_SIZE, height * Constants.PIXEL_SIZE, 1);
			transform.localPosition = new Vector3((facing == Enums.Facing.LEFT ? -1 : 1) * offsetX * Constants.PIXEL_SIZE, offsetY * Constants.PIXEL_SIZE, dontAdjustZ ? 0 : offsetZ * Constants.ZOFFSET_UNIT_SIZE);
		}
		// Sent to this object and its ancestors once per OnEndAnim call, after this frame's
		// layout.
		if (endAnimFlag) {
			endAnimFlag = false;
			gameObject.SendMessageUpwards("SpriteEndAnim", this, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void SetFrameset(int fs) {
		if (fs >= 0 && fs < framesObject.framesets.Length)
			frameset = framesObject.framesets[fs];
		else
			frameset = null;
		framesetIndex = fs;
		// Called directly so the new frameset shows at once, which needs framesObject to be set by
		// Start first.
		Update();
	}
	
	public void SetFacing(Enums.Facing _facing) {
		float sign = (_facing == Enums.Facing.LEFT) ? -1 : 1;
		if (!dontAdjust) {
			float offsetX = 0;
			float offsetY = 0;
			float offsetZ = 0;
			if (frameset == null) {
				int index = (int)frame + frameOffset;
				if (index >= 0 && index < framesObject.frames.Length) {
					offsetX = framesObject.frames[index].offsetX;
					offsetY = framesObject.frames[index].offsetY;
					offsetZ = framesObject.frames[index].offsetZ;
				}
			}
			else {
				offsetX = frameset.offsetX;
				offsetY = frameset.offsetY;
				offsetZ = frameset.offsetZ;
			}
			
			transform.localPosition = new Vector3(sign * offsetX * Constants.PIXEL_SIZE, offsetY * Constants.PIXEL_SIZE, offsetZ * Constants.ZOFFSET_UNIT_SIZE);
		}
		// A negative x texture scale mirrors the image for left facing.
		renderer.material.SetTextureScale("_MainTex", new Vector2(sign, 1));
		facing = _facing;
	}
	
	public void OnEndAnim() {
		endAnimFlag = true;
	}
}
