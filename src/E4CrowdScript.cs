/*
 * Animates one audience member: it registers with the crowd controller, staggers its idle
 * animation and turns cue calls into animator triggers. The cue methods only set flags and timers.
 * Update counts those timers down in real time and fires the triggers when they run out, while
 * LateUpdate turns a standing laser holder toward its aim target and otherwise eases the member
 * back to its original rotation.
 */
using UnityEngine;

public class E4CrowdScript : MonoBehaviour {
	private Animator m_animator;
	public bool m_hasLaser;
	public bool m_exitLeft;
	private bool m_standing;
	public E4CrowdControl m_crowdController;
	private float m_standInterval;
	private float m_leaveInterval;
	private bool m_standUp;
	private bool m_shouldAim;
	private bool m_leave;
	private Quaternion m_originalRotation;
	public Transform m_aimTarget;
	public E4LasersScript m_heldLaser;
	private float m_moodCooldown;
	private bool m_returnToIdle;

	// Use this for initialization
	void Start () {
		m_standInterval = Random.Range(0.0f,1.5f);
		// Laser holders leave 100–150 s after the leave cue and others 0–120 s after it, so the
		// crowd empties gradually and laser holders go last.
		m_leaveInterval = m_hasLaser? Random.Range(100.0f,150.0f) : Random.Range(0.0f,120.0f);
		m_crowdController.RegisterCrowdMember(this);
		m_animator = GetComponent<Animator>();
		m_originalRotation = transform.rotation;
		// A random normalized start time keeps the idle loops of different members out of step.
		m_animator.Play("Idle",0,Random.Range(0f,10f));
	}

	void OnEnable()
	{
		if(m_animator)
			m_animator.Play("Idle",0, Random.Range(0f,10f));
	}
	
	// Update is called once per frame
	void Update () {
		float dt = UtilityMethods.GetSafeDeltaRealTime();
		if(m_returnToIdle)
		{
			if(m_moodCooldown <= 0)
			{
				m_animator.ResetTrigger("Applause1");
				m_animator.ResetTrigger("Applause2");
				m_animator.SetTrigger("Idle");
				m_returnToIdle = false;
			}
			else
				m_moodCooldown -= dt;
		}
		if(m_standUp)
		{
			if(m_standInterval <= 0)
			{
				m_animator.ResetTrigger("Idle");
				m_animator.SetTrigger("LaserOn");
				m_standUp = false;
				// m_standing is only ever set to true, so from here this member ignores applause
				// cues.
				m_shouldAim = true;
				m_heldLaser.TurnOnLaser();
				m_standing = true;
			}
			else
				m_standInterval -= dt;
		}
		if(m_leave)
		{
			if(m_leaveInterval > 0)
				m_leaveInterval -= dt ;
			
			// Aiming stops in the last second before the exit, giving the turn back toward the
			// original rotation a head start.
			if(m_leaveInterval <= 1.0f && m_shouldAim)
				m_shouldAim = false;
			
			if(m_leaveInterval <= 0.0f)
			{
				if(m_hasLaser)
				{
					m_animator.SetTrigger("LaserExit");
					m_heldLaser.TurnOffLaser();
				}
				else
				{
					if(m_exitLeft)
					{
						m_animator.ResetTrigger("Idle");
						m_animator.SetTrigger("ExitLeft");
					}
					else
					{
						m_animator.ResetTrigger("Idle");
						m_animator.SetTrigger("ExitRight");
					}
				}
				m_leave = false;
			}
		}
	}

	void LateUpdate()
	{
		if(m_shouldAim)
		{
			float interval = Random.Range(0.001f,0.01f);
			// The target's height is replaced with the member's own, so the turn is yaw only.
			Quaternion rot = Quaternion.LookRotation(new Vector3(m_aimTarget.position.x, transform.position.y, m_aimTarget.position.z) - transform.position);
			// A blend of 0.1–1% per frame makes the turn slow and uneven.
			transform.rotation = Quaternion.Lerp(transform.rotation, rot, interval);
		}
		else if(!m_shouldAim)
		{
			if(transform.rotation != m_originalRotation)
			{
				float dt = UtilityMethods.GetSafeDeltaRealTime();
				// Using dt as the blend factor moves back by roughly that fraction each frame, for
				// example about 1.7% at 60 fps.
				transform.rotation = Quaternion.Lerp(transform.rotation,m_originalRotation,dt);
			}
		}
	}

	public void PointLaser()
	{
		if(m_hasLaser)
			m_standUp = true;
	}

	public void HugeLaugh()
	{
		m_animator.Play("HugeLaugh",0,Random.Range(0f,6f));
	}

	public void Applause()
	{
		if(!m_standing)
		{
			m_returnToIdle = false;
			// Ceil maps (0,1] to 1 and (1,1.99] to 2, so each trigger is picked about half the
			// time, and 2 plays Applause1.
			float rand = Mathf.Ceil(Random.Range(0f,1.99f));
			if(rand > 1)
				m_animator.SetTrigger("Applause1");
			else
				m_animator.SetTrigger("Applause2");
		}
	}

	public void StopLaughing()
	{
		// Laughter winds down 3–14 s later, when Update sets the Idle trigger.
		m_moodCooldown = Random.Range(3.0f,14.0f);
		m_returnToIdle = true;
	}

	public void StopApplause()
	{
		if(!m_standing)
		{
			m_moodCooldown = Random.Range(1.0f,8.0f);
			m_returnToIdle = true;
		}
	}

	public void Leave()
	{
		m_leave = true;
	}

	public void DisableMocap()
	{
		gameObject.SetActive(false);
	}
}
