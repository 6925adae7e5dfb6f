/*
 * Runs an NPC's mental states as a deferred state machine whose initial request is for
 * MentalStatePatrol. InitAndStartBrainFSM is called with the owning brain and the list of states:
 * each state is initialized first, then the list goes to InitFSM and BeginFSM. After that,
 * ThinkBrainFSM passes each think interval to the current MentalState, and GetBrainFSMDebugInfo
 * describes that state.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIBrainFSM : DeferredFSM
{
    public AIBrainFSM()
        : base(new FSMStateRequest((FSMUniqueStateID)typeof(MentalStatePatrol)))
    {}

    public void InitAndStartBrainFSM(BrainComponentAI owningAIBrain, List<IFSMStateInterface> mentalStateVector)
    {
        // Every element must be a MentalState, because the foreach cast throws on any other
        // IFSMStateInterface.
        foreach (MentalState mentalState in mentalStateVector)
        {
            mentalState.InitializeMentalState(owningAIBrain);
        }

        InitFSM(mentalStateVector);
        BeginFSM(); 
    }


    public MentalState GetCurrentMentalState()
    {
        // Returns null when no state is current or the current state is not a MentalState, and the
        // callers below then do nothing.
        return m_pCurrentState as MentalState;
    }


    protected override bool IsStateChangeAllowed(FSMStateRequest incomingStateRequest)
    {
        // Accepts every incoming request, whatever it contains.
        bool changeAllowed = true;
        return changeAllowed;
    }

    public string GetBrainFSMDebugInfo()
    {
        string debugInfo = string.Empty;

        MentalState mentalState = GetCurrentMentalState();
        if (mentalState != null)
        {
            debugInfo += "--- MENTAL STATE " + mentalState.GetType().Name + " ---" + "\n";
            if (DebugConsoleScript.s_debugMentalStates)
            {
                debugInfo += "\tMovementSpeed: " + mentalState.GetMentalStateMovementSpeed() + "\n";
                debugInfo += mentalState.GetMentalStateDebugInfo();
            }
        }

        return debugInfo;
    }

    public void ThinkBrainFSM(float secondsSinceLastThought)
    {
        MentalState mentalState = GetCurrentMentalState();
        if (mentalState != null)
        {
            mentalState.ThinkMentalState(secondsSinceLastThought);
        }
    }
}
