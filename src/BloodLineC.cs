/*
 * Drives the player's blood stream effect: it shows and aims a stream mesh, animates the hands,
 * and fills an 8-pixel stream texture that the mesh's materials sample. BloodLineOn and
 * BloodLineOff start and end each use, and Update emits splat particles while a line is drawn.
 * ChangeSprayType and CycleHands swap which hand mesh shows. SendLifeSurge starts one of two
 * coroutines that shift the texture's pixels outward or inward at a set pace, then hands off to
 * FadeSurge, which shrinks _SurgeSize and blacks the texture out. Start must find the StreamMesh
 * object, otherwise m_lineMesh stays null and most public methods return at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BloodLineC : MonoBehaviour
{
	Vector3 lineTarget;
	public bool drawLine = false;
	Vector3 prevLineTarget,curLineTarget;
	int lengthofLine = 15;

	/// <summary>
	/// Filled in Start with per-instance copies of the stream mesh's shared materials. It needs at
	/// least as many slots as that mesh has materials, because Start writes into it by index
	/// without resizing it.
	/// </summary>
	public Material[] LineMat;
	
	public ParticleSystem BloodSplats;
	
	/// <summary>
	/// Animation on the HandsBase child. It stays null if that child is absent, and then the
	/// hand-related methods return early or skip their CrossFade.
	/// </summary>
	Animation m_handAnims = null;
	/// <summary>
	/// Clip the hands return to after raising, charging or surging. ChangeSprayType switches it
	/// between Idlebase and IdleWaypoint.
	/// </summary>
	protected string IdleAnimation = "Idlebase";

	Renderer m_lineMesh;
	Texture2D StreamTex = null;
	/// <summary>
	/// One colour per pixel of the 8x1 stream texture. SlideBlood shifts these colours and uploads
	/// them again, and black means no blood at that point of the stream.
	/// </summary>
	Color[] m_streamColor;
	
	PlayerFunctions PlayerScript;
	
	/// <summary>
	/// Seconds of real time between two pixel shifts during a surge. SurgeLifeOut and SurgeLifeIn
	/// compare BloodSlider against it.
	/// </summary>
	public float CollectSpeed;
	
	/// <summary>
	/// Accumulates real delta time. A shift happens once it reaches CollectSpeed, and then it is
	/// reset to 0.
	/// </summary>
	float BloodSlider;
	
	public int SplatsCollected;
	
	public PostAnimationFX m_getLifeEffect;
	public PostAnimationFX m_summonEffect;
	public PostAnimationFX m_sendLifeOut;
	
	ParticleSystem ChargeParticles;
	ParticleSystem RecallParticles;
	
	bool m_SendingLifeSurgeOut = false;
	bool m_SendingLifeSurgeIn = false;
	/// <summary>
	/// Length in seconds of either surge coroutine. During the first half the injected colour fades
	/// from white to black, and during the second half it stays black.
	/// </summary>
	float m_SurgeTime = 1.0f;

	/// <summary>
	/// Red marks that no surge is running. SlideBlood injects this colour only when it differs from
	/// red, and both surge coroutines set it back to red when they end. The greys they assign (r =
	/// g = b) never equal red.
	/// </summary>
	Color m_SurgeColor = Color.red;
	
	Renderer m_loResHand = null;
	Renderer m_hiResHand = null;

	/// <summary>
	/// Distinct owners that currently block idle cross-fades. Only the return-to-idle CrossFades in
	/// SurgeLifeOut, SurgeLifeIn and CycleHands consult it.
	/// </summary>
	private List<object> m_animationBlockers = new List<object>();

	/// <summary>
	/// Set only when this script calls Emit, so BloodLineOff stops the particle system only after
	/// it has emitted here.
	/// </summary>
	private bool m_bloodSplatsAreEmitting = false;

    //-----------------------------------------------------------------------------
    private void Awake()
    {
        m_animationBlockers.Clear();
        PlayerScript = GetComponent<PlayerFunctions>();
    }

	//-----------------------------------------------------------------------------
	void Start()
	{
		GameObject StreamGo = GameObject.Find("StreamMesh");
		// Without StreamMesh the rest of setup is skipped, leaving m_lineMesh, m_streamColor and
		// StreamTex null. Update, BloodLineOn, BloodLineOff, ChangeSprayType and OnDisable check
		// for that.
		if(!StreamGo)
		{
			return;
		}
		m_lineMesh = StreamGo.renderer;
		
		m_streamColor = new Color[8];
		for(int i =0 ; i < m_streamColor.Length ; i++)
		{
			m_streamColor[i] = Color.black;
		}
		
		// HandsBase and its Line04 and LowResHand children are looked up by name. The low-res hand
		// starts hidden, so only Line04 shows until CycleHands swaps them.
		Transform HandBase = transform.FindChild("HandsBase");
		if(HandBase)
		{
			m_handAnims = HandBase.animation;
			m_hiResHand = HandBase.FindChild("Line04").GetComponent<Renderer>();
			m_loResHand = HandBase.FindChild("LowResHand").GetComponent<Renderer>();
			m_loResHand.enabled = false;
		}
		
		StreamTex = new Texture2D(8,1);
		// Clamp stops the sampler from wrapping the last pixel back onto the first along the
		// stream.
		StreamTex.wrapMode = TextureWrapMode.Clamp;
		StreamTex.SetPixels(m_streamColor);
		StreamTex.Apply();

		// Each shared material is cloned with the suffix _R and bound to StreamTex. Later
		// SetVector and SetFloat calls then change only these copies, not the original material
		// assets.
		for(int i = 0 ; i < m_lineMesh.sharedMaterials.Length ; i++)
		{
			Material origmat = m_lineMesh.sharedMaterials[i];
			Material NewMat = new Material(origmat);
			NewMat.name = origmat.name + "_R";
			NewMat.SetTexture("_StreamTex",StreamTex);
			LineMat[i] = NewMat;
		}
		
		m_lineMesh.sharedMaterials = LineMat;
	
		BloodSlider = CollectSpeed;

		// Both particle objects are optional here, but PlayChargeAnim and EndCharge need both to
		// have been found.
		GameObject ChargeGo = GameObject.Find("RecallCharge");
		if(ChargeGo)
		{
			ChargeParticles = ChargeGo.particleSystem;
		}
		
		GameObject RecallGo = GameObject.Find("RecallBlood");
		if(RecallGo)
		{
			RecallParticles = RecallGo.particleSystem;
		}
		
		
	}

	//-----------------------------------------------------------------------------
	private void OnDisable()
	{
		// Blacks out the stream so it shows no leftover blood when the component is enabled again.
		// This is skipped when Start returned before it created the colours.
		if(null != m_streamColor)
		{
			for(int i =0 ; i < m_streamColor.Length ; i++)
			{
				m_streamColor[i] = Color.black;
			}
			StreamTex.SetPixels(m_streamColor);
			StreamTex.Apply();
		}
	}

	
	//-----------------------------------------------------------------------------
	public void AddAnimationBlocker( object blocker )
	{
		// Adding the same object twice has no extra effect, so one RemoveAnimationBlocker call
		// clears it.
		if( !m_animationBlockers.Contains( blocker ) )
		{
			m_animationBlockers.Add( blocker );
		}
	}
	
	//-----------------------------------------------------------------------------
	public void RemoveAnimationBlocker( object blocker )
	{
		m_animationBlockers.Remove( blocker );
	}

	//-----------------------------------------------------------------------------
	bool IsAnimationBlocked()
	{
		return m_animationBlockers.Count > 0;
	}
	
	//-----------------------------------------------------------------------------
	void Update ()
	{
		if(null == m_lineMesh)
		{
			return;
		}
		if(drawLine)
		{
			// While a line is drawn and the player is collecting, one splat particle is emitted
			// per frame, so the rate follows the frame rate.
			if( !PlayerScript.NotCollecting )
			{
				BloodSplats.Emit(1);
				m_bloodSplatsAreEmitting = true;
			}

			for (int i = 0 ; i < lengthofLine ; i++)
			{
				curLineTarget = lineTarget;
				prevLineTarget = curLineTarget;
			}
		}
		else
		{
			// The mesh is kept hidden every frame while no line is drawn. The surge coroutines
			// enable it again on each frame they run, and as coroutines they resume after Update.
			m_lineMesh.enabled = false;
		}
	}

	//-----------------------------------------------------------------------------
	public void BloodLineOn(Vector3 locTarget)
	{
		if( null == m_handAnims )
		{
			return;
		}
		if( null == m_lineMesh )
		{
			return;
		}

        // Show a lowered hand if we should block spraying.
        if (!WorldManager.s_PlayerBody.CanSpray())
        {
            m_handAnims.CrossFade("LowerHand", 0.01f, PlayMode.StopAll);
            // Returns before drawLine is set, so a blocked spray never shows the stream mesh.
            return;
        }
		
		// Only the first call of a spray turns the line on; later calls just retarget it.
		if(!drawLine)
		{

			drawLine = true;
			m_lineMesh.enabled = true;
			
		}

		if(PlayerScript.BloodSprayed)
		{
			BloodSplats.Emit(1);
			m_bloodSplatsAreEmitting = true;
		}

		// The raise starts only while the Idlebase clip itself plays. It is therefore not
		// restarted on each call once RaiseHand is playing, and an IdleWaypoint idle leaves the
		// hand as it is.
		if(m_handAnims.IsPlaying("Idlebase") )
		{
			m_handAnims.CrossFade("RaiseHand", 0.025f, PlayMode.StopAll);
		}

		// Moves the splat emitter to the target and passes the same point to every stream material
		// as _BloodPosition, with w = 1.
		BloodSplats.transform.position = locTarget;
		lineTarget = locTarget;
		for(int i = 0 , imax = LineMat.Length ; i < imax ; i++)
		{
			LineMat[i].SetVector("_BloodPosition",new Vector4(lineTarget.x,lineTarget.y,lineTarget.z,1f));
		}
		
		if(Vector3.Distance(lineTarget,prevLineTarget) > 3)
		{
			prevLineTarget = lineTarget;
		}
	}
	
	//-----------------------------------------------------------------------------
	void SlideBlood()
	{
		// Outward shift: colours move toward the last pixel and a new one enters at index 0. With
		// 8 pixels the loop copies 6→7, 5→6 and so on down to 0→1, and the index check skips the
		// step for i = 7.
		if(PlayerScript.amSpraying ||
			 PlayerScript.FinishingSpray ||
			m_SendingLifeSurgeOut == true)
		{
			for(int i = 0 ; i < m_streamColor.Length; i++)
			{
				if(((m_streamColor.Length - 1) - (i + 1)) >= 0)
				{
					m_streamColor[m_streamColor.Length - 1 - i] = m_streamColor[(m_streamColor.Length - 1) - (i + 1)];
				}
			}

			// During a surge the surge grey is injected. Otherwise white marks blood being sprayed
			// and black marks none.
			if(m_SurgeColor != Color.red)
			{
				m_streamColor[0] = m_SurgeColor;
			}
			else if(PlayerScript.BloodSprayed)
			{
				m_streamColor[0] = Color.white;
			}
			else
			{
				m_streamColor[0] = Color.black;
			}
		}
		else if(m_SendingLifeSurgeIn)
		{
			for(int i = 0 ; (i + 1) < m_streamColor.Length ; i++)
			{
				m_streamColor[i] = m_streamColor[i + 1];
			}

			if(Color.red != m_SurgeColor)
			{
				m_streamColor[m_streamColor.Length - 1] = m_SurgeColor;
			}
			else
			{
				m_streamColor[m_streamColor.Length - 1] = Color.black;
			}
		}
		
		// Uploaded on every call, even when neither branch ran.
		StreamTex.SetPixels( m_streamColor );
		StreamTex.Apply();
	}
	
	//-----------------------------------------------------------------------------
	public void PlayChargeAnim()
	{
		if( null == m_handAnims )
		{
			return;
		}
		ChargeParticles.Play();
		RecallParticles.Play();
		
		m_handAnims.CrossFade("ChargeRecall",0.5f, PlayMode.StopAll);
	}

	//-----------------------------------------------------------------------------
	public void EndCharge(bool bComplete)
	{
		if( null == m_handAnims )
		{
			return;
		}
		if(bComplete)
		{
			// Only a completed charge plays the summon screen effect. Either way both particle
			// systems stop, children included, and the hand returns to idle.
			FXManager.PlayScreenEffect(m_summonEffect);
		}
		
		RecallParticles.Stop(true);
		ChargeParticles.Stop(true);
		
		m_handAnims.CrossFade(IdleAnimation,0.3f, PlayMode.StopAll);
	}
	
	//-----------------------------------------------------------------------------
	void BlackOutBloodLine()
	{
		for(int i = 0 ; i < m_streamColor.Length ; i++)
		{
			m_streamColor[i] = Color.black;
		}
		StreamTex.SetPixels(m_streamColor);
		StreamTex.Apply();
	}

	//-----------------------------------------------------------------------------
	public void SendLifeSurge(float lifeAmount, bool bSurgingOut)
	{
		if( null == m_handAnims )
		{
			return;
		}
		
		m_handAnims.CrossFade("RaiseHand",0.025f, PlayMode.StopAll);
		
		// The stream is cleared only when no surge is running, so a call during a surge keeps that
		// surge's pixels.
		if(!m_SendingLifeSurgeIn &&
			!m_SendingLifeSurgeOut)
		{
			BlackOutBloodLine();
		}
			
		// Surge size is half the life amount, so 4 gives 2. It is applied even when the running
		// coroutine is not restarted.
		for(int i = 0 , imax = LineMat.Length ; i < imax ; i++)
		{
			LineMat[i].SetFloat("_SurgeSize", lifeAmount * 0.5f);
		}
		
		
		// A new direction stops the opposite coroutine and starts its own, while a repeat of the
		// running direction only updates the size. StopCoroutine by name works here because the
		// surges are also started by name.
		if(bSurgingOut &&
			!m_SendingLifeSurgeOut)
		{
			StopCoroutine("SurgeLifeIn");
			StartCoroutine("SurgeLifeOut");
		}
		else if(!bSurgingOut)
		{
			if(!m_SendingLifeSurgeIn)
			{
				StopCoroutine("SurgeLifeOut");
				StartCoroutine("SurgeLifeIn");
			}
		}
	}
	
	//-----------------------------------------------------------------------------
	public void TrapPlaceEffect()
	{
		FXManager.PlayScreenEffect(m_sendLifeOut);
	}
	
	//-----------------------------------------------------------------------------
	IEnumerator SurgeLifeOut()
	{
		// Stops a fade left by an earlier surge so it cannot shrink _SurgeSize or black out the
		// stream during this surge.
		StopCoroutine("FadeSurge");
		
		m_SendingLifeSurgeOut = true;
		m_SendingLifeSurgeIn = false;
		
		float timer = m_SurgeTime; 
		// With m_SurgeTime 1, surgePercent is 0.5. Brightness is then 1 at timer 1, 0.5 at timer
		// 0.75, and 0 at timer 0.5 or less.
		float surgePercent = m_SurgeTime * 0.5f;
		// Equal to CollectSpeed so the first unpaused frame shifts at once.
		BloodSlider = CollectSpeed;
		while(timer > 0)
		{
            // While paused the timers do not advance, so the surge resumes where it stopped.
            if (GlobalManagers.s_isAppExecutionPaused)
            {
                yield return null;
            }
            else
            {

                m_lineMesh.enabled = true;

                if (BloodSlider >= CollectSpeed)
                {
                    float surgeBrightness = Mathf.Lerp(0, 1, Mathf.Clamp01((timer - surgePercent) / (m_SurgeTime - surgePercent)));
                    m_SurgeColor = new Color(surgeBrightness, surgeBrightness, surgeBrightness);
                    SlideBlood();
                    BloodSlider = 0;
                }

                timer -= UtilityMethods.GetSafeDeltaRealTime();
                BloodSlider += UtilityMethods.GetSafeDeltaRealTime();
                yield return null;
            }
		}
		
		// Every surge that runs to its end hands off to FadeSurge. Clearing the flag and restoring
		// red then let SlideBlood fall back to spray colours.
		StartCoroutine("FadeSurge");
		
		m_SendingLifeSurgeOut = false;
		
		m_SurgeColor = Color.red;
		
		// Skipped while any animation blocker is registered.
		if( null != m_handAnims && !IsAnimationBlocked() )
		{
		m_handAnims.CrossFade(IdleAnimation,0.2f, PlayMode.StopAll);
		}
	}

	//-----------------------------------------------------------------------------
	IEnumerator SurgeLifeIn()
	{
		StopCoroutine("FadeSurge");
		
		// Same timing as SurgeLifeOut, but it also plays the get-life screen effect, and its flag
		// makes SlideBlood shift pixels toward index 0.
		FXManager.PlayScreenEffect(m_getLifeEffect);
		
		m_SendingLifeSurgeIn = true;
		m_SendingLifeSurgeOut = false;
		float timer = m_SurgeTime; 
		float surgePercent = m_SurgeTime * 0.5f;
		
		BloodSlider = CollectSpeed;
		
		while(timer > 0)
		{
            if (GlobalManagers.s_isAppExecutionPaused)
            {
                yield return null;
            }
            else
            {
                m_lineMesh.enabled = true;

                if (BloodSlider >= CollectSpeed)
                {
                    float surgeBrightness = Mathf.Lerp(0, 1, Mathf.Clamp01((timer - surgePercent) / (m_SurgeTime - surgePercent)));
                    m_SurgeColor = new Color(surgeBrightness, surgeBrightness, surgeBrightness);
                    SlideBlood();
                    BloodSlider = 0;
                }

                timer -= UtilityMethods.GetSafeDeltaRealTime();
                BloodSlider += UtilityMethods.GetSafeDeltaRealTime();
                yield return null;
            }
		}
		
		StartCoroutine("FadeSurge");
		
		m_SendingLifeSurgeIn = false;
		
		m_SurgeColor = Color.red;
		
		if( null != m_handAnims && !IsAnimationBlocked() )
		{
			m_handAnims.CrossFade(IdleAnimation,0.2f, PlayMode.StopAll);
		}
	}

	//-----------------------------------------------------------------------------
	IEnumerator FadeSurge()
	{
		// Fades _SurgeSize from its current value to 0 over 2 s of unpaused time, so at timer 1 a
		// start of 2 gives 1. The start value is read from the first material only and written to
		// all of them.
		float timer = 2.0f;
		float startTime = timer;
		float startsize = LineMat[0].GetFloat("_SurgeSize");
		int numMats = LineMat.Length;
		while(timer > 0)
		{
            if (GlobalManagers.s_isAppExecutionPaused)
            {
                yield return null;
            }
            else
            {
                for (int i = 0; i < numMats; i++)
                {
                    LineMat[i].SetFloat("_SurgeSize", Mathf.Lerp(0, startsize, timer / startTime));
                }

                timer -= UtilityMethods.GetSafeDeltaRealTime();
                yield return null;
            }
		}
		
		// Set to 0 explicitly because the loop's last step can leave a small positive size.
		for(int i = 0 ; i < numMats ; i++)
		{
			LineMat[i].SetFloat("_SurgeSize", 0);
		}

		BlackOutBloodLine();
	}

	//-----------------------------------------------------------------------------
	public void BloodLineOff( bool crossFadeAnimation )
	{
		if( null == m_handAnims )
		{
			return;
		}
		if( null == m_lineMesh )
		{
			return;
		}
		
		// Returns to idle only when asked, when no surge controls the hand animation, and when the
		// hand is not already lowered, for example by BloodLineOn when spraying is blocked.
		if( crossFadeAnimation && 
			!m_SendingLifeSurgeIn && 
			!m_SendingLifeSurgeOut &&
			!m_handAnims.IsPlaying("LowerHand") )
		{
			m_handAnims.CrossFade(IdleAnimation,0.25f, PlayMode.StopAll);
		}

		drawLine = false;
		PlayerScript.FinishingSpray = false;
		m_lineMesh.enabled = false;

		if (m_bloodSplatsAreEmitting)
		{
			BloodSplats.Stop();
			m_bloodSplatsAreEmitting = false;
		}
	}

	//-----------------------------------------------------------------------------
	public void ChangeSprayType(SpraySelection sprayType)
	{
		if( null == m_handAnims )
		{
			return;
		}
		if( null == m_lineMesh )
		{
			return;
		}

		BodyComponentPlayer body = WorldManager.s_PlayerBody;

		// The hand change is allowed when the body can spray or the player carries the waypoint
		// tool. Otherwise the hand is just lowered.
		if( body.CanSpray() || WorldManager.s_playerInventory.m_playerHasWaypointTool )
		{
		TMCConfigAudio audioConfig = GlobalManagers.GetInstance().m_globalInfoComponent.m_audioConfigPrefab;

		switch(sprayType)
		{
			case SpraySelection.None:
				IdleAnimation = "Idlebase";
				// Each case restarts CycleHands so that an earlier swap still waiting cannot apply
				// its renderer choice after this one.
				StopCoroutine("CycleHands");
				StartCoroutine("CycleHands",SpraySelection.None);
				break;
			case SpraySelection.Trap:
				IdleAnimation = "Idlebase";
				StopCoroutine("CycleHands");
				StartCoroutine("CycleHands",SpraySelection.Trap);
				
				// Trap and waypoint selections play their equip cue at the player body; None plays
				// no cue.
				SECTR_AudioSystem.Play( audioConfig.m_equipTrapCue, body.transform, Vector3.zero, false );
				break;
			case SpraySelection.AllyWaypoint:
				IdleAnimation = "IdleWaypoint";
				StopCoroutine("CycleHands");
				StartCoroutine("CycleHands",SpraySelection.AllyWaypoint);
				
				SECTR_AudioSystem.Play( audioConfig.m_equipWaypointCue, body.transform, Vector3.zero, false );
				break;
		}
		}
		else
		{
			m_handAnims.CrossFade("LowerHand",0.1f, PlayMode.StopAll);
		}
	}
	
	//-----------------------------------------------------------------------------
	IEnumerator CycleHands(SpraySelection sprayType)
	{
		if( null != m_handAnims && !IsAnimationBlocked() )
		{
			m_handAnims.CrossFade("LowerHand",0.1f, PlayMode.StopAll);
		}
		yield return new WaitForSeconds(0.2f);
		
		// None hides both hand meshes, AllyWaypoint shows LowResHand, and Trap shows Line04. Both
		// renderers must have been found in Start.
		switch(sprayType)
		{
			case SpraySelection.None:
				m_loResHand.enabled = false;m_hiResHand.enabled = false;
				break;
			case SpraySelection.AllyWaypoint:
				m_loResHand.enabled = true;m_hiResHand.enabled = false;
				break;
			case SpraySelection.Trap:
				m_loResHand.enabled = false;m_hiResHand.enabled = true;
				break;
		}
		
		if( null != m_handAnims && !IsAnimationBlocked() )
		{
			m_handAnims.CrossFade(IdleAnimation,0.6f, PlayMode.StopAll);
		}
	}

	//-----------------------------------------------------------------------------
	public void LowerHands()
	{
		if( null != m_handAnims )
		{
			m_handAnims.CrossFade("LowerHand",0.1f, PlayMode.StopAll);
		}
	}
	
	//-----------------------------------------------------------------------------
	public void RaiseHandsToNormalPosition()
	{
		if( null != m_handAnims )
		{
			// Uses a slow 1 s cross-fade back to the current idle clip.
			m_handAnims.CrossFade(IdleAnimation,1.0f, PlayMode.StopAll);
		}
	}
}
