using UnityEngine;

/// <summary>
/// Menu and HUD button: shows texture2 while pressed and reports OnButtonDown(id) to reportTo,
/// or up through its parents when reportTo is not set.
/// </summary>
public class Boton : MonoBehaviour {

	public ButtonId id;
	public Texture2D texture1;
	public Texture2D texture2;
	public Transform reportTo;
	private bool disabled;

	// Use this for initialization
	void Start () {
		if (texture1 != null) {
			renderer.material.mainTexture = texture1;
		}
	}

	public void SetTextures(Texture2D t1, Texture2D t2) {
		texture1 = t1;
		texture2 = t2;
		renderer.material.mainTexture = texture1;
	}

	public void SetDisabled(bool _disabled) {
		disabled = _disabled;
	}

	public void OnMouseDown() {
		if (disabled) {
			return;
		}
		renderer.material.mainTexture = texture2;
		if (reportTo != null) {
			reportTo.gameObject.SendMessage("OnButtonDown", id);
		}
		else {
			gameObject.SendMessageUpwards("OnButtonDown", id, SendMessageOptions.RequireReceiver);
		}
	}

	public void OnMouseUp() {
		renderer.material.mainTexture = texture1;
	}
}
