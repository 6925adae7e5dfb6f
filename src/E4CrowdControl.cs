/*
 * Keeps a registry of crowd members and free-standing lasers and passes each cue call (lasers on,
 * leave, laughter, applause) to every one of them. Members add themselves from their own Start
 * methods, so a cue sent before a member has started does not reach it.
 */
using UnityEngine;
using System.Collections.Generic;

public class E4CrowdControl : MonoBehaviour {
	private List<E4CrowdScript> m_crowdMembers = new List<E4CrowdScript>(64);
	private List<E4LasersScript> m_laserMembers = new List<E4LasersScript>(64);

	/// <summary>
	/// These are reused by every broadcast; each method takes a fresh enumerator, so the fields
	/// carry no state between calls.
	/// </summary>
	private List<E4CrowdScript>.Enumerator m_crowdIterator;
	private List<E4LasersScript>.Enumerator m_laserIterator;

	public void RegisterCrowdMember(E4CrowdScript member)
	{
		// Contains is a linear scan; it stops a member that registers twice from receiving each
		// cue twice.
		if(!m_crowdMembers.Contains(member))
			m_crowdMembers.Add(member);
	}

	public void RegisterLaserMember(E4LasersScript member)
	{
		if(!m_laserMembers.Contains(member))
			m_laserMembers.Add(member);
	}

	public void LasersOn()
	{
		m_crowdIterator = m_crowdMembers.GetEnumerator();
		while(m_crowdIterator.MoveNext())
		{
			E4CrowdScript member = m_crowdIterator.Current;
			// Only members holding a laser react, and each stands up after its own random delay.
			member.PointLaser();
		}

		m_laserIterator = m_laserMembers.GetEnumerator();
		while(m_laserIterator.MoveNext())
		{
			E4LasersScript member = m_laserIterator.Current;
			// Each registered laser starts its own warm-up delay instead of lighting at once.
			member.TurnOnLaser();
		}
		return;
	}

	public void Leave()
	{
		m_crowdIterator = m_crowdMembers.GetEnumerator();
		while(m_crowdIterator.MoveNext())
		{
			E4CrowdScript member = m_crowdIterator.Current;
			member.Leave();
		}
		m_laserIterator = m_laserMembers.GetEnumerator();
		while(m_laserIterator.MoveNext())
		{
			E4LasersScript member = m_laserIterator.Current;
			// Registered lasers start a long cooldown before going dark, so their beams can
			// outlast the crowd's exit.
			member.TurnOffLaser();
		}
	}

	public void HugeLaugh()
	{
		m_crowdIterator = m_crowdMembers.GetEnumerator();
		while(m_crowdIterator.MoveNext())
		{
			E4CrowdScript member = m_crowdIterator.Current;
			member.HugeLaugh();
		}
	}

	public void Applause()
	{
		m_crowdIterator = m_crowdMembers.GetEnumerator();
		while(m_crowdIterator.MoveNext())
		{
			E4CrowdScript member = m_crowdIterator.Current;
			member.Applause();
		}
	}

	public void StopApplause()
	{
		m_crowdIterator = m_crowdMembers.GetEnumerator();
		while(m_crowdIterator.MoveNext())
		{
			E4CrowdScript member = m_crowdIterator.Current;
			member.StopApplause();
		}
	}

	public void StopLaughing()
	{
		m_crowdIterator = m_crowdMembers.GetEnumerator();
		while(m_crowdIterator.MoveNext())
		{
			E4CrowdScript member = m_crowdIterator.Current;
			member.StopLaughing();
		}
	}
}
