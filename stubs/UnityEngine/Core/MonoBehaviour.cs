// Stand-in for the Unity engine: MonoBehaviour with lifecycle state and coroutines (run by EngineHost's frame loop).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;
        internal bool m_live;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo m = EngineHost.FindMethod(GetType(), methodName);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value }), methodName);
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null || !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine, methodName);
            EngineHost.s_coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(string methodName)
        {
            EngineHost.s_coroutines.ForEach(co => { if (co.m_owner == this && co.m_methodName == methodName) co.m_done = true; });
        }

        public void StopCoroutine(IEnumerator routine)
        {
            EngineHost.s_coroutines.ForEach(co => { if (co.m_owner == this && co.m_routine == routine) co.m_done = true; });
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_owner == this)
            {
                routine.m_done = true;
            }
        }

        public void StopAllCoroutines()
        {
            EngineHost.s_coroutines.ForEach(co => { if (co.m_owner == this) co.m_done = true; });
        }

        /// <summary>
        /// The body is empty, so nothing is cancelled in this stub. In Unity, CancelInvoke stops
        /// every pending Invoke and InvokeRepeating call on this MonoBehaviour.
        /// </summary>
        public void CancelInvoke()
        {
        }
    }
}
