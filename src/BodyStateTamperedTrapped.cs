/*
 * Drives a tampered body's trapped state. On entry it raises the Trapped event for the owning
 * body, sets the trapped animation flag and starts the trapped-body audio cue from the global
 * audio config, attached to the body. On exit it clears the flag and stops that cue, so the audio
 * lasts exactly as long as the state.
 */
using UnityEngine; 
using System;

[Serializable]
class BodyStateTamperedTrapped : BodyState 
{
	/// <summary>
	/// Both references are runtime-only and are left out of serialization along with the state.
	/// </summary>
	[NonSerialized] private BodyComponentTampered m_owningBodyTampered =null;
	[NonSerialized] SECTR_AudioCueInstance m_trappedBodyLoopInstance;
	
	public class Request : FSMStateRequest
	{
		public Request() : base ( typeof(BodyStateTamperedTrapped) ) {}
	}
	
	public override void InitializeBodyStateDerived()
	{
		m_owningBodyTampered = m_owningBody as BodyComponentTampered;
	}
	
	
	public override void OnEnterState( FSMStateRequest stateRequest, IFSMStateInterface previousState )
	{		
		m_owningBodyTampered.TriggerPlaymakerBodyEvent( PlaymakerBodyEventType.Trapped ); 
		
		m_owningBodyTampered.m_animTreeDriver.TriggerTrapped( true ); 
		
		TMCConfigAudio audioConfig = GlobalManagers.GetInstance().m_globalInfoComponent.m_audioConfigPrefab; 
		// The returned instance is kept so that OnExitState can stop this particular playback.
		m_trappedBodyLoopInstance = SECTR_AudioSystem.Play( audioConfig.m_trappedBodyLoopCue, m_owningBody.transform, Vector3.zero, true );
		
	}
	
	public override void TickState(float fDeltaSeconds)
	{
		
	}
	
	public override void OnExitState( FSMStateRequest pendingStateRequest )
	{
		m_owningBodyTampered.m_animTreeDriver.TriggerTrapped( false ); 
		
		// Relies on OnEnterState having run first; otherwise no instance has been stored.
		m_trappedBodyLoopInstance.Stop( false );
	}										 
}
