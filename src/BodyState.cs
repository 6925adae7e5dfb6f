/*
 * Base for the states a BodyFSM runs on a body. InitializeBodyState stores the owner and casts it
 * once each to its NPC, static and player forms, leaving the casts that don't match null, then
 * calls the derived setup. Each state's ID is its own type. By default a state can be interrupted
 * by any request except one for itself. Subclasses supply enter, tick and exit; gravity, velocity,
 * rotation and late tick have defaults.
 */
using UnityEngine;
using System;

public abstract class BodyState : IFSMStateInterface
{
	[NonSerialized]protected BodyComponent m_owningBody;
	[NonSerialized]protected BodyComponentNPC m_owningBodyNPC;
	[NonSerialized]protected BodyComponentStatic m_owningBodyStatic;
	[NonSerialized]protected BodyComponentPlayer m_owningBodyPlayer;

	//-------------------------------------------------------------------------
	// Construction
	//-------------------------------------------------------------------------
	protected BodyState() {}
	
	//-------------------------------------------------------------------------
	// Initialization
	//-------------------------------------------------------------------------
	public void InitializeBodyState( BodyComponent owningBody )
	{
		m_owningBody = owningBody;
		
		// Only the cast that matches the owner's real type is non-null, so a state that reads
		// m_owningBodyNPC directly assumes an NPC owner.
		m_owningBodyNPC = owningBody as BodyComponentNPC;
		m_owningBodyStatic = owningBody as BodyComponentStatic;
		m_owningBodyPlayer = owningBody as BodyComponentPlayer;
		
		InitializeBodyStateDerived();
	}
	
	//-------------------------------------------------------------------------
	public virtual FSMUniqueStateID GetUniqueStateID() { return (FSMUniqueStateID) GetType(); }
	/// <summary>
	/// For example, a request whose ID is this state's own type is refused, so asking again for the
	/// current state doesn't interrupt it.
	/// </summary>
	public virtual bool CanBeInterrupted( FSMStateRequest stateRequest ) { return ( stateRequest.GetRequestID() != GetUniqueStateID() ); }
	public virtual bool CanEnterState( FSMStateRequest stateRequest ) { return true; }
	
	public virtual bool IsStateFinished() { return false; }
	
	public virtual void OnBodyEnabled() {}
	
	public virtual Vector3 GetVelocityIntention() { return Vector3.zero; }
	public virtual Quaternion GetIntendedBodyRotation() { return m_owningBody.transform.rotation; }
	
	public virtual string GetBodyStateDebugInfo() { return "\n"; }
	
	public virtual bool IsAffectedByGravity() { return true; }

	//-------------------------------------------------------------------------
	public abstract void InitializeBodyStateDerived();
	public abstract void OnEnterState( FSMStateRequest stateRequest, IFSMStateInterface previousState );
	public abstract void TickState( float fDeltaSeconds );
	public abstract void OnExitState( FSMStateRequest pendingStateRequest );
	
	//-------------------------------------------------------------------------
	public virtual void AlterMovementTranslation( ref Vector3 netMovement, Vector3 movementThisFrame, ref Vector3 impulseVelocity, BodyState currentBodyState, float fDeltaSeconds ) {}
	//-------------------------------------------------------------------------
	public virtual void LateTickState( float fDeltaSeconds ) {}
}
