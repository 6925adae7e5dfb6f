/*
 * Runs the player's trap placement. While the place-trap intention holds, each tick grows an
 * invested life cost from fill input, maps that cost to a radius, and places, orients, spins and
 * scales a ring previs on the aimed surface. Cost grows only while its floor stays below current
 * health; if nothing has been invested yet, a not-enough-life message appears instead. When the
 * intention changes, the state finishes and, unless the new intention is Charge, adds a trap of
 * the invested cost if health allows. Time stoppers are held while the hit is usable and released
 * on exit.
 */
using UnityEngine;


[System.Serializable]
class PlayerBodyStatePlacingTrap : BodyState
{
    /// <summary>
    /// Cost added per second at full fill intensity; each tick it is scaled by the fill intensity,
    /// so zero intensity adds nothing.
    /// </summary>
    [SerializeField]
    float m_costInvestmentPerSecond = 25f;

    /// <summary>
    /// Cost the state starts from on every entry; the invested cost only increases from this value.
    /// </summary>
    [SerializeField]
    float m_minimumCost = 5f;

    /// <summary>
    /// Maps invested cost to ring radius, from 1.5 at cost 5 up to 10 at cost 100.
    /// </summary>
    [SerializeField]
    AnimationCurve m_costToRadiusCurve = new AnimationCurve
	(
        new Keyframe(5, 1.5f),
        new Keyframe(100, 10)
	);

    /// <summary>
    /// Degrees of spin per second of real time since startup, so the ring turns even when it is not
    /// growing.
    /// </summary>
    [SerializeField]
    float m_ambientSpinFactor = 80f;

    /// <summary>
    /// Extra degrees of spin per unit of displayed ring width, so the ring turns further as it
    /// grows.
    /// </summary>
    [SerializeField]
    float m_growthSpinFactor = 100f;

    /// <summary>
    /// Set once the place-trap intention ends, and returned by IsStateFinished.
    /// </summary>
    bool m_trapPlacementDone;

    /// <summary>
    /// Life committed so far; it is raised only when a larger cost still floors below current
    /// health.
    /// </summary>
    float m_investedCost;

    /// <summary>
    /// A zero vector marks the value as unset; the tick then snaps to the first surface normal
    /// instead of slerping toward it.
    /// </summary>
    Vector3 m_trapPrevisNormal = Vector3.zero;

    /// <summary>
    /// A zero vector marks the value as unset, so the first valid hit snaps here; a real hit within
    /// 0.1 of the world origin is treated as unset too.
    /// </summary>
    Vector3 m_trapPrevisPosition = Vector3.zero;

    /// <summary>
    /// SmoothDamp velocity state; it is reset on entry so earlier motion does not carry over.
    /// </summary>
    Vector3 m_trapPrevisPositionSmoothingVelocity = Vector3.zero;
    
    public override void    InitializeBodyStateDerived()    {}

    public override void    OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        m_trapPlacementDone = false;

        // The ring starts at zero scale; the tick checks for this near-zero scale to tell that
        // nothing has been invested yet.
        WorldManager.s_PlayerFunctionsScript.m_ringSprayPrevisInstance.transform.localScale = Vector3.zero;
        WorldManager.s_PlayerFunctionsScript.m_ringSprayPrevisInstance.SetActive(true);


        m_investedCost = m_minimumCost;

        m_trapPrevisNormal = Vector3.zero;

        m_trapPrevisPosition = Vector3.zero;

        m_trapPrevisPositionSmoothingVelocity = Vector3.zero;

