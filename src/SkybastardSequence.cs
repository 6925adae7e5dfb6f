/*
 * Plays a one-time timed cutscene. A coroutine advances a real-time clock up to sceneLength and
 * fires each Notify cue whose time has passed. Each frame it also sizes the grid mesh from
 * GridGrowthCurve. The cues kill listed objects with scripted damage, freeze shader time and
 * audio, switch which eye material is lit, and start aperture animations. When the clock runs out,
 * the player is teleported by the well, audio and time are restored, and a pop-up is shown. Only
 * then is the triggered flag set, which is saved and loaded through the save interface.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class SkybastardSequence : CustomTriggerScript, SaveLoadComponentInterface
{
    public float							sceneLength;
    public GameObject						player;
	public WellObjectScript					well;
	public GameObject						TimeBubble;
	public GameObject 						FlashFX;

    public AnimationCurve                   GridGrowthCurve;
    public AnimationCurve                   GridCellCurve;

    [SerializeField]
    public List<Notify>						m_Notifies = new List<Notify>();
    private List<Notify>.Enumerator			m_NotifiesIterator;
    public AudioSource[]					audios = new AudioSource[0];

    public DynamicGridMesh                  m_GridMesh;
    public SECTR_AudioCue                   m_SkyBastardNoise;
    public Material                         m_ProMat;
    public Material                         m_CodaMat;
    public Material                         m_MazeMat;
    public GameObject                       m_PlayerDerezFX;

    private float                           m_OriginalProEyeBrightness;

    private SECTR_AudioCueInstance m_NoisePlaying;
	private bool m_hasBeenTriggered = false;
    /// <summary>
    /// Each eye material field is swapped for the material FXManager returns, so every later
    /// SetFloat in this class writes to the swapped materials.
    /// </summary>
    void Start()
	{
		m_CodaMat = FXManager.ReplaceSharedMaterial(m_CodaMat);
		m_MazeMat = FXManager.ReplaceSharedMaterial(m_MazeMat);
		m_ProMat = FXManager.ReplaceSharedMaterial(m_ProMat);
	}
	
    /// <summary>
    /// Does nothing once m_hasBeenTriggered is set. That flag is set only when CallNotifies
    /// completes, so a save taken mid-sequence records false.
    /// </summary>
    public override void Trigger() 
    {
		if(!m_hasBeenTriggered)
		{
            WellObjectScript.bTeleportingEnabled = false;
            // Kept so that ProOn and the end of the sequence can restore the Pro eye after cues
            // zero it.
            m_OriginalProEyeBrightness = m_ProMat.GetFloat("_Brightness");
			StartCoroutine(CallNotifies());
            m_CodaMat.SetFloat("_EyeAperature", 1.0f);
            m_MazeMat.SetFloat("_EyeAperature", 1.0f);
        }
    }

    /// <summary>
    /// Advances by GetSafeDeltaRealTime, so the clock is unaffected by the _SpeedOverride freeze.
    /// Paused frames yield without advancing the clock.
    /// </summary>
    private IEnumerator CallNotifies() 
    {
        float MaxGridBounds = 100.0f;
        float MinGridBounds = 25.0f;
        float MaxGridFalloff = 90.0f;
        float MinGridFalloff = 10.0f;

        float curTime = 0.0f;
        Notify notifyToRemove = null;
        // Fired cues are collected here and removed after the walk, because m_Notifies cannot
        // change while its enumerator is live.
        List<Notify> notifiesToRemove = new List<Notify>();
        int numAudios = audios.Length;
        while(curTime < sceneLength) 
        {
			if(GlobalManagers.s_isAppExecutionPaused)
			{
				yield return null;
			}
			else
			{
				if(m_Notifies.Count > 0)
				{
					m_NotifiesIterator = m_Notifies.GetEnumerator();
					while(m_NotifiesIterator.MoveNext()) 
					{
						// notifyToRemove holds one cue at a time, so it is moved into the list at
						// the start of each step before a later case can overwrite it.
						if(notifyToRemove != null)
						{
							notifiesToRemove.Add(notifyToRemove);
							notifyToRemove = null;
						}
						Notify not = m_NotifiesIterator.Current;
						// A cue fires on the first frame the clock reaches its time. For example,
						// a cue at 2.0 fires on the first frame where curTime is 2.0 or later.
						if(curTime >= not.time) 
						{	
							switch(not.name)
							{
								case("GhostBridge"):
                                    GhostOb(not.ob);
                                    // Every fired cue is removed once the list has been walked
                                    // this frame.
                                    notifyToRemove = not;
								break;
								case("GhostPlayer"):
                                    GhostOb(not.ob);
                                    notifyToRemove = not;
                                    FXManager.PlayEffect(player, FlashFX);
                                    FXManager.PlayEffect(player, m_PlayerDerezFX);
								break;
							// Started and stopped by name, so CodaEyeOff can halt an aperture
							// animation that is still running.
							case ("CodaEyeOn"):
                                StartCoroutine("CodaEyeOn");
                                notifyToRemove = not;
								break;
							case ("CodaEyeOff"):
                                StopCoroutine("CodaEyeOn");
                                StartCoroutine("CodaEyeOff");
                                notifyToRemove = not;
								break;
								// Disables every listed AudioSource, mutes the non-sequence
								// busses, starts the looping noise and sets _SpeedOverride to 0.
								// The code after the loop undoes each of these.
								case("StopTime"):
                                    for (int i = 0; i < numAudios; ++i)
                                    {
                                        audios[i].enabled = false;
                                    }
									GlobalManagers.GetInstance().m_VOManager.MuteNonSequenceBusses(true);
                                    m_NoisePlaying = SECTR_AudioSystem.Play(m_SkyBastardNoise, Vector3.zero, true);
                                    Shader.SetGlobalFloat("_SpeedOverride", 0.0f);
									TimeBubble.SetActive(false);
									FXManager.PlayEffect(player, FlashFX);
                                    notifyToRemove = not;
                                    break;
								// CodaOn, MazeOn and ProOn never set notifyToRemove, so they stay
								// in m_Notifies and are re-applied every frame after their time.
								// The last one in list order wins each frame.
								case("CodaOn"):
									m_CodaMat.SetFloat("_Brightness", 2.0f);
									m_MazeMat.SetFloat("_Brightness", 0.0f);
									m_ProMat.SetFloat("_Brightness", 0.0f);
								break;
								case("MazeOn"):
									m_CodaMat.SetFloat("_Brightness", 0.0f);
									m_MazeMat.SetFloat("_Brightness", 2.0f);
									m_ProMat.SetFloat("_Brightness", 0.0f);
								break;
								case("ProOn"):
									m_CodaMat.SetFloat("_Brightness", 0.0f);
									m_MazeMat.SetFloat("_Brightness", 0.0f);
									m_ProMat.SetFloat("_Brightness", m_OriginalProEyeBrightness);
								break;								
							}
						}
					}
					
					// Catches a cue fired by the final element, which the per-element step at the
					// top of the walk never reaches.
					if(notifyToRemove != null)
					{
						notifiesToRemove.Add(notifyToRemove);
						notifyToRemove = null;
					}
					for (int r = 0; r < notifiesToRemove.Count; ++r)
					{
						m_Notifies.Remove(notifiesToRemove[r]);
					}
					notifiesToRemove.Clear();
				}
						
				// Example: a curve value of 0.5 gives bounds of 25 + 0.5 × 75 = 62.5 and falloff
				// of 10 + 0.5 × 80 = 50. Values outside 0 to 1 are clamped first.
				float currentLerp = GridGrowthCurve.Evaluate(curTime);
				m_GridMesh.GridBounds = Mathf.Lerp(MinGridBounds, MaxGridBounds, Mathf.Clamp01(currentLerp));
				m_GridMesh.GridFalloff = Mathf.Lerp(MinGridFalloff, MaxGridFalloff, Mathf.Clamp01(currentLerp));

				curTime += UtilityMethods.GetSafeDeltaRealTime();
            
				yield return null;
			}
        }

        // Teleporting is re-enabled before PlayerDeathTeleport is asked to move the player.
        WellObjectScript.bTeleportingEnabled = true;
		well.PlayerDeathTeleport(player);

        m_ProMat.SetFloat("_Brightness", m_OriginalProEyeBrightness);

		string displayText = TMCInputManager.IsUsingMouseAndKeyboard() ? "YouHaveBeenGhostedMouse" : "YouHaveBeenGhostedTrigger";
		displayText = UtilityMethods.GetLocalizedString(displayText);
		GlobalManagers.GetInstance().m_screenManager.ShowPopUpHelp(displayText, 7.0f, Color.red, false);
        for (int i = 0; i < numAudios; ++i)
        {
            audios[i].enabled = true;
        }
		GlobalManagers.GetInstance().m_VOManager.MuteNonSequenceBusses(false);

        // Stopping the noise and resetting _SpeedOverride to 1 undo the StopTime cue.
        m_NoisePlaying.Stop(true);
        Shader.SetGlobalFloat("_SpeedOverride", 1.0f);
		m_hasBeenTriggered = true;
    }

    /// <summary>
    /// Applies 99999 scripted damage to each entry that has a BodyComponent and skips the others.
    /// Entries must not be null, since GetComponent is called on each.
    /// </summary>
    private void GhostOb(GameObject[] ob)
    {
        int length = ob.Length;
        for (int i = 0; i < length; ++i)
        {
            BodyComponent ghostBody = ob[i].GetComponent<BodyComponent>();
            if(null != ghostBody)
            {
                ghostBody.TakeDamage(99999, null, DamageType.Scripted, Vector3.zero, 0.0f);
            }
        }
    }

    /// <summary>
    /// Over 0.2 seconds of unpaused real time, timer/startTime runs from 1 to 0, so the aperture
    /// moves from 1.0 to 0.2. It is then pinned at 0.2 in case the last step overshot.
    /// </summary>
    private IEnumerator CodaEyeOn()
    {
        float timer = 0.2f;
        float startTime = timer;
        while (timer > 0.0f)
        {
			if(GlobalManagers.s_isAppExecutionPaused)
			{
				yield return null;
			}
			else
			{
                m_CodaMat.SetFloat("_EyeAperature", Mathf.Lerp(0.2f, 1.0f, timer / startTime));
				timer -= UtilityMethods.GetSafeDeltaRealTime();
				yield return null;
			}
        }
        m_CodaMat.SetFloat("_EyeAperature", 0.2f);
    }

    /// <summary>
    /// The Lerp arguments are reversed from CodaEyeOn, so the aperture moves from 0.2 back to 1.0
    /// and is pinned at 1.0.
    /// </summary>
    private IEnumerator CodaEyeOff()
    {
        float timer = 0.2f;
        float startTime = timer;
        while (timer > 0.0f)
        {
			if(GlobalManagers.s_isAppExecutionPaused)
			{
				yield return null;
			}
			else
			{
                m_CodaMat.SetFloat("_EyeAperature", Mathf.Lerp(1.0f, 0.2f, timer / startTime));
				timer -= UtilityMethods.GetSafeDeltaRealTime();
				yield return null;
			}
        }
        m_CodaMat.SetFloat("_EyeAperature", 1.0f);
    }


    private static Dictionary<string, int> kv;

    public bool ShouldSaveLoadTheTransform() { return false; }

    /// <summary>
    /// Example: ID "X" with "enabled" gives "X.SkybastardSequence.enabled". SaveComponent and
    /// LoadComponent must use matching property names.
    /// </summary>
    public string CreateSaveTag(string savedInstanceID, string propertyName)
    {
        string itmp = savedInstanceID + ".SkybastardSequence." + propertyName;
        return itmp;
    }

    public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
    {
        activeWriter.Write<bool>(this.enabled, CreateSaveTag(savedInstanceID, "enabled"));
        activeWriter.Write<bool>(m_hasBeenTriggered, CreateSaveTag(savedInstanceID, "m_hasBeenTriggered"));
    }
    public void PreLoadComponent()
    {
    }
    public void LoadComponent(ES2Reader activeReader, string savedInstanceID)
    {
        bool local_enabled = activeReader.Read<bool>(CreateSaveTag(savedInstanceID, "enabled"));
        if (local_enabled != this.enabled)
        {
            this.enabled = local_enabled;
        }
        // Restoring this flag keeps Trigger from replaying a finished sequence after a load.
        m_hasBeenTriggered = activeReader.Read<bool>(CreateSaveTag(savedInstanceID, "m_hasBeenTriggered"));
    }
    public void PostLoadComponent()
    {
    }
}
