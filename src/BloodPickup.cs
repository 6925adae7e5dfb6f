/*
 * Caches the parent object's Rigidbody, Collider and InteractableObjectScript on start. Start goes
 * through the virtual Initialize, so subclasses can change what gets looked up.
 */
using UnityEngine;

public class BloodPickup : MonoBehaviour
{
    public Rigidbody myRb;
    public Collider myCol;
    public InteractableObjectScript BaseScript;
	private Vector3 BaseScale;

    //==========================================================================
    void Start()
    {
        Initialize();
    }

    //--------------------------------------------------------------------------
    public virtual void Initialize()
    {
        myRb = transform.parent.gameObject.GetComponent<Rigidbody>();
        BaseScript = gameObject.transform.parent.GetComponent<InteractableObjectScript>();
        myCol = transform.parent.gameObject.GetComponent<Collider>();
    }
}
