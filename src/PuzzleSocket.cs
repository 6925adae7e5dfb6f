/*
 * A socket that counts as solved while a matching key creature sits in it and all required bodies
 * are alive. A key arrives either on its own, as a creature whose identifier equals KeyID, or held
 * by the collider named Player; if the conditions pass then, SuccessActions drops it, freezes it,
 * parents it to the socket and marks it socketed. SolvePuzzle sends "Solved" to every PlayMakerFSM
 * on this object. Update reverses the solution when the conditions fail and solves again once
 * socketed and they pass; subclasses extend the virtual hooks.
 */
using UnityEngine;
using System.Collections;

public class PuzzleSocket : MonoBehaviour
{
	public GroupID KeyID;
	
	protected BodyComponentNPC m_KeyBody;
	
	protected bool bSocketed = false;
	
	
	public PlayerInput InputScript;
	public PlayerFunctions PlayerScript;
	public BodyComponent[] RequiredBodies;
	
	public bool bSolved = false;
	
	protected GameObject mainCam;
	
	public bool m_releaseKey;
	
	protected PlayMakerFSM[] m_FSMs;

    // Use this for initialization
    void Start()
    {
		mainCam = GameObject.FindGameObjectWithTag("MainCamera");
		// The object tagged MainCamera must carry PlayerInput and PlayerFunctions.
		InputScript = (PlayerInput)GameObject.FindGameObjectWithTag("MainCamera").GetComponent<PlayerInput>();
		PlayerScript = (PlayerFunctions)GameObject.FindGameObjectWithTag("MainCamera").GetComponent<PlayerFunctions>();
		m_FSMs = GetComponents<PlayMakerFSM>();
    }

    // Update is called once per frame
    void Update()
    {
		// The && order keeps PuzzleConditionsMet, which reads m_KeyBody, from running until the
		// socket is solved or socketed.
		if (bSolved && !PuzzleConditionsMet())
		{
			ReverseSolution();
		}
		
		if (!bSolved && bSocketed && PuzzleConditionsMet())
		{
			SolvePuzzle();	
		}
    }
	
	public void OnTriggerEnter(Collider other)
	{
		// Once solved, entering colliders are ignored.
		if (!bSolved)
		{
			BehaviorComCreature otherCreatureBehavior  = other.GetComponent<BehaviorComCreature>();

			if (other.name == "Player")
			{
                GameObject heldObject = PlayerScript.heldObject;
                if ( null != heldObject )
                {
                    BehaviorComponent otherBehavior = heldObject.GetComponent<BehaviorComponent>();
                    if ( null != otherBehavior && otherBehavior.GetSelfIdentifierFromBehavior() == KeyID )
                    {
                        // The key body is stored before the check because PuzzleConditionsMet
                        // reads it.
                        m_KeyBody = otherBehavior.GetOwningBody() as BodyComponentNPC;

						Debug.Log("KeyEntered");

                        // Attempt to solve
                        if ( PuzzleConditionsMet() )
                        {
							Debug.Log("KeyConditions");
                            SuccessActions( otherBehavior.gameObject );
                            // Disabling the socket's collider stops any further trigger events.
                            this.collider.enabled = false;
                        }
                    }
                }
			}
            else if ( null != otherCreatureBehavior )
			{
    			if( otherCreatureBehavior.GetSelfIdentifierFromBehavior() == this.KeyID )
				{
					m_KeyBody = otherCreatureBehavior.GetOwningBody() as BodyComponentNPC;
					Debug.Log("KeyEntered");

                    // Attempt to solve
                    if ( PuzzleConditionsMet() )
                    {
						Debug.Log("KeyConditions");
                        SuccessActions( otherCreatureBehavior.gameObject );
                        this.collider.enabled = false;
                    }
				}
			}
            else
            {
			
    			// Only colliders that are neither the player nor a creature come here; a player or
    			// creature with the wrong key is ignored, and the base FailureActions does
    			// nothing.
    			FailureActions( other.gameObject );
            }
		}
	}
	
	/// <summary>
	/// The key must have been alive last frame, then every required body; an empty RequiredBodies
	/// leaves only the key to check.
	/// </summary>
	public virtual bool PuzzleConditionsMet()
	{

		// This just checks the key for the sake of it, could be parsed through the 
        // required objects.
		if (!m_KeyBody.WasAliveAndWellLastFrame()) { return false; }
		
		for (int i = RequiredBodies.Length, iter = 0; iter < i; iter++)
		{
			if (!RequiredBodies[iter].WasAliveAndWellLastFrame()) { return false; }
		}

		return true;
	}
	
	public virtual void SuccessActions( GameObject Key )
	{


		// The key body is fetched again from the key object itself.
		m_KeyBody = Key.GetComponent<BodyComponentNPC>();

		
		// A key still in the player's hands is dropped first and the holding flag cleared.
		if (PlayerScript.heldObject == Key)
		{
			PlayerScript.DropObject();
			InputScript.PlayerHolding = false;
		}

		// SolvePuzzle runs before bSocketed is set; bSolved is already true, so Update does not
		// solve again.
		SolvePuzzle();
		
		if (Key.rigidbody)
		{
			Key.rigidbody.isKinematic = true;	
		}
		
		m_KeyBody.enabled = false;
		m_KeyBody.collider.enabled = false;

		
		Key.transform.parent = this.transform;
		Key.transform.localPosition = Vector3.zero;
		Key.transform.localRotation = Quaternion.identity;
		
		bSocketed = true;
		
		if (m_releaseKey)
		{
			// The coroutine is started by name, so it must stay named KeyRelease.
			StartCoroutine("KeyRelease");	
		}
		
	}

	public virtual void FailureActions( GameObject Key )
	{
		return;
	}
	
	public virtual void SolvePuzzle()
	{
		bSolved = true;
		for (int i = m_FSMs.Length, iter = 0; iter < i; iter++)
		{
			m_FSMs[iter].SendEvent("Solved");	
		}
	}
	
	private IEnumerator KeyRelease()
	{
		// After two seconds of scaled time the key gets its physics, body and collider back and is
		// unparented; bSocketed stays true.
		float timer = 2.0f;
		
		while (timer > 0.0f)
		{
			timer -= UtilityMethods.GetSafeDeltaScaledTime();
			yield return null;	
		}
		
		if (m_KeyBody.rigidbody)
		{
			m_KeyBody.rigidbody.isKinematic = false;	
		}
		
		m_KeyBody.enabled = true;
		m_KeyBody.collider.enabled = true;
		m_KeyBody.transform.parent = null;
	}
	
	public virtual void ReverseSolution()
	{
		// The base version only clears the flag; the key stays in the socket.
		bSolved = false;	
	}
}
