// Stand-in for PlayMaker: FsmBool, a named bool variable.
using System;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public class FsmBool : NamedVariable
    {
        public bool Value;
    }
}
