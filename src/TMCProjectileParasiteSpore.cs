using UnityEngine;
using System;

public class TMCProjectileParasiteSpore : TMCProjectile
{
	[SerializeField] private float m_startingSpeed;
	[SerializeField] private float m_acceleration = 3f;

	[NonSerialized] private float m_currentSpeed;
	[NonSerialized] private BodyComponentNPC m_sourceBody;
	[NonSerialized] private BodyComponentNPC m_targetBody;

	[NonSerialized] private Transform m_targetBodyParasiteSocket;
	[NonSerialized] private bool m_isProjectileActive;

	/// <summary>
	/// Takes a spore from the pool and sends it from the source toward the target. Nothing happens
	/// if there is no target.
	/// </summary>
	public static void SpawnParasiteSpore(BodyComponentNPC sourceBody, BodyComponentNPC targetBody)
	{
		if( null == targetBody )
		{
			return;
		}

		WorldManager worldManager = GlobalManagers.GetInstance().m_WorldManager;
		// The pooled object must carry a TMCProjectileParasiteSpore.
		GameObject projectile = worldManager.m_parasiteProjectilePool.Get();
		TMCProjectileParasiteSpore projectileLogic = projectile.GetComponent<TMCProjectileParasiteSpore>();

		projectileLogic.OnParasiteSporeSpawn(sourceBody, targetBody);
		worldManager.RegisterProjectile(projectileLogic);
	}

	private void OnParasiteSporeSpawn(BodyComponentNPC sourceBody, BodyComponentNPC targetBody)
	{
		transform.position = sourceBody.GetFillDrainFocalPoint();
		transform.rotation = sourceBody.transform.rotation;
		m_sourceBody = sourceBody;
		m_targetBody = targetBody;
		m_targetBodyParasiteSocket = targetBody.m_bodySockets.m_parasiteAttachmentPoint;
		// Any body lacking a parasite socket must still have m_BodyCenter.
		if(null == m_targetBodyParasiteSocket)// if none is available, default to BodyCenter as the attachment point.
			m_targetBodyParasiteSocket = targetBody.m_BodyCenter;

		m_currentSpeed = m_startingSpeed;
		m_isProjectileActive = true;
	}

	public override bool IsProjectileActive()
	{
		return m_isProjectileActive;
	}

	public override void UpdateProjectile(float deltaSeconds)
	{
		// Unity's overloaded null test is used, so a destroyed socket counts as missing, and the
		// spore stops without hitting.
		if(false == m_targetBodyParasiteSocket)// if the target body (and its socket object) is gone while the projectile is travelling, consider it inactive
		{
			m_isProjectileActive = false;
			return;
		}

		Vector3 currentPos = transform.position;
		Vector3 targetPos = m_targetBodyParasiteSocket.position;
		Vector3 dirToTarget = targetPos - currentPos;

		transform.rotation = Quaternion.LookRotation(dirToTarget);

		// Speed grows every step. For example, a start speed of 2, acceleration of 3 and a step of
		// 0.5 s give speed 3.5 and travel of 1.75.
		m_currentSpeed += deltaSeconds * m_acceleration;
		float travelDistance = m_currentSpeed * deltaSeconds;
		// Snaps onto the target when this step would overshoot, so the spore never passes through
		// it.
		if(dirToTarget.magnitude < travelDistance)
		{
			transform.position = targetPos;
			OnProjectileImpact();
		}
		else
		{
			dirToTarget.Normalize();
			transform.position += dirToTarget * travelDistance;
		}
	}

	private void OnProjectileImpact()
	{
		m_targetBody.TakeDamage(0, m_sourceBody, DamageType.Spore, Vector3.zero, 0);
		m_isProjectileActive = false;
	}

	public override void OnProjectileDespawn()
	{
		// Clears the attached-parasite pose whether or not the spore hit.
		m_targetBody.SetParasiteUponSaveLoad(false);//in case the target body is dead while the projectile is in air

		WorldManager worldManager = GlobalManagers.GetInstance().m_WorldManager;
		worldManager.m_parasiteProjectilePool.Return(gameObject);
	}

	//save load
	public override string CreateSaveTag(string savedInstanceID, string propertyName)
	{
		string uniqueTag = savedInstanceID + ".TMCProjectileParasiteSpore." + propertyName;
		return uniqueTag;
	}
	public override void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
	{
		activeWriter.Write(transform, CreateSaveTag(savedInstanceID, "transform"));
		activeWriter.Write(m_currentSpeed, CreateSaveTag(savedInstanceID, "m_currentSpeed"));
		
		//write out owner info if we can....
		SaveLoadManager saveManager = GlobalManagers.GetInstance().m_SaveLoadManager;
		string sourceBodyID = saveManager.GetIDFromGameObject(m_sourceBody.gameObject);
		activeWriter.Write(sourceBodyID, CreateSaveTag(savedInstanceID, "sourceBodyID"));
		string targetBodyID = saveManager.GetIDFromGameObject(m_targetBody.gameObject);
		activeWriter.Write(targetBodyID, CreateSaveTag(savedInstanceID, "targetBodyID"));

		//if the target body is no longer around, we set its state so its anim can move to idle with the parasite attached for the entire anim.
		if(targetBodyID.Length == 0)
		{
			// An empty ID means the target could not be identified for saving. It is flagged so
			// that it shows the parasite attached.
			m_targetBody.SetParasiteUponSaveLoad(true);
		}
	}
	public override void PreLoadComponent()
	{
		// Clears references so that a body missing from the save leaves the spore inactive.
		m_isProjectileActive = false;
		m_sourceBody = null;
		m_targetBody = null;
	}
	public override void LoadComponent(ES2Reader activeReader, string savedInstanceID)
	{
		// since we are a child in the pool hierarchy, we can't make a sibling to this, so just read out the transform info here.
		Vector3 currentScale = transform.localScale;
		activeReader.Read(CreateSaveTag(savedInstanceID, "transform"), transform);
		transform.localScale = currentScale;

		m_currentSpeed = activeReader.Read<float>(CreateSaveTag(savedInstanceID, "m_currentSpeed"));

		//read out owner info...
		SaveLoadManager saveManager = GlobalManagers.GetInstance().m_SaveLoadManager;
		string sourceBodyID = activeReader.Read<string>(CreateSaveTag(savedInstanceID, "sourceBodyID"));
		// An empty ID means no body was saved, and the reference stays null.
		if(sourceBodyID.Length > 0)
		{
			m_sourceBody = saveManager.GetGameObjectFromID(sourceBodyID).GetComponent<BodyComponentNPC>();
		}	
		string targetBodyID = activeReader.Read<string>(CreateSaveTag(savedInstanceID, "targetBodyID"));
		if(targetBodyID.Length > 0)
		{
			m_targetBody = saveManager.GetGameObjectFromID(targetBodyID).GetComponent<BodyComponentNPC>();
			m_targetBody.SetParasiteUponSaveLoad(false);//in case the target body is alive while the projectile is in air
			m_targetBodyParasiteSocket = m_targetBody.m_bodySockets.m_parasiteAttachmentPoint;
			if(null == m_targetBodyParasiteSocket)// if none is available, default to BodyCenter as the attachment point.
				m_targetBodyParasiteSocket = m_targetBody.m_BodyCenter;
		}	
	}

	public override void PostLoadComponent()
	{
		// The spore flies again only if both of its bodies were resolved.
		m_isProjectileActive = null != m_sourceBody && null != m_targetBody;
	}
}
