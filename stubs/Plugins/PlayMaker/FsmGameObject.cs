// Stand-in for PlayMaker: FsmGameObject, a named GameObject variable.
using System;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public class FsmGameObject : NamedVariable
    {
        public GameObject Value;
    }
}
