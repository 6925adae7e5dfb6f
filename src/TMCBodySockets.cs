/*
 * Holds a creature's socket transforms, audio cues and head-look state. InitBodySockets records
 * each assigned attachment socket's starting layer. The drain pass later moves active socket
 * hierarchies onto the ghost or editor layer, and the fill pass puts the recorded layer back.
 * UpdateBodySockets starts and stops an ambient loop. LateUpdateBodySockets turns the look bone
 * toward a forced transform, a forced body or a look focus, within pitch and yaw limits. The blend
 * strength ramps in and out over about one second.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable] 
public class TMCBodySockets 
{
	// constants
	
	private const float kMinPitchDegThirdPerson         = -75.0f;
	/// <summary>
	/// Third-person limits: pitch is held within -75 to 75 degrees and yaw within 80 degrees to
	/// either side.
	/// </summary>
	private const float kMaxPitchDegThirdPerson         =  75.0f;
	
	private const float kMaxYawDegThirdPerson           =  80.0f;
	
	// constants when BodyStates request camera style direct rotations
	// (More open ranges)
	private const float kMinPitchDegCameraStyle         = -85.0f;
	/// <summary>
	/// Camera-style limits, switched on by AllowCameraStyleRotations: pitch from -85 to 90 degrees
	/// and yaw up to a full 180 either side.
	/// </summary>
	private const float kMaxPitchDegCameraStyle         =  90.0f;
	
	private const float kMaxYawDegCameraStyle           =  180.0f;
	
	/// <summary>
	/// At 360 degrees per second, a frame of 0.016 seconds lets the look rotation turn about 5.8
	/// degrees.
	/// </summary>
	private const float kLookRotationSpeedDegPerSecond  =  360.0f;
	
	/// <summary>
	/// Without a look bone, all head-look setup and updates are skipped.
	/// </summary>
	public Transform m_lookBone; 
	
	public Transform[] m_tentacleSockets;
	public Transform m_meleeAttachmentSocket;
	public Transform m_firespurtAttachmentSocket;
	public Transform m_firespurtSocket;
	public Transform m_firespurtFXSocket;
	public Transform m_tractorbeamAimSocket;
	public Transform m_tractorbeamAttachmentSocket;
	public Transform m_teleportSocket;
	public Transform m_teleportAttachmentSocket;
	public Transform m_railgunSocket;
	public Transform m_railgunAttachmentSocket;
	public Transform m_mindswapAimSocket;
	public Transform m_mindswapAttachmentSocket;
	public Transform m_mindswapFXAttachmentSocket;
	public Transform m_groundMoveAttachmentSocket;
	public Transform m_repulsorAttachmentSocket;
	
	public Transform m_ShieldAimSocket;
	public Transform m_ShieldAttachmentSocket;
	public Transform m_ShieldFXSocket;
	public Transform m_lightingRodAttachmentSocket;
	public Transform m_lightningRodSocket;
	public Transform m_noActionAttachmentSocket;
	public Transform m_sentienceAttachmentSocket;
	public Transform m_flightAttachmentSocket;
	public Transform m_floatAttachmentSocket;
	public Transform m_parasiteAttachmentPoint;
	
	[Tooltip("Plays ambiently when the creature is alive and sentient")]
	public SECTR_AudioCue m_audioAliveLoopCue;
	/// <summary>
	/// Runtime handle for the ambient loop, used so the loop is started only once and can be
	/// stopped.
	/// </summary>
	[NonSerialized] private SECTR_AudioCueInstance m_audioAliveLoopInstance;
	
	[Tooltip("Plays upon detection of a footstep event")]
	public SECTR_AudioCue m_audioFootstepCue;
	
	[NonSerialized] private BodyComponentNPC m_owningBody;
	
	/// <summary>
	/// Maps each attachment socket present at init to the layer it started on; FillIfActive reads
	/// it back.
	/// </summary>
	[NonSerialized] Dictionary<Transform,SocketInfoStruct> m_socketInfo = new Dictionary<Transform, SocketInfoStruct>(8);
	
	[NonSerialized] Vector3 m_lookFocus = Vector3.zero; 
	
	[NonSerialized] private Quaternion m_centeredLookRotation; 
	[NonSerialized] private Quaternion m_lastBodyRotation; 
	[NonSerialized] private Quaternion m_currentLookRotation;
	
	/// <summary>
	/// Blend weight from 0 to 1 between the centered pose and the computed look rotation.
	/// </summary>
	[NonSerialized] private float m_lookStrength = 0f;
	[NonSerialized] private float m_minPitchDeg = kMinPitchDegThirdPerson;
	[NonSerialized] private float m_maxPitchDeg = kMaxPitchDegThirdPerson;
	/// <summary>
	/// These limits start at the third-person values; the shown code only ever widens them.
	/// </summary>
	[NonSerialized] private float m_maxYawDeg   = kMaxYawDegThirdPerson;
	[NonSerialized] private bool  m_hasLookFocus = false; 
	/// <summary>
	/// Forced look targets; a forced transform wins over a forced body, and both win over the look
	/// focus.
	/// </summary>
	[NonSerialized] private BodyComponent m_forcedBodyLook = null;  
	[NonSerialized] private Transform m_forcedTransformLook = null;  
	[NonSerialized] private bool m_cameraStyleRotations = false; 
	// functions
		
	public void InitBodySockets( BodyComponentNPC owningBody ) 
	{
		m_owningBody = owningBody; 
		
		if (m_lookBone)
		{
			m_cameraStyleRotations = false; 
			
			m_centeredLookRotation = m_lookBone.rotation;
			m_lastBodyRotation     = owningBody.transform.rotation;
			// The step limit here is 360 degrees with no time factor, which covers any angle
			// between two rotations. The starting look rotation therefore equals the look bone's
			// rotation.
			m_currentLookRotation  = Quaternion.RotateTowards( m_owningBody.transform.rotation, m_lookBone.rotation, kLookRotationSpeedDegPerSecond );
		}
		
		if ( m_meleeAttachmentSocket )
		{
			// Dictionary.Add throws on a duplicate key. The same transform must not be assigned to
			// two socket fields, and InitBodySockets must not run twice on one instance. The two
			// FX sockets are not recorded here.
			m_socketInfo.Add( m_meleeAttachmentSocket, new SocketInfoStruct( m_meleeAttachmentSocket.gameObject.layer ) );
		}
		if ( m_firespurtAttachmentSocket )
		{
			m_socketInfo.Add( m_firespurtAttachmentSocket, new SocketInfoStruct( m_firespurtAttachmentSocket.gameObject.layer ) );
		}
		if (m_mindswapAttachmentSocket )
		{
			m_socketInfo.Add( m_mindswapAttachmentSocket, new SocketInfoStruct( m_mindswapAttachmentSocket.gameObject.layer ) );
		}
		if (m_railgunAttachmentSocket )
		{
			m_socketInfo.Add( m_railgunAttachmentSocket, new SocketInfoStruct( m_railgunAttachmentSocket.gameObject.layer ) );
		}
		if (m_teleportAttachmentSocket )
		{
			m_socketInfo.Add( m_teleportAttachmentSocket, new SocketInfoStruct( m_teleportAttachmentSocket.gameObject.layer ) );
		}
		if (m_tractorbeamAttachmentSocket )
		{
			m_socketInfo.Add( m_tractorbeamAttachmentSocket, new SocketInfoStruct( m_tractorbeamAttachmentSocket.gameObject.layer ) );
		}
		if (m_groundMoveAttachmentSocket )
		{
			m_socketInfo.Add( m_groundMoveAttachmentSocket, new SocketInfoStruct( m_groundMoveAttachmentSocket.gameObject.layer ) );
		}
		if (m_repulsorAttachmentSocket )
		{
			m_socketInfo.Add( m_repulsorAttachmentSocket, new SocketInfoStruct( m_repulsorAttachmentSocket.gameObject.layer ) );
		}
		if (m_ShieldAttachmentSocket )
		{
			m_socketInfo.Add( m_ShieldAttachmentSocket, new SocketInfoStruct( m_ShieldAttachmentSocket.gameObject.layer ) );
		}
		if (m_lightingRodAttachmentSocket )
		{
			m_socketInfo.Add( m_lightingRodAttachmentSocket, new SocketInfoStruct( m_lightingRodAttachmentSocket.gameObject.layer ) );
		}
		if (m_noActionAttachmentSocket )
		{
			m_socketInfo.Add( m_noActionAttachmentSocket, new SocketInfoStruct( m_noActionAttachmentSocket.gameObject.layer ) );
		}
		if (m_mindswapFXAttachmentSocket )
		{
			m_socketInfo.Add( m_mindswapFXAttachmentSocket, new SocketInfoStruct( m_mindswapFXAttachmentSocket.gameObject.layer ) );
		}
		if (m_sentienceAttachmentSocket )
		{
			m_socketInfo.Add( m_sentienceAttachmentSocket, new SocketInfoStruct( m_sentienceAttachmentSocket.gameObject.layer ) );
		}
		if (m_flightAttachmentSocket )
		{
			m_socketInfo.Add( m_flightAttachmentSocket, new SocketInfoStruct( m_flightAttachmentSocket.gameObject.layer ) );
		}
		if (m_floatAttachmentSocket )
		{
			m_socketInfo.Add( m_floatAttachmentSocket, new SocketInfoStruct( m_floatAttachmentSocket.gameObject.layer ) );
		}
	}
	
	
	public void OnBodySocketShutdown  ()
	{
		// Stops the ambient loop if one is playing.
		if ( m_audioAliveLoopInstance )
		{
			m_audioAliveLoopInstance.Stop( false );
		}
	}
	
	
	
	public void OnBodySocketsDrained( )
	{
		// Most sockets go to the ghost layer; the mindswap FX socket and the two FX sockets go to
		// the editor layer instead.
		int ghostLayerID   = WorldManager.s_ghostLayer;
		int editorLayerID  = WorldManager.s_editorLayer;
		
		DrainIfActive( m_meleeAttachmentSocket     , ghostLayerID  );
		DrainIfActive( m_firespurtAttachmentSocket , ghostLayerID  );
		DrainIfActive( m_tractorbeamAttachmentSocket   , ghostLayerID  );
		DrainIfActive( m_teleportAttachmentSocket  , ghostLayerID  );
		DrainIfActive( m_railgunAttachmentSocket   , ghostLayerID  );
		DrainIfActive( m_mindswapAttachmentSocket  , ghostLayerID  );
		DrainIfActive( m_groundMoveAttachmentSocket, ghostLayerID  );
		DrainIfActive( m_repulsorAttachmentSocket, ghostLayerID  );
		DrainIfActive( m_ShieldAttachmentSocket , ghostLayerID  );
		DrainIfActive( m_lightingRodAttachmentSocket      , ghostLayerID  );
		DrainIfActive( m_noActionAttachmentSocket  , ghostLayerID  );
		DrainIfActive( m_mindswapFXAttachmentSocket, editorLayerID );
		DrainIfActive( m_sentienceAttachmentSocket , ghostLayerID  );
		DrainIfActive( m_flightAttachmentSocket	   , ghostLayerID  );
		DrainIfActive( m_floatAttachmentSocket	   , ghostLayerID  );
		
		DrainIfActive( m_firespurtFXSocket, editorLayerID );
		DrainIfActive( m_ShieldFXSocket, editorLayerID );
	}
	
	
	public void OnBodySocketsFilled() 
	{
		FillIfActive( m_meleeAttachmentSocket      );
		FillIfActive( m_firespurtAttachmentSocket  );
		FillIfActive( m_tractorbeamAttachmentSocket    );
		FillIfActive( m_teleportAttachmentSocket   );
		FillIfActive( m_railgunAttachmentSocket    );
		FillIfActive( m_mindswapAttachmentSocket   );
		FillIfActive( m_groundMoveAttachmentSocket );
		FillIfActive( m_repulsorAttachmentSocket );
		FillIfActive( m_ShieldAttachmentSocket  );
		FillIfActive( m_lightingRodAttachmentSocket       );
		FillIfActive( m_noActionAttachmentSocket   );
		FillIfActive( m_mindswapFXAttachmentSocket );
		FillIfActive( m_sentienceAttachmentSocket  );
		FillIfActive( m_flightAttachmentSocket	   );
		FillIfActive( m_floatAttachmentSocket	   );
		
		FillIfActive( m_firespurtFXSocket );
		FillIfActive( m_ShieldFXSocket );
	}
	
	
	/// <summary>
	/// Skips null or self-inactive transforms, recurses into children first and then sets its own
	/// layer. Inactive children and their whole subtrees keep their current layer. The parameter
	/// also receives the editor layer.
	/// </summary>
	static private void DrainIfActive(Transform xfrm, int ghostLayer)
	{
		if (null == xfrm)                  { return; }
		if (!xfrm.gameObject.activeSelf) { return; }
	
		int childCount = xfrm.childCount;
		if ( childCount > 0 )
		{
			for ( int childIndex = 0; childIndex < childCount; childIndex++ )
			{
				Transform childXfrm = xfrm.GetChild( childIndex );
		
				DrainIfActive( childXfrm, ghostLayer );
			}
		}
		xfrm.gameObject.layer = ghostLayer;
	}
	
	/// <summary>
	/// Only the socket's own activeSelf is checked. FillChildren then sets every descendant,
	/// inactive ones included, to the socket's recorded layer, so children do not get their own
	/// earlier layers back.
	/// </summary>
	private void FillIfActive(Transform xfrm)
	{
		if (null == xfrm) { return; }
		
		GameObject currentGO = xfrm.gameObject;
		if (!currentGO.activeSelf) { return; }
		
		SocketInfoStruct socketStruct;
		// The layer comes only from what InitBodySockets recorded for this exact transform; the
		// return value of TryGetValue is not checked.
		m_socketInfo.TryGetValue(xfrm, out socketStruct);
		int origLayer      = socketStruct.m_socketLayer;
		int childCount     = xfrm.childCount;
		if ( childCount > 0 )
		{
			for ( int childIndex = 0; childIndex < childCount; childIndex++ )
			{
				Transform childXfrm = xfrm.GetChild( childIndex );
				FillChildren( childXfrm, origLayer );
			}
		}
		currentGO.layer = origLayer;
	}
	
	
	static private void FillChildren (Transform xfrm, int origLayer)
	{
		int childCount = xfrm.childCount;
		if ( childCount > 0 )
		{
			for ( int childIndex = 0; childIndex < childCount; childIndex++ )
			{
				Transform childXfrm = xfrm.GetChild( childIndex );
				FillChildren( childXfrm, origLayer );
			}
		}
		xfrm.gameObject.layer = origLayer;
	}
	
	
	
	
	/// <summary>
	/// Applies the same allegiance color to every socket field that has a renderer.
	/// </summary>
	public void EnsureProperAllegianceColors( Color allegianceColor )
	{
		ColorIfActive( m_meleeAttachmentSocket      , allegianceColor );
		ColorIfActive( m_firespurtAttachmentSocket  , allegianceColor );
		ColorIfActive( m_tractorbeamAttachmentSocket    , allegianceColor );
		ColorIfActive( m_teleportAttachmentSocket   , allegianceColor );
		ColorIfActive( m_railgunAttachmentSocket    , allegianceColor );
		ColorIfActive( m_mindswapAttachmentSocket   , allegianceColor );
		ColorIfActive( m_groundMoveAttachmentSocket , allegianceColor );
		ColorIfActive( m_repulsorAttachmentSocket , allegianceColor );
		ColorIfActive( m_ShieldAttachmentSocket  , allegianceColor );
		ColorIfActive( m_lightingRodAttachmentSocket       , allegianceColor );
		ColorIfActive( m_noActionAttachmentSocket   , allegianceColor );
		ColorIfActive( m_mindswapFXAttachmentSocket , allegianceColor );
		ColorIfActive( m_sentienceAttachmentSocket  , allegianceColor );
		ColorIfActive( m_flightAttachmentSocket		, allegianceColor );
		ColorIfActive( m_floatAttachmentSocket		, allegianceColor );
		
		ColorIfActive( m_firespurtFXSocket, allegianceColor );
		ColorIfActive( m_ShieldFXSocket, allegianceColor );
	}
	
	static private void ColorIfActive( Transform xfrm, Color allegianceColor)
	{
		// Only the socket transform's own renderer is colored; children are not visited, and the
		// active state is not checked.
		if (xfrm && xfrm.renderer )
		{
			// Reading renderer.material gives that renderer its own material instance, so the
			// color change does not spread to other objects that share the material.
			xfrm.renderer.material.SetColor( "_Allegiance" , allegianceColor );
		}
	}
	
	
	public void UpdateBodySockets( float deltaSeconds )
	{
		// With no cue assigned, this method does nothing.
		if ( m_audioAliveLoopCue )
		{
			// The loop plays while the body was alive last frame, is sentient and the player body
			// is not its brain's ally body. When any of these fails, a running loop is stopped.
			if ( m_owningBody.WasAliveAndWellLastFrame() && m_owningBody.IsSentient() && WorldManager.s_PlayerBody != m_owningBody.GetBrain().GetAllyBody( ) )
			{
				// This guard keeps the cue from being started again every frame while a loop is
				// already running.
				if ( !m_audioAliveLoopInstance )
				{
					m_audioAliveLoopInstance = SECTR_AudioSystem.Play( m_audioAliveLoopCue, m_owningBody.transform, Vector3.zero, true );
				}
			}
			else if ( m_audioAliveLoopInstance )
			{
				m_audioAliveLoopInstance.Stop( false );
			}
		}
	}
	
	
	
	/// <summary>
	/// Computes the target look rotation and moves m_currentLookRotation toward it;
	/// LateUpdateBodySockets applies the result to the bone.
	/// </summary>
	private void UpdateHeadLook(float deltaSeconds)
	{
		if (null == m_lookBone) { return; }
		
		bool doingLook = m_forcedBodyLook || m_forcedTransformLook || m_hasLookFocus;
		if ( !doingLook )
		{
			// With no target, the strength falls by 1 per second down to 0, for example from 1 to
			// 0.5 over half a second.
			m_lookStrength -= deltaSeconds;
			if ( m_lookStrength < 0 )
			{
				m_lookStrength = 0;
			}
			return;
		}
		
		// With a target, the strength climbs by 1 per second up to 1.
		m_lookStrength += deltaSeconds;
		if ( m_lookStrength > 1 )
		{
			m_lookStrength = 1f;
		}
		
		Vector3 lookPosition;
		
		if (m_forcedTransformLook)
		{
			if (m_forcedTransformLook.collider)
			{
				lookPosition = m_forcedTransformLook.collider.bounds.center;
				// Aims above the collider's center by half its vertical extent; with extents.y of
				// 1, the aim point is 0.5 above the center.
				lookPosition.y += 0.5f* m_forcedTransformLook.collider.bounds.extents.y;
			}
			else
			{
				lookPosition = m_forcedTransformLook.position;
			}
			lookPosition -= m_lookBone.position;
		}
		else if (m_forcedBodyLook)
		{
			lookPosition = m_forcedBodyLook.GetHeadPosition() - m_lookBone.position;
		}
		else 
		{
			lookPosition = m_lookFocus - m_lookBone.position;
		}
		
		// The direction is converted into the body's local space, so pitch and yaw are measured
		// relative to the body's facing.
		Vector3 localLookFocus = UtilityMethods.ConvertDirectionFromWorldToLocal( lookPosition, m_owningBody.transform );
		
		Quaternion newLookRotation = Quaternion.LookRotation( Vector3.forward, Vector3.up );
		
		Vector3 pitchCalcVector = localLookFocus; 
		pitchCalcVector.y = 0; 
		
		// Pitch is the angle between the direction and its horizontal projection, signed by
		// height. Local (0,1,1) gives 45 degrees. Local (0,-2,1) gives about -63.4 degrees, which
		// is within the -75 limit.
		float pitchDegrees = Vector3.Angle( pitchCalcVector,  localLookFocus );
		if ( localLookFocus.y < 0 )
		{
			pitchDegrees = Mathf.Max( m_minPitchDeg, - pitchDegrees );
		}
		else
		{
			pitchDegrees = Mathf.Min( m_maxPitchDeg, pitchDegrees); 
		}
		
		// Yaw is the angle from local forward to the horizontal projection, negative when x is
		// below 0. (-1,0,1) gives -45 degrees. A target straight behind gives 180, which is held
		// to 80 in third-person mode.
		float yawDegrees = Vector3.Angle( Vector3.forward,  pitchCalcVector );
		if ( pitchCalcVector.x < 0 )
		{
			yawDegrees = Mathf.Max( - m_maxYawDeg, - yawDegrees );
		}
		else
		{
			yawDegrees = Mathf.Min(  m_maxYawDeg, yawDegrees ); 
		}
		Vector3 pitchAxis = - m_owningBody.transform.right;
		Vector3 yawAxis   = m_owningBody.transform.up;
		
		// The rotation is built in a fixed order: pitch first, then yaw, then the centered pose
		// from LateUpdateBodySockets.
		newLookRotation = newLookRotation * Quaternion.AngleAxis( pitchDegrees, pitchAxis);
		newLookRotation = newLookRotation * Quaternion.AngleAxis( yawDegrees  , yawAxis  );
		newLookRotation = newLookRotation * m_centeredLookRotation; 
		
		// In camera-style mode this correction is skipped, so the body's turn since last frame is
		// not carried into the look rotation.
		if ( !m_cameraStyleRotations )  
		{
			// we're translating the count of how many rotations we did this frame 
			// i.e.: currentLook * bodyRotation ( lastFrame )  * inverse bodyRotation( currentFrame ) 
			
			m_currentLookRotation = m_currentLookRotation * m_lastBodyRotation * Quaternion.Inverse( m_owningBody.transform.rotation);
		}
		
		// The per-frame step is limited, so sudden target changes become a turn of 360 degrees per
		// second.
		m_currentLookRotation = Quaternion.RotateTowards( m_currentLookRotation, newLookRotation, deltaSeconds * kLookRotationSpeedDegPerSecond );
		
	}
	
	/// <summary>
	/// m_centeredLookRotation is refreshed before the head-look update, which uses it.
	/// m_lastBodyRotation is stored last so that the next frame's correction uses this frame's body
	/// rotation.
	/// </summary>
	public void LateUpdateBodySockets( float deltaSeconds, bool updateHeadLook )
	{
		if (null == m_lookBone) { return; }
		
		// The centered pose moves halfway to the bone's current rotation on each call; a 10-degree
		// gap becomes 5 degrees, then 2.5.
		m_centeredLookRotation  = Quaternion.Lerp(m_centeredLookRotation, m_lookBone.rotation, 0.5f); 
		
		if ( updateHeadLook )
		{
			UpdateHeadLook(deltaSeconds);
		}
		
		if ( m_lookStrength > 0 )
		{
			// While the strength is above 0, this overrides the bone's rotation; at strength 1 the
			// bone takes the full look rotation.
			m_lookBone.rotation = Quaternion.Lerp(  m_centeredLookRotation,  m_currentLookRotation, m_lookStrength);
		}
		
		// The look bone's local scale is forced back to one on every call that has a look bone.
		m_lookBone.localScale = Vector3.one; 
		
		m_lastBodyRotation   = m_owningBody.transform.rotation; 
	}

	public void SetLookFocus( Vector3 worldPosition )
	{
		m_hasLookFocus = true; 
		m_lookFocus = worldPosition;
	}
	
	/// <summary>
	/// Only the focus point is cleared; forced looks stay until ForceBodyLook or ForceTransformLook
	/// is called with null.
	/// </summary>
	public void ClearLookFocus()
	{
		m_hasLookFocus = false; 
	}
	
	public void ForceBodyLook (BodyComponent bodyToLookAt )
	{
		m_forcedBodyLook = bodyToLookAt;
	}
	
	public void ForceTransformLook (Transform transformToLookAt )
	{
		m_forcedTransformLook = transformToLookAt; 
	}
	
	/// <summary>
	/// Widens the limits and turns off the body-turn correction. No shown method switches back to
	/// the third-person values.
	/// </summary>
	public void AllowCameraStyleRotations()
	{
		m_minPitchDeg = kMinPitchDegCameraStyle;
		m_maxPitchDeg = kMaxPitchDegCameraStyle;
			
		m_maxYawDeg   = kMaxYawDegCameraStyle;
		
		m_cameraStyleRotations = true;
	}
	
	public bool IsDoingCameraLook ()
	{
		return m_cameraStyleRotations;
	}
	
}
