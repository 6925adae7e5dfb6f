using UnityEngine;
using TMC.Narrative;
using PROutlinesRenderer;

//Handling all the setting of positions on this level
public class EntryFromTitle_MainGame : MonoBehaviour 
{
	public GameObject m_PlayerObject;		//gameobject!
	public GameObject m_Effecttarget;		//for the ZOOM
	public GameObject m_LoopingBlackFX;
	public PlayerInput m_playerInput;

	static public bool m_LoadingFromTitle = false;
	public Material m_treeMat;	//material
	public ScriptedSequenceTrigger m_tunnelSequence;
	public ScriptedSequenceTrigger m_treeSequence;				//Sequence
    public TimeLapseToFuture m_timeLapser;
	static public Transform m_TextTransform;		//A transform to pass off to the narrative text manager

	static public GameObject m_HoldingCamera;	//So that we can start behind!
	public Transform m_HoldingSpace;		//For the player to start in
    public Transform m_tunnelLocation;
    public Transform m_gameStartPosition;
	static public bool m_TextFinished;		//see if all the text is actually finished, so that his script can exit

    //tree stuff
    public Animation m_TreeAnim;
    Collider m_treeCollider;
    public Collider m_proCollider;
    public SECTR_AudioCue m_ProAudio;

    private float fogVal;
    private Vector3 localPos;

	void Start()
	{
		// Everything below runs only for a new game started from the title; the flag is cleared
		// once the tunnel sequence starts.
		if(m_LoadingFromTitle)
		{
            m_TreeAnim.CrossFade("LoopClosed", 0.1f);
            
            //use the mesh material
            Material newMat = FXManager.ReplaceSharedMaterial(m_treeMat);
            // Alpha 0 hides the tree material until the sequence makes it visible again.
            newMat.SetColor("_Color", new Color(1f, 1f, 1f, 0f));

            m_timeLapser.gameObject.SetActive(true);

            // Fog stays off during the tunnel and is turned back on when the tunnel sequence ends.
            RenderSettings.fog = false;

			//Setting up a delegate
			m_tunnelSequence.RegisterDelegateSequenceFinished(TunnelSequenceFinished);

			//register to the post-load event
            NewGameButton.bNewGameAvailable = true;
            MenuButton.HiddenMenuButtons = true;
			GlobalManagers globalManagers = GlobalManagers.GetInstance();
			// Player setup waits for load events because progress loading would otherwise
			// overwrite the values set here.
			globalManagers.m_eventsManager.RegisterDelegatePostLoadEvents( OnPostLoad ); 
		}
	}

	private void OnPostLoad( TMCPostLoadEvent notedEvent )
	{
		// The handler stays registered after the intro starts, so this check keeps later loads
		// from rerunning the intro.
		if (m_LoadingFromTitle == false) {
			return;
		}

		switch (notedEvent)
		{
			// Both a loaded and a missing progress file strip the player's tools, so a new game
			// starts the same way either way.
			case TMCPostLoadEvent.PROgressFileLoaded:
			case TMCPostLoadEvent.PROgressFileMissing:
				//player setting.
				WorldManager.s_playerInventory.m_playerCanSpray = false;
				WorldManager.s_playerInventory.m_playerCanInspect = false;
				WorldManager.s_playerInventory.m_playerCanSeeGhosts = false;
				WorldManager.s_playerInventory.m_playerHasWaypointTool = false;
				WorldManager.s_PlayerObject.transform.FindChild("ColorMesh").gameObject.renderer.enabled = false;
				// Health is set low but above zero so the player starts weak without dying at
				// once.
				WorldManager.s_PlayerBody.SetCurrentHealth( 5 );  //don't kill me right away!
				break;
			// Teleport and sequence start wait for a full load so nothing loaded later moves the
			// player back.
			case TMCPostLoadEvent.EverythingFullyLoaded:
                    //setting up the PlayerObject
                    WorldManager.s_PlayerBody.TeleportBody(m_tunnelLocation.position, m_tunnelLocation.rotation, false, true);
                    WorldManager.s_PlayerBody.m_InPartialCutscene = true;      //this is so I can do my waypoints

					m_tunnelSequence.RunSequence(); 

					m_LoadingFromTitle = false;		//no LONGER loading from title; don't run the above script again
				break;
			default:
				break;
		}
	}

	private void TunnelSequenceFinished()
	{		
        // The collider stays off from the end of the tunnel until the tree sequence finishes.
        m_proCollider.enabled = false;

        //NEXT, this is where we want to start the "tree" animation.
        m_treeSequence.RegisterDelegateSequenceFinished(TreeOver);

        //need to parent the fast forwarder thing to camera
        m_timeLapser.transform.SetParent(Camera.main.transform, true);
        m_timeLapser.FastSpeed();

        //set the player's position, true for parenting
        WorldManager.s_PlayerBody.TeleportBody(m_gameStartPosition.position, m_gameStartPosition.rotation, false, true);

        RenderSettings.fog = true;
        TMCInputManager.InhibitInput(0.25f, false);     //we want to cut that input off, because sometimes people start moving early
    }

    void TreeOver()
    {
        m_proCollider.enabled = true;
        // The first save happens only after the tree sequence, so a save never captures the intro
        // midway.
        GlobalManagers.GetInstance().m_SaveLoadManager.InitiateSave(true);
    }
}
