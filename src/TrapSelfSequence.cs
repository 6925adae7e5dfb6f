/*
 * A one-shot trigger sequence: the first Trigger shows the player's low-resolution hand and runs a
 * coroutine. That coroutine waits sceneLength real-time seconds, enables the listed audio sources,
 * ends the cutscene state, restores input and leaves mind space. The triggered flag and the
 * component's enabled state are saved and loaded, so a reload after completion does not rerun the
 * sequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrapSelfSequence : CustomTriggerScript, SaveLoadComponentInterface
{
	public float sceneLength;
    public GameObject player;
    public GameObject FlashFX;
    public DynamicGridMesh m_GridMesh;
	public SECTR_AudioCue m_SkyBastardNoise;
	private SECTR_AudioCueInstance m_NoisePlaying;
	private bool m_hasBeenTriggered = false;
	
	private Renderer m_handRenderer;

    [SerializeField]
    public List<Notify> m_Notifies = new List<Notify>();

	public AudioSource[] audios = new AudioSource[0];
	
	void Start()
	{
		m_handRenderer = WorldManager.s_worldCamera.transform.FindChild("HandsBase").FindChild("LowResHand").renderer;
	}
	
    public override void Trigger()
    {
        // The flag is only set when the coroutine finishes, so it blocks triggers that come after
        // completion, not those during the wait.
        if (!m_hasBeenTriggered)
		{
		    StartCoroutine(CallNotifies());
			m_handRenderer.enabled = true;
		}
    }

    IEnumerator CallNotifies()
    {

		float curTime = 0.0f;
		while (curTime < sceneLength)
		{
			curTime += UtilityMethods.GetSafeDeltaRealTime(); 
			yield return null;
		}

        int numAudios = audios.Length;
        int i = 0;
        while(i < numAudios)
        {
            audios[i].enabled = true;
            ++i;
        }

        WorldManager.s_PlayerBody.m_InCutscene = false;
        // Input is inhibited for a further 0.25 s as it is enabled again.
        TMCInputManager.InhibitInput(0.25f, false);
		PlayerInput.InputEnabled = true;
		MindSpaceUIManager.ExitMindSpace();


		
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
		// Example: ID "12" and property "enabled" give "12.SkybastardSequence.enabled";
		// SaveComponent and LoadComponent must use matching property names.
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
