/*
 * Plays a timed cutscene whose Notify cues, checked each unpaused frame on a scaled-time clock,
 * drive many other scene scripts: eye-material switching, a letterboxed village overlay, canvas
 * toggles, demo and void scene steps, and switching on object trees. Two coroutines reparent child
 * bones under look transforms, turn them toward the camera, and later turn them back. In between,
 * LateUpdate pins the bones every frame. ScriptInterrupt can halt the cue clock, light only the
 * Ish eye for a set time, and then restore the Pro eye and hand. The triggered flag and enabled
 * state go through the save interface.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class SkybastardVillageSequence : CustomTriggerScript, SaveLoadComponentInterface
{
    public float							sceneLength;
	private float							m_interruptLength;
    public GameObject						player;
	public GameObject						TimeBubble;
	public GameObject						FlashFX;

    [SerializeField]
    public List<Notify>						m_Notifies = new List<Notify>();
    private List<Notify>.Enumerator			m_NotifiesIterator;
    public AudioSource[]					audios = new AudioSource[0];

    public SECTR_AudioCue                   m_SkyBastardNoise;
    public Material                         m_ProMat;
	public Material                         m_ProHandMat;
    public Material                         m_IshMat;
    public Material                         m_MazeMat;
    public Material                         m_CodaMat;
	public Renderer							m_CodaRenderer;

	public BodyComponentStatic				m_ProHead;

    public Transform[]                      m_LookTransform;
    public Transform[]                      m_LookTransformChild;

    private float                           m_OriginalProEyeBrightness;
	private float							m_OriginalProHandBrightness;

    private bool m_LookingAtPlayer = false;
    private Quaternion[]                    m_LookRotation;
    private Quaternion[]                    m_InitialLookRotation;
    private Transform[]                     m_OriginalBoneParent;

    private SECTR_AudioCueInstance          m_NoisePlaying;

    public OldProEyeGlowScript              m_eyeGlowScript;
    public RandomActivateRenderersLights    m_activateRendererScript;
    public RandomlyActivateGameObjects		m_activateGameObjects;
    public DemoSceneControl					m_DemoSceneScript;
    public VoidControlScript				m_voideSceneScript;

	public Animator							m_villageSceneAnimator;
	public Canvas							m_letterboxCanvas;
	public Canvas							m_villageSceneCanvas;
	public Canvas							m_FFWDCanvas;

	public SECTR_AudioCue					m_spaceToggleSound;

	private bool m_hasBeenTriggered = false;
	private List<Notify> m_notifiesToRemove = new List<Notify>(8);

    /// <summary>
    /// Only four materials are swapped here. The Coda material is resolved in Trigger, because it
    /// may come from a renderer instead.
    /// </summary>
    void Start()
	{
		m_ProMat = FXManager.ReplaceSharedMaterial(m_ProMat);
		m_ProHandMat = FXManager.ReplaceSharedMaterial(m_ProHandMat);
		m_IshMat = FXManager.ReplaceSharedMaterial(m_IshMat);
		m_MazeMat = FXManager.ReplaceSharedMaterial(m_MazeMat);
	}
	
    /// <summary>
    /// An assigned m_CodaMat is swapped like the others. Otherwise the renderer's own material
    /// instance is used and registered with the eye glow script. One of the two must be set,
    /// because every eye cue and ScriptInterrupt write to m_CodaMat.
    /// </summary>
    public override void Trigger() 
    {
		if(!m_hasBeenTriggered)
		{
			if(m_CodaMat)
			{
				m_CodaMat = FXManager.ReplaceSharedMaterial(m_CodaMat); 
			}
			else if(m_CodaRenderer)
			{
				m_CodaMat = m_CodaRenderer.material;
				UtilityMethods.Assert((null != m_CodaMat), "SkybastardVillageSequence.Trigger added a null GlowMaterial for CodaMat", this.gameObject);
				m_eyeGlowScript.AddGlowMaterial(m_CodaMat);
				
			}
			// Started by name so ScriptInterrupt can stop it. StartCoroutine runs CallNotifies up
			// to its first yield straight away, so cues due at time 0 are checked before the
			// original brightness values below are read.
			StartCoroutine("CallNotifies");
            m_OriginalProEyeBrightness = m_ProMat.GetFloat("_Brightness");
			m_OriginalProHandBrightness = m_ProHandMat.GetFloat("_Brightness");
        }
    }

    /// <summary>
    /// Runs after animation each frame. While looking at the player, each bone sits under its look
    /// transform; it is snapped to that parent's origin with a fixed local rotation of (270, 90, 0)
    /// degrees, so the look transform alone decides where the bone points.
    /// </summary>
    public void LateUpdate() 
	{
        if(GlobalManagers.s_isAppExecutionPaused)
        {
            return;
        }

        if (m_LookingAtPlayer)
        {
            for (int i = 0; i < m_LookTransformChild.Length; ++i)
            {
                m_LookTransformChild[i].localPosition = Vector3.zero;
                Quaternion turnStraight = Quaternion.Euler(270.0f, 90.0f, 0.0f);
                m_LookTransformChild[i].localRotation = turnStraight;
            }
        }
    }

    /// <summary>
    /// Stopping CallNotifies means it never reaches its end, so m_hasBeenTriggered stays false.
    /// Look coroutines already running are not stopped. Only the Ish eye stays lit while
    /// InterruptRoutine waits.
    /// </summary>
    public override void ScriptInterrupt(float interruptLength)
    {
        base.ScriptInterrupt(interruptLength);
        StopCoroutine("CallNotifies");
        m_interruptLength = interruptLength;

        m_IshMat.SetFloat("_Brightness", 2.0f);
        m_MazeMat.SetFloat("_Brightness", 0.0f);
        m_ProMat.SetFloat("_Brightness", 0.0f);
        m_ProHandMat.SetFloat("_Brightness", 0.0f);
        m_CodaMat.SetFloat("_Brightness", 0.0f);

        StartCoroutine("InterruptRoutine");
    }

    /// <summary>
    /// Waits interruptLength seconds of unpaused scaled time. Then it darkens Ish, Maze and Coda
    /// and restores the Pro eye and hand to the brightness captured in Trigger.
    /// </summary>
    private IEnumerator InterruptRoutine()
    {
        float curTime = 0.0f;
        
        while (curTime < m_interruptLength)
        {
            if (GlobalManagers.s_isAppExecutionPaused)
            {
                yield return null;
            }
            else
            {
                curTime += UtilityMethods.GetSafeDeltaScaledTime();

                yield return null;
            }
        }

        m_IshMat.SetFloat("_Brightness", 0.0f);
        m_MazeMat.SetFloat("_Brightness", 0.0f);
        m_ProMat.SetFloat("_Brightness", m_OriginalProEyeBrightness);
        m_ProHandMat.SetFloat("_Brightness", m_OriginalProHandBrightness);
        m_CodaMat.SetFloat("_Brightness", 0.0f);
    }

    /// <summary>
    /// The clock advances by the scaled delta. The extra CheckNotifies after the loop catches cues
    /// timed at the very end. Example: with sceneLength 10 and a last frame at 9.99 plus 0.02, the
    /// loop exits at 10.01, and a cue at 10.0 still fires.
    /// </summary>
    private IEnumerator CallNotifies() 
    {
        float curTime = 0.0f;
        while(curTime < sceneLength) 
        {
			if(GlobalManagers.s_isAppExecutionPaused)
			{
				yield return null;
			}
			else
			{
				CheckNotifies(curTime);

				curTime += UtilityMethods.GetSafeDeltaScaledTime();
            
				yield return null;
			}
        }

		CheckNotifies(curTime);

        // Leaves the eyes in their default state: Pro eye and hand restored, the other three dark.
        m_IshMat.SetFloat("_Brightness", 0.0f);
        m_MazeMat.SetFloat("_Brightness", 0.0f);
        m_ProMat.SetFloat("_Brightness", m_OriginalProEyeBrightness);
        m_ProHandMat.SetFloat("_Brightness", m_OriginalProHandBrightness);
        m_CodaMat.SetFloat("_Brightness", 0.0f);

		m_hasBeenTriggered = true;
    }
	// CheckNotifies is in its own method for code readability (since CallNotifies has a "while yield" loop)
	private void CheckNotifies(float curTime)
	{
		// The remove list is reused between calls, so it is emptied first. Every case marks its
		// cue for removal, so each cue fires once. Cues with names that match no case never fire
		// and stay in the list.
		m_notifiesToRemove.Clear();
		if(m_Notifies.Count > 0)
		{
			m_NotifiesIterator = m_Notifies.GetEnumerator();
			while(m_NotifiesIterator.MoveNext()) 
			{
				Notify not = m_NotifiesIterator.Current;	

				// When several cues become due on the same frame, their order in the list sets the
				// order of the calls.
				if(curTime >= not.time) 
				{
					switch(not.name)
					{
						// Any other cropteras
						case ("LookAtPlayer"):
							// The cue is consumed even while tracking is already running, so it
							// never restarts LookTowardPlayer or repeats the bone reparenting.
							m_notifiesToRemove.Add(not);

							if (!m_LookingAtPlayer)
							{
								StopCoroutine("LookAwayFromPlayer");
								StartCoroutine("LookTowardPlayer");
							}
							
							break;
						// Stops the endless tracking loop before blending back. This cue must come
						// after a LookAtPlayer cue, because LookAwayFromPlayer reads arrays that
						// LookTowardPlayer allocates.
						case ("LookAwayFromPlayer"):
							StopCoroutine("LookTowardPlayer");
							StartCoroutine("LookAwayFromPlayer");
							m_notifiesToRemove.Add(not);
							break;
						case ("VillageCutscene"):
							VillageSceneOn();
							m_notifiesToRemove.Add(not);
							break;
						case ("EndVillageCutscene"):
							VillageSceneOff();
							m_notifiesToRemove.Add(not);
							break;
						case ("PlayerLookAtMaze"):
							PlayerLookAtMaze();
							m_notifiesToRemove.Add(not);
							break;

						// ish-mi3l cropteras
						case("StopTime"):
							int numAudios = audios.Length;
							for (int i = 0; i < numAudios; ++i)
							{
								audios[i].enabled = false;
							}
							
							m_NoisePlaying = SECTR_AudioSystem.Play(m_SkyBastardNoise, Vector3.zero, true);
							Shader.SetGlobalFloat("_SpeedOverride", 0.0f);
							TimeBubble.SetActive(false);
							FXManager.PlayEffect(player, FlashFX);
							m_notifiesToRemove.Add(not);
							break;
						// Each eye case lights one material at brightness 2.0 and darkens the
						// rest. ProOn instead restores the Pro eye and hand to the values captured
						// in Trigger.
						case ("IshOn"):
							m_IshMat.SetFloat("_Brightness", 2.0f);
							m_MazeMat.SetFloat("_Brightness", 0.0f);
							m_ProMat.SetFloat("_Brightness", 0.0f);
							m_ProHandMat.SetFloat("_Brightness", 0.0f);
							m_CodaMat.SetFloat("_Brightness", 0.0f);
							m_notifiesToRemove.Add(not);
							break;
						case ("MazeOn"):
							m_IshMat.SetFloat("_Brightness", 0.0f);
							m_MazeMat.SetFloat("_Brightness", 2.0f);
							m_ProMat.SetFloat("_Brightness", 0.0f);
							m_ProHandMat.SetFloat("_Brightness", 0.0f);
							m_CodaMat.SetFloat("_Brightness", 0.0f);
							m_notifiesToRemove.Add(not);
							break;
						case ("CodaOn"):
							m_IshMat.SetFloat("_Brightness", 0.0f);
							m_MazeMat.SetFloat("_Brightness", 0.0f);
							m_ProMat.SetFloat("_Brightness", 0.0f);
							m_ProHandMat.SetFloat("_Brightness", 0.0f);
							m_CodaMat.SetFloat("_Brightness", 2.0f);
							m_notifiesToRemove.Add(not);
							break;
						case ("ProOn"):
							m_IshMat.SetFloat("_Brightness", 0.0f);
							m_MazeMat.SetFloat("_Brightness", 0.0f);
							m_ProMat.SetFloat("_Brightness", m_OriginalProEyeBrightness);
							m_ProHandMat.SetFloat("_Brightness", m_OriginalProHandBrightness);
							m_CodaMat.SetFloat("_Brightness", 0.0f);
							m_notifiesToRemove.Add(not);
							break;

						// Activator Boss Cropteras
						case("EnableProHead"):
							m_ProHead.m_HealthMax = 15;
							m_notifiesToRemove.Add(not);
							break;

						// Screen Warping cropteras
						case ("FFWD_On"):
							m_FFWDCanvas.enabled = true;
							m_notifiesToRemove.Add(not);
							break;
						case ("FFWD_Off"):
							m_FFWDCanvas.enabled = false;
							m_notifiesToRemove.Add(not);
							break;

						// Turn Objects On cropteras
						case ("On"):
							int numKids = not.ob.Length;
							for(int i = 0; i < numKids; ++i)
							{
								ProcessChildren(true, not.ob[i]);
							}
							m_notifiesToRemove.Add(not);
							break;

						// ActivateRenderers Scripted cropteras
						case ("ActivateRenderers"):
							m_activateRendererScript.StartTurningOnObjects();
							m_notifiesToRemove.Add(not);
							break;

						// ActivateGameObjects Scripted cropteras
						case ("ActivateGameObjects"):
							m_activateGameObjects.StartTurningOnObjects();
							m_notifiesToRemove.Add(not);
							break;

						// Demo Buildup Scripted Cropteras
						case ("BuildTimer"):
							m_DemoSceneScript.DemoAssembleSequence();
							m_notifiesToRemove.Add(not);
							break;
						case ("StartHacking"):
							m_DemoSceneScript.StartHackSequence();
							m_notifiesToRemove.Add(not);
							break;

						case ("SpaceOn"):
							m_DemoSceneScript.ToggleSpace(true);
							m_notifiesToRemove.Add(not);
							break;
						case ("SpaceOff"):
							m_DemoSceneScript.ToggleSpace(false);
							m_notifiesToRemove.Add(not);
							break;
						case ("SpaceSound"):
							SECTR_AudioSystem.Play(m_spaceToggleSound, Vector3.zero, false);
							m_notifiesToRemove.Add(not);
							break;

						case ("ProWarning"):
							m_DemoSceneScript.PlayProTimeStatement();
							m_notifiesToRemove.Add(not);
							break;
						case ("AllowControl"):
							m_DemoSceneScript.TurnOnControlButton();
							m_notifiesToRemove.Add(not);
							break;

						case ("ProTitleInvitation"):
							m_voideSceneScript.ProInvitesYouToTitle();
							m_notifiesToRemove.Add(not);
							break;
						case ("LetThemIn"):
							m_voideSceneScript.LetThemIn();
							m_notifiesToRemove.Add(not);
							break;
						case ("Authenticating"):
							m_voideSceneScript.AuthenticateBastards();
							m_notifiesToRemove.Add(not);
							break;

						case ("InternetLoop"):
							m_voideSceneScript.InternetLoop();
							m_notifiesToRemove.Add(not);
							break;
						case ("LagFrameRate"):
							m_voideSceneScript.LagFrameRate();
							m_notifiesToRemove.Add(not);
							break;
							
					}
				}
			}
			if(m_notifiesToRemove.Count > 0)
			{
				// m_NotifiesIterator is reused here to walk the remove list instead of m_Notifies.
				m_NotifiesIterator = m_notifiesToRemove.GetEnumerator();
				while(m_NotifiesIterator.MoveNext()) 
				{
					m_Notifies.Remove(m_NotifiesIterator.Current);
				}
			}
		}

	}

    /// <summary>
    /// Each look transform is first moved onto its bone. The bone is then reparented under it and
    /// given back its world rotation, so nothing jumps. The old parents are stored for
    /// LookAwayFromPlayer. m_LookTransformChild must be at least as long as m_LookTransform.
    /// </summary>
    private IEnumerator LookTowardPlayer()
    {
        m_LookingAtPlayer = true;

        m_OriginalBoneParent = new Transform[m_LookTransform.Length];

        for (int i = 0; i < m_LookTransform.Length; ++i)
        {
            m_LookTransform[i].position = m_LookTransformChild[i].position;
            Quaternion heldRot = m_LookTransformChild[i].rotation;

            m_OriginalBoneParent[i] = m_LookTransformChild[i].parent;
            m_LookTransformChild[i].SetParent(m_LookTransform[i]);
            m_LookTransformChild[i].rotation = heldRot;
        }

        float timer = 0.3f;
        float startTime = timer;

        m_InitialLookRotation = new Quaternion[m_LookTransform.Length];
        m_LookRotation = new Quaternion[m_LookTransform.Length];

        for (int i = 0; i < m_LookTransform.Length; ++i)
        {
            // The starting facing is rebuilt from forward with world up, which drops any roll.
            m_InitialLookRotation[i] = Quaternion.LookRotation(m_LookTransform[i].forward, Vector3.up);
        }
        yield return null;

        // timer/startTime runs from 1 to 0, so each Lerp moves from the initial facing toward the
        // camera direction. That direction is recomputed every frame as the camera moves.
        while (timer > 0.0f)
        {
			if(GlobalManagers.s_isAppExecutionPaused)
			{
				yield return null;
			}
			else
			{
                for (int i = 0; i < m_LookTransform.Length; ++i)
                {
                    Vector3 newlookVector = WorldManager.s_worldCamera.transform.position - m_LookTransform[i].position;
                    m_LookRotation[i] = Quaternion.Lerp(Quaternion.LookRotation(newlookVector.normalized, Vector3.up), m_InitialLookRotation[i], timer / startTime);
                    m_LookTransform[i].rotation = m_LookRotation[i];
                    timer -= UtilityMethods.GetSafeDeltaScaledTime();
                }
				yield return null;
			}
        }

        // After the blend, the transforms track the camera every unpaused frame. Only the
        // StopCoroutine call from the LookAwayFromPlayer cue ends this loop.
        while (true)
        {
			if(GlobalManagers.s_isAppExecutionPaused)
			{
				yield return null;
			}
			else
			{
                for (int i = 0; i < m_LookTransform.Length; ++i)
                    {
                Vector3 newlookVector = WorldManager.s_worldCamera.transform.position - m_LookTransform[i].position;
                m_LookRotation[i] = Quaternion.LookRotation(newlookVector.normalized, Vector3.up);
                m_LookTransform[i].rotation = m_LookRotation[i];
                    }
				yield return null;
			}
        }

    }

    /// <summary>
    /// VillageSceneOff reverses the cutscene flag and both canvases but does not touch the
    /// animator.
    /// </summary>
    private void VillageSceneOn()
    {
        BodyComponentPlayer currPlayer = WorldManager.s_PlayerBody;
        currPlayer.m_InCutscene = true;
        
		m_letterboxCanvas.enabled = true;
		m_villageSceneCanvas.enabled = true;

		m_villageSceneAnimator.Play("VillageCutsceneAnim");
	}

	private void VillageSceneOff()
	{
		BodyComponentPlayer currPlayer = WorldManager.s_PlayerBody;
        currPlayer.m_InCutscene = false;
        
		m_letterboxCanvas.enabled = false;
		m_villageSceneCanvas.enabled = false;
	}

    /// <summary>
    /// The player keeps their position; only the rotation is replaced, with one facing the first
    /// look transform. m_LookTransform must not be empty.
    /// </summary>
    private void PlayerLookAtMaze()
    {
        BodyComponentPlayer player = WorldManager.s_PlayerBody;

        Vector3 lookVector = m_LookTransform[0].position - player.transform.position;
        Quaternion lookRot = Quaternion.LookRotation(lookVector.normalized, Vector3.up);

        player.TeleportBody(player.transform.position, lookRot, false, true);
    }

    /// <summary>
    /// Blends each look transform from its current rotation back to the facing captured in
    /// LookTowardPlayer. Then it returns the bones to their stored parents and clears the flag that
    /// LateUpdate checks.
    /// </summary>
    private IEnumerator LookAwayFromPlayer()
    {
        float timer = 0.3f;
        float startTime = timer;

        Quaternion[] curLookRotation = new Quaternion[m_LookTransform.Length];

        for (int i = 0; i < m_LookTransform.Length; ++i)
        {
            curLookRotation[i] = m_LookTransform[i].rotation;
        }

        while (timer > 0.0f)
        {
			if(GlobalManagers.s_isAppExecutionPaused)
			{
				yield return null;
			}
			else
			{
                for (int i = 0; i < m_LookTransform.Length; ++i)
                {
                    Vector3 newlookVector = m_LookTransform[i].position - WorldManager.s_worldCamera.transform.position;

                    m_LookRotation[i] = Quaternion.LookRotation(newlookVector.normalized, Vector3.up);
                    // A t of 1 gives the rotation held when this coroutine started, and a t of 0
                    // gives the initial facing.
                    m_LookTransform[i].rotation = Quaternion.Lerp(m_InitialLookRotation[i], curLookRotation[i], timer / startTime);

                    timer -= UtilityMethods.GetSafeDeltaScaledTime();
                }
				yield return null;
			}
        }
        for (int i = 0; i < m_LookTransform.Length; ++i)
        {
            m_LookTransformChild[i].SetParent(m_OriginalBoneParent[i]);
        }

        m_LookingAtPlayer = false;

    }

	/// <summary>
	/// Recurses down to the leaves and changes only the leaves; a parent with children is never
	/// activated itself. An inactive leaf is activated first. On every leaf, the renderer follows
	/// On, while any light and collider are enabled regardless of On.
	/// </summary>
	private void ProcessChildren(bool On, GameObject go)
	{
		if(null == go)
		{
			return;
		}
		if(go.transform.childCount > 0)
		{
			foreach (Transform go_child in go.transform)
			{
				ProcessChildren(On, go_child.gameObject);
			}
		}
		// go is a child with no children so process this instead
		else if(go.activeSelf)
		{
			if(go.renderer)
			{
				go.renderer.enabled = On;
			}
			if(go.light)
			{
				go.light.enabled = true;
			}
			if(go.collider)
			{
				go.collider.enabled = true;
			}
		}
		else
		{
			go.SetActive(true);
			if(go.renderer)
			{
				go.renderer.enabled = On;
			}
			if(go.light)
			{
				go.light.enabled = true;
			}
			if(go.collider)
			{
				go.collider.enabled = true;
			}
		}
	}


    private static Dictionary<string, int> kw;

    public bool ShouldSaveLoadTheTransform() { return false; }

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
        m_hasBeenTriggered = activeReader.Read<bool>(CreateSaveTag(savedInstanceID, "m_hasBeenTriggered"));
    }
    public void PostLoadComponent()
    {
    }
}
