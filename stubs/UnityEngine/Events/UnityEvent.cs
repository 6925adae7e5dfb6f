// Stand-in for the Unity engine: UnityEvent, a real list of listeners called by Invoke.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Holds runtime listeners only; Unity's UnityEvent also calls the persistent listeners set in
    /// the Inspector.
    /// </summary>
    public class UnityEvent
    {
        private readonly List<UnityAction> m_calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            m_calls.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in m_calls.ToArray())
            {
                call();
            }
        }
    }

    public abstract class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            m_calls.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_calls.ToArray())
            {
                call(arg0);
            }
        }
    }
}
