/*
 * Variant of BloodPickup that replaces the cached Rigidbody only when the parent has one. It keeps
 * an inspector-set CollapseScript unless one sits on this object, then has that script initialise
 * its mesh.
 */
using UnityEngine;

public class BloodPickupMeshBased : BloodPickup
{

    public CollapseObject CollapseScript;

    //--------------------------------------------------------------------------
    public override void Initialize()
    {
        if (transform.parent.gameObject.GetComponent<Rigidbody>() != null)
        {
            myRb = transform.parent.gameObject.GetComponent<Rigidbody>();
        }
        BaseScript = gameObject.transform.parent.GetComponent<InteractableObjectScript>();
        myCol = transform.parent.gameObject.GetComponent<Collider>();
        if (GetComponent<CollapseObject>() != null)
        {
            CollapseScript = GetComponent<CollapseObject>();
        }
        CollapseScript.InitializeMesh();
    }
}
