/*
 * Runs a linked ScriptedSequenceTrigger when the player is inside this trigger volume, optionally
 * after a countdown. If a prerequisite sequence is set, Start subscribes DependencyMet to that
 * sequence's finished callbacks, and DependencyMet arms this trigger. Otherwise the trigger is
 * armed only by the inspector value. Once armed, Update counts m_delay down and fires on a frame
 * where the delay is spent and the player is present. It then disarms itself and deactivates its
 * GameObject. Only the armed flag and the remaining delay are saved, so player presence always
 * starts false after a load.
 */
using UnityEngine;

public class ScriptedSequenceOutsideTrigger : MonoBehaviour, SaveLoadComponentInterface {

    public ScriptedSequenceTrigger m_sequenceToRun;
    public ScriptedSequenceTrigger m_requiredSequence;

    /// <summary>
    /// Armed by the inspector or by DependencyMet, and cleared once the sequence runs.
    /// </summary>
    public bool m_canBeTriggered;

    public float m_delay; // 0 means not delayed

    private bool m_playerPresent;

	void Start () 
    {
        if (m_requiredSequence != null)
        {
            m_requiredSequence.RegisterDelegateSequenceFinished(DependencyMet);
        }
	}

    void Update()
    {
        if (GlobalManagers.s_isAppExecutionPaused)
            return;

        if (m_canBeTriggered == true)
        {
            // The delay keeps counting whether or not the player is inside. With m_delay 2, the
            // sequence fires on the first frame after 2 seconds of scaled time in which the player
            // is present.
            if (m_delay <= 0.0f && m_playerPresent == true)
            {
                m_sequenceToRun.RunSequence(false);
                m_canBeTriggered = false;
                // Deactivating the GameObject stops Update and the trigger callbacks, so the
                // sequence is requested once per arming.
                gameObject.SetActive(false);
            }
            else
            {
                if (m_delay > 0.0f)
                {
                    m_delay -= UtilityMethods.GetSafeDeltaScaledTime();
                }
            }

            if (m_playerPresent == true)
            {
                // Presence is cleared by hand when the player's collider is disabled, so a
                // disabled collider cannot leave m_playerPresent true and fire the sequence later.
                if (WorldManager.s_PlayerBody.collider != null && WorldManager.s_PlayerBody.collider.enabled == false)
                {
                    OnTriggerExit(WorldManager.s_PlayerBody.collider);
                }
            }
        }
    }

    private void DependencyMet()
    {
        m_canBeTriggered = true;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            m_playerPresent = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            m_playerPresent = false;
        }
    }

    //
    // SaveLoadComponentInterface
    //
    public bool ShouldSaveLoadTheTransform()
    {
        return false;
    }

    public string CreateSaveTag(string savedInstanceID, string propertyName)
    {
        // Tags take the form "<id>.ScriptedSequenceOutsideTrigger.<field>", which keeps these keys
        // apart from other components saved under the same instance id.
        string tag = savedInstanceID + ".ScriptedSequenceOutsideTrigger." + propertyName;
        return tag;
    }

    public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
    {
        activeWriter.Write<bool>(m_canBeTriggered, CreateSaveTag(savedInstanceID, "m_canBeTriggered"));
        activeWriter.Write<float>(m_delay, CreateSaveTag(savedInstanceID, "m_delay"));
    }

    public void PreLoadComponent()
    {

    }

    public void LoadComponent(ES2Reader activeReader, string savedInstanceID)
    {
        m_canBeTriggered = activeReader.Read<bool>(CreateSaveTag(savedInstanceID, "m_canBeTriggered"));
        m_delay = activeReader.Read<float>(CreateSaveTag(savedInstanceID, "m_delay"));
    }

    public void PostLoadComponent()
    {

    }
}
