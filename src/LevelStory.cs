/*
 * Implements a placeable story note that shows a text popup when the player reaches it. A freshly
 * placed clone is flagged by PlaceObjectDerived, and its start then opens a text-input dialogue
 * whose callback stores the text and shows it on the QuestionNote. Notes still without text are
 * queued for removal when placement mode ends. During play the popup appears once, either by
 * trigger contact outside the final shipping game or by a frob, and only the first frob adds
 * excitement. The text is saved per instance and pushed to the note after loading.
 */
using UnityEngine;
using System.Collections;

//STORY - At the start of the game the story pops up.
public class LevelStory : PlaceableLevelObject
{
	bool triggered = false;
    public int m_storyVal = 10;
    private string m_storyText = string.Empty;
	private bool m_inputPending = false;
    private QuestionNote m_visibleNote = null;
    
    protected override void AwakePlaceableDerived()
    {
		// Cached once here, so SetStoryText, the game start/end hooks and PostLoadComponentDerived
		// all expect a QuestionNote on this object.
		m_visibleNote = this.GetComponent<QuestionNote>();
	}

	protected override void StartPlaceableDerived()
	{
		// Set only on the clone made by PlaceObjectDerived and cleared by PreLoadComponentDerived,
		// so only a freshly placed note asks for its text.
		if(m_inputPending)
		{
			GlobalManagers instance = GlobalManagers.GetInstance();
			instance.m_screenManager.ShowTextInputDialogue(instance.GetFinalShippingGame().m_LevelLayoutControl.m_placeStoryScreen, string.Empty, TMCStrings.STORY_PLACEHOLDER_TEXT, TMCStrings.STORY_TRIGGER, string.Empty, OnStoryInputFinished);
		}
	}
	
	//LAYER - when these layers become selected have an FX.
	protected override UnityEngine.GameObject PlayLayerSelectedFX(TMCUserContentPalette cp)
	{
		return FXManager.PlayEffect( gameObject, cp.m_storyLayerSelect.gameObject );
	}
	
	protected override UnityEngine.GameObject PlayLayerUnSelectedFX(TMCUserContentPalette cp)
	{
		return FXManager.PlayEffect( gameObject, cp.m_storyLayerUnselect.gameObject );
	}

	public void OnStoryInputFinished( TMCModalTextInputScreen finishedTextInput, bool wasCanceled, string harvestedText )
	{
		SetStoryText(harvestedText);
	}
    
    /// <summary>
    /// The base class reserves this cost with LifeMalloc when placing and returns it with LifeFree
    /// when removing.
    /// </summary>
    public override int GetPlacementCost() { return m_storyVal; }

	protected override void PreviewObjectDerived(Vector3 Loc, Vector3 normal)
	{
		//Rotate toward player
		Vector2 toCamera = new Vector2(WorldManager.s_worldCamera.transform.position.x, WorldManager.s_worldCamera.transform.position.z) - new Vector2(Loc.x, Loc.z);
		Vector2 toStoryNote = new Vector2(transform.forward.x, transform.forward.z);

		// Vector2.Angle is unsigned (0 to 180), so the cross product's z sign picks the turn
		// direction: forward (0,1) and camera (1,0) give z = -1 and a 90 degree turn, while camera
		// (-1,0) gives z = 1 and a 270 degree turn.
		float angle = Vector2.Angle(toStoryNote, toCamera);
		Vector3 cross = Vector3.Cross((Vector3)toStoryNote, (Vector3)toCamera);
		angle = (cross.z > 0) ? 360 - angle : angle;

		// The turn is applied on top of the current rotation, so it leaves forward pointing at the
		// camera in the XZ plane.
		transform.RotateAround(Loc, transform.up, angle);
	}
	
	public void SetStoryText(string text)
    {
        m_storyText = text;

        m_visibleNote.SetNote(text);
    }
	
    void OnTriggerEnter(Collider other)
    {
		// The implicit Unity bool on GetFinalShippingGame() limits contact triggering to when no
		// final shipping game is available.
		if(other.tag.Equals("Player") && !GlobalManagers.GetInstance().GetFinalShippingGame())
		{
			TriggerText();
		}
    }
	
	public void TriggerText()
	{
		if(!triggered)
		{
			// triggered makes the dialogue show once per play session; OnGameStartDerived and
			// OnGameEndDerived clear it.
			GlobalManagers.GetInstance().m_screenManager.DisplayStoryDialogue(m_storyText, 1f);
			triggered = true;
		}
	}
    
	protected override void PlaceObjectDerived(GameObject newOb)
	{
		newOb.GetComponent<LevelStory>().m_inputPending = true;
	}

	IEnumerator DisableObject()
	{
		yield return UtilityMethods.WaitForRealtimeSeconds(this, 3.0f);
		gameObject.SetActive(false);
	}
	
	protected override void OnPlacementModeEndDerived()
	{
		// Empty text counts as unmodified, including text stored from a cancelled dialogue.
		if (0 >= m_storyText.Length)
		{
			// Unmodified Story Notes get removed when placement mode ends.
			GlobalManagers.GetInstance().GetFinalShippingGame().m_LevelLayoutControl.QueuePlacedStoryForRemoval(this);
		}
	}
	
	protected override void EndPreviewObjectDerived()
    {
        // Ending the preview also closes the story input screen through its cancel handler.
        GlobalManagers.GetInstance().GetFinalShippingGame().m_LevelLayoutControl.m_placeStoryScreen.OnCancelButtonClicked();
    }

	public override void OnInterestedFrob(BodyComponent frobber)
	{
		// Guarding here keeps the excitement bonus to the first frob, since TriggerText sets
		// triggered.
		if(!triggered)
		{
			TriggerText();
			
			TMCFinalShippingGame FinalShippingGame = GlobalManagers.GetInstance().GetFinalShippingGame();
			FinalShippingGame.PassInExcitement( FinalShippingGame.m_ExcitementValues.m_storyTold );
		}
	}
    
    protected override void OnGameStartDerived(TMCFinalShippingGame finalShippingGame)
    {
        // Hides the note's component for play; OnGameEndDerived turns it back on for editing.
        m_visibleNote.enabled = false;
        triggered = false;
	}
	
	protected override void OnGameEndDerived(TMCFinalShippingGame finalShippingGame)
    {
        StopCoroutine("DisableObject");
        m_visibleNote.enabled = true;
        triggered = false;
	}

	protected override void SaveComponentDerived(ES2Writer activeWriter, string savedInstanceID)
	{
		activeWriter.Write<string>(m_storyText, CreateSaveTag(savedInstanceID, "m_storyText"));
	}

	protected override void PreLoadComponentDerived()
	{
		m_inputPending = false;
	}

	protected override void LoadComponentDerived(ES2Reader activeReader, string savedInstanceID)
	{
		// Reads the tag written by SaveComponentDerived; the visible note is refreshed only later,
		// in PostLoadComponentDerived.
		m_storyText = activeReader.Read<string>( CreateSaveTag(savedInstanceID, "m_storyText") );
	}

	protected override void PostLoadComponentDerived()
	{
		m_visibleNote.SetNote(m_storyText);
	}
}
