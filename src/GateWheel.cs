/*
 * Raises a gate while the player holds a frob on a wheel object. The gate is moved by
 * interpolating between its start position and a target transform, and the wheel spins as it goes.
 * Releasing the frob pauses the raise, and frobbing again resumes from the same point. Progress is
 * kept only as m_timeFrobbed, which is saved. After a load, the gate's position is rebuilt from
 * that value.
 */
using UnityEngine;

public class GateWheel : MonoBehaviour, TMCComponentInterface, SaveLoadComponentInterface, FrobbableInterface
{

	public float m_raiseTime = 5;

	/// <summary>
	/// The gate is moved in world space from the position it has at Start toward m_GateTarget's
	/// current position.
	/// </summary>
	public Transform m_Gate;
	public Transform m_GateTarget;
	public SECTR_AudioSource m_gateSound;
    public SECTR_AudioSource m_gateUpSound;
    public SECTR_AudioSource m_wheelSound;

	public bool m_frobbable = true;
	public float m_frobDistance = 2;
	/// <summary>
	/// Fraction raised, from 0 to 1, always derived as m_timeFrobbed / m_raiseTime.
	/// </summary>
	private float m_percentRaised;

	private float m_timeFrobbed;
	private bool m_frobbing;
	private Vector3 m_gateStartPos;

	#region Base Component Functions
	public GameObject GetOwningObject ()
	{
		return gameObject;
	}
	#endregion

	void Start ()
	{
		// PostLoadComponent lerps from this position, so Start has to run before that load step or
		// the lerp starts from the zero vector.
		m_gateStartPos = m_Gate.position;
		GlobalManagers.GetInstance().m_WorldManager.RegisterFrobbable(this);
	}

	void OnDestroy()
	{
		if (GlobalManagers.AreShuttingDown())
		{
			return;
		}
		GlobalManagers.GetInstance().m_WorldManager.UnRegisterFrobbable(this);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(m_frobbing &&  m_percentRaised < 1)
		{
		    // Progress is computed before this frame's time is added, so the gate trails the timer
		    // by one frame. For example, with m_raiseTime 5 and 2.5 seconds frobbed, the fraction
		    // is 0.5 and the gate sits halfway.
		    m_percentRaised = m_timeFrobbed/(float)m_raiseTime;
			m_Gate.position = Vector3.Lerp( m_gateStartPos, m_GateTarget.position , m_percentRaised);

			m_timeFrobbed+=  UtilityMethods.GetSafeDeltaScaledTime();
			// The wheel turns one degree about its local Z axis each frame, whatever the frame
			// time.
			transform.Rotate(0,0,1,  Space.Self);
		}
		//set us to 1 if its more than then
		else if(m_frobbable && m_percentRaised>=1)
		{
			// This branch runs on every frame once the raise is complete, because m_frobbable
			// stays true. It clamps the timer to m_raiseTime so that a saved value reloads as
			// exactly 1.
			m_Gate.position = m_GateTarget.position;
			m_timeFrobbed = m_raiseTime;
			m_percentRaised = 1;

			//reset the frob so we dont keep passing this frob though
			EndFrob(null);
		}
	}

    #region FrobbableInterface Implementation
    public string GetUseLabel()
	{
		return UtilityMethods.GetLocalizedString("USE_WHEEL");
	}

	public bool CanBeFrobbed(BodyComponent frobber)
	{
		return m_frobbable && frobber is BodyComponentPlayer && !frobber.IsGhosted();
	}

	public void OnFrob(BodyComponent frobber)
	{
		// A frob is ignored once the gate is fully up, and ignored again while a frob is already
		// running, so the sounds do not restart.
		if(m_percentRaised<1 && !m_frobbing)
		{
			m_frobbing = true;
			m_gateSound.Play();
            m_wheelSound.Play();
		}

	}

	public void EndFrob(BodyComponent frobber)
	{
		if(m_frobbing)
		{
			m_frobbing = false;
			m_gateSound.Stop();
            m_wheelSound.Stop();
            // The gate-up sound plays only when the frob ends because the gate has finished, not
            // when the player lets go early.
            if (m_percentRaised >= 1)
            {
                m_gateUpSound.Play();
            }
        }

	}

	public float GetFrobDistanceOverride ()                 
	{
		return m_frobDistance;
	}
    #endregion

    #region SaveLoad stuff
    public bool ShouldSaveLoadTheTransform()
    {
        return false;
    }

    public string CreateSaveTag(string savedInstanceID, string propertyName)
    {
        string curTag = savedInstanceID + ".GateWheel." + propertyName;
        return curTag;
    }

    public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
    {
        activeWriter.Write(m_timeFrobbed, CreateSaveTag(savedInstanceID, "m_timeFrobbed"));
    }

    public void PreLoadComponent()
    {
    }

    public void LoadComponent(ES2Reader activeReader, string savedInstanceID)
    {
        m_timeFrobbed = activeReader.Read<float>( CreateSaveTag(savedInstanceID, "m_timeFrobbed"));
    }

    public void PostLoadComponent()
    {
        // Restores the position from the loaded timer alone; the frob and sound state start off.
        m_percentRaised = m_timeFrobbed / (float)m_raiseTime;
        m_Gate.position = Vector3.Lerp(m_gateStartPos, m_GateTarget.position, m_percentRaised);
    }
    #endregion
}
