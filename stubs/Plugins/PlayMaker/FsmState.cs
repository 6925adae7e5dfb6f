// Stand-in for PlayMaker: FsmState, a named state holding its actions and outgoing transitions.
using System;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public class FsmState
    {
        public string Name;
        public FsmStateAction[] Actions = new FsmStateAction[0];
        public FsmTransition[] Transitions = new FsmTransition[0];

        [NonSerialized] private Fsm m_fsm;
        [NonSerialized] private bool m_isInitialized;

        public FsmState(Fsm fsm)
        {
            m_fsm = fsm;
        }

        public Fsm Fsm
        {
            get { return m_fsm; }
            internal set { m_fsm = value; }
        }

        public bool IsInitialized
        {
            get { return m_isInitialized; }
            internal set { m_isInitialized = value; }
        }
    }
}
