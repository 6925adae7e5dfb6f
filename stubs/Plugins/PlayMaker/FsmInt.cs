// Stand-in for PlayMaker: FsmInt, a named int variable.
using System;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public class FsmInt : NamedVariable
    {
        public int Value;
    }
}
