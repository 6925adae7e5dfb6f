/*
 * Text buttons in the mind-space UI build their look in Initialize: it adds a TextMesh, lays it
 * out at a registration transform and joins the manager's shared button list, and OnDestroy takes
 * the button out again. Highlighting works by calling HighlightOn repeatedly, which grows the
 * scale and shifts the colour over a short timer; HighlightOff snaps both back. While dragged, a
 * button follows the cursor and highlights whichever other listed button the mouse ray points at
 * most directly. Subclasses fill in the empty virtual hooks for clicks, data exchange, fly-in/out
 * and tray building.
 */
using UnityEngine;
using System.Collections.Generic;

public class MC_GUIButton : MonoBehaviour {

	public enum ButtonContext
	{
		PlayerOwned,
		CreatureEdit,
		ViewOnly
	}

	private static Color kBaseColor		= Color.green;
	private static Color kClickColor	= Color.yellow;

	/// <summary>
	/// Shared by all buttons: each AddHelperText call replaces these with its new back button and
	/// prompt labels.
	/// </summary>
	static public MC_GUIButton_Back s_associatedBackButton = null;
	static public List<GameObject> s_associatedHelperText = new List<GameObject>();
	
	protected bool bEnemyButton = true;

	private float kScaleAmnt = 1.25f;
	private float kHighlightTime = 0.1f;

	[HideInInspector]
	public TextMesh m_Text;
	[HideInInspector]
	protected MeshRenderer	TextRenderer;
	protected BoxCollider	ButtonCollider;
	protected string		m_textString;
	protected Transform		m_Transform;
	private Vector3			OriginalScale;
	private float			CurrentTimer;
	public bool				bHighlighted;
	/// <summary>
	/// Used only by FadeColor, so starting a second fade on the same button resets the timer the
	/// first one reads.
	/// </summary>
	private float			CurrentColorTimer = .5f;
	private float			kColorFadeTime = 1.0f;
	private Vector3			OriginalPosition;
	private Camera			MindCam;
	[HideInInspector]
	public bool				bShouldFlyUp = true;
	[HideInInspector]
	public ButtonContext	m_buttonContext;
	[HideInInspector]
	public Object			m_Data;
	[HideInInspector]
	public UINavigationMatrix<MC_GUIButton>	m_navigationMatrix = new UINavigationMatrix<MC_GUIButton>();

	private float			m_timeOfInitialization;

	protected bool			m_selectable = true;

	/// <summary>
	/// The button under the cursor in this Drag call and the one from the previous call, kept so
	/// the old one can be unhighlighted when the target changes.
	/// </summary>
	protected MC_GUIButton m_buttonUnderMeCur;
	protected MC_GUIButton m_buttonUnderMeOld;

	public void HideButton()
	{
		m_selectable = false;
		this.renderer.enabled = false;
	}

