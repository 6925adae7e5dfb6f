// Stand-in for PlayMaker: FsmEvent, an event matched to transitions by its name.
using System;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public class FsmEvent
    {
        public string Name;

        public FsmEvent(string name)
        {
            Name = name;
        }
    }
}
