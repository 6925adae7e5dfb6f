/*
 * Pools MonoBehaviour components of one type, keeping idle instances disabled rather than
 * destroyed. The constructor pre-fills a set with disabled instances and gives the base pool
 * callbacks that switch enabled on for use and off for return.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MonoBehaviourPool<T> : ComponentPool<T> where T : MonoBehaviour
{
    public	MonoBehaviourPool(GameObject attatchedObject,
								   int initialSize,
								   Func<T> Constructor = null,
								   Action<T> Recycler = null) : base()
	{
		pool = new HashSet<T>();
		this.attatchedObject = attatchedObject;
		this.Constructor = Constructor;
		this.Recycler = Recycler;
		Disabler = Disable;
		Activator = Activate;
        for(int i = 0; i < initialSize; ++i)
        {
            T nextInstance = MakeNew();
			nextInstance.enabled = false;
			pool.Add(nextInstance);
        }
	}

	private void Activate(T behaviour)
	{
		behaviour.enabled = true;
	}

	private void Disable(T behaviour)
	{
		// Invoke calls and coroutines keep running on a disabled behaviour, so they are stopped
		// here to keep an idle instance from doing work.
		behaviour.CancelInvoke();
		behaviour.StopAllCoroutines();
		behaviour.enabled = false;
	}
}