	public bool IsSelectable()
	{
		return m_selectable;
	}

	
	/// <summary>
	/// Must run before the highlight, drag and screen-position methods, since it creates the text
	/// mesh and renderer and sets MindCam. A null inTransform skips both placement and layout.
	/// </summary>
	public virtual void Initialize(string text, Transform inTransform, ButtonContext owner, Object data, float size)
	{
		tag = SaveLoadManager.kExcludeFromSaveLoadTag;

		//Trivial Rejection
		bool bTransformExists = ( null != inTransform );

		TextRenderer = gameObject.AddComponent<MeshRenderer>();
		m_Text = gameObject.AddComponent<TextMesh>();

		Material mat = MindSpaceUIManager.MindFontMat;

		TextRenderer.material = mat;

		m_Text.font = MindSpaceUIManager.MindFont;

		if( bTransformExists )
		{
			transform.position = inTransform.position;
			transform.rotation = inTransform.rotation;
		}

		m_Text.characterSize = size;
		m_Text.alignment = TextAlignment.Left;
		m_Text.anchor = TextAnchor.MiddleLeft;
		m_Text.text = text;

		m_Data = data;

		m_Text.color = MindSpaceUIManager.s_GUIButtonColorDefault;

		// Layout is measured while the text is left-anchored, so its bounds start at the
		// registration point. Width is twice the larger of the x and z extents, plus 2.5 character
		// sizes of padding when spacing is on: extents 0.3 and 0.1 at size 0.05 give 0.6 + 0.125 =
		// 0.725.
		if( bTransformExists )
		{
			float extent = Mathf.Max(TextRenderer.bounds.extents.x, TextRenderer.bounds.extents.z) * 2;
		
			if( MindSpaceUIManager.s_addSpaceToWords )
			{
				extent += m_Text.characterSize * 2.5f;
			}

			MindSpaceUIManager.LineEnd(extent, inTransform);

			// Moving to the bounds centre and then anchoring to the centre keeps the text where it
			// was, but puts the pivot in its middle, so highlight scaling grows it evenly.
			transform.position = TextRenderer.bounds.center;
		}
		
		
		m_Text.alignment = TextAlignment.Center;
		m_Text.anchor = TextAnchor.MiddleCenter;
		ButtonCollider = UtilityMethods.EnsureComponent<BoxCollider>(gameObject);

		m_buttonContext = owner;

		MindSpaceUIManager.m_mindSpaceInstance.m_mindSpaceCreatureText.Add(gameObject);
		MindSpaceUIManager.m_mindSpaceInstance.m_mindSpaceBehaviorButtons.Add(this);

		// Captured after layout, so highlight scaling starts from the final scale and position.
		OriginalScale = transform.localScale;
		OriginalPosition = transform.position;

		MindCam = WorldManager.s_worldCamera;

		m_timeOfInitialization = GlobalManagers.s_appRealTimeSinceStartup;
	}

	protected bool HasBeenActiveLongEnough()
	{
		// True once more than 0.8 seconds of app real time have passed since Initialize.
		return ( GlobalManagers.s_appRealTimeSinceStartup - m_timeOfInitialization > 0.8f );
	}

	public bool IsHighlighted()
	{
		return bHighlighted;
	}

	/// <summary>
	/// Each call advances one step, so it must be called every frame while hovered. The first call
	/// only arms the timer; later calls ease the scale from 1x to 1.25x and the colour from green
	/// to yellow, then hold the highlight colour. With 0.05 s left, lerpVal is 0.5 and the scale is
	/// 1.125x.
	/// </summary>
	virtual public void HighlightOn()
	{
		if(!bHighlighted)
		{
			bHighlighted = true;
			CurrentTimer = kHighlightTime;
		}
		else if(bHighlighted && CurrentTimer > 0.0f)
		{
			float lerpVal = CurrentTimer / kHighlightTime;
			transform.localScale = Vector3.Lerp(OriginalScale*kScaleAmnt, OriginalScale, lerpVal);
			m_Text.color = Color.Lerp(Color.yellow, Color.green, lerpVal);
			CurrentTimer -= UtilityMethods.GetSafeDeltaRealTime();
		}
		else if( bHighlighted )
		{
			transform.localScale = OriginalScale*kScaleAmnt;
			m_Text.color = MindSpaceUIManager.s_GUIButtonColorHighlight;
		}
		
	}// HighlightOn();
	
	virtual public void HighlightOff()
	{
		if(bHighlighted)
		{
			bHighlighted = false;
			transform.localScale = OriginalScale;
			m_Text.color = MindSpaceUIManager.s_GUIButtonColorDefault;
		} // resets highlight
		
	}// HighlightOff();

