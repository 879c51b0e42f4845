/*
 * A language selection popup: MLButton children send their clicks upward to OnMLButtonDown, which
 * stores the chosen language id under the "language" preference and announces it with
 * OnLanguageChanged. Show and Hide switch the renderer and collider of each direct child on or
 * off, without deactivating any objects.
 */
using UnityEngine;

public class MLPopup : MonoBehaviour
{
    // Listener
    private Transform listener;
    
    // Use this for initialization
    void Start()
    {        
    }
    
    // Update is called once per frame
    void Update()
    {
    }
    
    /// <summary>
    /// A listener set with SetListener gets the message directly and must handle it; without a
    /// listener, the message goes up the hierarchy and may go unhandled.
    /// </summary>
    private void OnMLButtonDown(MLButton.Id id)
    {
        Debug.Log("ML on button down, listener "+listener);
        MLConstants.LanguageId l = MLConstants.LanguageId.en;
        
        switch (id)
        {
        case MLButton.Id.english:
            l = MLConstants.LanguageId.en;
            break;
        case MLButton.Id.spanish:
            l = MLConstants.LanguageId.es;
            break;
        case MLButton.Id.japanese:
            l = MLConstants.LanguageId.jp;
            break;
        default:
            Debug.LogWarning("Language not supported");
            break;
        }
        
        PlayerPrefs.SetInt("language", (int)l);
        
        if (listener!=null)
        {
            listener.gameObject.SendMessage("OnLanguageChanged", (int)l);
        }
        else
        {
            gameObject.SendMessageUpwards("OnLanguageChanged", (int)l, SendMessageOptions.DontRequireReceiver);
        }
    }
    
    public void Show()
    {
        foreach (Transform t in transform)
        {
            t.renderer.enabled = true;
            t.collider.enabled = true;
        }
    }
    
    public void Hide()
    {
        foreach (Transform t in transform)
        {
            t.renderer.enabled = false;
            t.collider.enabled = false;
        }
    }

    public void SetListener(Transform t)
    {
        listener = t;
    }
}
