/*
 * Places the camera each frame at the target's position plus a look offset that slides toward the
 * side the target faces and a move offset taken from MoveCamera, clamped to a rectangle mirrored
 * by facing and eased back to zero in FixedUpdate. With limits enabled the view is then pushed
 * back inside the level bounds or the target's CameraLimit bounds, and scroll plane textures are
 * offset for parallax.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour
{
	public float offsetZ = -10f;
	public float transitionSpeed = 5f;
	public float lookRange = 5f;
	public float lookSpeed = 2f;

	public White target;

	public Transform leftLookLimit;
	public Transform rightLookLimit;
	public Transform topLookLimit;
	public Transform bottomLookLimit;
	private Rect lookLimits;
	private Vector3 look;
	
	public ScrollPlane[] scrollPlanes; // Parallax effect

	private float lookOffset;
	public Transform topLimit;
	public Transform bottomLimit;
	public Transform leftLimit;
	public Transform rightLimit;
	private Rect limits;
	public bool disableLimits = true;
	public MoveCamera moveCamera;
	public float moveZeroTolerance = 0.1f;
	public Transform topMoveLimit;
	public Transform bottomMoveLimit;
	public Transform leftMoveLimit;
	public Transform rightMoveLimit;
	private Vector3 move;
	private Rect moveLimitsRight;
	private Rect moveLimitsLeft;
	private Rect moveLimits;

	[System.Serializable]
	public class ScrollPlane
	{
		public Transform transform;
		public float factorX;
		public float factorY;
	}
	
	// Use this for initialization
	void Start ()
	{
		// Limites de posición de la cámara para mostrar looking up/down/left/right
		Vector3 tleftLook = leftLookLimit.transform.position;
		Vector3 trightLook = rightLookLimit.transform.position;
		Vector3 ttopLook = topLookLimit.transform.position;
		Vector3 tbottomLook = bottomLookLimit.transform.position;
		tleftLook -= transform.position;
		trightLook -= transform.position;
		ttopLook -= transform.position;
		tbottomLook -= transform.position;
		// Offsets are taken relative to the camera's start position, with absolute width and
		// height. For example, markers at x -3 and 4 give xMin -3 and xMax 4. Look starts at xMax,
		// yMax, and its z carries offsetZ, the camera's depth offset from the target; only look.x
		// changes later, so the vertical look stays at yMax.
		lookLimits = new Rect (tleftLook.x, tbottomLook.y, Mathf.Abs (trightLook.x - tleftLook.x), Mathf.Abs (ttopLook.y - tbottomLook.y));
		// Mire a la derecha arriba al inicio
		look = new Vector3 (lookLimits.xMax, lookLimits.yMax, offsetZ);
		lookOffset = 0f;

		// Limites de posición de la cámara para no salir del escenario
		Vector3 tleft = leftLimit.transform.position;
		Vector3 tright = rightLimit.transform.position;
		Vector3 ttop = topLimit.transform.position;
		Vector3 tbottom = bottomLimit.transform.position;
		limits = new Rect (tleft.x, tbottom.y, Mathf.Abs (tright.x - tleft.x), Mathf.Abs (ttop.y - tbottom.y));

		// Mover la cámara con MoveCamera
		Vector3 tleftMove = leftMoveLimit.transform.position;
		Vector3 trightMove = rightMoveLimit.transform.position;
		Vector3 ttopMove = topMoveLimit.transform.position;
		Vector3 tbottomMove = bottomMoveLimit.transform.position;
		tleftMove -= transform.position;
		trightMove -= transform.position;
		ttopMove -= transform.position;
		tbottomMove -= transform.position;
		moveLimitsRight = new Rect (tleftMove.x, tbottomMove.y, Mathf.Abs (trightMove.x - tleftMove.x), Mathf.Abs (ttopMove.y - tbottomMove.y));
		// This is the mirror of moveLimitsRight about x = 0: with markers at -2 and 6, the right
		// rect spans -2 to 6 and the left spans -6 to 2.
		moveLimitsLeft = new Rect (-trightMove.x, tbottomMove.y, Mathf.Abs (trightMove.x - tleftMove.x), Mathf.Abs (ttopMove.y - tbottomMove.y));
		move = Vector3.zero;

		// Poner la posición bien al inicio
		transform.position = target.transform.position + look + move;
	}

	// Update is called once per frame
	void Update ()
	{
		// Calcula Look
		Enums.Facing facing = target.GetFacing ();
		// May be null, and then only the level limits apply.
		Transform cameraLimit = target.GetCameraLimit ();
		// Si mira a la izquierda, pero es posible mover el lookoffset hacia la izquierda...
		if (facing == Enums.Facing.LEFT && look.x > lookLimits.xMin) {
			look += new Vector3 (-transitionSpeed * Time.deltaTime, 0, 0);
		}
		// De lo contrario, si mira a la derecha pero es posible mover el lookoffset hacia la derecha...
		else if (facing == Enums.Facing.RIGHT && look.x < lookLimits.xMax) {
			look += new Vector3 (transitionSpeed * Time.deltaTime, 0, 0);
		}

		// Calcula Move
		if (facing == Enums.Facing.LEFT) {
			moveLimits = moveLimitsLeft;
		} else {
			moveLimits = moveLimitsRight;
		}
		// A zero moveValue leaves move alone so FixedUpdate can ease it back; a nonzero value
		// replaces move every frame, overriding that easing.
		if (moveCamera.moveValue != Vector3.zero) {
			move = moveCamera.moveValue;
		}
		// Clamps move into the rectangle for the current facing and writes it back, so the clamp
		// persists. For example, with xMax 3 and move.x 5, tmove.x is -2 and move.x ends at 3.
		Vector3 tmove = Vector3.zero;
		if (move.x > moveLimits.xMax) {
			tmove += new Vector3(moveLimits.xMax - move.x, 0, 0);
		}
		if (move.x < moveLimits.xMin) {
			tmove += new Vector3(moveLimits.xMin - move.x, 0, 0);
		}
		if (move.y > moveLimits.yMax) {
			tmove += new Vector3(0, moveLimits.yMax - move.y, 0);
		}
		if (move.y < moveLimits.yMin) {
			tmove += new Vector3(0, moveLimits.yMin - move.y, 0);
		}
		move += tmove;

		transform.position = target.transform.position + look + move;

		// Mantener la cámara dentro del escenario
		if (!disableLimits) {
			Vector3 fix = Vector3.zero;
			float nearClip = camera.nearClipPlane;
			// These are the world-space corners of the view. Each fix is the distance that pulls
			// an edge back onto its limit; for example, bottomLeft.x -1 against a limit of 0 gives
			// fix.x +1.
			Vector3 upperRight = camera.ScreenToWorldPoint (new Vector3 (Screen.width, Screen.height, nearClip));
			Vector3 bottomLeft = camera.ScreenToWorldPoint (new Vector3 (0, 0, 0));
			Rect _limits = new Rect ();
			bool _useLeft = false;
			bool _useRight = false;
			bool _useTop = false;
			bool _useBottom = false;
			// A side of the CameraLimit collider's bounds replaces the level limit only when that
			// side's flag is set on its CameraLimit component.
			if (cameraLimit != null) {
				Bounds bounds = cameraLimit.collider.bounds;
				_limits = new Rect (bounds.min.x, bounds.min.y, bounds.size.x, bounds.size.y);
				CameraLimit c = cameraLimit.GetComponent<CameraLimit> ();
				_useLeft = c.left;
				_useRight = c.right;
				_useTop = c.top;
				_useBottom = c.bottom;
			}
			if (bottomLeft.x < (_useLeft ? _limits.xMin : limits.xMin))
				fix += new Vector3 ((_useLeft ? _limits.xMin : limits.xMin) - bottomLeft.x, 0, 0);
			if (upperRight.x > (_useRight ? _limits.xMax : limits.xMax))
				fix += new Vector3 ((_useRight ? _limits.xMax : limits.xMax) - upperRight.x, 0, 0);
			if (bottomLeft.y < (_useBottom ? _limits.yMin : limits.yMin))
				fix += new Vector3 (0, (_useBottom ? _limits.yMin : limits.yMin) - bottomLeft.y, 0);
			if (upperRight.y > (_useTop ? _limits.yMax : limits.yMax))
				fix += new Vector3 (0, (_useTop ? _limits.yMax : limits.yMax) - upperRight.y, 0);
			transform.position += fix;
		}

		// Paralaje
		foreach (ScrollPlane plane in scrollPlanes) {
			// Only the x offset is set, so each texture scrolls by factorX times the camera's
			// world x.
			Material material = plane.transform.renderer.material;
			material.SetTextureOffset ("_MainTex", new Vector2 (plane.factorX * transform.position.x, 0));
		}
	}

	// Usamos FixedUpdate por los cálculos con Rigidbody, ej. move hacia Look
	void FixedUpdate ()
	{
		// Shrinks move along its own direction by transitionSpeed per second and snaps it to zero
		// below moveZeroTolerance, so it settles instead of hovering around zero.
		if (move != Vector3.zero) {
			move += -move.normalized * transitionSpeed * Time.deltaTime;
			if (move.magnitude < moveZeroTolerance) {
				move = Vector3.zero;
			}
		}
	}
}