	/// <summary>
	/// The prompts go at the screen point 10% across and 15% up, at this button's depth, with
	/// keyboard or controller labels chosen by the active input. The edit prompt pair appears only
	/// when editing; the back prompt and Back button always appear.
	/// </summary>
	public void AddHelperText( bool editing )
	{
		float textSize = 0.05f;

		MindSpaceUIManager.SetRegistrationPos( GetScreenPos( 0.1f, 0.15f ), transform.rotation );

		bool bKeyboardActive = TMCInputManager.IsUsingMouseAndKeyboard();

		s_associatedHelperText.Clear();

		if( editing )
		{
			if( bKeyboardActive )
				s_associatedHelperText.Add( MC_GUIText.SpawnGUIText( "LM:", MindSpaceUIManager.kMindspaceRegistration, Color.cyan, textSize, TextAnchor.MiddleCenter, TextAlignment.Center ) );
			else
				s_associatedHelperText.Add( MC_GUIText.SpawnGUIText( "RT:", MindSpaceUIManager.kMindspaceRegistration, Color.cyan, textSize, TextAnchor.MiddleCenter, TextAlignment.Center ) );
		
			s_associatedHelperText.Add( MC_GUIText.SpawnGUIText( "Edit", MindSpaceUIManager.kMindspaceRegistration, Color.white, textSize, TextAnchor.MiddleCenter, TextAlignment.Center ) );
		}
		if( bKeyboardActive )
			s_associatedHelperText.Add( MC_GUIText.SpawnGUIText( "Esc:", MindSpaceUIManager.kMindspaceRegistration, Color.cyan, textSize, TextAnchor.MiddleCenter, TextAlignment.Center ) );
		else
			s_associatedHelperText.Add( MC_GUIText.SpawnGUIText( "B:", MindSpaceUIManager.kMindspaceRegistration, Color.cyan, textSize, TextAnchor.MiddleCenter, TextAlignment.Center ) );
		
		s_associatedBackButton = MC_GUIButton_Back.SpawnBackButton( "Back", MindSpaceUIManager.kMindspaceRegistration, true );
	}
	
	/// <summary>
	/// The target is found afresh on each call: the new nearest button is highlighted, and the
	/// previous one is unhighlighted when it changed or when nothing is under the cursor.
	/// </summary>
	virtual public void Drag(Vector3 Cursorposition, Vector3 screenPos)
	{
		transform.position = Cursorposition;
		
		m_buttonUnderMeCur = null;

		m_Text.color = kClickColor;
		
		m_buttonUnderMeCur = GetNearestOtherButton();

		if(m_buttonUnderMeCur)
		{
			m_buttonUnderMeCur.HighlightOn();
			
			if(m_buttonUnderMeOld && m_buttonUnderMeOld != m_buttonUnderMeCur)
			{
				m_buttonUnderMeOld.HighlightOff();
			}
		}
		else if(m_buttonUnderMeOld)
		{
			m_buttonUnderMeOld.HighlightOff();
		}
		
		m_buttonUnderMeOld = m_buttonUnderMeCur;
	}
	
	virtual public void MakePlayerTray( MC_GUIButton sourceButton, Vector3 startPosition )
	{
	}

	/// <summary>
	/// This button's text and data are saved first because SetData overwrites them. Both sides go
	/// through SetData, so any side effects a subclass puts there run for each.
	/// </summary>
	virtual public void TradeData(MC_GUIButton tradebutton)
	{
		string tmpstring = m_Text.text;
		Object tmpdata = m_Data;
		
		SetData(tradebutton.m_Text.text, tradebutton.m_Data);
		
		tradebutton.SetData(tmpstring, tmpdata);
	}

	virtual public void SetData(string newString, Object newData)
	{

	}

	public void RefreshPlayerTray(MC_GUIButton sourceButton, Vector3 startPosition)
	{
		MindSpaceUIManager.ClearPlayerTray();
		MakePlayerTray(sourceButton, startPosition);
	}
		
	/// <summary>
	/// Coroutine that fades both the text colour and the material colour from startColor to
	/// EndColor over kColorFadeTime seconds, one step per frame, and ends exactly on EndColor.
	/// </summary>
	public System.Collections.IEnumerator FadeColor( Color startColor, Color EndColor )
	{
		CurrentColorTimer = kColorFadeTime;

		while(CurrentColorTimer > 0.0f)
		{
			m_Text.color =  Color.Lerp(EndColor, startColor, CurrentColorTimer / kColorFadeTime);

			TextRenderer.material.SetColor("_Color", m_Text.color);

			yield return null;
			
			CurrentColorTimer -= UtilityMethods.GetSafeDeltaRealTime();
		}
		if(CurrentColorTimer <= 0.0f)
		{
			m_Text.color = EndColor;
		}
	}

