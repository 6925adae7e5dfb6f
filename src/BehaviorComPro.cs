/*
 * Puts an inspectable character into the mindspace UI and can give the player the waypoint tool.
 * BuildMindspaceText creates the character from m_CharacterPrefab on its first call and caches its
 * child renderers and anchor transforms. On every call it resets those anchors, spawns male and
 * female buttons and an eye-colour cycling text, and lets m_femalePro choose the body material,
 * layer, glitch audio and arms trigger. The arms trigger's FrobProArmsForWaypoint gets a reference
 * to this script, and GivePlayerArms grants the tool and pushes this object as an input eater.
 * OnEndInspectionDerived hides the character and pops that eater; m_PlayerVisited is the only
 * saved state.
 */
using System.Collections.Generic;
using UnityEngine;

public class BehaviorComPro : BehaviorComponent, TMCInputEaterInterface
{
    /// <summary>
    /// Written and read under the same tag by SaveBehaviorsDerived and LoadBehaviorsDerived;
    /// GivePlayerArms sets it to true.
    /// </summary>
    private bool m_PlayerVisited = false;

    public GameObject m_CharacterPrefab;
    private GameObject m_localCharObject;
    private GameObject m_SkeletalCharOb;
    /// <summary>
    /// Line width and padding passed to DrawBoxAroundObject when outlining the selected sex button.
    /// </summary>
    private float m_lineWidth = 0.05f;
    Vector2 m_boxPadding = new Vector2(0.1f, 0.1f);

    private Renderer m_BodyRenderer;
    private Renderer m_ArmsRenderer;
    private Transform m_SexTransform;
    private Transform m_EndTransform;
    private Transform m_EyesTransform;

    public bool m_femalePro = false;
    public SECTR_AudioCue m_femaleGlitchAudio;
    private SECTR_AudioCueInstance m_glitchAudioInstance;

    /// <summary>
    /// Anchor positions captured right after instantiation, so each BuildMindspaceText moves the
    /// anchors back to their prefab positions before spawning UI at them.
    /// </summary>
    private Vector3 m_OriginalTransform;
    private Vector3 m_OriginalExitTransform;
    private Vector3 m_OriginalEyesTransform;

    private GameObject m_armsTrigger;
    public Material m_glitchMat;
    private Material m_originalMat;

    public override GroupID GetSelfIdentifierFromBehavior()
    {
        return null;
    }

    protected override void AwakeBehaviorDerived()
    {
    }

    protected override void StartBehaviorDerived()
    {
    }

    public override void BuildMindspaceStats(bool bBehaviorComesFromRemoteTarget)
    {
    }

    public override void RemoveAllToPlayerInventory(BehaviorInventoryPlayer playerInventory)
    {
    }

    protected override void LoadBehaviorsDerived(ES2Reader activeReader, string savedInstanceID)
    {
        // The tag is built from savedInstanceID and the field name, so it must match the one
        // written in SaveBehaviorsDerived exactly.
        m_PlayerVisited = activeReader.Read<bool>(BehaviorComponent.CreateBehaviorSaveTag(savedInstanceID, "m_PlayerVisited"));
    }

    protected override void PostLoadBehaviorsDerived()
    {
    }

    protected override void PreLoadBehaviorsDerived()
    {
    }

    protected override void SaveBehaviorsDerived(ES2Writer activeWriter, string savedInstanceID)
    {
        activeWriter.Write<bool>(m_PlayerVisited, BehaviorComponent.CreateBehaviorSaveTag(savedInstanceID, "m_PlayerVisited"));
    }

    public override bool HasGameplayValue()
    {
        return true;
    }

    // Give player the ability to place waypoints
    public void GivePlayerArms()
    {
        GlobalManagers globMan = GlobalManagers.GetInstance();
        // The matching PopInputEater is in OnEndInspectionDerived, so this object stays pushed
        // until the inspection ends.
        TMCInputManager.PushInputEater(this);

        m_SkeletalCharOb.SetActive(false);

        // BuildMindspaceText checks this flag, so later rebuilds hide the arms and offer an Exit
        // button instead of locking the exit.
        WorldManager.s_playerInventory.m_playerHasWaypointTool = true;
        WorldManager.s_PlayerFunctionsScript.m_EquippedSpray = SpraySelection.AllyWaypoint;

        m_PlayerVisited = true;
        // Releases the exit lock that BuildMindspaceText sets while the player does not yet have
        // the tool.
        MC_GUIInput.bLockMindspaceExit = false;

        globMan.m_LifePoolManager.RecallAllTraps(false);

        // Stops the glitch cue that the female branch of BuildMindspaceText started.
        if(m_glitchAudioInstance.Active)
        {
            m_glitchAudioInstance.Stop();
        }
    }

    protected override void OnEndInspectionDerived(bool bBehaviorComesFromRemoteTarget)
    {
        m_localCharObject.SetActive(false);
        if(m_glitchAudioInstance)
        {
            m_glitchAudioInstance.Stop();
        }
        TMCInputManager.PopInputEater(this);
    }

