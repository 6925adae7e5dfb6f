/*
 * A one-shot trigger sequence: the first Trigger shows the low-resolution hand under the world
 * camera's HandsBase and starts a coroutine. After sceneLength real-time seconds, that coroutine
 * enables the listed audio sources, ends the cutscene state, enables input again after a 0.25 s
 * inhibit and exits mind space. Its enabled state and triggered flag persist through save and
 * load, so a loaded true flag stops later triggers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WaypointAquireScript : CustomTriggerScript, SaveLoadComponentInterface
{
	public float sceneLength;
    public GameObject player;
    public GameObject FlashFX;
    public DynamicGridMesh m_GridMesh;
    public SECTR_AudioCue m_SkyBastardNoise;

	private SECTR_AudioCueInstance m_NoisePlaying;

	private bool m_hasBeenTriggered = false;

    [SerializeField]
    public List<Notify> m_Notifies = new List<Notify>();

	public AudioSource[] audios = new AudioSource[0];




	
    public override void Trigger()
    {
        if (!m_hasBeenTriggered)
		{
		    StartCoroutine(CallNotifies());
			// The hand renderer is looked up by child path on each trigger; a missing HandsBase or
			// LowResHand child throws here.
			WorldManager.s_worldCamera.transform.FindChild("HandsBase").FindChild("LowResHand").renderer.enabled = true;
		}
    }

    IEnumerator CallNotifies()
    {

		float curTime = 0.0f;
		while (curTime < sceneLength)
		{
			curTime += UtilityMethods.GetSafeDeltaRealTime(); ;
			yield return null;
		}

		
        int numberOfThings = audios.Length;
        int i = 0;
        while(i < numberOfThings)
        {
            audios[i].enabled = true;
            ++i;
        }

        WorldManager.s_PlayerBody.m_InCutscene = false;
        TMCInputManager.InhibitInput(0.25f, false);
		PlayerInput.InputEnabled = true;
		MindSpaceUIManager.ExitMindSpace();


		// Set only after the wait, so Trigger calls made during the wait are not blocked.
		m_hasBeenTriggered = true;
        yield break;
    }
	
	void GhostOb(GameObject[] ob)
	{
		
	}

	
	public bool ShouldSaveLoadTheTransform()
	{
		return false;
	}
	
    public string CreateSaveTag( string savedInstanceID, string propertyName )
	{
		// Uses the same tag layout as TrapSelfSequence, including the SkybastardSequence segment,
		// so the saved keys differ only by savedInstanceID.
		string saveTag = savedInstanceID + ".SkybastardSequence." + propertyName;
		return saveTag;
	}
    
	public void SaveComponent( ES2Writer activeWriter, string savedInstanceID )
	{
        activeWriter.Write( base.enabled, CreateSaveTag(savedInstanceID, "enabled") );
		
		activeWriter.Write(m_hasBeenTriggered, CreateSaveTag(savedInstanceID, "m_hasBeenTriggered"));
    }
    
    public void PreLoadComponent()
    {
    }
	
	public void LoadComponent( ES2Reader activeReader, string savedInstanceID )
	{
		bool enabled = activeReader.Read<bool>( CreateSaveTag(savedInstanceID, "enabled") );
		if ( enabled != base.enabled )
			base.enabled = enabled;
		
		m_hasBeenTriggered = activeReader.Read<bool>( CreateSaveTag(savedInstanceID, "m_hasBeenTriggered") );
	}
	
	public void PostLoadComponent()
	{
	}
}
