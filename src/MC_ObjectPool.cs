using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Diagnostics;

/// <summary>
/// A instantiation function generic to objects inheriting from components
/// </summary>
/// <typeparam name="T"></typeparam>
public interface IPool<T> where T : UnityEngine.Object {
	T Get();
	void Return(T objectToPool);
	void CopyTo(T[] array);
	int Count { get; }
}
/// <summary>
/// A pool for generic component types defaults to constructing GameObject instances (but this can be changed) 
/// when pool runs dry
/// </summary>
/// <typeparam name="T"></typeparam>
public class GenericPool<T> : UnityEngine.Object, IPool<T> where T : UnityEngine.Object {


	/// <summary>
	/// A HashSet, so returning the same object twice still keeps only one entry. Get removes an
	/// arbitrary member.
	/// </summary>
	protected HashSet<T> pool;
	protected T original;
	protected Func<T> Constructor;
	protected Action<T> Recycler;
	protected Action<T> Disabler;
	protected Action<T> Activator;

	/// <summary>
	/// constuctor takes the original object of type T to make copys from, and the initialSize, as well as
	/// methods for recycling, disabling and activating pooled objects
	/// </summary>
	/// <param name="original"></param>
	/// <param name="initialSize"></param>
	/// <param name="Recycler"></param>
	public GenericPool(T original, int initialSize, Action<T> Recycler, Action<T> Disabler, Action<T> Activator) {
		pool = new HashSet<T>();
		this.original = original;
		this.Recycler = Recycler;
		this.Disabler = Disabler;
		this.Activator = Activator;
		for (int i = 0; i < initialSize; i++) {

			pool.Add(MakeNew());
		}
	}

	public GenericPool(Func<T> Constructor, int initialSize  , Action<T> Recycler , Action<T> Disabler, Action<T> Activator) {
		pool = new HashSet<T>();
		this.Constructor = Constructor;
		this.Recycler = Recycler;
		this.Disabler = Disabler;
		this.Activator = Activator;
		
		for (int i = 0; i < initialSize; i++) {
			
			pool.Add(MakeNew());
		}
	}

	protected GenericPool() {
	}

	T IPool<T>.Get() {
		T result;
		// When the pool is empty, a new object is made on demand instead of failing. The result
		// may be null if there is no original and no constructor.
		if (Count == 0) {
						result = MakeNew();} 
			else 
			{
						result = pool.First();
						pool.Remove(result);
			}
		if (Activator != null)
						Activator(result);
		return result;

	}

	void IPool<T>.Return(T objectToPool) {
		// Null returns are ignored, so destroyed objects are not pooled.
		if (objectToPool == null)
						return;
		// The recycler runs before the disabler, so reset logic sees the object still active.
		if (Recycler != null)
						Recycler(objectToPool);
		if (Disabler != null)
						Disabler(objectToPool);

		pool.Add(objectToPool);
		
	}


	void IPool<T>.CopyTo(T[] array) {
		pool.CopyTo(array);
	}

	public int Count { get { return pool.Count; }}

	/// <summary>
	/// If you want another behavior for instantiating new objects when needed.
	/// </summary>
	/// <returns></returns>
	protected virtual T MakeNew() {
		T result;

		// The original takes precedence over the constructor. New objects start disabled so that
		// they stay idle until Get activates them.
		if(original != null){
				result = Instantiate(original) as T;
				if (Disabler != null)
					Disabler(result);
		}
			else if(Constructor != null) 
				{result = Constructor();
				if (Disabler != null)
					Disabler(result);
		}
			else {
				result = null;
				UnityEngine.Debug.Log("couldn't create object for pool because there was no original to copy and no constructor provided.");
		}

		return result;
	}
}

/// <summary>
/// A pool of game objects. Takes an initial size to create objects at startup
/// and an optional method of recycling (for trails, particles etc)
/// </summary>
public class GameObjectPool : GenericPool<GameObject> {
	
	/// <summary>
	/// Always disables on creation and on return, and activates on Get, by toggling the whole
	/// hierarchy and hiding idle objects from the hierarchy view.
	/// </summary>
	public GameObjectPool(GameObject original, int initialSize, Action<GameObject> Recycler = null) {
		UtilityMethods.Assert(null != original, "An expected prefab is missing from this GameObjectPool" , original);
		pool = new HashSet<GameObject>();
		this.original = original;
		this.Recycler = Recycler;
		this.Disabler = Disable;
		this.Activator = Activate;	

		for (int i = 0; i < initialSize; i++) {
			
			pool.Add(MakeNew());
		}

	}

	private void Disable(GameObject go){
		go.SetActiveRecursively(false);
		// Idle pooled objects are hidden from the hierarchy.
		go.hideFlags = HideFlags.HideInHierarchy;
	}

	private void Activate(GameObject go){
		go.hideFlags = HideFlags.None;
		go.SetActiveRecursively(true);
	}
}	


/// <summary>
/// A pool of game objects that have a component that they need. takes an optional Constructor if you want
/// anything more than AddComponent to happen when the component of type T needs to be created.
/// </summary>
public class ComponentPool<T> : GenericPool<T> where T : Component {

    protected GameObject attatchedObject;
	
    public ComponentPool(GameObject attatchedObject, int initialSize, Func<T> Constructor = null, Action<T> Recycler = null) {
		pool = new HashSet<T>();
        this.attatchedObject = attatchedObject;
		this.Constructor = Constructor;
		this.Recycler = Recycler;

		for (int i = 0; i < initialSize; i++) {
			
			pool.Add(MakeNew());
		}

	}

    protected ComponentPool() {
    }

    /// <summary>
    /// By default each new component is added to the same attached object. No disabler or activator
    /// is set here, so pooled components are not toggled.
    /// </summary>
    protected override T MakeNew() {
		T result;
		if(Constructor != null)
			result = Constructor();
		else
			result = attatchedObject.AddComponent<T>();

		return result;
	}
}
