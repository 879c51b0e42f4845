using UnityEngine;

public class PantallaBuyLite : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {        
    }
    
    // Update is called once per frame
    void Update()
    {
    }
    
    /*
     * Si click en el boton de cerrar le mando mensaje a al parent y escondo todo
     * Si click en buy, abro el url de la tienda y escondo todo
    */
    public void OnBotonLitePressed(BotonLite.Id id)
    {
        bool extinguish = false;
        
        if (id==BotonLite.Id.close)
        {
            // Both buttons hide the whole screen tree and then tell the parents it closed.
            gameObject.SetActiveRecursively(false);

            extinguish = true;
        }
        else if (id==BotonLite.Id.buy)
        {
            GameObject xl = GameObject.Find("xLocalytics");
            
            if (xl!=null)
            {
                // The analytics event is sent only when an object named xLocalytics exists.
                xl.SendMessage("TagEventSimple", "buyAppPressed", SendMessageOptions.DontRequireReceiver);
            }
            
            Application.OpenURL(Constants.buyUrl);
            gameObject.SetActiveRecursively(false);
            
            extinguish = true;
        }
        
        if (extinguish)
        {
            gameObject.SendMessageUpwards("OnPantallaBuyClosed", SendMessageOptions.DontRequireReceiver);
        }
    }

    public void Show()
    {
        gameObject.SetActiveRecursively(true);
    }
}
