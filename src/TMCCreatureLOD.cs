using UnityEngine;

/// <summary>
/// Levels Of Detail for Creatures.  Handles logic related to how CALRERA creatures save battery and make more efficient use of the PS3's SPUs.
/// </summary>
public class TMCCreatureLOD 
{
    #region Constants
    /// <summary>
    /// Added to the creature's visibility distance to form the scannable radius.
    /// </summary>
    private const float kDormancyDistance = 25.0f;
    /// <summary>
    /// Seconds of continuous unscannable updates before a creature goes dormant.
    /// </summary>
    private const float kTimeBeforeDormancy = 12.0f;
    #endregion //Constants

    #region Members
    // How much time should pass before creatures start going dormant (only begins counting as soon as the creature is unscannable)
    [System.NonSerializedAttribute]
    private float m_dormancyDelay = 0.0f;
    
    // Whether this creature is currently scannable by the player
    [System.NonSerializedAttribute]
    private bool m_ableToScan = true;

    [System.NonSerializedAttribute]
    private bool m_wasThisCreatureVisibleToPlayerLastFrame = true;
    #endregion //Members

    #region API
    /// <summary>
    /// Is this creature dormant?
    /// </summary>
    /// <returns>True if this creature is old and smelly and hasn't been seen in a while, false otherwise</returns>
    public bool IsDormant()
    {
        // The comparison is strict, so a delay of exactly 0 is still awake.
        return m_dormancyDelay < 0.0f;
    }

    /// <summary>
    /// Is this creature scannable?
    /// </summary>
    /// <returns>True if this creature is currently scannable by the player, false otherwise</returns>
    public bool IsAbleToScan()
    {
        return m_ableToScan;
    }
    
    /// <summary>
    /// Possibly toggles the creature's dormancy state.  Closeby sighted creatures cannot be made dormant
    /// </summary>
    /// <param name="wasVisibleLastFrame">Whether or not this creature is on camera in the PREVIOUS frame</param>
    /// <param name="distanceFromPlayer">How far this creature is from the player</param>
    /// <param name="aiBrain">The AI brain we should inform when we are no longer dormant</param>
    /// <param name="deltaSeconds">How much time has passed since last frame</param>
    public void EvaluateAndUpdate( bool wasVisibleLastFrame, float distanceFromPlayer, BrainComponentAI aiBrain, float deltaSeconds )
    {
        // Dude is a ghost. No need to worry about spending battery life on him since he isn't real
        if( WorldManager.s_PlayerBody.IsSkyBastard() )
        {
            // Held awake and scannable here. The early return also skips recording visibility, so
            // the wake check later compares against the value from before this period.
            m_dormancyDelay = kTimeBeforeDormancy;
            m_ableToScan = true;

            return;
        }

        // Minimum distance where the creature model may be seen at 3.0 meters, so we use either that or the sight distance, whichever is greater
        float effectiveVisibilityDistanceMeters = Mathf.Max( aiBrain.m_body.m_minVisibilityDistance, aiBrain.m_sightDistance );

        // Let's say that any creature that re-generates every ~4s in the user's literal face is shittily-generating, and what we mean by this is good enough...
        float falsePositiveIntersectionCorrectionDistance = kDormancyDistance + effectiveVisibilityDistanceMeters;
        bool isAlerted = aiBrain.IsInCombat();
               
        // Be wary: if he wasn't visible in the previous frame, it has to be because his slices generated inside the player as a step in the 
        // Scene Promotion algorithm.  Therefore, we remain unscannable until the next round of updates.
        m_ableToScan = wasVisibleLastFrame || isAlerted || distanceFromPlayer < falsePositiveIntersectionCorrectionDistance;

        if( m_ableToScan )
        {
            DelayDormancy();

            // Wake this fella up
            if( m_wasThisCreatureVisibleToPlayerLastFrame == false && wasVisibleLastFrame && isAlerted == false )
            {
                aiBrain.InduceThink();
            }
        }
        else
        {
            // With 0.2 s steps starting from 12, it takes 60 unscannable updates to reach 0 and
            // one more to go dormant.
            m_dormancyDelay -= deltaSeconds;
        }

        m_wasThisCreatureVisibleToPlayerLastFrame = wasVisibleLastFrame;
    }

    /// <summary>
    /// Resets the creature's dormancy timer
    /// </summary>
    public void DelayDormancy()
    {
        m_dormancyDelay = kTimeBeforeDormancy;
    }

    /// <summary>
    /// Returns a string containing useful debug info
    /// </summary>
    public string DoCreatureLODDebugInfo()
    {
        // The delay is shown with one decimal, next to the full delay.
        string debugString = "\tDormancyDelay: " + m_dormancyDelay.ToString( "0.0" ) + "/" + kTimeBeforeDormancy + "\n";
        debugString += "\tAbleToScan: " + m_ableToScan.ToString() + "\n";

        return debugString;
    }
    #endregion //API
}
