/*
 * Hands a view-only button's events to an owning listener interface. The spawner places a new
 * GameObject at the given transform and initializes it, and each frame while the button is
 * highlighted, a non-empty tooltip is pushed to the status bar. Fly-in, fly-out, click and
 * highlight changes go to the listener. With no listener the button does nothing on click, fly-in
 * or fly-out, and never runs the base highlight.
 */
using UnityEngine;

public class MC_GUIButton_Generic : MC_GUIButton
{
	private MC_GUIGenericButtonListenerInterface m_owningInterface = null;
	private string m_buttonTooltip = string.Empty;
	
	public void InitializeGenericButton(MC_GUIGenericButtonListenerInterface owningInterface, 
	                                    string buttonText, 
	                                    string buttonTooltip, 
	                                    Transform inTransform, 
	                                    Object payload, 
	                                    float textSize,
	                                    bool flyInOnClick)
	{
		// put it in the game world
		base.Initialize(buttonText, inTransform, MC_GUIButton.ButtonContext.ViewOnly, payload, textSize);
		this.bShouldFlyUp = flyInOnClick;
		this.m_owningInterface = owningInterface;
		this.m_buttonTooltip = buttonTooltip;
	}
	
	public static MC_GUIButton_Generic SpawnGenericButton(MC_GUIGenericButtonListenerInterface owningInterface, 
	                                                      string buttonText, 
	                                                      string buttonTooltip,
	                                                      Transform inTransform, 
	                                                      Object payload, 
	                                                      float textSize,
	                                                      bool flyInOnClick = true)
	{
		GameObject newObject = new GameObject(buttonText);
		newObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
		newObject.transform.position = inTransform.position;
		newObject.transform.rotation = inTransform.rotation;
		MC_GUIButton_Generic newButton = newObject.AddComponent<MC_GUIButton_Generic>();
		
		newButton.InitializeGenericButton(owningInterface, buttonText, buttonTooltip, inTransform, payload, textSize, flyInOnClick);
		return newButton;
	}
	
	void Update()
	{
		if (this.m_buttonTooltip.Length > 0 &&
		    IsHighlighted())
		{
			// Sent again on every frame the button stays highlighted, while an empty tooltip skips
			// the call entirely.
			GlobalManagers.GetInstance().m_screenManager.SetStatusMsg(this.m_buttonTooltip, 0.25f, gameObject);
		}
	}
	
	public override void OnFlyIn()
	{
		if (null != this.m_owningInterface)
		{
			// These run only when a listener exists, ahead of its fly-in callback.
			SetTrayRegistration();
			AddHelperText(false);

			this.m_owningInterface.OnMindspaceGenericButtonFlyIn(this);
		}
	}
	
	public override void OnFlyOut()
	{
		if (null != this.m_owningInterface)
		{
			this.m_owningInterface.OnMindspaceGenericButtonFlyOut(this);
		}
	}
	
	public override void ButtonClicked(MC_GUIButton currentlyEditedButton)
	{
		if (TMCInputManager.IsButtonInputInhibited(null))
		{
			return;
		}
		if (null != this.m_owningInterface)
		{
			FXManager.PlayEffect (gameObject, TMC_UtilityFX.MINDSPACE_SWITCH_SFX);
			// With flyInOnClick true, the listener hears about it through OnFlyIn instead, so here
			// the click only plays the sound; with it false, the click is reported at once.
			if (!bShouldFlyUp)
			{
                this.m_owningInterface.OnMindspaceGenericButtonClick(this);
			}
		}
	}
	
	public override void HighlightOn()
	{
		if (TMCInputManager.IsButtonInputInhibited(null))
		{
			return;
		}
		
		// Defaults to true so that, with no listener, the base highlight is skipped; the listener
		// returns false to let the regular behaviour run.
		bool suppressRegularHighlightBehavior = true;
		if (null != this.m_owningInterface)
		{
			suppressRegularHighlightBehavior = this.m_owningInterface.OnMindspaceGenericButtonHighlightOn(this);
		}
		
		if (!suppressRegularHighlightBehavior)
		{
			base.HighlightOn();
		}
	}
	
	public override void HighlightOff()
	{
		// Inhibited input leaves the highlight state untouched, matching HighlightOn.
		if (TMCInputManager.IsButtonInputInhibited(null))
		{
			return;
		}

		bool suppressRegularHighlightBehavior = true;
		if (null != this.m_owningInterface)
		{
			suppressRegularHighlightBehavior = this.m_owningInterface.OnMindspaceGenericButtonHighlightOff(this);
		}
		
		if (!suppressRegularHighlightBehavior)
		{
			base.HighlightOff();
		}
	}
}
