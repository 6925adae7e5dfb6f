/*
 * Holds audio cues and bark timing ranges as serialized MonoBehaviour fields for Inspector setup;
 * every cue defaults to null and the code here only stores them.
 */
using UnityEngine;

[System.Serializable]
public class TMCConfigAudio : MonoBehaviour
{
	public SECTR_AudioCue 				m_railgunAcquireLoopCue					= null;
	public SECTR_AudioCue 				m_railgunFireCue						= null;
	/// <summary>
	/// Looping effects come as start, loop and stop cue sets (field disruptor, fire spurt, mind
	/// swap), while group think, parasite, flight and hover have only a loop cue.
	/// </summary>
	public SECTR_AudioCue 				m_fieldDisruptorStartCue				= null;
	public SECTR_AudioCue 				m_fieldDisruptorLoopCue					= null;
	public SECTR_AudioCue 				m_fieldDisruptorStopCue					= null;
	public SECTR_AudioCue 				m_fireSpurtStartCue						= null;
	public SECTR_AudioCue 				m_fireSpurtLoopCue						= null;
	public SECTR_AudioCue 				m_fireSpurtStopCue						= null;
	public SECTR_AudioCue 				m_mindSwapStartCue						= null;
	public SECTR_AudioCue 				m_mindSwapLoopCue						= null;
	public SECTR_AudioCue 				m_mindSwapStopCue						= null;
	public SECTR_AudioCue 				m_groupThinkLoopCue						= null;
	public SECTR_AudioCue 				m_parasiteLoopCue						= null;
	public SECTR_AudioCue 				m_repulsorFireCue						= null;
	public SECTR_AudioCue 				m_flightLoopCue							= null;
	public SECTR_AudioCue 				m_hoverLoopCue							= null;
	/// <summary>
	/// Waypoints and traps each get an equip cue and a place cue; traps also have one loop for the
	/// trap itself and another for a trapped body.
	/// </summary>
	public SECTR_AudioCue 				m_equipWaypointCue						= null;
	public SECTR_AudioCue 				m_placeWaypointCue						= null;
	public SECTR_AudioCue 				m_equipTrapCue							= null;
	public SECTR_AudioCue 				m_placeTrapCue							= null;
	public SECTR_AudioCue 				m_trapLoopCue							= null;
	public SECTR_AudioCue 				m_trappedBodyLoopCue					= null;
	public SECTR_AudioCue 				m_drainCue								= null;
	public SECTR_AudioCue 				m_frobSpaceDoorCue						= null;
	public SECTR_AudioCue 				m_pickupCue								= null;
	public SECTR_AudioCue 				m_throwCue								= null;
	[Tooltip("Played inside typical mindspace")]
	public SECTR_AudioCue 				m_mindspaceNormalLoop					= null;
	[Tooltip("Played inside the mindspace of a tampered body")]
	public SECTR_AudioCue 				m_mindspaceGlitchLoop					= null;	
	
	/// <summary>
	/// All four bark ranges share the same 3 to 8 second default, so the relaxed, waypoint, combat
	/// and search states only differ once they are tuned in the Inspector.
	/// </summary>
	[Tooltip("Random range of seconds that barks happen when the creature is relaxed")]
	public RangedFloat					m_barkIntervalsPatrolFollow				= new RangedFloat(3, 8);
	[Tooltip("Random range of seconds that barks happen when the creature is following orders")]
	public RangedFloat					m_barkIntervalsWaypoints				= new RangedFloat(3, 8);
	[Tooltip("Random range of seconds that barks happen when the creature is aggressive")]
	public RangedFloat					m_barkIntervalsCombat					= new RangedFloat(3, 8);
	[Tooltip("Random range of seconds that barks happen when the creature is searching for an enemy")]
	public RangedFloat					m_barkIntervalsSearch					= new RangedFloat(3, 8);
}
