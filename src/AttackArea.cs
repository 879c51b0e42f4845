/*
 * A trigger hitbox that checks each collider overlapping it on every physics step. For colliders
 * in sparksLayerMask it spawns at most one spark effect at a time. It then sends OnAttackHit,
 * carrying its facing and instant-kill flag, to that collider's object and its parents. Owners
 * call SetFacing to mirror the area and change the facing that later hits report.
 */
using UnityEngine;

public class AttackArea : MonoBehaviour
{

    public Enums.Facing facing = Enums.Facing.RIGHT;
    public bool instantKill = false;
    public GameObject sparksFX;
    public LayerMask sparksLayerMask;
    /// <summary>
    /// Holds the live spark instance. Once that object is destroyed, Unity's null check treats it
    /// as empty and the next overlap may spawn a new spark.
    /// </summary>
    GameObject sparksInst;

    public bool ignoreBoxesFix;
    public bool useSpecificOffsets;
    public float offsetXLeft, offsetXRight;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnTriggerStay(Collider collider)
    {
        GameObject obj = collider.transform.gameObject;

        // Sparks and similar FX
        bool _validSparks = ((sparksLayerMask.value 
            & (1 << collider.gameObject.layer)) != 0);

        if (sparksFX && !sparksInst && _validSparks)
        {
            Vector3 position = obj.transform.position;
            
            // Either way the spark sits 0.2 above the target. Facing RIGHT moves it 0.35 left and
            // LEFT moves it 0.35 right.
            if (facing == Enums.Facing.RIGHT)
                position -= new Vector3(0.35f, -0.2f, 0);
            else
                position += new Vector3(0.35f, 0.2f, 0);
            
            position.z = -1;
            sparksInst = Instantiate(sparksFX, position, 
                sparksFX.transform.rotation) as GameObject;
            sparksInst.GetComponent<Sprite>().facing = facing;
        }

        // Box colliders can still get sparks, because that step runs first, but they never receive
        // the hit.
        if (ignoreBoxesFix)
        {
            Debug.Log("Ignore boxes " + obj.layer);
            if (obj.layer == Constants.LayerBoxes)
            {
                Debug.Log("Ignoring collision with " + obj.name);
                return;
            }
        }

        // A new hit is sent on every stay frame, so receivers have to ignore repeats themselves.
        Structs.AttackHit hit = new Structs.AttackHit();
        hit.facing = facing;
        hit.instantKill = instantKill;

        // Send message
        obj.SendMessageUpwards("OnAttackHit", hit, SendMessageOptions.DontRequireReceiver);
    }

    public void SetFacing(Enums.Facing _facing)
    {
        Vector3 locPos = transform.localPosition;
        if (useSpecificOffsets)
        {
            if (_facing == Enums.Facing.LEFT)
            {
                locPos = new Vector3(offsetXLeft, locPos.y, locPos.z);
            }
            else
            {
                locPos = new Vector3(offsetXRight, locPos.y, locPos.z);
            }
            transform.localPosition = locPos;
        }
        else
        {
            // Without fixed offsets the current x is mirrored by sign. For example, x = 0.5 turned
            // LEFT becomes -0.5.
            float sign = _facing == Enums.Facing.LEFT ? -1 : 1;
            transform.localPosition = new Vector3(
                sign * Mathf.Abs(locPos.x), locPos.y, locPos.z);

        }
        facing = _facing;
    }
}
