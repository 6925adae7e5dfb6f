/*
 * Keeps a list of listener delegates for each of five notification kinds: mindspace enter and
 * exit, post-load events, app pause, simulation pause and localization change. Callers register a
 * delegate for a kind and later fire that kind with a Trigger method, which calls every listener
 * registered at that moment, in registration order, and passes the Trigger argument through.
 * Register skips a delegate already in the list, so a listener is called once per trigger however
 * often it registers. As a plain class it does no Unity lifecycle work, and listeners stay
 * registered until they unregister.
 */
using UnityEngine;
using System.Collections.Generic;

public class TMCGenericEventsManager
{
	public delegate void LocalizationChangedDelegate();
	
	/// <summary>
	/// One list serves both directions: TriggerMindspaceEntered passes true and
	/// TriggerMindspaceExited passes false.
	/// </summary>
	public delegate void MindspaceNotificationDelegate(bool entering);
	
	/// <summary>
	/// The TMCPostLoadEvent given to TriggerPostLoadEvent reaches each listener unchanged; this
	/// class does not inspect it.
	/// </summary>
	public delegate void PostLoadEventsDelegate(TMCPostLoadEvent notedEvent);
	
	/// <summary>
	/// App pause and simulation pause keep separate lists, so a listener for one is not called for
	/// the other.
	/// </summary>
	public delegate void AppPauseNotificationDelegate(bool appExecutionPaused);
	
	public delegate void SimPauseNotificationDelegate(bool worldSimulationPaused);

	
	////////////////////////////////////////////////////////////
	// Register & Unregister Functions
	public void RegisterDelegateMindspaceNotification(MindspaceNotificationDelegate delegateToInsert)
	{
		// Contains compares delegates by equality, meaning the same method on the same target, so
		// registering the same handler twice leaves one entry.
		if(!m_mindspaceNotificationDelegates.Contains(delegateToInsert))
		{
			m_mindspaceNotificationDelegates.Add(delegateToInsert);
		}
	}
	////////////////////////////////////////////////////////////
	public void UnregisterDelegateMindspaceNotification(MindspaceNotificationDelegate delegateToRemove)
	{
		// Remove drops the single matching entry and does nothing if the delegate was never
		// registered or was already removed.
		m_mindspaceNotificationDelegates.Remove(delegateToRemove);
	}
	
	////////////////////////////////////////////////////////////
	public void RegisterDelegatePostLoadEvents(PostLoadEventsDelegate delegateToInsert)
	{
		if(!m_postLoadEventsDelegates.Contains(delegateToInsert))
		{
			m_postLoadEventsDelegates.Add(delegateToInsert);
		}
	}

	////////////////////////////////////////////////////////////
	public void UnregisterDelegatePostLoadEvents(PostLoadEventsDelegate delegateToRemove)
	{
		m_postLoadEventsDelegates.Remove(delegateToRemove);
	}
	
	////////////////////////////////////////////////////////////
	public void RegisterDelegateAppPauseNotification(AppPauseNotificationDelegate delegateToInsert)
	{
		if(!m_appPauseNotificationDelegates.Contains(delegateToInsert))
		{
			m_appPauseNotificationDelegates.Add(delegateToInsert);
		}
	}

	////////////////////////////////////////////////////////////
	public void UnregisterDelegateAppPauseNotification(AppPauseNotificationDelegate delegateToRemove)
	{
		m_appPauseNotificationDelegates.Remove(delegateToRemove);
	}
	
	////////////////////////////////////////////////////////////
	public void RegisterDelegateSimPauseNotification(SimPauseNotificationDelegate delegateToInsert)
	{
		if(!m_simPauseNotificationDelegates.Contains(delegateToInsert))
		{
			m_simPauseNotificationDelegates.Add(delegateToInsert);
		}
	}

	////////////////////////////////////////////////////////////
	public void UnregisterDelegateSimPauseNotification(SimPauseNotificationDelegate delegateToRemove)
	{
		m_simPauseNotificationDelegates.Remove(delegateToRemove);
	}
	
	////////////////////////////////////////////////////////////
	public void RegisterDelegateLocalizationChanged(LocalizationChangedDelegate delegateToInsert)
	{
		if(!m_localizationChangedDelegates.Contains(delegateToInsert))
		{
			m_localizationChangedDelegates.Add(delegateToInsert);
		}
	}

	////////////////////////////////////////////////////////////
	public void UnregisterDelegateLocalizationChanged(LocalizationChangedDelegate delegateToRemove)
	{
		m_localizationChangedDelegates.Remove(delegateToRemove);
	}
	
