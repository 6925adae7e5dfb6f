/*
 * Places a blood decal on a surface and later activates it. SpreadSplats or SpawnTrapDecal copies
 * SplatterMat, lets DecalGen build the splats and animates the copy's _Active value in, and
 * CloseHole animates it back out. ActivateBlood switches the decal to ActiveMat and drops a pooled
 * decoration near the object. OnDisable clears the flag and returns that decoration to the pool.
 */
using UnityEngine;
using System.Collections;

public class BloodPlaced : MonoBehaviour
{
	public bool AmActivated = false;
	private MeshRenderer myColorizer;
	private Material oldBloodMat;
	public Material MyBlood;

	public int bloodValue = 10;

	private Vector3 OriginalScale;
	private float MyScale = 0.3f;
	private bool ScalingUp = true;

	public GameObject m_EnergyWall;
	public int NumPlants;
	public float MaxPlantDistance;
	
	public GameObject[] SplatObjects;
	public BloodDecals DecalGen;
	public int MaxSplats = 3;

	public MeshRenderer DecalRenderer;
	public Material SplatterMat;
	public Material FinishMat;
	public Material ActiveMat;
	/// <summary>
	/// Two units out from the hit surface along its normal; both spawn methods set it.
	/// </summary>
	public Vector3 LightOffsetPos;

	public float SplatRadius = 0.5f;
	public float SplatMinScale = 0.2f;
	public float SplatMaxScale = 0.4f;	

	public float SpreadSpeed = 1;
	private float SplatterSpread = -0.6f;
	private bool Splattering = false;

	private Material InMat;

	public Collider m_hitCol;
	public Vector3 m_hitLoc;

	//-----------------------------------------------------------------------------
    void Start()
	{
		Initialize();
	}

	//-----------------------------------------------------------------------------
	public virtual void Initialize()
	{
	}
	
	//-----------------------------------------------------------------------------
	public virtual void ActivateBlood()
	{
		// Guarded so repeat calls neither grow another decoration nor reset the material.
		if(!AmActivated)
		{
			// myColorizer is never assigned here, so it is only enabled when present.
			if(null != myColorizer)
			{
				myColorizer.enabled = true;
			}
			AmActivated = true;
			GrowPlants();
			DecalRenderer.renderer.material = ActiveMat;
		}
	}

	//-----------------------------------------------------------------------------
	void GrowPlants()
	{
		// A random horizontal unit direction raised by 3 gives, for example, (1,3,0). Scaled by a
		// distance r in [0, MaxPlantDistance], it sets a ray start up to r to the side and 3r
		// above the object.
		Vector3 CurRand = Vector3.Normalize(new Vector3(Random.Range(-1f,1f),0,Random.Range(-1f,1f))) + new Vector3(0,3,0);
		Vector3 CurTrans = CurRand * Random.Range(0.0f, MaxPlantDistance) + gameObject.transform.position;
		RaycastHit CurHit;
		if (Physics.Raycast(CurTrans, new Vector3(0, -1, 0), out CurHit, Mathf.Infinity)) // shooting out just in case it gets stuck in a wall
		{
            // Only a downward hit takes a decoration from the pool. It is placed at the hit,
            // turned 0–180° about Y, scaled by 1–1.3 and parented here so it follows this object.
            m_EnergyWall = GlobalManagers.GetInstance().m_LifePoolManager.m_BloodDecorationPool.Get();
			m_EnergyWall.transform.position = CurHit.point;
			m_EnergyWall.transform.rotation = Quaternion.identity;
			m_EnergyWall.transform.localScale *= Random.Range(1.0f, 1.3f);
			m_EnergyWall.transform.localEulerAngles += new Vector3(0, Random.Range(0.0f,180f), 0);
			m_EnergyWall.transform.parent = gameObject.transform;
		}
	}