    /** Methods for adding the data to the mindspace UI.  */
    public override void BuildMindspaceText(bool bBehaviorComesFromRemoteTarget)
    {
        MindSpaceUIManager.UnpauseSimulationWithinMindspace();
        MindSpaceUIManager.SetCorruptMindspace(false);
        MindSpaceUIManager.ClearMindspaceText(true);

        GameObject mindSpaceObject = MindSpaceUIManager.m_MindSpaceObject;

        // Only the first build instantiates; later builds reuse the cached object and references.
        // FindChild looks children up by name, so the prefab must contain every child named here.
        if (!m_localCharObject)
        {
            m_localCharObject = MonoBehaviour.Instantiate(m_CharacterPrefab, mindSpaceObject.transform.position, mindSpaceObject.transform.rotation) as GameObject;
            m_SkeletalCharOb = m_localCharObject.transform.FindChild("Pro_Char").gameObject;
            m_BodyRenderer = m_localCharObject.transform.FindChild("Pro_Char").FindChild("Line001").renderer;
            m_ArmsRenderer = m_localCharObject.transform.FindChild("Pro_Char").FindChild("Arms").renderer;

            // Saved before any material swap, so the male branch can restore it after the female
            // branch has set m_glitchMat.
            m_originalMat = m_BodyRenderer.sharedMaterial;

            m_SexTransform = m_localCharObject.transform.FindChild("SexTransform");
            m_EndTransform = m_localCharObject.transform.FindChild("ExitTransform");
            m_EyesTransform = m_localCharObject.transform.FindChild("EyesTransform");

            m_OriginalExitTransform = m_EndTransform.position;
            m_OriginalTransform = m_SexTransform.position;
            m_OriginalEyesTransform = m_EyesTransform.position;

            m_armsTrigger = m_localCharObject.transform.FindChild("ArmsTrigger").gameObject;

            m_armsTrigger.GetComponent<FrobProArmsForWaypoint>().m_ProScript = this;

        }
        m_localCharObject.SetActive(true);
        m_SkeletalCharOb.SetActive(true);
        m_BodyRenderer.enabled = true;

        m_EndTransform.position = m_OriginalExitTransform;
        m_SexTransform.position = m_OriginalTransform;
        m_EyesTransform.position = m_OriginalEyesTransform;

        GameObject maleButton = MC_GUIButton_MaleFemale.SpawnMaleFemaleButton("Male", m_SexTransform, this, false);
        GameObject femaleButton = MC_GUIButton_MaleFemale.SpawnMaleFemaleButton("Female", m_SexTransform, this, true);

        // draw outline depending on female or male
        if(m_femalePro)
        {
            TMC_GUIUtilityMethods.DrawBoxAroundObject(femaleButton, MindSpaceUIManager.s_DefaultGUITextColor, m_lineWidth, m_boxPadding);
            m_BodyRenderer.gameObject.layer = LayerMask.NameToLayer("Default");

            // Starts the cue only when it is not already playing, so repeated rebuilds do not
            // stack glitch audio.
            if (!m_glitchAudioInstance.Active)
            {
                m_glitchAudioInstance = SECTR_AudioSystem.Play(m_femaleGlitchAudio, Vector3.zero, false);
            }
            m_BodyRenderer.sharedMaterial = m_glitchMat;
            m_armsTrigger.SetActive(true);
        }
        else
        {
            if(m_glitchAudioInstance.Active)
            {
                m_glitchAudioInstance.Stop();
            }
            TMC_GUIUtilityMethods.DrawBoxAroundObject(maleButton, MindSpaceUIManager.s_DefaultGUITextColor, m_lineWidth, m_boxPadding);
            m_BodyRenderer.gameObject.layer = LayerMask.NameToLayer("SpaceDungeon");
            m_BodyRenderer.sharedMaterial = m_originalMat;
            // In the male branch the arms trigger stays off, so the tool cannot be granted through
            // it.
            m_armsTrigger.SetActive(false);
        }

        // create text cycling choice thingy 
        List<string> choices = new List<string>(8);
        choices.Add("Blue");
        choices.Add("Red");
        choices.Add("Green");
        choices.Add("Brown");
        choices.Add("Cyan");
        choices.Add("Purple");
        choices.Add("Hazel");

        GameObject textCycle = MC_GUIText_Cycling.SpawnCyclingText(choices, m_EyesTransform, Color.white, 0.05f, 0.05f);

        // If the tool is already owned, this turns the arms trigger off again even after the
        // female branch enabled it, hides the arms, and spawns Exit. Otherwise exit stays locked
        // until GivePlayerArms clears the lock.
        if (WorldManager.s_playerInventory.m_playerHasWaypointTool)
        {
            m_armsTrigger.SetActive(false);
            m_ArmsRenderer.enabled = false;

            MC_GUIButton_ExitMindSpace.SpawnExitMindSpaceButton("Exit", m_EndTransform, MindSpaceUIManager.kStandardButtonSize);

        }
        else
        {
            MC_GUIInput.bLockMindspaceExit = true;
        }
    }

    #region TMCInputEaterInterface
    /// <summary>
    /// Returns true for every action and has no other effect.
    /// </summary>
    public bool OnInputAction(TMCInputAction action)
    {

        return true;
    }
    #endregion
}
