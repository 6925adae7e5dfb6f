// Stand-in for PlayMaker: Fsm, a state machine of named states whose actions run on enter, update and exit.
using System;
using System.Reflection;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public class Fsm
    {
        private const int kMaxLoopCount = 1000;

        public string StartState;
        public FsmState[] States = new FsmState[0];
        public FsmTransition[] GlobalTransitions = new FsmTransition[0];
        public FsmVariables Variables = new FsmVariables();

        [NonSerialized] private Fsm m_self;
        [NonSerialized] private MonoBehaviour m_owner;
        [NonSerialized] private FsmState m_activeState;
        [NonSerialized] private bool m_initialized;
        [NonSerialized] private bool m_finishedSent;
        [NonSerialized] private int m_loopFrame = -1;
        [NonSerialized] private int m_loopCount;

        public Fsm()
        {
            m_self = this;
        }

        // A new owner (a copy made by Instantiate) starts the fsm afresh, as PlayMaker does.
        public MonoBehaviour Owner
        {
            get { return m_owner; }
            set
            {
                if (!ReferenceEquals(m_owner, value))
                {
                    m_owner = value;
                    m_initialized = false;
                    m_activeState = null;
                    CopyActions();
                }
            }
        }

        public GameObject GameObject
        {
            get { return m_owner != null ? m_owner.gameObject : null; }
        }

        public bool Initialized
        {
            get { return m_initialized; }
        }

        public FsmState ActiveState
        {
            get { return m_activeState; }
        }

        public string ActiveStateName
        {
            get { return m_activeState != null ? m_activeState.Name : ""; }
        }

        public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
        {
            if (ownerDefault == null)
            {
                return null;
            }
            return ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner ? GameObject : ownerDefault.GameObject.Value;
        }

        public void Event(string fsmEventName)
        {
            Event(new FsmEvent(fsmEventName));
        }

        // Follows the global transition for the event, else the active state's one.
        public void Event(FsmEvent fsmEvent)
        {
            Init();
            if (fsmEvent == null)
            {
                return;
            }
            FsmTransition transition = FindTransition(GlobalTransitions, fsmEvent);
            if (transition == null && m_activeState != null)
            {
                transition = FindTransition(m_activeState.Transitions, fsmEvent);
            }
            if (transition != null)
            {
                SwitchState(transition.ToState);
            }
        }

        // Binds states and actions to this fsm (once), when it starts or gets its first event. As in
        // PlayMaker, an action's variable field whose Name names a variable of this fsm (or a global
        // one) of its type is pointed at that variable.
        internal void Init()
        {
            if (m_initialized)
            {
                return;
            }
            m_initialized = true;
            foreach (FsmState state in States)
            {
                state.Fsm = this;
                state.IsInitialized = true;
                foreach (FsmStateAction action in state.Actions)
                {
                    action.Fsm = this;
                    foreach (FieldInfo field in action.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        NamedVariable variable = field.GetValue(action) as NamedVariable;
                        if (variable != null && !string.IsNullOrEmpty(variable.Name))
                        {
                            field.SetValue(action, Variables.Find(variable.Name, field.FieldType) ?? FsmVariables.GlobalVariables.Find(variable.Name, field.FieldType) ?? variable);
                        }
                    }
                }
            }
        }

        // Enters the start state (by default the first), unless an event has already put the fsm in a state.
        internal void Start()
        {
            Init();
            if (m_activeState == null && States.Length > 0)
            {
                SwitchState(StartState ?? States[0].Name);
            }
        }

        internal void Update()
        {
            FsmState state = m_activeState;
            if (state == null)
            {
                return;
            }
            foreach (FsmStateAction action in state.Actions)
            {
                if (action.Enabled && !action.Finished)
                {
                    action.OnUpdate();
                }
                if (m_activeState != state)
                {
                    return;
                }
            }
            CheckFinished(state);
        }

        // In a copy made by Instantiate (m_self still names the original), each state gets copies of
        // the original's actions: the engine copies no actions, as PlayMaker serialises them itself.
        private void CopyActions()
        {
            for (int i = 0; m_self != this && i < States.Length && i < m_self.States.Length; i++)
            {
                States[i].Actions = Array.ConvertAll(m_self.States[i].Actions, action => action.Copy());
            }
            m_self = this;
        }

        private void SwitchState(string stateName)
        {
            FsmState next = Array.Find(States, s => s.Name == stateName);
            if (next == null)
            {
                Debug.LogError("Fsm on " + GameObject + ": no state named " + stateName);
                return;
            }
            if (m_loopFrame != Time.frameCount)
            {
                m_loopFrame = Time.frameCount;
                m_loopCount = 0;
            }
            if (++m_loopCount > kMaxLoopCount)
            {
                Debug.LogError("Fsm on " + GameObject + ": loop count exceeded maximum: " + kMaxLoopCount);
                return;
            }
            FsmState previous = m_activeState;
            if (previous != null)
            {
                foreach (FsmStateAction action in previous.Actions)
                {
                    if (action.Enabled)
                    {
                        action.OnExit();
                    }
                }
            }
            m_activeState = next;
            m_finishedSent = false;
            foreach (FsmStateAction action in next.Actions)
            {
                action.Finished = false;
            }
            foreach (FsmStateAction action in next.Actions)
            {
                if (action.Enabled)
                {
                    action.OnEnter();
                }
                if (m_activeState != next)
                {
                    return;
                }
            }
            CheckFinished(next);
        }

        // When every enabled action of the active state has finished, FINISHED is sent once.
        private void CheckFinished(FsmState state)
        {
            if (m_activeState != state || m_finishedSent)
            {
                return;
            }
            foreach (FsmStateAction action in state.Actions)
            {
                if (action.Enabled && !action.Finished)
                {
                    return;
                }
            }
            m_finishedSent = true;
            Event("FINISHED");
        }

        private static FsmTransition FindTransition(FsmTransition[] transitions, FsmEvent fsmEvent)
        {
            return Array.Find(transitions, t => t.FsmEvent != null && t.FsmEvent.Name == fsmEvent.Name);
        }
    }
}
