/*
 * Draws one jittering laser beam with a LineRenderer taken from a prefab instance parented here.
 * Switching on and off goes through delays: TurnOnLaser starts a 2–3 s warm-up and TurnOffLaser a
 * 45–150 s cooldown, both counted down in Update. The exceptions are the Codas laser, which
 * switches on and off at once, and crowd-held lasers, which switch off at once. While the beam is
 * on, LateUpdate raycasts against terrain up to 30 units every frame and ends the beam at the hit
 * point or at full length.
 */
using UnityEngine;

public class E4LasersScript : MonoBehaviour {
	public GameObject m_laserPrefab;
	private LineRenderer m_laserBeam;
	private float m_onInterval;
	public Transform m_laserTarget;
	private bool m_laserOn;
	public bool m_CodasLaser;
	private Vector3 m_prevAim = Vector3.down;
	private Vector3 m_prevTargetPos = Vector3.zero;
	private bool m_laserWarmUp;
	private bool m_laserCoolDown;
	private float m_coolDownInterval;
	public bool m_crowdHeld;
	public E4CrowdControl m_crowdController;
	private int m_layerMask;
	private Vector3 m_defaultOffset;

	// Use this for initialization
	void Start () {
		// A small per-laser offset keeps lasers that share a target from meeting at one point.
		m_defaultOffset = new Vector3(Random.Range(-0.1f,0.1f),Random.Range(-0.1f,0.1f),Random.Range(-0.1f,0.1f));
		m_layerMask = LayerMask.NameToLayer("Terrain");
		GameObject go = Instantiate(m_laserPrefab) as GameObject;
		go.transform.parent = transform;
		go.transform.position = transform.position;
		m_laserBeam = go.GetComponent<LineRenderer>();
		m_laserBeam.enabled = false;
		m_onInterval = Random.Range(2.0f,3.0f);
		m_coolDownInterval = Random.Range(45.0f,150.0f);
		// Crowd-held lasers are switched by their holder's E4CrowdScript and the Codas laser by
		// its own callers, so only free-standing lasers take cues from the controller.
		if(!m_crowdHeld && !m_CodasLaser)
			m_crowdController.RegisterLaserMember(this);
	}
	
	// Update is called once per frame
	void Update () {
		float dt = UtilityMethods.GetSafeDeltaRealTime();
		if(m_laserWarmUp)
		{
			if(m_onInterval <= 0)
			{
				m_laserBeam.enabled = true;
				m_laserOn = true;
				m_laserWarmUp = false;
			}
			else
				m_onInterval -= dt;
		}
		if(m_laserCoolDown)
		{
			if(m_coolDownInterval <= 0)
			{
				m_laserOn = false;
				m_laserBeam.enabled = false;
				m_laserCoolDown = false;
			}
			else
				m_coolDownInterval -= dt;
		}
	}

	void LateUpdate()
	{
		if(m_laserOn)
		{
			RaycastHit hit;
			m_laserBeam.SetPosition(0, transform.position);

			// The Codas laser is a fixed beam straight along the transform's forward axis, with no
			// jitter.
			if(m_CodasLaser)
			{
				Ray ray = new Ray(transform.position, transform.forward);
				if(Physics.Raycast(ray, out hit, 30.0f,WorldManager.s_terrainLayerMask))
				{
					m_laserBeam.SetPosition(1, hit.point);
				}
				else
				{
					m_laserBeam.SetPosition(1, transform.position + transform.forward * 30.0f);
				}
				return;
			}

			// Zero works as an unset marker, so the first frame starts from a random point within
			// 5 units per axis of the target.
			m_prevTargetPos = (m_prevTargetPos != Vector3.zero)? m_prevTargetPos : m_laserTarget.position + 
			new Vector3(Random.Range(-5.0f,5.0f), Random.Range(-5.0f,5.0f), Random.Range(-5.0f,5.0f));

			// Blending 0.1–20% per frame toward the target plus offset makes a wandering drift
			// that settles near the target.
			Vector3 currTargetPos = Vector3.Lerp(m_prevTargetPos, m_laserTarget.position + m_defaultOffset, 
			                                     Random.Range(0.001f,0.2f));

			m_prevTargetPos = currTargetPos;

			Vector3 targetDir = currTargetPos - transform.position;

			// Jitter grows with distance: at 5 units the sqrMagnitude is 25, t is 0.5 and the
			// range is 0.175; from about 7.07 units on it stays at 0.3.
			float range = Mathf.Lerp(0.05f,0.3f,targetDir.sqrMagnitude/50.0f);

			Vector3 randDir = new Vector3(Random.Range(-range,range), Random.Range(-range,range), Random.Range(-range,range));
			// Vector3.down marks the aim jitter as unset until the first frame.
			m_prevAim = (m_prevAim != Vector3.down)? m_prevAim : randDir;

			// The tiny blend makes the jitter creep slowly instead of flickering.
			Vector3 aim = Vector3.Lerp( m_prevAim, randDir, Random.Range(0.001f,0.005f));
			Vector3 shootAt = aim + currTargetPos;
			m_prevAim = aim;

			Vector3 dir = shootAt - transform.position;
			if(Physics.Raycast(transform.position, dir, out hit, 30.0f, WorldManager.s_terrainLayerMask))
			{
				m_laserBeam.SetPosition(1, hit.point);
			}
			else
			{
				m_laserBeam.SetPosition(1, transform.position + dir.normalized * 30.0f);
			}
		}
	}

	public void TurnOnLaser()
	{
		if(m_CodasLaser)
		{
			m_laserBeam.enabled = true;
			m_laserOn = true;
			return;
		}
		m_laserWarmUp = true;
	}

	public void TurnOffLaser()
	{
		if(m_crowdHeld || m_CodasLaser)
		{
			m_laserOn = false;
			m_laserBeam.enabled = false;
			return;
		}
		m_laserCoolDown = true;
	}
}
