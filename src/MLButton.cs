using UnityEngine;

public class MLButton : MonoBehaviour
{
    public enum Id
    {        
        english,
        japanese,
        spanish,
    }

    public Id id;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnMouseDown()
    {
        Debug.Log("ML Mouse down");
        // Sent upwards so a parent MLPopup can handle it through OnMLButtonDown.
        gameObject.SendMessageUpwards("OnMLButtonDown", id);
    }
}
