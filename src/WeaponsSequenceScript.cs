/*
 * Plays a timed scripted scene once it is triggered. A coroutine advances a scene clock on each
 * unpaused frame and fires each entry of m_Notifies whose time has been reached. It dispatches on
 * the entry's name to swap which of two materials and name tags is lit, animate eye apertures,
 * ghost objects, freeze and resume audio, particles, light flickers and animation, and attach or
 * hide the sword. Fired entries are removed from the list, so each one runs once. When the clock
 * reaches sceneLength, the collider is disabled and m_hasBeenTriggered is set; Trigger checks that
 * flag, and it is saved along with the enabled flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WeaponsSequenceScript : CustomTriggerScript, SaveLoadComponentInterface
{  
	#region Variables
	[SerializeField]
	public List<Notify> m_Notifies = new List<Notify>();
	/// <summary>
	/// Reassigned from m_Notifies at the start of every pass in CallNotifies, so it never outlives
	/// one pass.
	/// </summary>
	private List<Notify>.Enumerator m_NotifiesIterator;

	/// <summary>
	/// Scene duration in scaled, unpaused seconds. Cues whose time is at or past this value never
	/// fire.
	/// </summary>
	public float sceneLength;

	// For use in the sword checks for Mom
	public GameObject player;
	public WellObjectScript well;
	public GameObject m_Sword;
	public Transform m_Grip;
	public OpeningMotherSequence m_MomScript;

	/// <summary>
	/// The StopTime and StartTime cues toggle these together; an empty array just skips that loop.
	/// </summary>
	public AudioSource[] audios = new AudioSource[]{};
	public ParticleSystem[] particles = new ParticleSystem[]{};
	public LightFlicker[] flickers = new LightFlicker[]{};

	public GameObject FlashFX;

	// Variables for the eyes
	public Material m_IshMat;
	public Material m_MazeMat;

	// For the tag screens on Ish and Maze
	public SkyBastardNameTag m_IshTag;
	public SkyBastardNameTag m_MazeTag;

	public DynamicGridMesh m_GridMesh;

	// Var for the background noise
	public SECTR_AudioCue m_SkyBastardNoise;
	public GameObject m_DeleteSFX;
	private SECTR_AudioCueInstance m_NoisePlaying;

	/// <summary>
	/// Set only when CallNotifies finishes the whole scene, not when Trigger first runs.
	/// </summary>
	private bool m_hasBeenTriggered;
	private List<SECTR_AudioBus>.Enumerator m_audioBusIterator;
	#endregion

	public override void Trigger()
	{
		// While this is false the scene starts. Both eye apertures begin at 1.0, the value the eye
		// coroutines animate from or back to.
		if (!m_hasBeenTriggered)
		{
			// Start the main coroutine
			StartCoroutine( CallNotifies() );

			// Handle replacing the shared materials with their instance counterparts (and thus storing that change for save/load purposes)
			m_IshMat = FXManager.ReplaceSharedMaterial(m_IshMat);
			m_MazeMat = FXManager.ReplaceSharedMaterial(m_MazeMat);

			// Setup the Ish and Maze Materails
			m_IshMat.SetFloat("_EyeAperature", 1.0f);
			m_MazeMat.SetFloat("_EyeAperature", 1.0f);
		} 
	}

	#region Coroutine and General Functions
	public void DisableDeathTeleport()
	{
		WellObjectScript.bTeleportingEnabled = false;
	}

	/// <summary>
	/// Cues are checked before the clock advances, so a cue at time 0 fires on the first frame. A
	/// 10 s scene at 60 frames per second runs about 600 frames.
	/// </summary>
	private IEnumerator CallNotifies() 
	{
		float curTime = 0.0f;
		Notify notifyToRemove = null;
		List<Notify> notifiesToRemove = new List<Notify>();
		while(curTime < sceneLength)
		{
			// While the app is paused the clock does not advance, so no cue fires early and
			// sceneLength counts only unpaused time.
			if(GlobalManagers.s_isAppExecutionPaused)
			{
				yield return null;
				continue;
			}
			if (m_Notifies.Count > 0) 
			{
				// Looooop through them and check if it is time for them to go!
				m_NotifiesIterator = m_Notifies.GetEnumerator();
				while (m_NotifiesIterator.MoveNext())
				{
					// notifyToRemove holds the cue fired on the previous step. It is moved into
					// notifiesToRemove here, at the start of the next step, so every cue that
					// fires in the same pass gets collected.
					if (notifyToRemove != null)
					{
						notifiesToRemove.Add(notifyToRemove);
						notifyToRemove = null;
					}
					Notify notifyIter = m_NotifiesIterator.Current;
					// A cue fires on the first pass where the clock has reached its time. A name
					// that matches no case is never removed and is checked again every frame.
					if (curTime >= notifyIter.time) 
					{
						switch(notifyIter.name)
						{
							// MazeOn and IshOn mirror each other: one material gets brightness 2.0
							// and its tag shown, the other gets 0.0 and its tag hidden.
							case "MazeOn":										m_MazeMat.SetFloat("_Brightness", 2.0f);
																				m_IshMat.SetFloat("_Brightness", 0.0f);
																				m_IshTag.HideTag();
																				m_MazeTag.ShowTag();																										
																				notifyToRemove = notifyIter;
																				break;
							case "IshOn": 										m_MazeMat.SetFloat("_Brightness", 0.0f);
																				m_IshMat.SetFloat("_Brightness", 2.0f);
																				m_IshTag.ShowTag();
																				m_MazeTag.HideTag();																										
																				notifyToRemove = notifyIter;
																				break;
							case "GhostSword":									GhostOb(notifyIter.ob);
																				FXManager.PlayEffect (WorldManager.s_PlayerObject, m_DeleteSFX);
																				notifyToRemove = notifyIter;
																				break;
							// The eye cues start coroutines by name string, so the coroutine
							// method names below must stay exactly as these strings.
							case "IshEyeOn": 									StartCoroutine("IshEyeOn");
																				notifyToRemove = notifyIter;
																				break;
							case "MazeEyeOn": 									StartCoroutine("MazeEyeOn");
									 											notifyToRemove = notifyIter;
																				break;
							case "IshEyeOff": 									StartCoroutine("IshEyeOff");
																				notifyToRemove = notifyIter;
																				break;
							case "MazeEyeOff": 									StartCoroutine("MazeEyeOff");
																				notifyToRemove = notifyIter;
																				break;
							// StopTime disables every audio source, pauses the mother animation
							// and the particles, mutes non-sequence busses, disables the flickers
							// and sets the global shader speed to 0. StartTime undoes each of
							// these steps.
							case "StopTime":									int numberOfThings = audios.Length;
																				int count;
																				for (count = 0; count < numberOfThings; count++) 
																				{
																					audios[count].enabled = false;
																				}
																				m_MomScript.PauseAnim();
																				GlobalManagers.GetInstance().m_VOManager.MuteNonSequenceBusses(true);
																				numberOfThings = particles.Length;
																				for (count = 0; count < numberOfThings; count++) 
																				{
																					particles[count].Pause();
																				}
																				numberOfThings = flickers.Length;
																				for (count = 0; count < numberOfThings; count++) 
																				{
																					flickers[count].enabled = false;
																				}
																				
																				Shader.SetGlobalFloat("_SpeedOverride", 0.0f);																																					
																				notifyToRemove = notifyIter;					
																				break;
							case "StartTime":									numberOfThings = audios.Length;
																				for (count = 0; count < numberOfThings; count++) 
																				{
																					audios[count].enabled = true;
																				}
																				m_MomScript.ResumeAnim();
																				GlobalManagers.GetInstance().m_VOManager.MuteNonSequenceBusses(false);
																				m_NoisePlaying.Stop(true);	
																				numberOfThings = particles.Length;
																				for (count = 0; count < numberOfThings; count++) 
																				{
																					particles[count].Play();
																				}
																				numberOfThings = flickers.Length;
																				for (count = 0; count < numberOfThings; count++) 
																				{
																					flickers[count].enabled = true;
																				}
																				Shader.SetGlobalFloat("_SpeedOverride", 1.0f);
																				notifyToRemove = notifyIter;
																				break;
							// Copying the grip's pose before parenting leaves the sword with no
							// local offset from the grip.
							case "GetSword": 									m_MomScript.SpeechFinished = true;
																				m_Sword.transform.position = m_Grip.position;
																				m_Sword.transform.rotation = m_Grip.rotation;
																				m_Sword.transform.parent = m_Grip;																											
																				notifyToRemove = notifyIter;
																				break;
							// This only deactivates the sword; it stays parented to the grip.
							case "LoseSword":									m_Sword.SetActive(false);
																				notifyToRemove = notifyIter;																														
																				break;
						}
					}
				}
				// Every fired cue is removed after the enumeration ends because changing the list
				// inside MoveNext would throw.
				if (notifyToRemove != null)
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
			// Uses scaled delta, so slowed game time stretches the whole scene.
			curTime += UtilityMethods.GetSafeDeltaScaledTime();
			
			yield return null;
		}
		// Once the scene ends, the collider on this object is disabled if one exists.
		if(collider)
		{
			collider.enabled = false;
		}

		m_hasBeenTriggered = true;
		yield break;
	}

	/// <summary>
	/// A BodyComponentStatic is checked first, so an object with both components takes the static
	/// path. An object with neither component is skipped.
	/// </summary>
	private void GhostOb(GameObject[] ob)
	{
		int size = ob.Length;
		for(int i = 0; i < size; ++i)
		{
			GameObject go = ob[i];
			BodyComponent bodyComponentDynamic = go.GetComponent<BodyComponent>();
			BodyComponentStatic bodyComponentStatic = go.GetComponent<BodyComponentStatic>();
			if(bodyComponentStatic)
			{
				bodyComponentStatic.SetCurrentHealth(0);
				bodyComponentStatic.BecomeGhosted(null, false);
			}
			else if(bodyComponentDynamic)
			{
				// Dynamic bodies are ghosted through 99999 scripted damage with a null source,
				// rather than by setting their health directly.
				bodyComponentDynamic.TakeDamage(	99999,
													null,
													DamageType.Scripted,
													Vector3.zero,
													0.0f);
			}
		}
	}

	/// <summary>
	/// The timer runs from 0.2 s down to 0, so timer/startTime goes from 1 to 0 and the aperture
	/// goes from 1.0 to 0.2. After 0.1 s it is Lerp(0.2, 1.0, 0.5) = 0.6.
	/// </summary>
	private IEnumerator IshEyeOn()
	{
		float timer = 0.2f;
		float startTime = timer;

		while(timer > 0.0f)
		{
			if(GlobalManagers.s_isAppExecutionPaused)
			{
				yield return null;
				continue;
			}
			m_IshMat.SetFloat("_EyeAperature", Mathf.Lerp(0.2f, 1.0f, timer / startTime));

			timer -= UtilityMethods.GetSafeDeltaScaledTime();

			yield return null;
		}

		// The last frame can stop short of 0.2, so the end value is set explicitly.
		m_IshMat.SetFloat("_EyeAperature", 0.2f);
	}

	/// <summary>
	/// Reverse of IshEyeOn: over 0.2 s the aperture rises from 0.2 to 1.0, then is set to exactly
	/// 1.0.
	/// </summary>
	private IEnumerator IshEyeOff()
	{
		float timer = 0.2f;
		float startTime = timer;

		while(timer > 0.0f)
		{
			if(GlobalManagers.s_isAppExecutionPaused)
			{
				yield return null;
				continue;
			}
			m_IshMat.SetFloat("_EyeAperature", Mathf.Lerp(1.0f, 0.2f, timer / startTime));

			timer -= UtilityMethods.GetSafeDeltaScaledTime();

			yield return null;
		}

		m_IshMat.SetFloat("_EyeAperature", 1.0f);
	}

	/// <summary>
	/// Same curve as IshEyeOn, applied to the Maze material.
	/// </summary>
	private IEnumerator MazeEyeOn()
	{
		float timer = 0.2f;
		float startTime = timer;

		while(timer > 0.0f)
		{
			if(GlobalManagers.s_isAppExecutionPaused)
			{
				yield return null;
				continue;
			}
			m_MazeMat.SetFloat("_EyeAperature", Mathf.Lerp(0.2f, 1.0f, timer / startTime));

			timer -= UtilityMethods.GetSafeDeltaScaledTime();

			yield return null;
		}

		m_MazeMat.SetFloat("_EyeAperature", 0.2f);
	}

	/// <summary>
	/// Same curve as IshEyeOff, applied to the Maze material.
	/// </summary>
	private IEnumerator MazeEyeOff()
	{
		float timer = 0.2f;
		float startTime = timer;

		while(timer > 0.0f)
		{
			if(GlobalManagers.s_isAppExecutionPaused)
			{
				yield return null;
				continue;
			}
			m_MazeMat.SetFloat("_EyeAperature", Mathf.Lerp(1.0f, 0.2f, timer / startTime));

			timer -= UtilityMethods.GetSafeDeltaScaledTime();

			yield return null;
		}

		m_MazeMat.SetFloat("_EyeAperature", 1.0f);
	}

	#endregion

	#region ISaveLoad
	public bool ShouldSaveLoadTheTransform()
	{
		return false;
	}
	
	public string CreateSaveTag( string savedInstanceID, string propertyName )
	{
		// The tag prefix is SkybastardSequence, not the class name. Changing it would stop values
		// already written under this prefix from being found on load.
		string tag = savedInstanceID + ".SkybastardSequence." + propertyName;
		return tag;
	}
	
	public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
	{
		// Progress through a running scene is not saved; only whether the scene has finished is.
		activeWriter.Write(enabled, CreateSaveTag(savedInstanceID, "enabled"));
		activeWriter.Write(m_hasBeenTriggered, CreateSaveTag(savedInstanceID, "m_hasBeenTriggered"));
	}
	
	public void PreLoadComponent()
	{
	}
	
	public void LoadComponent(ES2Reader activeReader, string savedInstanceID)
	{	
		bool enabledTag = activeReader.Read<bool>(CreateSaveTag(savedInstanceID, "enabled"));
		if(enabledTag != enabled)
		{
			enabled = enabledTag;
		}
		// A finished scene loads with this flag true, so Trigger will not start it again.
		m_hasBeenTriggered = activeReader.Read<bool>(CreateSaveTag(savedInstanceID, "m_hasBeenTriggered"));
	}
	
	public void PostLoadComponent()
	{
	}
	#endregion
}
