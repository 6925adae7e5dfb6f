/*
 * Saves rendering work in two ways: it draws outline meshes with one shared material, and it
 * switches off non-directional lights far from the main camera in batches. Setup must run before
 * light culling, because it caches the scene's lights and the main camera transform. Outlines are
 * drawn from the late update while the static outline switch is on.
 */
using UnityEngine;

using System.Collections.Generic;

[System.Serializable]
public class RenderOptimizationManager
{
	private const int kNumLightsToEvaluatePerUpdate = 12;
	[SerializeField]
	public Material m_basicOutline;
	static bool s_cheapOutline = false;
	public static bool m_lowQualityShader = false;
	
	[System.NonSerialized]
	bool m_hasSetupCheapOutline = false;
	[System.NonSerialized]
	float m_setupDelay = 1.0f;
	[System.NonSerialized]
	float m_shadowDistanceCutoffSq = UtilityMethods.Square(QualitySettings.shadowDistance*1.5f);
	[System.NonSerialized]
	List<CheapOutlineEntry>.Enumerator m_cheapOutlineIterator;
	[System.NonSerialized]
	List<CheapOutlineEntry> m_cheapOutlineStaticMeshes = new List<CheapOutlineEntry>(1024);
	[System.NonSerialized]
	List<CheapOutlineEntry> m_cheapOutlineMeshes = new List<CheapOutlineEntry>(1024);
	
	[System.NonSerialized]
	Light[] m_sceneLights;
	[System.NonSerialized]
	int m_currentLightIndex = 0;
	[System.NonSerialized]
	Transform m_mainCamTransform;
	
	public void SetupRenderOptimizationManager()
	{
		m_sceneLights = Object.FindObjectsOfType(typeof(Light)) as Light[];
		m_mainCamTransform = GameObject.FindGameObjectWithTag("MainCamera").camera.transform;
	}
	public void StartRenderOptimizationManager()
	{
		
	}
	
	private void RenderCheapOutlines()
	{
		
		// Static entries use the identity matrix, so their mesh vertices are taken as world
		// positions.
		m_cheapOutlineIterator = m_cheapOutlineStaticMeshes.GetEnumerator();
		while(m_cheapOutlineIterator.MoveNext())
		{
			CheapOutlineEntry curEntry = m_cheapOutlineIterator.Current;
			Mesh m = curEntry.m_mesh;
			int subMeshCount = m.subMeshCount;
			if(curEntry.m_parentT)
			{
				for (int i = 0; i < subMeshCount; ++i)
				{ Graphics.DrawMesh(m, Matrix4x4.identity, m_basicOutline, 0, WorldManager.s_worldCamera, i); }
			}
			else
			{
				for (int i = 0; i < subMeshCount; ++i)
				{ Graphics.DrawMesh(m, Matrix4x4.identity, m_basicOutline, 0, WorldManager.s_worldCamera, i); }
			}
		}
		
		m_cheapOutlineIterator = m_cheapOutlineMeshes.GetEnumerator();
		while(m_cheapOutlineIterator.MoveNext())
		{
			CheapOutlineEntry curEntry = m_cheapOutlineIterator.Current;
			Mesh m = curEntry.m_mesh;
			int subMeshCount = m.subMeshCount;
			// Moving entries follow their parent's current local-to-world matrix each frame.
			for (int i = 0; i < subMeshCount; ++i)
			{ Graphics.DrawMesh(m, curEntry.m_parentT.localToWorldMatrix, m_basicOutline, 0, WorldManager.s_worldCamera, i); }
		}
	}

	public void LateUpdateRenderOptimizationManager(float deltaSeconds)
	{
		// The delay counts down in real time, and the first call after it drops below zero marks
		// setup as done.
		if(!m_hasSetupCheapOutline && m_setupDelay < 0.0f)
		{
			m_hasSetupCheapOutline = true;
		}
		else
		{
			m_setupDelay -= UtilityMethods.GetSafeDeltaRealTime();
		}
		if(s_cheapOutline)
		{
			RenderCheapOutlines();
		}
	}
	public void TurnOffFarLights(float deltaSeconds)
	{
		int lightsChecked = 0;
		int totalLights = m_sceneLights.Length;
		m_shadowDistanceCutoffSq = UtilityMethods.Square(QualitySettings.shadowDistance*1.5f);
		// Resumes where the previous call stopped; directional lights are skipped and not counted.
		for(int curLightInd = m_currentLightIndex; curLightInd < totalLights; ++curLightInd)
		{
			Light curLight = m_sceneLights[curLightInd];
			switch(curLight.type)
			{
			case LightType.Directional: continue;
			default:
				break;
			}
			Vector3 toLightVec = m_mainCamTransform.position - curLight.transform.position;
			float dist = toLightVec.sqrMagnitude;
			GameObject lightGameObject = curLight.gameObject;
			bool shouldBeEnabled = (dist < m_shadowDistanceCutoffSq);
			if(lightGameObject.activeSelf != shouldBeEnabled)
				lightGameObject.SetActive(shouldBeEnabled);
			// With a limit of 12, the thirteenth counted light triggers the stop, and its index is
			// saved so the next call evaluates it again. For 30 point lights, the calls cover
			// 0–12, then 12–24, then 24–29.
			if(lightsChecked >= kNumLightsToEvaluatePerUpdate)
			{
				m_currentLightIndex = curLightInd;
				lightsChecked++;
				break;
			}
			else { lightsChecked++; }
		}
		//wrap around to beginning of light list
		if(lightsChecked <= kNumLightsToEvaluatePerUpdate)
		{
			m_currentLightIndex = 0;
		}
	}
}
