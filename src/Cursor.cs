/*
 * Moves a sprite toward the mouse position each frame and fades its alpha toward a target chosen
 * by the shared static nextState. It can also draw a screen-space texture over its position.
 */
using UnityEngine;

public class Cursor : MonoBehaviour {
	public bool dontAdjustPosition = false;
	public Camera myCamera;
	public bool asGuiObject = false;
	public Texture2D textureInactive;
	public Texture2D textureActive;
	public int textureOffsetX = 0;
	public int textureOffsetY = 0;
	public int textureWidth = 0;
	public int textureHeight = 0;
	public float alphaInactive = 0.5f;
	public float alphaSpeed = 0.1f;
	public float adjustPositionSpeed = 1f;
	public enum State {
		disabled,
		inactive,
		active
	}
	/// <summary>
	/// Because this field is static, a single value drives every Cursor instance; each instance
	/// reacts on its own next Update.
	/// </summary>
	public static State nextState;
	
	private State state = State.disabled;
	private Transform sprite;
	private bool started = false;
	private float targetAlpha = 0;
	
	// Use this for initialization
	void Start () {
		// The child must be named "Sprite". Every alpha read and write goes through its renderer
		// material.
		sprite = transform.Find("Sprite");
	}
	
	// Update is called once per frame
	void Update () {

		// hide before rendering the first frame
		if(!started) {
			// Since state is forced to disabled here, a nextState other than disabled starts its
			// transition in this same frame.
			state = State.disabled;
			targetAlpha = 0;
			UtilSetAlpha(sprite, 0);
			if(asGuiObject) {
				sprite.renderer.enabled = false;
			}
			started = true;
		}

		// transitions
		if(state != nextState) {
			if(nextState == State.active) {
				targetAlpha = 1;
			} else if(nextState == State.inactive) {
				targetAlpha = alphaInactive;
			} else if(nextState == State.disabled) {
				targetAlpha = 0;
				UtilSetAlpha(sprite, 0);
			}
			state = nextState;
		}
		
		// fade in and out alpha
		float alpha = UtilGetAlpha(sprite);
		if(alpha != targetAlpha) {
			// alphaSpeed is in units per second. For example, with alpha 0.5, a target of 1, a
			// speed of 0.1 and a 0.02 s frame, alpha becomes 0.502.
			float distBefore = targetAlpha - alpha;
			if(distBefore < 0) {
				alpha -= alphaSpeed * Time.deltaTime;
			} else {
				alpha += alphaSpeed * Time.deltaTime;
			}
			float distAfter = targetAlpha - alpha;
			// When a step crosses the target, the value snaps to the target, so alpha never
			// overshoots and then oscillates.
			if(distAfter >= 0 && distBefore < 0) {
				alpha = targetAlpha;
			}
			if(distAfter < 0 && distBefore >= 0) {
				alpha = targetAlpha;
			}
			UtilSetAlpha(sprite, alpha);
		}
		
		// move towards mouse position
		Vector3 pos = transform.position;
		Camera cam = (myCamera == null ? Camera.main : myCamera);
		var screenPos = cam.ScreenToWorldPoint(Input.mousePosition);
		var target = new Vector3(screenPos.x, screenPos.y, pos.z); // don't adjust z
		Vector3 dist = target - pos;
		if(dist.magnitude > 0) {
			// Each frame covers a fraction adjustPositionSpeed × deltaTime of the remaining
			// distance, so the cursor eases in and slows as it nears the target.
			Vector3 move = dist * adjustPositionSpeed * Time.deltaTime;
			transform.position = new Vector3(pos.x + move.x, pos.y + move.y, pos.z);
			if(dontAdjustPosition) {
				transform.position = target;
			}
		}
	}
	
	void UtilSetAlpha(Transform t, float a) {
		Color c = t.renderer.material.color;
		t.renderer.material.color = new Color(c.r, c.g, c.b, a);
	}
	
	float UtilGetAlpha(Transform t) {
		return t.renderer.material.color.a;
	}
	
	/// <summary>
	/// Only runs for GUI cursors. GUI y runs downward from the top, so both screen points are
	/// flipped with Screen.height - y.
	/// </summary>
	void OnGUI() {
		if(!asGuiObject) {
			return;
		}
		
		GUI.depth = -1;
		
		Camera cam = ( myCamera == null ? Camera.main : myCamera );
		Vector3 point = cam.WorldToScreenPoint(transform.position);
		Vector3 point2 = new Vector3(point.x, Screen.height - point.y, point.z);
		// Converts the texture's pixel size to world units. For example, 64 × 0.008 gives 0.512
		// units, which is then projected to screen pixels to get the drawn size.
		Vector3 point3 = transform.position + new Vector3(textureWidth * Constants.PIXEL_SIZE, textureHeight * Constants.PIXEL_SIZE, 0);
		Vector3 point4 = cam.WorldToScreenPoint(point3);
		Vector3 point5 = new Vector3(point4.x, Screen.height - point4.y, point4.z);
		
		Texture2D texture = null;
		// The disabled state has no texture, so nothing is drawn in that state.
		if(state == State.active) {
			texture = textureActive;
		} else if(state == State.inactive) {
			texture = textureInactive;
		}

		if(texture != null) {
			int x = textureOffsetX;
			int y = textureOffsetY;
			int width = (int)Mathf.Abs(point5.x - point.x);
			int height = (int)Mathf.Abs(point5.y - point2.y);
			GUI.DrawTexture(new Rect(point2.x + x, point2.y + y, width, height), texture);
		}
	}
}
