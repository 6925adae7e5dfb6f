using UnityEngine;

/*
    Trigger the arms on the sequence.
*/
public class FrobProArmsForWaypoint : MonoBehaviour, TMCComponentInterface, SaveLoadComponentInterface, FrobbableInterface
{
	public ScriptedSequenceTrigger m_ArmsSequence;

    [UnityEngine.HideInInspector]
    public BehaviorComPro m_ProScript;
    [SerializeField]
    private float m_frobDistanceOverride = -1;
    void Start()
    {
        WorldManager worldManager = GlobalManagers.GetInstance().m_WorldManager;
        worldManager.RegisterFrobbable(this);
    }

    protected void OnDestroy()
    {
        // The world manager is not reached during shutdown, as it may already be destroyed.
        if (GlobalManagers.AreShuttingDown())
        {
            return;
        }
        WorldManager worldManager = GlobalManagers.GetInstance().m_WorldManager;
        worldManager.UnRegisterFrobbable(this);
    }

    //FrobbableInterface compliance so that the proper autoaim and label information comes up when you interact with it
    public GameObject GetOwningObject()
    {
        return gameObject;
    }

    public string GetUseLabel()
    {
        return TMCStrings.USE_TAKE;
    }

    public float GetFrobDistanceOverride()
    {
        return m_frobDistanceOverride;
    }

    public bool CanBeFrobbed(BodyComponent frobber)
    {
        // Works only for the player, only before the waypoint tool is held, and only when the
        // linked script's m_femalePro is set.
        return !WorldManager.s_playerInventory.m_playerHasWaypointTool && m_ProScript.m_femalePro && frobber is BodyComponentPlayer;     //only function if we don't have the waypoint tool
	}
	
	/// <summary>
	/// Order matters: arms are given before the sequence runs, so the sequence starts with the arms
	/// already given.
	/// </summary>
	public void OnFrob (BodyComponent frobber)
	{
		//allows us to get the waypoint arm
		m_ProScript.GivePlayerArms();

		//Now start the sequence
		m_ArmsSequence.RunSequence(true);	//true to run it visibly
	}
	
	public void EndFrob(BodyComponent frobber)
	{}

    /// <summary>
    /// The transform is left out of saves, so its scene position always stands.
    /// </summary>
    public bool ShouldSaveLoadTheTransform()
    {
        return false;
    }


    //
    //SAVELOAD STUFF-------------------------------------------
    //
    
    public string CreateSaveTag(string savedInstanceID, string propertyName)
    {
        // Tags follow the pattern instance ID, type name, property, e.g.
        // "42.FrobProArmsForWaypoint.State".
        string saveTag = savedInstanceID + "." + this.GetType().ToString() + "." + propertyName;
        return saveTag;
    }

    /// <summary>
    /// Nothing is saved or loaded; the tool flag on the inventory carries the state.
    /// </summary>
    public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
    {
    }
    public void PreLoadComponent()
    {
    }
    public void LoadComponent( ES2Reader activeReader, string savedInstanceID)
    {
    }
    public void PostLoadComponent()
    {
    }
}
