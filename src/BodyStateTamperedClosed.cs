/*
 * Drives a tampered body's closed state. On entry it removes the highlight, sets the closed
 * animation flag, stops the tampered audio and looks for a "ColorMesh" child. Each tick then
 * shrinks that mesh over the countdown and hides it when time runs out. When the scene is being
 * restored from a save file, the mesh is hidden at once and the shrink is skipped.
 */
using UnityEngine;
using System;


[Serializable]
class BodyStateTamperedClosed : BodyState
{
	/// <summary>
	/// Countdown in seconds that drives the shrink. Because the lerp divides by 1.7, the mesh stays
	/// full size for the first 0.3 seconds. It is not reset on re-entry.
	/// </summary>
	private float m_timer = 2f;
	private BodyComponentTampered m_owningBodyTampered = null;
	private Transform m_colorMesh;
	private Vector3 m_colorStartScale;
	private bool m_collapseFinished = false;
	
	public class Request : FSMStateRequest
	{
		public Request() : base ( typeof(BodyStateTamperedClosed) ) {}
	}
	
	public override void InitializeBodyStateDerived()
	{
		m_owningBodyTampered = m_owningBody as BodyComponentTampered;
	}
	
	public override void OnEnterState( FSMStateRequest stateRequest, IFSMStateInterface previousState )
	{
		m_owningBodyTampered.KillHighlightEffect();
			
		m_owningBodyTampered.m_animTreeDriver.TriggerClosed( true ); 
		
		BodyComponentTampered bodyTampered = m_owningBody as BodyComponentTampered;
		if ( bodyTampered.m_tamperedAudio )
		{
			bodyTampered.m_tamperedAudio.Stop( false );
		}
		
		// The assignment sits inside the condition, so a body without a "ColorMesh" child leaves
		// m_colorMesh null; the scale and hide steps below check for that.
		if (m_colorMesh = m_owningBody.transform.FindChild("ColorMesh"))
		{
			m_colorStartScale = m_colorMesh.localScale;
			if (GlobalManagers.GetInstance().m_SaveLoadManager.IsRestoringSceneFromSaveFile())
			{
				m_colorMesh.gameObject.SetActive(false);
				// Marks the collapse as already done so TickState never shrinks a mesh that is
				// restored as closed.
				m_collapseFinished = true;
			}
		}
	}
	
	public override void TickState(float fDeltaSeconds)
	{
		if (!m_collapseFinished)
		{
			if (m_timer >= 0)
			{
				if (m_colorMesh)
				{
					float err = 0.01f;
					// Scale factor is clamp01(timer / 1.7): at timer 2 it is 1 (full size), at
					// 0.85 it is 0.5, and at 0 it reaches the 0.01 floor, never zero.
					m_colorMesh.localScale = Vector3.Lerp(new Vector3(err, err, err), m_colorStartScale, Mathf.Clamp01(m_timer / 1.7f));
				}		
				m_timer -= fDeltaSeconds;
			}
			else 
			{
				// Runs on the first tick after the timer goes negative. Hiding the mesh here ends
				// all further work in TickState.
				m_collapseFinished = true;
				if (m_colorMesh)
				{
					m_colorMesh.gameObject.SetActive(false);
				}
			}
		}
	}
	
	public override void OnExitState( FSMStateRequest pendingStateRequest )
	{
		m_owningBodyTampered.m_animTreeDriver.TriggerClosed( false ); 
	}										 
}
