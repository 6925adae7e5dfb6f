/*
 * Shows queued ability messages one at a time as an animated popup on a canvas created from a
 * prefab. SetModalText adds a text and color pair, and each update counts down a timer. When the
 * timer drops below zero, the next pair is shown for kPopupDuration seconds. Once the queue is
 * empty the screen reports itself finished. Pause hides the canvas and freezes the animator, and
 * resume reverses both.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable ]
internal class CALRERAAbilityAcquiredScreen : TMCScreen {
	/// <summary>
	/// Seconds each message stays up before the next is taken from the queue.
	/// </summary>
	public const float kPopupDuration = 1.9f;

	[SerializeField]
	private Canvas                  m_abilityCanvasPrefab = null;

   	[System.NonSerialized]
	private Canvas                  m_abilityCanvasInstance = null;

	[System.NonSerialized]
	private Text                    m_popUpText = null;
	[System.NonSerialized]
	private bool                    m_isFinished = false;

	[System.NonSerialized]
	private Animator                m_animator;
	[System.NonSerialized]
	private float                   m_timer;
	[System.NonSerialized]
	private Queue<string>           m_queuedAbility = new Queue<string>(3);
	[System.NonSerialized]
	private Queue<Color>			m_queuedColor = new Queue<Color>(3);
	public CALRERAAbilityAcquiredScreen() : base( TMCScreenPriority.AbilityAcquired ) {
	}

	private static Button BindButton( Transform parent , string name , UnityEngine.Events.UnityAction method ) {

		Button returnButton = parent.FindChild( name ).GetComponent< Button >();
		returnButton.onClick.AddListener( new UnityEngine.Events.UnityAction( method ) );

		return ( returnButton );
	}


	protected override void InitScreenDerived () {

		m_abilityCanvasInstance = GameObject.Instantiate( m_abilityCanvasPrefab ) as Canvas;
		m_abilityCanvasInstance.gameObject.SetActive(true);

		m_popUpText = m_abilityCanvasInstance.transform.FindChild("Ability").GetComponent<Text>();

		m_animator = m_popUpText.gameObject.GetComponent<Animator>();
		// Unscaled time keeps the popup animating even when the game time scale is zero.
		m_animator.updateMode = AnimatorUpdateMode.UnscaledTime;
		// The canvas stays hidden until the screen is resumed.
		m_abilityCanvasInstance.enabled = false;
	}

	public void SetModalText(string text, bool clearPreviousQueue, Color msgColor)
	{
		// Resetting the timer to 0 makes the next update show this text at once, cutting short any
		// popup in progress.
		if(clearPreviousQueue)
		{
			m_queuedAbility.Clear();
			m_queuedColor.Clear();
			m_isFinished = false;
			m_timer = 0;
		}

		m_queuedAbility.Enqueue(text);
		m_queuedColor.Enqueue(msgColor);
	}

	protected override void StartScreenDerived () {

		m_isFinished = false;

		m_timer = 0;
	}

	protected override void ResumeScreenDerived (TMCScreen previousScreen) {
		m_abilityCanvasInstance.enabled = true;
		m_animator.speed = 1; // unpause
	}

	protected override void PauseScreenDerived () {
		m_abilityCanvasInstance.enabled = false;
		// Speed 0 freezes the animation in place, and resume sets it back to 1.
		m_animator.speed = 0;
	}

	protected override void StopScreenDerived () {
		m_queuedAbility.Clear();
		m_queuedColor.Clear();
	}

	protected override void UpdateScreenDerived ( float deltaSeconds ) {

		// Example: the timer starts at 0, so the first update with a delta of 0.016 gives -0.016
		// and shows the first message at once. That message then holds until 1.9 seconds of deltas
		// have passed.
		m_timer -= deltaSeconds;

		if(m_timer < 0)
		{
			if(m_queuedAbility.Count > 0)
			{
				m_popUpText.text = m_queuedAbility.Dequeue();
				m_popUpText.color = m_queuedColor.Dequeue();
				m_timer = kPopupDuration;
				// Resetting first drops any pending trigger, so Enter fires exactly once for each
				// message.
				m_animator.ResetTrigger("Enter");
				m_animator.SetTrigger("Enter");
			}
			else
			{
				// Set only when the timer has run out and no messages remain.
				m_isFinished = true;
			}
		}
	}

	protected override void OnGUIScreenDerived() {
	}

	public override bool IsScreenFinished () {
		return ( m_isFinished );
	}
}
