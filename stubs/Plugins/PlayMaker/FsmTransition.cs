// Stand-in for PlayMaker: FsmTransition, an event leading to the state named ToState.
using System;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public class FsmTransition
    {
        public FsmEvent FsmEvent;
        public string ToState;
    }
}
