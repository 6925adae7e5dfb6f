// Stand-in for PlayMaker: FsmVariables, an fsm's (or the global) named bool, int and float variables.
using System;
using System.Linq;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public class FsmVariables
    {
        private static readonly FsmVariables s_globalVariables = new FsmVariables();

        /// <summary>
        /// Holds only bool, int and float variables; PlayMaker also has string, GameObject and
        /// more.
        /// </summary>
        public FsmBool[] BoolVariables = new FsmBool[0];
        public FsmInt[] IntVariables = new FsmInt[0];
        public FsmFloat[] FloatVariables = new FsmFloat[0];

        public static FsmVariables GlobalVariables
        {
            get { return s_globalVariables; }
        }

        internal NamedVariable Find(string name, Type type)
        {
            return BoolVariables.Concat<NamedVariable>(IntVariables).Concat(FloatVariables).FirstOrDefault(v => v.Name == name && type.IsInstanceOfType(v));
        }
    }
}
