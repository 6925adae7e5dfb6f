/*
 * Holds three effect prefabs loaded from Resources, which stay null until InitializeUtilityFX
 * runs. Each call rebuilds a LineRenderer's vertices, either as a curved noisy beam or as a
 * parabolic arc.
 */
using System;
using UnityEngine;


public class TMC_UtilityFX
{  
  /*
   *  Condensed single "mindspace swith" behavior
   */
  public static GameObject MINDSPACE_SWITCH_SFX;
  public static GameObject MINDSPACE_SWITCH_MINOR;
  public static GameObject MINDSPACE_BEHAVIOR_REWARD;

  public static void InitializeUtilityFX()
  {
	  MINDSPACE_SWITCH_SFX = Resources.Load("Prefabs/FX/Mindspace_Switch") as GameObject;
	  MINDSPACE_SWITCH_MINOR = Resources.Load("Prefabs/FX/Mindspace_Switch_Minor") as GameObject;
	  MINDSPACE_BEHAVIOR_REWARD = Resources.Load("Prefabs/FX/Mindspace_BehaviorReward") as GameObject;
  }

	public static void UpdateGroupThinkLine(ref LineRenderer groupThinkLine, Vector3 ownerPosition, Vector3 minionPosition, int numVerts, float maxNoise, Color beamColor)
	{
		// set up the parabola arc
		groupThinkLine.SetVertexCount(numVerts);
		float actualX;

		float noise;
		Vector3 currVert = ownerPosition;
		for (int i =0; i < numVerts; i++)
		{
			// Needs numVerts of at least 2. The parameter falls from 1 at the first vertex to 0 at
			// the last as 1 - t², so samples change slowly at the start and fast at the end.
			actualX = i / (float)(numVerts-1);
			actualX = 1.0f - actualX * actualX;



			UtilityMethods.HermiteVerticalSplinePosition(ref currVert, ownerPosition, 20.0f, minionPosition, -80f, actualX);
			if (maxNoise > 0) {
				// Noise is zero at both ends and peaks at maxNoise halfway; with maxNoise 0.4,
				// actualX 0.75 gives 0.2.
				noise = 2 * maxNoise * (0.5f - Mathf.Abs(actualX - 0.5f));
				currVert.x += UnityEngine.Random.Range(-noise, noise);
				currVert.y += UnityEngine.Random.Range(-noise, noise);
				currVert.z += UnityEngine.Random.Range(-noise, noise);
			}
			
			groupThinkLine.SetColors(beamColor, beamColor);
			groupThinkLine.SetPosition(i, currVert);
		}

	}

	public static void UpdateVerticalArc(ref LineRenderer arcLine, float arcHeight,Vector3 selfPosition, Vector3 targetPosition, int numVerts)
	{
		arcLine.SetVertexCount(numVerts);
		arcLine.material.SetFloat("_Distance", (targetPosition - selfPosition).magnitude);

		// set up the parabola arc
		float actualX;
		Vector3 averagePoint;
		for (int i = 0; i < numVerts; i++)
		{
			actualX = i / (float)(numVerts - 1);

			averagePoint = Vector3.Lerp(selfPosition, targetPosition, actualX);
			// The parabola is zero at both ends and peaks at arcHeight / 4 halfway, so an
			// arcHeight of 8 lifts the midpoint by 2.
			averagePoint.y += arcHeight * (1 - actualX) * actualX;
			arcLine.SetPosition(i, averagePoint);
		}
	}




}