        // In debug single-trap mode, existing traps are recalled before a new one can be placed.
        if ( DebugConsoleScript.s_singleTrap )
        {
            GlobalManagers.GetInstance().m_LifePoolManager.RecallAllTraps(false);
        }
    }

    public override void    TickState(float fDeltaSeconds)
    {
        GlobalManagers managers = GlobalManagers.GetInstance();
        LifePoolManager poolManager = managers.m_LifePoolManager;

        BrainComponentPlayer playerBrain = m_owningBodyPlayer.GetPlayerBrain();

        // For previs we will show a ring sign at the target location so they know maybe where their player
        // will go if they reach out with the trap.
        float previsWidthWhenPlaced = 0f;
        // Width and normal keep these defaults when the hit is invalid, but a trap is only added
        // on a valid hit.
        Vector3 previsNormalWhenPlaced = Vector3.up;

        int currentHealth = m_owningBodyPlayer.GetCurrentHealth();
        TargetHitInfo trapHitInfo = playerBrain.GetTrapHitInfo();

        bool isValidHitInfo = false;
        if ( trapHitInfo.m_isValid )
        {
            // Example: invested 5, delta 0.1 s, rate 25 and fill 0.5 give a potential cost of 5 +
            // 2.5 × 0.5 = 6.25.
            float fillIntensity = TMCInputManager.GetFillIntensity();

            float potentialCost = m_investedCost + ( (fDeltaSeconds * m_costInvestmentPerSecond) * fillIntensity );

            previsWidthWhenPlaced = m_costToRadiusCurve.Evaluate( potentialCost );

            // Averages the surface normal around the hit over the previewed radius, so the ring
            // lies flat on uneven ground.
            previsNormalWhenPlaced = UtilityMethods.GetSurfaceAverageNormal(
                (  m_owningBodyPlayer ).gameObject, 
                trapHitInfo.m_hitPosition, 
                trapHitInfo.m_hitNormal, 
                previsWidthWhenPlaced, 
                10 );

            // The first normal is snapped to directly; after that the ring eases toward new
            // normals.
            if ( m_trapPrevisNormal.sqrMagnitude < 0.01f )
            {
                m_trapPrevisNormal = previsNormalWhenPlaced;
            }
            else
            {
                float lerpSpeed = 10f;
                // At 60 fps this turns about 0.17 of the way each frame; the Min clamps the
                // fraction to 1 on frames of 0.1 s or longer.
                float rotateTime = Mathf.Min( 1f, lerpSpeed * fDeltaSeconds );

                m_trapPrevisNormal = Vector3.Slerp(m_trapPrevisNormal, previsNormalWhenPlaced, rotateTime);
            }

            // The ring's local forward axis is aligned with the surface normal, and the spin below
            // turns it about that same axis.
            Quaternion orientToSurfaceRotation = Quaternion.FromToRotation(Vector3.forward, m_trapPrevisNormal);
            
            // Spin reads the currently displayed scale (the last committed width), not this tick's
            // potential width.
            float widthToDisplay = WorldManager.s_PlayerFunctionsScript.m_ringSprayPrevisInstance.transform.localScale.x;

            Quaternion spinRotation = Quaternion.AngleAxis( m_ambientSpinFactor * GlobalManagers.s_appRealTimeSinceStartup + m_growthSpinFactor * widthToDisplay, Vector3.forward );

            WorldManager.s_PlayerFunctionsScript.m_ringSprayPrevisInstance.transform.rotation =
                orientToSurfaceRotation * spinRotation;

            if ( m_trapPrevisPosition.sqrMagnitude < 0.01f )
            {
                m_trapPrevisPosition = trapHitInfo.m_hitPosition;
            }
            else
            {
                // A smoothing time of 5 × delta lets the ring trail the aim point closely without
                // jumping; speed is not capped.
                m_trapPrevisPosition = Vector3.SmoothDamp(
                    m_trapPrevisPosition,
                    trapHitInfo.m_hitPosition,
                    ref m_trapPrevisPositionSmoothingVelocity,
                    5f * fDeltaSeconds,
                    float.PositiveInfinity,
                    fDeltaSeconds);
            }

            WorldManager.s_PlayerFunctionsScript.m_ringSprayPrevisInstance.transform.position = m_trapPrevisPosition;
            
            // False when fill intensity or delta is zero, since the potential cost then equals the
            // invested cost.
            bool isCostValid = ( potentialCost > m_investedCost );

            int flooredPotentialCost = Mathf.FloorToInt( potentialCost );

            // Example: with health 20, a potential cost of 19.9 floors to 19 and may be committed,
            // while 20.3 floors to 20 and is refused.
            bool isPoolCostOverridden = flooredPotentialCost < currentHealth;

            isValidHitInfo = true;

            // Only a cost that both grows and stays affordable is committed, and the ring scale
            // grows with it.
            if ( isCostValid && isPoolCostOverridden )
            {
                m_investedCost = potentialCost;

                WorldManager.s_PlayerFunctionsScript.m_ringSprayPrevisInstance.transform.localScale =
                    new Vector3(previsWidthWhenPlaced, previsWidthWhenPlaced, previsWidthWhenPlaced);
            }
            else
            {
                // A refused cost shows the warning only when the ring has never grown this
                // placement; the hit is then not counted as usable for time stopping.
                if ( WorldManager.s_PlayerFunctionsScript.m_ringSprayPrevisInstance.transform.localScale.x < 0.01f )
                {
                    isValidHitInfo = false;

                    managers.m_screenManager.SetStatusMsg( TMCStrings.TRAP_NOTENOUGHLIFE, 0.5f );
                }
            }

            WorldManager.s_PlayerFunctionsScript.BloodLine.BloodLineOn(trapHitInfo.m_hitPosition);
            WorldManager.s_PlayerFunctionsScript.BloodLine.drawLine = true;
        }
        else
        {
            // No trap hit: the out-of-range message shows when there is no body target, or when
            // the targeted body can be trapped.
            BodyComponent bodyComponent = playerBrain.GetFillDrainTarget() as BodyComponent;

            if (null == bodyComponent || bodyComponent.CanBeTrapped())
            {
                managers.m_screenManager.SetStatusMsg( TMCStrings.TRAP_OUTOFRANGE, 0.5f );
            }
        }

        // The ring is visible only while the trap hit is valid.
        WorldManager.s_PlayerFunctionsScript.m_ringSprayPrevisInstance.SetActive(trapHitInfo.m_isValid);

        PlayerActionIntention currentIntention = playerBrain.GetPlayerActionIntention();

        // Any intention other than PlaceTrap ends the state on this tick, whether or not a trap is
        // placed.
        if (PlayerActionIntention.PlaceTrap != currentIntention)
        {
            m_trapPlacementDone = true;

            // Switching to Charge, or losing a valid hit, finishes the state without placing a
            // trap.
            if ( trapHitInfo.m_isValid && PlayerActionIntention.Charge != currentIntention )
            {
                // Compares the unfloored invested cost with health, so a cost of 19.5 against
                // health 20 is placeable.
                bool isAbleToPlaceTrap = ( m_investedCost < currentHealth);
                
                if ( isAbleToPlaceTrap )
                {
                    // Passes this tick's preview normal and width, the raw surface normal, and the
                    // invested cost floored to whole health.
                    TrapObject trapObject = poolManager.AddTrap(
                        WorldManager.s_PlayerObjectScript,
                        trapHitInfo.m_hitPosition,
                        previsNormalWhenPlaced,
                        trapHitInfo.m_hitNormal,
                        previsWidthWhenPlaced,
                        Mathf.FloorToInt(m_investedCost));

                    // even if it's null, we'll still send the playerfunctionsphysics the effect.
                    if (null != trapObject)
                    {
                        // The placement cue plays at the new trap's grid object only when a trap
                        // object was returned.
                        TMCConfigAudio audioConfig = managers.m_globalInfoComponent.m_audioConfigPrefab;
                        SECTR_AudioSystem.Play(audioConfig.m_placeTrapCue, trapObject.m_GridObject.transform, Vector3.zero, false);
                    }

                    WorldManager.s_PlayerFunctionsScript.BloodLine.SendLifeSurge( m_investedCost, true);
                    WorldManager.s_PlayerFunctionsScript.BloodLine.TrapPlaceEffect();

                    // Records in the inventory that the player has placed a trap.
                    WorldManager.s_playerInventory.m_hasPlacedTrap = true;
                } 
                else
                {
                    // no traps placed, why not recall some?
                    bool canRemoveTraps = poolManager.HasRecallableTraps();

                    // The recall tutorial is offered only when there are traps that could be
                    // recalled to free up life.
                    if ( canRemoveTraps )
                    {
                        managers.m_TutorialManager.AttemptTutorialPresentation(TutorialEnum.RecallLife);
                    }
                }
            }
        }

        // Time is held stopped only while the aim is usable, and released as soon as it is not.
        if ( isValidHitInfo )
        {
            managers.AddTimeStopper(this);
        }
        else
        {
            managers.RemoveTimeStopper(this);
        }
    }

    public override bool        IsStateFinished()   { return m_trapPlacementDone; }

    public override void        OnExitState(FSMStateRequest pendingStateRequest)
    {
        // Hides the ring and the blood line and releases the time stopper, so time does not stay
        // stopped after the state ends.
        WorldManager.s_PlayerFunctionsScript.m_ringSprayPrevisInstance.SetActive(false);
        WorldManager.s_PlayerFunctionsScript.BloodLine.BloodLineOff(true);

        GlobalManagers.GetInstance().RemoveTimeStopper(this);
    }

    /// <summary>
    /// The invested cost floored to whole health, the same amount that AddTrap receives.
    /// </summary>
    public int GetPotentialTrapCost()
    {
        int returnValue = Mathf.FloorToInt( m_investedCost );

        return returnValue;
    }

    public class Request : FSMStateRequest
    {
        public Request()    : base( typeof( PlayerBodyStatePlacingTrap ) ) {}
    }

    public override string GetBodyStateDebugInfo()
    {
        // Besides returning the text, this draws it in world space at the previs position.
        string returnString = "\tInvested Cost: " + m_investedCost.ToString( "0.0" ) + "\n";
        returnString += "\tPotential Radius: " + m_costToRadiusCurve.Evaluate( m_investedCost ).ToString( "0.0" ) + "\n";

        returnString += "\tFill Intensity: " + TMCInputManager.GetFillIntensity().ToString( "0.0" ) + "\n";

        UtilityMethods.DrawTextInWorld(WorldManager.s_worldCamera, m_trapPrevisPosition, returnString, Color.yellow);

        return returnString;
    }
}