	virtual public void OnFlyIn()
	{
		
	}
	virtual public void OnFlyOut()
	{

	}

	virtual public void SwapData(MC_GUIButton creatureButton)
	{

	}

	virtual public void ButtonClicked(MC_GUIButton currentlyInspectedButton)
	{
		
	}

	/// <summary>
	/// Removing the button keeps destroyed buttons out of the list that GetNearestOtherButton
	/// walks.
	/// </summary>
	public void OnDestroy()
	{
		// Don't bother.
		if( GlobalManagers.AreShuttingDown() )
		{
			return;
		}

		MindSpaceUIManager.m_mindSpaceInstance.m_mindSpaceBehaviorButtons.Remove( this );
	}

	protected void SetTrayRegistration()
	{

		MindSpaceUIManager.RegistrationReset();
		MindSpaceUIManager.SetRegistrationPos(GetScreenCornerPos());
	}

	/// <summary>
	/// Converts the screen point 10% across and 95% up (near the top-left, since screen y grows
	/// upward) into world space at this button's distance from the camera.
	/// </summary>
	public Vector3 GetScreenCornerPos()
	{
		Vector3 thisScreenPosition = MindCam.WorldToScreenPoint(transform.position);

		Vector3 vectorstart = MindCam.ScreenToWorldPoint(new Vector3((Screen.width*0.1f), (Screen.height*0.95f), thisScreenPosition.z));
		return vectorstart;
	}

	public Vector3 GetScreenBottomPos()
	{
		Vector3 thisScreenPosition = MindCam.WorldToScreenPoint(transform.position);
		
		Vector3 vectorstart = MindCam.ScreenToWorldPoint(new Vector3((Screen.width*0.5f), (Screen.height*0.1f), thisScreenPosition.z));
		return vectorstart;
	}
	
	protected Vector3 GetScreenPos( float widthPosition, float heightPosition )
	{
		Vector3 thisScreenPosition = MindCam.WorldToScreenPoint(transform.position);
		
		Vector3 vectorstart = MindCam.ScreenToWorldPoint(new Vector3((Screen.width*widthPosition), (Screen.height*heightPosition), thisScreenPosition.z));
		return vectorstart;
	}

	
	/// <summary>
	/// Compares the mouse ray with the direction from the camera to each active other button. The
	/// highest dot product above 0.85, about 32 degrees off the ray, wins; null is returned when no
	/// button is that close.
	/// </summary>
	public MC_GUIButton GetNearestOtherButton()
	{
		MC_GUIButton TransformUnderMe = null;
		float savedDotProduct = -1.0f;
		
		Ray r = MindCam.ScreenPointToRay( new Vector3(Input.mousePosition.x, Input.mousePosition.y, MindCam.nearClipPlane));
		
		for(int i = 0; i < MindSpaceUIManager.m_mindSpaceInstance.m_mindSpaceBehaviorButtons.Count; i++)
		{
			MC_GUIButton otherButton = MindSpaceUIManager.m_mindSpaceInstance.m_mindSpaceBehaviorButtons[i];
			
			if(otherButton.gameObject.activeInHierarchy && this != otherButton)
			{
				Vector3 BetweenMybuttonandCam = Vector3.Normalize(otherButton.transform.position - MindCam.transform.position);
				
				float dotProduct = Vector3.Dot(r.direction, Vector3.Normalize(BetweenMybuttonandCam));
				
				if(dotProduct > savedDotProduct && dotProduct > 0.85f) // bigger dot product being closer to the direction vector of the ray.
				{
					savedDotProduct = dotProduct;
					TransformUnderMe = otherButton;
				}
			}
		}
		return TransformUnderMe;
	}
}
