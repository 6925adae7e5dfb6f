// Stand-in for the Unity engine: Coroutine, a stack of running IEnumerators stepped by EngineHost's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A coroutine keeps a stack of enumerators: Step runs the top one until it yields a wait,
    /// pushing any yielded IEnumerator and popping finished ones, and Ready tells the frame loop
    /// when that wait is over.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal string m_methodName;
        internal bool m_done;
        internal object m_wait;
        internal float m_resumeAt;
        internal int m_yieldFrame;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_owner = owner;
            m_routine = routine;
            m_methodName = methodName;
            m_stack.Push(routine);
        }

        // Whether the coroutine may resume now, after Update or (endOfFrame) at the end of the frame.
        internal bool Ready(bool endOfFrame)
        {
            if (m_wait is WaitForEndOfFrame || endOfFrame)
            {
                return m_wait is WaitForEndOfFrame && endOfFrame;
            }
            if (m_yieldFrame >= Time.frameCount)
            {
                return false;
            }
            return m_wait is WaitForSeconds ? Time.time >= m_resumeAt
                : m_wait is Coroutine c ? c.m_done
                : m_wait is AsyncOperation a ? a.isDone : true;
        }

        // Runs the routine (and the routines it yields) up to its next yield.
        internal void Step()
        {
            while (!m_done)
            {
                IEnumerator top = m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, m_owner);
                    m_done = true;
                    return;
                }
                if (!more)
                {
                    m_stack.Pop();
                    m_done = m_stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    m_stack.Push(nested);
                    continue;
                }
                m_wait = top.Current;
                m_yieldFrame = Time.frameCount;
                m_resumeAt = m_wait is WaitForSeconds w ? Time.time + w.m_seconds : 0f;
                return;
            }
        }
    }
}
