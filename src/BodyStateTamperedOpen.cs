/*
 * Drives a tampered body's open state. On entry it sets the open animation flag and plays the
 * tampered audio if the body has one; on exit it clears the flag. While open, the body holds still
 * and keeps its current facing, and it reports no debug text.
 */
using UnityEngine;
using System;

[Serializable]
class BodyStateTamperedOpen : BodyState
{
	BodyComponentTampered m_owningBodyTampered = null;
	
	public class Request : FSMStateRequest
	{
		public Request() : base ( typeof(BodyStateTamperedOpen) ) {}
	}
	
	public override void InitializeBodyStateDerived()
	{
		m_owningBodyTampered = m_owningBody as BodyComponentTampered;
	}
	
	
	public override void OnEnterState( FSMStateRequest stateRequest, IFSMStateInterface previousState )
	{
		m_owningBodyTampered.m_animTreeDriver.TriggerOpen( true ); 
		
		// Same body as m_owningBodyTampered, cast again here; the audio is optional and played
		// only when assigned.
		BodyComponentTampered bodyTampered = m_owningBody as BodyComponentTampered;
		if ( bodyTampered.m_tamperedAudio )
		{
			bodyTampered.m_tamperedAudio.Play();
		}
	}
	
	public override void TickState(float fDeltaSeconds)
	{
		
	}
	
	public override void OnExitState( FSMStateRequest pendingStateRequest )
	{
		m_owningBodyTampered.m_animTreeDriver.TriggerOpen( false ); 
	}										 
	
	/// <summary>
	/// A zero velocity intention keeps the body in place for as long as it stays open.
	/// </summary>
	public override Vector3 GetVelocityIntention ()
	{
		return Vector3.zero;
	}
	
	public  override Quaternion GetIntendedBodyRotation ()
	{
		// Returning the current rotation asks for no turning.
		return m_owningBody.transform.rotation;
	}
	
	public override string GetBodyStateDebugInfo()
	{
		string retString = string.Empty;
		return retString; 
	}
	
}
