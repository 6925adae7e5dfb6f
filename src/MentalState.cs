/*
 * Base class for a brain's mental states. Each state keeps a map from stimulus type to filter and
 * a list of sub processes. The public lifecycle methods (initialize, enter, tick, think, exit) run
 * the subclass hook and then the same call on every sub process in registration order. Exit is the
 * exception: it stops the sub processes first and runs the subclass hook last.
 * InitializeMentalState must run before anything else, because m_owningBrainAI stays null until
 * then and the default rotation and destination queries dereference it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class MentalState : IFSMStateInterface
{
    protected BrainComponentAI m_owningBrainAI = null;
    /// <summary>
    /// Holds one filter per exact stimulus type; when a type is registered more than once, the
    /// first registration is kept.
    /// </summary>
    private Dictionary<Type, StimFilter> m_StimFilterMap = new Dictionary<System.Type, StimFilter>();

    // sub processes
    private List<MentalSubProcess> m_subProcesses = new List<MentalSubProcess>();
    /// <summary>
    /// A single enumerator field that every fan-out loop reuses; each loop starts from a fresh
    /// GetEnumerator.
    /// </summary>
    private List<MentalSubProcess>.Enumerator m_subProcessIterator;

    // Routine used to set up the mental state
    public void InitializeMentalState (BrainComponentAI owningAIBrain)
    {
        m_owningBrainAI = owningAIBrain;
        // The subclass hook runs first because that is where subclasses register their sub
        // processes, and they must be in the list before the loop below initializes them.
        InitializeMentalStateDerived();

        m_subProcessIterator = m_subProcesses.GetEnumerator();
        while (m_subProcessIterator.MoveNext())
        {
            m_subProcessIterator.Current.InitializeSubProcess(owningAIBrain);
        }
    }
    
    public abstract void InitializeMentalStateDerived();

    protected void RegisterSubProcess(MentalSubProcess subProcess)
    {
        m_subProcesses.Add(subProcess);
    }

    protected void RegisterStimDelegate(Type stimType, StimFilter stimFilter)
    {
       // A duplicate registration is silently ignored here, whereas Dictionary.Add would throw on
       // it.
       if (!m_StimFilterMap.ContainsKey(stimType))
       { 
           m_StimFilterMap.Add(stimType, stimFilter);
       }
    }

    public bool GetStimFilter(Type stimType, out StimFilter stimFilter)
    {
        // Matches on the exact Type, so a filter registered for a base stimulus class is not found
        // for its subclasses; on a miss it returns false and sets stimFilter to null.
        return m_StimFilterMap.TryGetValue(stimType, out stimFilter);
    }

    public FSMUniqueStateID GetUniqueStateID()
    {
        // The ID is the runtime type, so it matches requests built with typeof of the same class,
        // such as MentalStateCombat.Request.
        return (FSMUniqueStateID)this.GetType();
    }
    
    public virtual bool CanBeInterrupted(FSMStateRequest stateRequest)
    {
        // Refuses only a request for this same state; for example, a combat request while already
        // in MentalStateCombat returns false.
        return stateRequest.GetRequestID() != GetUniqueStateID();
    }

    public virtual bool CanEnterState(FSMStateRequest stateRequest)
    {
        return true;
    }

    public void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
    {
        // The subclass hook runs before the sub processes start, so they see the data the hook
        // sets, such as the combat target handed to the tracking sub process.
        OnEnterStateDerived(stateRequest, previousState);

        m_subProcessIterator = m_subProcesses.GetEnumerator();
        while (m_subProcessIterator.MoveNext())
        {
            m_subProcessIterator.Current.StartSubProcess();
        }
    }
    protected abstract void OnEnterStateDerived(FSMStateRequest stateRequest, IFSMStateInterface previousState);

    public void TickState(float fDeltaSeconds)
    {
        TickMentalStateDerived(fDeltaSeconds);

        m_subProcessIterator = m_subProcesses.GetEnumerator();
        while (m_subProcessIterator.MoveNext())
        {
            m_subProcessIterator.Current.TickSubProcess(fDeltaSeconds);
        }
    }
    public abstract void TickMentalStateDerived(float fDeltaSeconds);

    public void OnExitState(FSMStateRequest pendingStateRequest)
    {
        // Sub processes are stopped before the subclass exit hook, the reverse of the enter order.
        m_subProcessIterator = m_subProcesses.GetEnumerator();
        while (m_subProcessIterator.MoveNext())
        {
            m_subProcessIterator.Current.StopSubProcess();
        }
        OnExitStateDerived(pendingStateRequest);
    }
    protected abstract void OnExitStateDerived(FSMStateRequest pendingStateRequest);


    public virtual bool IsStateFinished()
    {
        // The base state never reports itself finished.
        return false;
    }


    public virtual string GetMentalStateDebugInfo()
    {
        return "\n";
    }

    protected virtual void ThinkMentalStateDerived(float secondsSinceLastThought)
    {}

    public void ThinkMentalState(float secondsSinceLastThought)
    {
        ThinkMentalStateDerived(secondsSinceLastThought);

        m_subProcessIterator = m_subProcesses.GetEnumerator();
        while (m_subProcessIterator.MoveNext())
        {
            m_subProcessIterator.Current.ThinkSubProcess(secondsSinceLastThought);
        }
    }

    public virtual Quaternion GetMentalStateRotationFocus()
    {
        // By default the state faces the way the brain's movement intention points.
        Quaternion focusRotation = m_owningBrainAI.GetRotationFromMovementIntention();

        // In derived classes, you may want to figure out a rotation based on the
        //  specific behavior of that state, then call base.GetMentalStateRotationFocus() if you do
        //  not want to declare your own rotation this frame.

        return focusRotation;
    }

    public virtual Vector3 GetMentalStateDestination()
    {
        Vector3 destination;

        GameObject currentTarget = m_owningBrainAI.GetMentalTarget();
        // With no mental target the destination is the brain's home location and its home rotation
        // is discarded; otherwise it is the target's position.
        if (null == currentTarget)
        {
            Quaternion ignoredQuat;
            m_owningBrainAI.GetHomeLocationAndRotation(out destination, out ignoredQuat);
        }
        else
        {
            destination = currentTarget.transform.position;
        }

        // In derived classes, you may want to figure out a grid position based on the
        //  specific behavior of that state, then call base.GetMentalStateDestination() if you do
        //  not want to declare your own grid position this frame.

        return destination;
    }

    public virtual MovementSpeed GetMentalStateMovementSpeed()
    {
        // Run is the default speed for any state that does not override this method.
        return MovementSpeed.Run;
    }
}
