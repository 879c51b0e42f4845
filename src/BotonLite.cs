using UnityEngine;

/// <summary>
/// Forwards its click to the PantallaBuyLite screen, which must be assigned.
/// </summary>
public class BotonLite : MonoBehaviour
{    
    public PantallaBuyLite pantalla;

    public enum Id
    {
        close = 0,
        buy,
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
    
    public void OnMouseDown()
    {
        pantalla.OnBotonLitePressed(id);
    }
}
