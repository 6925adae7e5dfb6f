/*
 * Drives a body's visual states. Awake picks either a static MeshRenderer or a skinned renderer,
 * bakes a copy of the mesh, and builds or reuses a hidden BloodBlob child that it stores on the
 * owning BodyComponent. GhostMesh and ReviveMesh move the object, its skinned children and the
 * creature-riding colliders between the ghost layers and their normal layers. The TransitionIn and
 * TransitionOut coroutines set flags that Update reads to drive the camera GhostScriptC fade and a
 * scale lerp of the ColorMesh child. Update also runs an explode/contract effect that lerps each
 * triangle's vertices between stored arrays and spins them about triangle centres.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BreakApart : MonoBehaviour
{
    SkinnedMeshRenderer MyMeshRender;
    MeshRenderer		MyStaticRender;
    Mesh                MySharedMesh;

    /// <summary>
    /// Amount of ExpandLerp gained or lost per second of real time. At 2.0, a full explode or
    /// contract takes about half a second.
    /// </summary>
    public float        ExpandRate = 2.0f;
    /// <summary>
    /// Public flags that Update reads. Each frame, one clears the other, and Update clears the flag
    /// itself once ExpandLerp reaches its end.
    /// </summary>
    public bool         isExploding;
    public bool         isContracting;
    
    Vector3[]           OriginalVerts;
    Vector3[]           ExpandedVerts;
    
    Vector3[]		    SavedExpandedVerts;
    Vector3[]		    SavedOriginalVerts;
    
    /// <summary>
    /// Blend factor that Update keeps in 0..1. At 0 the shape is original and at 1 it is fully
    /// expanded. It also scales every spin angle in RotateVerts.
    /// </summary>
    public float        ExpandLerp;
    
    /// <summary>
    /// Set when an explosion finishes, so Update keeps tumbling triangles every frame. Cleared when
    /// contraction reaches 0.
    /// </summary>
    bool                isRotating;
    public bool         breakApart;
    
    /// <summary>
    /// True when Awake found skinned renderers instead of a MeshRenderer. It selects the branch in
    /// GhostMesh, ReviveMesh, DrainMesh, MakeBloodObject and CleanUpBreakApart.
    /// </summary>
    bool                isDynamic;

    Mesh                OriginalMesh;

    /// <summary>
    /// Largest half-extent of the collider bounds, used as the radius of the random second pivot in
    /// RotateVerts. It stays 0 when there is no collider, so both pivots coincide.
    /// </summary>
    float               ObSize;
    
    /// <summary>
    /// Length of a ghost fade in seconds. TransitionLerpTime is kept between 0 and this value.
    /// </summary>
    public float        GhostTransitionTime = 0.2f;
    /// <summary>
    /// Scale captured for skinned bodies. MakeBloodObject inverts it on the blob, so a scale of
    /// (2,2,2) gives the blob (0.5,0.5,0.5), which cancels this transform's own scale.
    /// </summary>
    private Vector3     SkinScaleCorrection = new Vector3( 1.0f, 1.0f, 1.0f );
    
    /// <summary>
    /// Layer name saved in Awake, so ReviveMesh and TransitionIn can restore the layer after
    /// ghosting changed it.
    /// </summary>
    string              OriginalLayerString;
    
    SkinnedMeshRenderer[] SkelMeshes;
    
    BodyComponent m_owningBody;
    
    /// <summary>
    /// Child colliders whose name matches TMCStrings.CREATURE_BOX_IDENTIFIER, collected once in
    /// Awake. Ghosting moves them to the ghost ignore-raycast layer and reviving moves them back.
    /// </summary>
    private List<Collider> m_collidersForCreatureRiding = new List<Collider>();
    /// <summary>
    /// Shared enumerator field that every loop re-fetches with GetEnumerator before calling
    /// MoveNext.
    /// </summary>
    private List<Collider>.Enumerator m_collidersForCreatureRidingIterator;
    
    /// <summary>
    /// Mesh given to the blood object. Static bodies use their MeshFilter mesh and dynamic bodies
    /// use a copy of the baked skinned mesh.
    /// </summary>
    Mesh BloodMesh;
    
    bool isGhosted;

    private Vector3[] StoredBreakVerts;
    private int[] StoredBreakTris;
    private int[] StoredMergeTris;

    public CollapseObject CollapseScript;

    private GameObject SkinnedGameObject;

    /// <summary>
    /// Optional ColorMesh child and its authored scale. Transitions lerp its scale between 0.1 and
    /// this value, and ResetColorMeshScale restores it.
    /// </summary>
    private Transform ColorMeshT;
    private Vector3 ColorMeshScale;

    /// <summary>
    /// The coroutines set these flags and Update reads them. TransitionLerpTime /
    /// GhostTransitionTime gives the 0..1 fade, climbing while in and falling while out.
    /// </summary>
    private bool TransitioningIn;
    private bool TransitioningOut;
    private float TransitionLerpTime;
    private GhostScriptC GhostScriptVar;

    private Vector3 SkinnedOffset;

    void Awake()
    {
        // Starting at the full duration puts the fade fraction at 1, the end that TransitionIn
        // climbs toward.
        TransitionLerpTime = GhostTransitionTime;

        OriginalLayerString = LayerMask.LayerToName(this.gameObject.layer);
        
        Collider[] cols = GetComponentsInChildren<Collider>();
        foreach( Collider c in cols )
        {
            if( c.name.Equals( TMCStrings.CREATURE_BOX_IDENTIFIER ) )
            {
                m_collidersForCreatureRiding.Add( c );
            }
        }
        
        m_owningBody = GetComponent<BodyComponent>();

        Transform ColorMesh = transform.FindChild( "ColorMesh" );
        if( null != ColorMesh )
        {
            ColorMeshT = ColorMesh;
            ColorMeshScale = ColorMeshT.localScale;
        }

		// A MeshRenderer on this object marks a static body, and its MeshFilter mesh becomes the
		// blood mesh directly.
		MeshRenderer statRenderer = GetComponent< MeshRenderer >();
		if( null != statRenderer )
		{
			MyStaticRender = statRenderer;
			isDynamic = false;
			
			MeshFilter meshF = GetComponent<MeshFilter>();

			BloodMesh = meshF.mesh;
		}
		else
		{
			// Every renderer whose parent is not BloodBlob overwrites the choice, and the loop
			// stops early at one named CreatureBody. For example, [Arm, CreatureBody, Tail] picks
			// CreatureBody, while [Arm, Tail] picks Tail.
			SkinnedMeshRenderer[] skinnedRenderers = GetComponentsInChildren< SkinnedMeshRenderer >();
			if( skinnedRenderers.Length > 0 )
			{
                SkelMeshes = skinnedRenderers;

                for (int i = 0; i < SkelMeshes.Length; i++)
                {
                    if (SkelMeshes[i].transform.parent.name != "BloodBlob")
                    {

                        MyMeshRender = SkelMeshes[i];
                        SkinnedGameObject = SkelMeshes[i].gameObject;

                        if (SkinnedGameObject.name == "CreatureBody")
                        {
                            break;
                        }
                    }
                }			
			
				isDynamic = true;

                SkinScaleCorrection = transform.localScale;


                // Bakes the current pose into a temporary mesh, then copies it into a new Mesh for
                // the blood object. The temporary is destroyed below, once its triangles are read.
                Mesh dynamicMesh = new Mesh();
                MyMeshRender.BakeMesh(dynamicMesh);

                BloodMesh = MakeBloodMesh(dynamicMesh);

                dynamicMesh = MergeVerts(dynamicMesh);
                StoredMergeTris = dynamicMesh.triangles;

                Object.Destroy( dynamicMesh );
               
            }
		}

        // Uses the largest extent; for example, extents (0.5, 1.2, 0.3) give ObSize 1.2.
        if (null != collider)
        {
            ObSize = Mathf.Max(collider.bounds.extents.x, Mathf.Max(collider.bounds.extents.y, collider.bounds.extents.z));
        }

        // Needs m_owningBody, SkinnedGameObject and SkinScaleCorrection already set above. It
        // returns an existing BloodBlob child if there is one.
        m_owningBody.m_VisibleBlood = MakeBloodObject(m_owningBody.gameObject, BloodMesh);
    }

    private void Start()
    {
        // Looked up in Start, which Unity runs after Awake. The coroutines and Update write its
        // GhostTransitioning and TransitionLerp.
        GhostScriptVar = WorldManager.s_worldCamera.GetComponent<GhostScriptC>();
    }

    /// <summary>
    /// Restores the ColorMesh scale saved in Awake, undoing whatever scale the transition lerp left
    /// behind.
    /// </summary>
    public void ResetColorMeshScale()
    {
        ColorMeshT.localScale = ColorMeshScale;
    }
    
    /// <summary>
    /// Vertices are assigned before triangles because Unity checks triangle indices against the
    /// mesh's current vertex count.
    /// </summary>
    public Mesh MakeBloodMesh( Mesh SourceMesh )
    {
        return new Mesh() { vertices = SourceMesh.vertices, uv = SourceMesh.uv, normals = SourceMesh.normals, triangles = SourceMesh.triangles };
    }
    
    /// <summary>
    /// Hides ColorMesh, puts this object on the ghost layer and puts the riding colliders on the
    /// ghost ignore-raycast layer. The dynamic branch also moves the chosen skinned object and the
    /// other skinned renderers.
    /// </summary>
    public void GhostMesh()
    {
        isGhosted = true;
        
        int ghostLayer = (int)WorldManager.s_ghostLayer;
        int ghostIgnoreRaycast = (int)WorldManager.s_ghostIgnoreRaycastLayer;
        
        if( isDynamic )
		{
            gameObject.layer = ghostLayer;
            SkinnedGameObject.layer = ghostLayer;

			foreach( SkinnedMeshRenderer skelMesh in SkelMeshes )
			{
				// Skips by name, so any renderer whose name equals the chosen one's is left alone,
				// not only the chosen renderer itself. The chosen renderer's object was already
				// moved above.
				if( skelMesh.name.Equals( "BloodBlob" ) || skelMesh.name.Equals( MyMeshRender.name ) )
				{ 
					continue;
				}

				skelMesh.gameObject.layer = ghostLayer;
			}
			
            m_collidersForCreatureRidingIterator = m_collidersForCreatureRiding.GetEnumerator();
            while( m_collidersForCreatureRidingIterator.MoveNext() )
            {
                m_collidersForCreatureRidingIterator.Current.gameObject.layer = ghostIgnoreRaycast;
            }

            if( ColorMeshT )
            {
                ColorMeshT.renderer.enabled = false;
            }
       }
       else
       {
            gameObject.layer = ghostLayer;
            
            m_collidersForCreatureRidingIterator = m_collidersForCreatureRiding.GetEnumerator();
            while( m_collidersForCreatureRidingIterator.MoveNext() )
            {
                m_collidersForCreatureRidingIterator.Current.gameObject.layer = ghostIgnoreRaycast;
            }

            if( ColorMeshT )
            {
                ColorMeshT.renderer.enabled = false;
            }
        }       
    }
    
    /// <summary>
    /// Mirror of GhostMesh. It restores the layer saved in Awake, puts riding colliders on the
    /// normal ignore-raycast layer and shows ColorMesh again.
    /// </summary>
    public void ReviveMesh()
    {
        isGhosted = false;

        int normalLayer = LayerMask.NameToLayer( OriginalLayerString );
        int normalIgnoreRaycast = (int)WorldManager.s_ignoreRaycastLayer;

        if( isDynamic )
        {
            gameObject.layer = normalLayer;
            SkinnedGameObject.layer = normalLayer;

			foreach( SkinnedMeshRenderer skelMesh in SkelMeshes )
			{
				if( skelMesh.name.Equals( "BloodBlob" ) || skelMesh.name.Equals( MyMeshRender.name ) )
				{ 
					continue;
				}

				skelMesh.gameObject.layer = normalLayer;
			}			

            m_collidersForCreatureRidingIterator = m_collidersForCreatureRiding.GetEnumerator();
            while( m_collidersForCreatureRidingIterator.MoveNext() )
            {
                m_collidersForCreatureRidingIterator.Current.gameObject.layer = normalIgnoreRaycast;
            }

            if( ColorMeshT )
            {
                ColorMeshT.renderer.enabled = true;
            }
		}
		else
		{
            gameObject.layer = normalLayer;
            
            m_collidersForCreatureRidingIterator = m_collidersForCreatureRiding.GetEnumerator();
            while( m_collidersForCreatureRidingIterator.MoveNext() )
            {
                m_collidersForCreatureRidingIterator.Current.gameObject.layer = normalIgnoreRaycast;
            }

            if( ColorMeshT )
            {
                ColorMeshT.renderer.enabled = true;
            }
        }		
    }

    /// <summary>
    /// Puts the object on TransGhostLayer, shows ColorMesh and counts GhostTransitionTime down one
    /// frame per yield. If it runs to the end, it restores the original layer, sets riding
    /// colliders to Ignore Raycast and clears the flags.
    /// </summary>
    private IEnumerator TransitionIn()
    {
        float timer = GhostTransitionTime;

        TransitioningOut = false;
        TransitioningIn = true;

        GhostScriptVar.GhostTransitioning = true;


        if( ColorMeshT )
        {
            ColorMeshT.renderer.enabled = true;
        }

        gameObject.layer = LayerMask.NameToLayer( "TransGhostLayer" );
        
        // Exits early if TransitioningIn is cleared by TransitionOut or Update. The timer is then
        // still positive, so the finishing block is skipped.
        while( timer > 0.0f && TransitioningIn )
        {
            timer -= UtilityMethods.GetSafeDeltaRealTime();

            yield return null;
        }

        int ignoreRaycast = LayerMask.NameToLayer( "Ignore Raycast" );

        if( timer <= 0.0f )
        {
            gameObject.layer = LayerMask.NameToLayer( OriginalLayerString );
            m_collidersForCreatureRidingIterator = m_collidersForCreatureRiding.GetEnumerator();
            while( m_collidersForCreatureRidingIterator.MoveNext() )
            {
                m_collidersForCreatureRidingIterator.Current.gameObject.layer = ignoreRaycast;
            }

            TransitioningIn = false;

            GhostScriptVar.GhostTransitioning = false;
        }
    }

    /// <summary>
    /// Reverse of TransitionIn. It enters TransGhostLayer and, only if the full duration elapses
    /// uninterrupted, hides ColorMesh and moves the object and riding colliders to the ghost
    /// layers.
    /// </summary>
    private IEnumerator TransitionOut()
    {
        float timer = GhostTransitionTime;

        TransitioningIn = false;
        TransitioningOut = true;

        if( GhostScriptVar )
        {
            GhostScriptVar.GhostTransitioning = true;
        }

        gameObject.layer = LayerMask.NameToLayer( "TransGhostLayer" );

        while( timer > 0.0f && TransitioningOut )
        {
            timer -= UtilityMethods.GetSafeDeltaRealTime();

            yield return null;
        }

        int ghostIgnoreRaycast = (int)WorldManager.s_ghostIgnoreRaycastLayer;

        if( timer <= 0.0f )
        {
            if( ColorMeshT )
            {
                ColorMeshT.renderer.enabled = false;
            }

            gameObject.layer = (int)WorldManager.s_ghostLayer;           
            m_collidersForCreatureRidingIterator = m_collidersForCreatureRiding.GetEnumerator();
            while( m_collidersForCreatureRidingIterator.MoveNext() )
            {
                m_collidersForCreatureRidingIterator.Current.gameObject.layer = ghostIgnoreRaycast;
            }

            TransitioningOut = false;

            GhostScriptVar.GhostTransitioning = false;
        }
    }
    
    void Update()
    {
        // While transitioning in, pushes the fade fraction and ColorMesh scale, then advances the
        // time capped at GhostTransitionTime. For example, with 0.2 s and TransitionLerpTime 0.1,
        // the fade is 0.5 and ColorMesh sits halfway between 0.1 and its saved scale.
        if( TransitioningIn )
        {
            // Whichever direction is active stops the opposite coroutine by its method name and
            // clears its flag.
            if( TransitioningOut )
            {
                StopCoroutine("TransitionOut");
                TransitioningOut = false;
            }

            GhostScriptVar.TransitionLerp = Mathf.Lerp( 0.0f, 1.0f, TransitionLerpTime / GhostTransitionTime );
            
            if( ColorMeshT )
            {
                ColorMeshT.localScale = Vector3.Lerp( new Vector3( 0.1f, 0.1f, 0.1f ), ColorMeshScale, TransitionLerpTime / GhostTransitionTime );
            }

            TransitionLerpTime = Mathf.Min( GhostTransitionTime, TransitionLerpTime + UtilityMethods.GetSafeDeltaRealTime() );
        }

        if( TransitioningOut )
        {
            if( TransitioningIn )
            {
                StopCoroutine("TransitionIn");
                TransitioningIn = false;
            }

            GhostScriptVar.TransitionLerp = Mathf.Lerp( 0.0f, 1.0f, TransitionLerpTime / GhostTransitionTime );

            if( ColorMeshT )
            {
                ColorMeshT.localScale = Vector3.Lerp( new Vector3( 0.1f, 0.1f, 0.1f ), ColorMeshScale, TransitionLerpTime / GhostTransitionTime );
            }

            // Counts down from the current value, so an out-transition that starts mid-fade
            // continues from there instead of jumping to 1.
            TransitionLerpTime = Mathf.Max( 0.0f, TransitionLerpTime - UtilityMethods.GetSafeDeltaRealTime() );
        }

        if( breakApart )
        {
            breakApart = false;
        }

        if( isRotating )
        {
            RotateVerts();
        }

        // Explosion advances ExpandLerp each frame toward SavedExpandedVerts. At 1 it is clamped
        // and applied once more, then rotation takes over. At rate 2 and 60 frames per second,
        // that is roughly 30 frames.
        if( isExploding )
        {
            isContracting = false;
            
            if( ExpandLerp < 1.0f )
            {
                // OriginalVerts is re-read from the live mesh every frame, so each step lerps from
                // the already-moved shape.
                OriginalVerts = gameObject.GetComponent<MeshFilter>().mesh.vertices;
                ExpandedVerts = SavedExpandedVerts;
                
                ExpandMesh();
                RotateVerts();
                
                ExpandLerp += UtilityMethods.GetSafeDeltaRealTime() * ExpandRate;
            }
            
            if( ExpandLerp >= 1.0f )
            {
                ExpandLerp = 1.0f;
                
                ExpandMesh();
                RotateVerts();
                
                isRotating = true;           
                
                isExploding = false;
            }
        }
        
        // Contraction lerps from SavedOriginalVerts toward the current mesh as ExpandLerp falls.
        // At 0, it stops rotation and runs CleanUpBreakApart.
        if( isContracting )
        {
            isExploding = false;
            
            if( ExpandLerp > 0.0f )
            {
                OriginalVerts = SavedOriginalVerts;
                ExpandedVerts = gameObject.GetComponent<MeshFilter>().mesh.vertices;

                ExpandMesh();
               
                ExpandLerp -= UtilityMethods.GetSafeDeltaRealTime()*ExpandRate;
            }
            
            if( ExpandLerp <= 0.0f )
            {
                ExpandLerp = 0.0f;
                
                ExpandMesh();
                
                isContracting = false;
                isRotating = false;
                
                CleanUpBreakApart();
            }
        }
    }
    
    
    /// <summary>
    /// Bakes the skinned renderer's pose into a new mesh. Dynamic bodies hand it to the BloodBlob
    /// child and place the blob at the skinned object's local position. Other bodies use their own
    /// MeshFilter mesh unless the object is flagged static.
    /// </summary>
    public void DrainMesh()
    {
        MySharedMesh = new Mesh();

        if( null != MyMeshRender )
        {
            MyMeshRender.BakeMesh( MySharedMesh );
        }
        
        if( isDynamic )
        {
            Transform bloodBlob = transform.FindChild( "BloodBlob" );
            bloodBlob.gameObject.GetComponent<MeshFilter>().mesh = MySharedMesh;
            bloodBlob.localPosition = MyMeshRender.transform.localPosition;

        }
        else
        {
            if ( gameObject.isStatic )
            {
                return;
            }

            MySharedMesh = GetComponent<MeshFilter>().mesh;
        }
    }
    
    /// <summary>
    /// Returns an existing BloodBlob child unchanged. Otherwise it creates one under SourceObject
    /// at its position, using the skinned object's local rotation when there is one, or the
    /// source's world rotation.
    /// </summary>
    public GameObject MakeBloodObject( GameObject SourceObject, Mesh SourceMesh )
    {
        Transform foundTransform = transform.FindChild( "BloodBlob" );

        if( foundTransform )
        {
            return foundTransform.gameObject;
        }

        GameObject NewObject = new GameObject( "BloodBlob" );
        NewObject.transform.parent = SourceObject.transform; //For Object Pools
        
        NewObject.transform.position = SourceObject.transform.position;

        if( SkinnedGameObject )
        {
            NewObject.transform.localRotation = SkinnedGameObject.transform.localRotation;
        }
        else
        {
            NewObject.transform.rotation = SourceObject.transform.rotation;
        }

        NewObject.transform.localScale = new Vector3( 1.0f / SkinScaleCorrection.x, 1.0f / SkinScaleCorrection.y, 1.0f / SkinScaleCorrection.z );

        // Tagged so save/load skips the generated blob.
        NewObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;

        MeshRenderer NewRenderer = UtilityMethods.EnsureComponent< MeshRenderer >( NewObject );
        MeshFilter Filter = UtilityMethods.EnsureComponent< MeshFilter >( NewObject );
        
        Filter.mesh = SourceMesh;
        
        BodyComponentPlayer maybePlayer = m_owningBody as BodyComponentPlayer;
        BodyComponentTampered maybeTampered = m_owningBody as BodyComponentTampered;
        // Player and tampered bodies keep the blob's default materials and lightmap settings. All
        // other bodies copy them from the skinned object or this object.
        if( !maybePlayer && !maybeTampered )
        {
	        NewRenderer.materials = isDynamic ? SkinnedGameObject.renderer.materials : gameObject.renderer.materials;
	        NewRenderer.lightmapIndex = isDynamic ? SkinnedGameObject.renderer.lightmapIndex : gameObject.renderer.lightmapIndex;
	        NewRenderer.lightmapTilingOffset = isDynamic ? SkinnedGameObject.renderer.lightmapTilingOffset : gameObject.renderer.lightmapTilingOffset;
		}
        
        CollapseScript = UtilityMethods.EnsureComponent< CollapseObject >( NewObject );

        UtilityMethods.EnsureComponent< BloodPickupMeshBased >( NewObject ); //needs to be rendered ignore raycast
        // The blob starts hidden with shadows off, and CollapseScript keeps its CollapseObject for
        // callers.
        NewObject.renderer.enabled = false;

        NewObject.renderer.castShadows = false;

        return NewObject;
    }

    Mesh MergeVerts( Mesh MergeMesh )
    {
        return MergeMesh;
    }
    
    /// <summary>
    /// For each triangle, writes the lerp between OriginalVerts and ExpandedVerts, then turns the
    /// three results 20 degrees about Y around their centroid. Both arrays must cover every index
    /// in the triangle list. A vertex shared by several triangles keeps the last triangle's result.
    /// </summary>
    void ExpandMesh()
    {
        MeshFilter filter = GetComponent< MeshFilter >();
        Mesh mesh =  filter.mesh;
        
        Vector3[] verts =  mesh.vertices;
        
        int[] tris = mesh.triangles;
        
        // Steps one triangle at a time; with 6 indices, i takes 0 and 3.
        for (int i = 0; i < tris.Length-2; i+=3)
        {
            Vector3 ExpandedV1 = ExpandedVerts[tris[i]];
            Vector3 ExpandedV2 = ExpandedVerts[tris[i+1]];
            Vector3 ExpandedV3 = ExpandedVerts[tris[i+2]];
            
            
            Vector3 OriginalV1 = OriginalVerts[tris[i]];
            Vector3 OriginalV2 = OriginalVerts[tris[i+1]];
            Vector3 OriginalV3 = OriginalVerts[tris[i+2]];
            
            verts[tris[i]] = Vector3.Lerp(OriginalV1,ExpandedV1,ExpandLerp);
            verts[tris[i+1]] = Vector3.Lerp(OriginalV2,ExpandedV2,ExpandLerp);
            verts[tris[i+2]] = Vector3.Lerp(OriginalV3,ExpandedV3,ExpandLerp);
            
            // Centroid of the lerped triangle; for example, (0,0,0), (3,0,0) and (0,3,0) give
            // (1,1,0).
            Vector3 RotateAround = (verts[tris[i]] + verts[tris[i+1]] + verts[tris[i+2]]) / 3;
            
            verts[tris[i]] = RotateAroundPoint(verts[tris[i]], RotateAround, Quaternion.Euler(0,20,0));
            verts[tris[i+1]] = RotateAroundPoint(verts[tris[i+1]], RotateAround, Quaternion.Euler(0,20,0));
            verts[tris[i+2]] = RotateAroundPoint(verts[tris[i+2]], RotateAround, Quaternion.Euler(0,20,0));
            
        }
        
        mesh.vertices = verts;
        
    }
    
    /// <summary>
    /// Spins each triangle about its centroid by 10·ExpandLerp degrees on X and Y, then about a
    /// randomly offset pivot by random angles up to ±10·ExpandLerp. At ExpandLerp 0 nothing moves.
    /// A shared vertex is moved once per triangle that uses it.
    /// </summary>
    void RotateVerts()
    {
        MeshFilter filter = GetComponent< MeshFilter >();
        Mesh mesh =  filter.mesh;
        
        Vector3[] verts =  mesh.vertices;
        
        int[] tris = mesh.triangles;
        
        for (int i = 0; i < tris.Length-2; i+=3)
        {
            Vector3 RotateAround = (verts[tris[i]] + verts[tris[i+1]] + verts[tris[i+2]]) / 3;
            
            
            // The offset lies within a sphere of radius ObSize, so the second pivot differs per
            // triangle and per call.
            Vector3 RotateAround2 = RotateAround + (Random.insideUnitSphere*ObSize);
            
            float Spin = Random.Range(-10.0f,10.0f)*ExpandLerp;
            float Spin2 =  Random.Range(-10.0f,10.0f)*ExpandLerp;
            
            float Spin3 = 10.0f * ExpandLerp;

            
            //Rotate tris
            verts[tris[i]] = RotateAroundPoint(verts[tris[i]], RotateAround, Quaternion.Euler(Spin3,Spin3,0));
            verts[tris[i+1]] = RotateAroundPoint(verts[tris[i+1]], RotateAround, Quaternion.Euler(Spin3,Spin3,0));
            verts[tris[i+2]] = RotateAroundPoint(verts[tris[i+2]], RotateAround, Quaternion.Euler(Spin3,Spin3,0));
            
            verts[tris[i]] = RotateAroundPoint(verts[tris[i]], RotateAround2, Quaternion.Euler(Spin,Spin2,0));
            verts[tris[i+1]] = RotateAroundPoint(verts[tris[i+1]], RotateAround2, Quaternion.Euler(Spin,Spin2,0));
            verts[tris[i+2]] = RotateAroundPoint(verts[tris[i+2]], RotateAround2, Quaternion.Euler(Spin,Spin2,0));
            
        }
        
        mesh.vertices = verts;
        
    }
    
    /// <summary>
    /// Moves the pivot to the origin, rotates, then moves back. For example, point (1,0,0) about
    /// pivot (0,0,0) with a 90-degree Y turn gives (0,0,-1).
    /// </summary>
    Vector3 RotateAroundPoint( Vector3 point, Vector3 pivot, Quaternion angle )
    {
        return ( angle * ( point - pivot) ) + pivot;
    }
       
    /// <summary>
    /// Dynamic bodies lose the MeshRenderer and MeshFilter on this object. Other bodies destroy a
    /// GhostTemp child if present, unless the object is flagged static.
    /// </summary>
    public void CleanUpBreakApart()
    {
        if (isDynamic)
        {
			Object.Destroy( gameObject.GetComponent< MeshRenderer >() );
			Object.Destroy( gameObject.GetComponent< MeshFilter >() );

			if( null != MyMeshRender )
			{
			}
        }
        else
        {
            if ( gameObject.isStatic )
            {
                return;
            }

            Transform ghostTemp = transform.FindChild ( "GhostTemp" );
            if( null != ghostTemp )
            {
                Object.Destroy( ghostTemp.gameObject );
            }
        }
    }
}
