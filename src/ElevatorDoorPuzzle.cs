/*
 * Opens an elevator door once both linked scanner pads report active. ActivatePad records one
 * pad's state and then checks the pair. Opening marks both pads solved, slides the door along
 * m_openDirection over m_openTime, turns the light green and plays a success narrative action.
 * Only the opened flag is saved, and after a load the door and light are snapped to the open
 * state.
 */
using UnityEngine;
using System.Collections;

public class ElevatorDoorPuzzle : MonoBehaviour, SaveLoadComponentInterface
{
    bool m_PadOneActive = false;
    bool m_PadTwoActive = false;
    public Scanner m_padOne;
    public Scanner m_padTwo;
    private bool m_open = false;
    public Transform m_ElevatorDoor;
    public float m_openTime;
    public Vector3 m_openDirection;
    public GameObject m_openFX;
    private Vector3 m_openPosition;
    private Vector3 m_originalPosition;
    public Light m_ElevatorLight;
    public TMCNarrativeThread m_successThread;
    public TMCNarrativeAction m_successAction;

    void Start()
    {
        m_originalPosition = m_ElevatorDoor.position;
        // Computed here, so PostLoadComponent relies on Start having run for the open position to
        // be set.
        m_openPosition = m_ElevatorDoor.position + m_openDirection;
    }

    public void ActivatePad( bool active, Scanner pad )
    {
        // A pad that matches neither field changes nothing but still triggers the check.
        if ( pad == m_padOne )
            m_PadOneActive = active;
        else if ( pad == m_padTwo )
            m_PadTwoActive = active;

        CheckPuzzleStatus();
    }

    void CheckPuzzleStatus()
    {
        if ( m_PadOneActive && m_PadTwoActive )
            OpenDoor();
    }

    void OpenDoor()
    {
        m_padOne.m_puzzleSolved = true;
        m_padTwo.m_puzzleSolved = true;
        // The coroutine is started by name, so the method must keep the name DoorOpen.
        StartCoroutine( "DoorOpen" );
        m_ElevatorLight.color = Color.green;
        m_open = true;

        TMCNarrativeThreadManager threadManager = GlobalManagers.GetInstance().m_narrativeThreadManager;
        threadManager.PlayNarrativeAction( m_successThread, m_successAction, null, null, null );
    }

    IEnumerator DoorOpen()
    {
        float timer = m_openTime;
        GameObject doorFX = FXManager.PlayEffect( gameObject, m_openFX );
        while ( timer > 0 )
        {
            // The fraction runs from 1 down to 0, so the door moves from closed to open; with
            // m_openTime 2, it is halfway after 1 s. A non-positive m_openTime skips the loop and
            // the door snaps open.
            m_ElevatorDoor.position = Vector3.Lerp( m_openPosition, m_originalPosition, timer / m_openTime );
            // Scaled time is used, so the slide stops while the time scale is zero.
            timer -= UtilityMethods.GetSafeDeltaScaledTime();
            yield return null;
        }
        // Snaps to the exact end point, because the last lerp step can stop just short of it.
        m_ElevatorDoor.position = m_openPosition;
        FXManager.StopEffect( doorFX );
    }

    #region Save and Load

    public bool ShouldSaveLoadTheTransform()
    {
        return (false);
    }

    public string CreateSaveTag(string savedInstanceID, string propertyName)
    {
        // Instance ID plus class name keeps this tag apart from the tags of other components saved
        // for the same object.
        string s = savedInstanceID + ".ElevatorDoorPuzzle." + propertyName;

        return (s);
    }

    public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
    {
        activeWriter.Write( m_open, CreateSaveTag( savedInstanceID, "m_open" ) );
    }

    public void PreLoadComponent()
    {
    }

    public void LoadComponent(ES2Reader activeReader, string savedInstanceID)
    {
        m_open = activeReader.Read<bool>( CreateSaveTag( savedInstanceID, "m_open" ) );
    }

    public void PostLoadComponent()
    {
        if ( m_open )
        {
            m_ElevatorDoor.position = m_openPosition;
            m_ElevatorLight.color = Color.green;
        }

        return;
    }
    #endregion
}
