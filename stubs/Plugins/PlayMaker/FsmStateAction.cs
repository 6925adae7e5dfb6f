// Stand-in for PlayMaker: FsmStateAction, the base of the actions a state runs (OnEnter, OnUpdate, OnExit, Finish).
using System;
using System.Reflection;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public abstract class FsmStateAction
    {
        [NonSerialized] private Fsm m_fsm;
        private bool m_enabled = true;
        private bool m_finished;

        public Fsm Fsm
        {
            get { return m_fsm; }
            internal set { m_fsm = value; }
        }

        public GameObject Owner
        {
            get { return m_fsm != null ? m_fsm.GameObject : null; }
        }

        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public bool Finished
        {
            get { return m_finished; }
            set { m_finished = value; }
        }

        // The editor's reset to defaults; the fsm never calls it.
        public virtual void Reset()
        {
        }

        public virtual void OnEnter()
        {
        }

        public virtual void OnUpdate()
        {
        }

        public virtual void OnExit()
        {
        }

        public void Finish()
        {
            m_finished = true;
        }

        // A copy for an instantiated fsm, with its own copies of the variables in its fields.
        internal FsmStateAction Copy()
        {
            FsmStateAction copy = (FsmStateAction)MemberwiseClone();
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                NamedVariable variable = field.GetValue(this) as NamedVariable;
                if (variable != null)
                {
                    field.SetValue(copy, variable.Copy());
                }
            }
            return copy;
        }
    }
}
