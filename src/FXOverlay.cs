/*
 * Draws an overlay effect on the object this component sits under, using a private copy of
 * m_OverlayMaterial whose _Intensity ramps in over m_RampIn seconds. PlayFX picks the target: the
 * nearest ancestor with BodyComponentNPC, or else the direct parent. If the target has a
 * MeshFilter, Update redraws that mesh once per submesh every frame. Otherwise each eligible
 * SkinnedMeshRenderer under the target is cloned as a sibling that wears the copied material, and
 * each original and its clone are stored as a pair in m_overlayObjectList. StopFX either fades
 * _Intensity out over m_RampOut or calls DestroyEffect straight away, and an optional
 * OverlayFX_SpecialCode is set up at the end of PlayFX and ticked every Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class FXOverlay : FXBase
{
	public Material m_OverlayMaterial;
	Mesh m_OverlayMesh = null;
	SkinnedMeshRenderer m_skinnedMesh = null;
	public List<FXOverlayAssociation> m_overlayObjectList = new List<FXOverlayAssociation>( 8 );
	List<FXOverlayAssociation>.Enumerator m_overlayObjectListIterator;
	GameObject m_SkinnedObject = null;
	float m_timeAlive = 0f;
	Material m_materialInstance;
	OverlayFX_SpecialCode m_specialCode = null;
	int m_submeshCount = 1;
	public float m_RampIn = 0.2f;
	public float m_RampOut = 0.2f;
	bool m_effectStopped = false;
	float m_fadeOutTime = 0f;
	float m_fadeIntensity = 0f;

	public override void PlayFX()
	{
		Transform checkTransform = ParentHasBodyComponent( transform );
		// When no ancestor has BodyComponentNPC, the direct parent is used, so this object must
		// have a parent.
		GameObject RootGameObject = ( null != checkTransform ? checkTransform.gameObject : transform.parent.gameObject );
		m_specialCode = GetComponent< OverlayFX_SpecialCode >();
		MeshFilter OverlayMeshFilter = RootGameObject.GetComponent< MeshFilter >();

		// There is one material copy per effect, and every clone and DrawMesh call uses it, so a
		// single _Intensity write fades all of them without changing the asset.
		m_materialInstance = new Material( m_OverlayMaterial );
		if( OverlayMeshFilter )
		{
			m_OverlayMesh = OverlayMeshFilter.mesh;
			m_submeshCount = m_OverlayMesh.subMeshCount;
		}
		// Skinned meshes are cloned only when the target has no MeshFilter mesh, and the search
		// includes inactive children.
		if( !m_OverlayMesh )
		{
			var skinnedMeshes = RootGameObject.GetComponentsInChildren< SkinnedMeshRenderer >( true );
			for( int i = 0; i < skinnedMeshes.Length; i++ )
			{
				SkinnedMeshRenderer skinnedMesh = skinnedMeshes[ i ];
				// Meshes named "BloodBlob" or "OverlayMesh", or prefixed "OverlayMesh_", are skipped;
				// the second check keeps an existing overlay from being cloned again.
				m_skinnedMesh = skinnedMesh.name.Equals( "BloodBlob" ) ? null : skinnedMesh;
				m_skinnedMesh = ( skinnedMesh.name.Equals( "OverlayMesh" ) || skinnedMesh.name.StartsWith( "OverlayMesh_" ) ) ? null : m_skinnedMesh;
				if( m_skinnedMesh )
				{
					Transform skinnedParent = m_skinnedMesh.transform.parent;
					// m_SkinnedObject ends up holding the last clone made; DestroyEffect and
					// TurnOnActiveOverlays test it only as a sign that at least one clone exists.
					m_SkinnedObject = Instantiate( m_skinnedMesh.gameObject ) as GameObject;
					m_SkinnedObject.name = "OverlayMesh_" + m_skinnedMesh.name;
					m_SkinnedObject.layer = skinnedParent.gameObject.layer;
					// The clone sits under the original's parent with zero local offset and
					// identity world rotation, and it takes on the original's active state.
					m_SkinnedObject.transform.parent = skinnedParent;
					m_SkinnedObject.transform.localPosition = Vector3.zero;
					m_SkinnedObject.transform.rotation = Quaternion.identity;
					m_SkinnedObject.renderer.sharedMaterial  = m_materialInstance;
					m_SkinnedObject.SetActive( m_skinnedMesh.gameObject.activeSelf );
					// Pairing each original with its clone lets TurnOnActiveOverlays follow the
					// original's activeSelf.
					FXOverlayAssociation overlayAssociation = new FXOverlayAssociation( m_skinnedMesh.gameObject, m_SkinnedObject );
					m_overlayObjectList.Add( overlayAssociation );
				}
			}
		}

		if( m_specialCode )
		{
			m_specialCode.MaterialSetUp( m_materialInstance );
		}
	}

	public override void StopFX()
	{
		if( m_RampOut > 0f )
		{
			// With a ramp-out, stopping only starts the fade, and the current intensity becomes
			// its starting value, so a stop halfway through the ramp-in fades from about 0.5.
			m_effectStopped = true;
			m_fadeIntensity = m_materialInstance.GetFloat( "_Intensity" );
		}
		else
		{
			DestroyEffect();
		}
	}

	void DestroyEffect()
	{
		if( m_SkinnedObject )
		{
			m_overlayObjectListIterator = m_overlayObjectList.GetEnumerator();
			while( m_overlayObjectListIterator.MoveNext() )
			{
				GameObject curObject = m_overlayObjectListIterator.Current.m_overlayObject;
				// Each clone is unparented first so it leaves the hierarchy at once, because
				// Destroy only completes at the end of the frame.
				curObject.transform.SetParent( null );
				Destroy( curObject );
			}
		}

		transform.SetParent( null );
		Destroy( gameObject );
	}

	public void SetIntensity( float intensity )
	{
		// While they run, Update's ramp-in and fade-out write this same property and overwrite the
		// value set here.
		m_materialInstance.SetFloat( "_Intensity", intensity );
	}

	void Update()
	{
		// Nothing happens until PlayFX has created the material copy.
		if( !m_materialInstance )
		{
			return;
		}

		m_timeAlive += UtilityMethods.GetSafeDeltaRealTime();

		if( m_specialCode )
		{
			m_specialCode.TickSpecialCode( m_materialInstance );
		}

		// Ramp-in example: with m_RampIn 0.2 and 0.05 s alive, _Intensity is 0.25. If m_RampIn is
		// zero this step is skipped and the material keeps its own value.
		if( m_timeAlive < m_RampIn )
		{
			m_materialInstance.SetFloat( "_Intensity", m_timeAlive / m_RampIn );
		}

		if( m_OverlayMesh )
		{
			for( int i = 0; i < m_submeshCount; i++ )
			{
				// DrawMesh renders for the current frame only, so it repeats every Update. Each
				// submesh index is drawn with the parent's matrix, on layer 0, for the world
				// camera only.
				Graphics.DrawMesh( m_OverlayMesh, transform.parent.localToWorldMatrix, m_materialInstance, 0, WorldManager.s_worldCamera, i );
			}
		}

		if( m_effectStopped )
		{
			// The fade is written after the ramp-in, so it wins if the effect is stopped early.
			// Example: stopped at 0.6 with m_RampOut 0.2, after 0.1 s the factor is 0.5 and
			// _Intensity is 0.3.
			if( m_fadeOutTime < m_RampOut )
			{
				float fadeOutLerp = ( m_RampOut - m_fadeOutTime ) / m_RampOut;
				m_materialInstance.SetFloat( "_Intensity", Mathf.Lerp( 0f, m_fadeIntensity, fadeOutLerp ) );
				m_fadeOutTime += UtilityMethods.GetSafeDeltaRealTime();
			}
			else
			{
				DestroyEffect();
			}
		}
	}

	public void TurnOnActiveOverlays( bool On )
	{
		if( m_SkinnedObject )
		{
			m_overlayObjectListIterator = m_overlayObjectList.GetEnumerator();
			while( m_overlayObjectListIterator.MoveNext() )
			{
				FXOverlayAssociation curOverlayAssociation = m_overlayObjectListIterator.Current;
				// A clone is shown only when On is set and its original still exists and is active
				// itself.
				bool enable = ( On && curOverlayAssociation.m_overlayBaseObject && curOverlayAssociation.m_overlayBaseObject.activeSelf );
				curOverlayAssociation.m_overlayObject.SetActive( enable );
			}
		}
	}

	//finds a transform that has a body component in or above the parent
	Transform ParentHasBodyComponent( Transform check )
	{
		// The walk starts at this object's parent whatever the argument is, and checks each
		// ancestor up to and including the root; null means none matched.
		Transform newObject = transform.parent;
		// the only thing we have ever wanted to know is this... does this item have a BodyComponent
		BodyComponentNPC bodyComponent = newObject.GetComponent< BodyComponentNPC >();
		if( bodyComponent )
		{
			return newObject;
		}

		while( newObject != transform.root )
		{
			newObject = newObject.parent;
			bodyComponent = newObject.GetComponent< BodyComponentNPC >();
			if( bodyComponent )
			{
				return newObject;
			}
		}
		return null;
	}
}