	////////////////////////////////////////////////////////////
	// Trigger Functions
	public void TriggerMindspaceEntered()
	{
		// The enumerator is a stored field, likely so no new one is created per call. It walks a
		// copy of the list, so a listener may register or unregister while this loop runs.
		m_mindspaceNotificationDelegatesIterator = new List< MindspaceNotificationDelegate >(m_mindspaceNotificationDelegates).GetEnumerator();
		// Because the loop walks a copy, a listener removed during this pass is still called in
		// it, and one added during the pass is first called on the next trigger.
		while(m_mindspaceNotificationDelegatesIterator.MoveNext())
		{
			// A listener that throws ends the loop, so the listeners after it are not called for
			// this trigger.
			m_mindspaceNotificationDelegatesIterator.Current(true);
		}
	}
	public void TriggerMindspaceExited()
	{
		// Same walk as TriggerMindspaceEntered over the same list, with false as the argument.
		m_mindspaceNotificationDelegatesIterator = new List< MindspaceNotificationDelegate >(m_mindspaceNotificationDelegates).GetEnumerator();
		while(m_mindspaceNotificationDelegatesIterator.MoveNext())
		{
			m_mindspaceNotificationDelegatesIterator.Current(false);
		}
	}
	public void TriggerPostLoadEvent(TMCPostLoadEvent notedEvent)
	{
		m_postLoadEventsDelegatesIterator = new List< PostLoadEventsDelegate >(m_postLoadEventsDelegates).GetEnumerator();
		while(m_postLoadEventsDelegatesIterator.MoveNext())
		{
			m_postLoadEventsDelegatesIterator.Current(notedEvent);
		}
	}
	/// <summary>
	/// The pause flag is forwarded as given; nothing here tracks the current pause state, so
	/// calling this twice with true notifies listeners twice.
	/// </summary>
	public void TriggerAppPauseNotification(bool appExecutionPaused)
	{
		m_appPauseNotificationDelegatesIterator = new List< AppPauseNotificationDelegate >(m_appPauseNotificationDelegates).GetEnumerator();
		while(m_appPauseNotificationDelegatesIterator.MoveNext())
		{
			m_appPauseNotificationDelegatesIterator.Current(appExecutionPaused);
		}
	}
	public void TriggerSimPauseNotification(bool worldSimulationPaused)
	{
		m_simPauseNotificationDelegatesIterator = new List< SimPauseNotificationDelegate >(m_simPauseNotificationDelegates).GetEnumerator();
		while(m_simPauseNotificationDelegatesIterator.MoveNext())
		{
			m_simPauseNotificationDelegatesIterator.Current(worldSimulationPaused);
		}
	}

	public void TriggerLocalizationChanged()
	{
		// Localization listeners get no data, only the call itself.
		m_localizationChangedDelegatesIterator = new List< LocalizationChangedDelegate >(m_localizationChangedDelegates).GetEnumerator();
		while(m_localizationChangedDelegatesIterator.MoveNext())
		{
			m_localizationChangedDelegatesIterator.Current();
		}
	}

	////////////////////////////////////////////////////////////
	////////////////////////////////////////////////////////////
	private List< MindspaceNotificationDelegate >.Enumerator	m_mindspaceNotificationDelegatesIterator 	= new List< MindspaceNotificationDelegate >.Enumerator();
	/// <summary>
	/// Each kind pairs a list with its own stored enumerator; the enumerator starts as a default
	/// value and only becomes usable once its Trigger method assigns it.
	/// </summary>
	private List< MindspaceNotificationDelegate > 				m_mindspaceNotificationDelegates 			= new List< MindspaceNotificationDelegate >();
	
	private List< PostLoadEventsDelegate >.Enumerator			m_postLoadEventsDelegatesIterator 			= new List< PostLoadEventsDelegate >.Enumerator();
	private List< PostLoadEventsDelegate > 						m_postLoadEventsDelegates 					= new List< PostLoadEventsDelegate >();
	
	private List< AppPauseNotificationDelegate >.Enumerator		m_appPauseNotificationDelegatesIterator 	= new List< AppPauseNotificationDelegate >.Enumerator();
	private List< AppPauseNotificationDelegate > 				m_appPauseNotificationDelegates 			= new List< AppPauseNotificationDelegate >();
	
	private List< SimPauseNotificationDelegate >.Enumerator		m_simPauseNotificationDelegatesIterator 	= new List< SimPauseNotificationDelegate >.Enumerator();
	private List< SimPauseNotificationDelegate > 				m_simPauseNotificationDelegates 			= new List< SimPauseNotificationDelegate >();
	
	private List< LocalizationChangedDelegate >.Enumerator		m_localizationChangedDelegatesIterator 		= new List< LocalizationChangedDelegate >.Enumerator();
	private List< LocalizationChangedDelegate > 				m_localizationChangedDelegates 				= new List<LocalizationChangedDelegate>();
}
