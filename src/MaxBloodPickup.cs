/*
 * Handles a pickup that raises the player's maximum health when frobbed. A frob first tells every
 * TMCListenForBodyEvents action in the active state of each PlayMaker FSM on this object. It then
 * plays the pickup effect, adds m_LifeToAdd to the player's maximum health and marks the item as
 * used. The first pickup shows a one-time help popup, and the object then deactivates itself. Only
 * the used flag is saved and loaded, and HasBeenUsed exposes it.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using System.Xml.Serialization;
using Edelweiss.DecalSystem;

public class MaxBloodPickup : MonoBehaviour, TMCComponentInterface, SaveLoadComponentInterface, FrobbableInterface
{
	[SerializeField]
	private GameObject FX;  // Displayed when the item is picked up

	private PlayMakerFSM[] m_playMakerFSMs;
    private bool m_hasBeenUsed;

    [SerializeField]
    private bool m_Frobbable = true;
    [SerializeField]
    private int m_LifeToAdd = 15;
    /// <summary>
    /// This flag is static, so it is shared by every pickup. After any one pickup shows the popup,
    /// no other pickup shows it again. It is not part of the saved data.
    /// </summary>
    private static bool bPlayerFirstMaxLife = false;

    #region Awake Start Destroy
    void Awake()
    {
        m_playMakerFSMs = GetComponents<PlayMakerFSM>();
        m_hasBeenUsed   = false;
    }

    void Start()
    {
        GlobalManagers l_managers = GlobalManagers.GetInstance();
        l_managers.m_WorldManager.RegisterFrobbable(this);
    }

    void OnDestroy()
    {
        if (GlobalManagers.AreShuttingDown())
        {
            return;
        }

        GlobalManagers l_managers = GlobalManagers.GetInstance();
        l_managers.m_WorldManager.UnRegisterFrobbable(this);
    }
    #endregion

    #region Public Implementations of FrobbableInterface
    public string GetUseLabel()
    {
        return TMCStrings.USE_TAKE;
    }

    public float GetFrobDistanceOverride()
    {
        return -1;
    }
    #endregion

    #region Public Implementations of FrobbableInterface
    public bool CanBeFrobbed(BodyComponent frobber)
    {
        // Once the pickup has deactivated itself, activeInHierarchy is false, so the same item
        // cannot be collected twice.
        return m_Frobbable &&
            gameObject.activeInHierarchy && frobber is BodyComponentPlayer
            && WorldManager.s_PlayerBody.WasAliveAndWellLastFrame();
    }

    public void OnFrob(BodyComponent frobber)
    {
        // The check is repeated here, so a direct call cannot bypass the conditions.
        if (!CanBeFrobbed(frobber))
        {
            return;
        }

        TriggerPlaymakerBodyFrobEvent();
        OnPickup(WorldManager.s_PlayerObject);
    }

    public void EndFrob(BodyComponent frobber) { }
    #endregion

    public bool HasBeenUsed()
    {
        return m_hasBeenUsed;
    }

    #region PlayMaker
    public void TriggerPlaymakerBodyFrobEvent()
    {
        // Awake fills the array with GetComponents, so it is normally non-null but may be empty,
        // in which case the loop does nothing.
        if (m_playMakerFSMs == null)
        {
            return;
        }

        for (int p = 0; p < m_playMakerFSMs.Length; p++)
        {
            PlayMakerFSM l_fsm = m_playMakerFSMs[p];
            FsmState l_state = l_fsm.Fsm.ActiveState;
            // An FSM with no active state has no actions to notify, so it is skipped.
            if (l_state == null)
            {
                continue;
            }

            for (int q = 0; q < l_state.Actions.Length; q++)
            {
                // Only actions of this type receive the event; every other action in the state is
                // left alone.
                TMCListenForBodyEvents l_PMAction = l_state.Actions[q] as TMCListenForBodyEvents;
                if (l_PMAction == null)
                {
                    continue;
                }
                l_PMAction.TriggerBodyEvent(PlaymakerBodyEventType.Frob);
            }
        }
    }
    #endregion

    #region private functions
    /// <summary>
    /// On the activation of the item
    /// </summary>
    private void OnPickup(GameObject player)
    {
        // The double negation applies Unity's object-to-bool check, so the effect plays only when
        // FX is assigned and not destroyed.
        if (!!FX)
        {
            FXManager.PlayEffect(player, FX);
        }
        WorldManager.s_PlayerBody.IncreaseMaxHealth( m_LifeToAdd );
        m_hasBeenUsed = true;
        if (!bPlayerFirstMaxLife)
        {
            string text = UtilityMethods.GetLocalizedString("MaxLifeIncreased");
            GlobalManagers l_managers = GlobalManagers.GetInstance();
            l_managers.m_screenManager.ShowPopUpHelp(text, 7, Color.red);
            bPlayerFirstMaxLife = true;
        }
        // Deactivation comes last so the effect, the health increase and the popup all happen
        // before the object turns off.
        gameObject.SetActive(false);
    }
    #endregion

    #region Base Component Functions
    public GameObject GetOwningObject()
    {
        return gameObject;
    }
    #endregion

    #region Saveload
    public bool ShouldSaveLoadTheTransform()
    {
        return false;
    }

    public string CreateSaveTag(string savedInstanceID, string propertyName)
    {
        // The tag uses the runtime type name, for example "id.MaxBloodPickup.m_hasBeenUsed" for
        // this class.
        string curTag = savedInstanceID + "." + GetType().ToString() + "." + propertyName;
        return curTag;
    }

    public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
    {
        activeWriter.Write(m_hasBeenUsed, CreateSaveTag(savedInstanceID, "m_hasBeenUsed"));
    }

    public void PreLoadComponent()
    {
    }

    public void LoadComponent(ES2Reader activeReader, string savedInstanceID)
    {
	     UtilityMethods.SafeRead( ref m_hasBeenUsed,  activeReader, CreateSaveTag(savedInstanceID, "m_hasBeenUsed"));
    }
    
    public void PostLoadComponent()
    {
    }
    #endregion
}