    //-----------------------------------------------------------------------------
	public void SpreadSplats(Collider hitCol, Vector3 hitLoc, Vector3 hitNormal)
	{
		m_hitCol = hitCol;
		m_hitLoc = hitLoc;
		LightOffsetPos = (hitLoc + (hitNormal.normalized * 2));
		// Each placement gets its own copy so its _Spread and _Active values animate
		// independently.
		InMat = new Material(SplatterMat);
		DecalGen.SpawnSplats(gameObject.transform.position, gameObject.transform.up, gameObject.transform, hitCol, hitLoc, this);
		DecalRenderer.renderer.material = InMat;
		InMat.SetFloat("_Spread", SplatterSpread);
		DecalRenderer.enabled = true;
		StartCoroutine(SplatterIn());
	}

    //-----------------------------------------------------------------------------
	public void SpawnTrapDecal(Vector3 hitLoc, Vector3 hitNormal, float TrapRadius)
	{
		// The sphere starts max(3, TrapRadius) out along the normal and sweeps back the same
		// distance, so a radius of 2 starts 3 units out and ends at the hit. This gathers hits on
		// the spray layers around the hit point.
		RaycastHit[] HitArray = Physics.SphereCastAll( (hitLoc + (hitNormal * Mathf.Max(3,TrapRadius))), TrapRadius, -hitNormal, Mathf.Max(3,TrapRadius), WorldManager.s_playerSprayLayerMask);
        m_hitLoc = hitLoc;
		LightOffsetPos = (hitLoc + (hitNormal.normalized * 2));
		InMat = new Material(SplatterMat);
		
		DecalGen.SpawnTrapDecal(hitLoc, gameObject.transform, HitArray, hitLoc, this, TrapRadius, hitNormal);
		DecalRenderer.renderer.material = InMat;
		InMat.SetFloat("_TrapRadius", TrapRadius);
		InMat.SetVector("_TrapPosition", new Vector4(hitLoc.x, hitLoc.y, hitLoc.z, 1));
		DecalRenderer.enabled = true;
		StartCoroutine(SplatterIn());
	}
	
	//-----------------------------------------------------------------------------
	IEnumerator SplatterIn()
	{
		// _Active goes from 0 to 1.1 over 0.3 s, reaching 0.55 at timer 0.15. The final set pins
		// it at 1.1, since the loop stops one step short.
		float timer = 0.3f;
		float startTime = timer;
		while(timer > 0)
		{
			InMat.SetFloat("_Active", Mathf.Lerp(1.1f, 0, timer / startTime));
			timer -= UtilityMethods.GetSafeDeltaRealTime();
			yield return null;
		}
		InMat.SetFloat("_Active", 1.1f);
		
	}

	//-----------------------------------------------------------------------------
	public void CloseHole()
	{
		// Needs an earlier SpreadSplats or SpawnTrapDecal call, because it animates that call's
		// material copy.
		StartCoroutine(CloseUpHole());
	}

    //-----------------------------------------------------------------------------
	IEnumerator CloseUpHole()
	{
		float timer = 0.3f;
		float startTime = timer;
		while(timer > 0)
		{
			// Reverse of SplatterIn: _Active runs from 1.1 down to 0.
			InMat.SetFloat("_Active", Mathf.Lerp(0f , 1.1f, timer / startTime));
			timer -= UtilityMethods.GetSafeDeltaRealTime();
			yield return null;
		}
		InMat.SetFloat("_Active",0f);
	}

    //-----------------------------------------------------------------------------
	private void OnDisable()
	{
		AmActivated = false;
		ScalingUp = true;
		Splattering = false;

		if(null != DecalRenderer)
		{
			DecalRenderer.renderer.enabled = false;
		}
		
		// The reference is cleared after return, so a later disable cannot return the same
		// decoration twice.
		if( m_EnergyWall )
		{
			GlobalManagers.GetInstance().m_LifePoolManager.m_BloodDecorationPool.Return( m_EnergyWall );
			m_EnergyWall = null;
		}
	}
}
