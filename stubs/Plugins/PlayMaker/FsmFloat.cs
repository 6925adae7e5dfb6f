// Stand-in for PlayMaker: FsmFloat, a named float variable.
using System;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public class FsmFloat : NamedVariable
    {
        public float Value;

        public static implicit operator FsmFloat(float value)
        {
            return new FsmFloat { Value = value };
        }
    }
}
