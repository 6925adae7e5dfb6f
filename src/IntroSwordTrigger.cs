/*
 * Handles a sword that can be frobbed once. The frob puts the player into a cutscene, shows a
 * localized story dialogue and disables further frobs. Update then waits for the story screen to
 * close and runs the sword scripted sequence. The save and load methods write and read nothing, so
 * m_frobbable and m_displayingStory keep the values the object has when it is loaded.
 */
using UnityEngine;

public class IntroSwordTrigger : MonoBehaviour, TMCComponentInterface, SaveLoadComponentInterface, FrobbableInterface
{
	public ScriptedSequenceTrigger m_swordScene;

	public bool m_frobbable = true;
	public float m_frobDistance = 2;
    bool m_displayingStory;


    #region Base Component Functions
    public GameObject GetOwningObject ()
	{
		return gameObject;
	}
    #endregion

    // Use this for initialization
    void Start ()
    {
        GlobalManagers.GetInstance().m_WorldManager.RegisterFrobbable(this);
    }

    // Update is called once per frame
    void Update ()
    {
        // m_displayingStory is the flag that links OnFrob to this wait: the sequence starts on the
        // first frame the story screen is no longer active, and clearing the flag makes it run
        // only once.
        if (m_displayingStory)
        {
            if (GlobalManagers.GetInstance().m_screenManager.IsStoryScreenActive())
            {
                return;
            }

            m_swordScene.RunSequence();
            m_displayingStory = false;
        }
    }

    #region FrobbableInterface Implementation
    public string GetUseLabel()
	{
		return UtilityMethods.GetLocalizedString("USE_SWORD");
	}

	public bool CanBeFrobbed(BodyComponent frobber)
	{
		// Unlike the gate wheel, this check does not look at whether the player is ghosted.
		return m_frobbable && frobber is BodyComponentPlayer;
	}

	public void OnFrob(BodyComponent frobber)
	{
        // Nothing in this class sets m_InCutscene back to false; it stays true after the sequence
        // starts.
        WorldManager.s_PlayerBody.m_InCutscene = true;
        m_displayingStory = true;
        // Turning off m_frobbable makes CanBeFrobbed return false, so the story and sequence
        // cannot be started a second time.
        m_frobbable = false;
        string al = UtilityMethods.GetLocalizedString("STORY_SWORD");
        GlobalManagers.GetInstance().m_screenManager.DisplayStoryDialogue(al, 1.0f);
	}

	public void EndFrob(BodyComponent frobber)
	{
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
        string curTag = savedInstanceID + ".IntroSwordTrigger." + propertyName;
        return curTag;
    }

    public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
    {        
    }

    public void PreLoadComponent()
    {
    }

    public void LoadComponent(ES2Reader activeReader, string savedInstanceID)
    {
    }

    public void PostLoadComponent()
    {
    }
    #endregion
}
