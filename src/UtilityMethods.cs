using System;

using UnityEngine;

using Pathfinding;

public static class UtilityMethods
{
	private static RaycastHit s_dummyRaycastHit = new RaycastHit();


	private static string kLocalizationPrefix = "LOCALIZE:";


	//---------------------------------------------------------------------------
	public static T[] CreatePopulatedArray<T>(int count, Func<T> lamdaConstructorFunctor)
	{	
		T[] pArray = new T[count];
		for(int i = 0; i < pArray.Length; i ++)
		{
			pArray[i] = lamdaConstructorFunctor();
		}
		
		return pArray;
	}


	//---------------------------------------------------------------------------
	public static float GetSafeDeltaRealTime()
	{
		return GlobalManagers.s_appDeltaRealTime;
	}


	//---------------------------------------------------------------------------
	public static float GetSafeDeltaScaledTime()
	{
		return GlobalManagers.s_appDeltaScaledTime;
	}


	//---------------------------------------------------------------------------
	//This is true if the game is paused, or if we are inside the mind space ( the 3D UI room ), or if a modal is active.
	public static bool IsTimePausedByUI(out bool inMindspace)
	{
		bool timePaused = false;
		inMindspace = MindSpaceUIManager.IsInsideMindSpace(out timePaused);

		if(!timePaused)
			timePaused = MindSpaceUIManager.IsPresentingModalDialog();

		if(!timePaused)
		{
			GlobalManagers pGM = GlobalManagers.GetInstance();
			timePaused = pGM.IsSimPaused() || pGM.m_screenManager.IsAnyModalActive();
		}

		return timePaused;
	}


	//
	//
	//These permit a local object to perform math operations in world space
	//
	//
	//Assumes a uniform scale
	//
	public static Vector3 ConvertDirectionFromLocalToWorld(Vector3 localDirection, Transform xfrm)
	{
		Vector3 worldDirection = xfrm.TransformDirection(localDirection);
		return(worldDirection);
	}
	//
	//Assumes a uniform scale
	//
	public static Vector3 ConvertDirectionFromWorldToLocal(Vector3 worldDirection, Transform xfrm)
	{
		Vector3 localDirection = xfrm.InverseTransformDirection(worldDirection);
		return(localDirection);
	}
	//
	//
	//
	public static Vector3 ConvertPositionFromLocalToWorld(Vector3 localPosition, Transform xfrm)
	{
		Vector3 worldPosition = xfrm.TransformPoint(localPosition);
		return(worldPosition);
	}	
	//
	//
	//
	public static Vector3 ConvertPositionFromWorldToLocal(Vector3 worldPosition, Transform xfrm)
	{
		Vector3 localPosition = xfrm.InverseTransformPoint(worldPosition);
		return(localPosition);
	}
	//
	//Utility function to calculate the rough position of a body 'feet' which
	//may be defined in any number of ways. Once you've added in the body scale factor,
	//you really cannot count on the independent root capsule collider being
	//a good indicator of the bottom of the character.
	//
	//Example: Avatar's definition comes from 'render bounds' which is
	//rooted at the mesh transform ... whose Y position is elevated accordingly.
	//The bottom of Avatar's so-called character controller capsule may
	//be far below his feet.
	//
	//Prefer instead to use the RenderBounds or other effective bounds
	//of the character, to determine where his actual feet are.
	//
	public static Vector3 GetFeetPosition(Bounds effectiveBounds)
	{
		//
		Vector3 feetPosition = effectiveBounds.center;
		//
		//I was going to make this use the lowest common denominator between
		//capsule or boxdata extents, but it turned out that especially on common usages, it was
		//causing NPCs to be unable to reach their destination due to unforeseen requirements
		//of top-down only vs. 3D node foraging of the map, and so I chose to make this
		//strictly use the actual rendered bounds' Y, as this mirrors what the players
		//reason about when determining how high they can jump up, etc.
		//
		feetPosition.y -= effectiveBounds.extents.y;
		//
		return feetPosition;
	}
	//
	//
	public static bool AreFeetReasonablyOnBoxCollider(Vector3 feetPosition, float stepHeight, float verticalMovement, Bounds platformBoxBounds)
	{
		verticalMovement = Mathf.Abs(verticalMovement);
		
		// The platform's vertical range is widened by step height, absolute vertical movement and
		// a fixed 0.25 on each side.
		float elevationBoundsMax = platformBoxBounds.max.y + stepHeight + verticalMovement + 0.25f; //bitLeewayForBoundaryBlocks;
		float elevationBoundsMin = platformBoxBounds.min.y - stepHeight - verticalMovement - 0.25f; //bitLeewayForBoundaryBlocks;
		
		if( feetPosition.y > elevationBoundsMin && feetPosition.y < elevationBoundsMax )
		{
			// Feet inside the widened range are snapped to the platform's center height, so the
			// Contains test checks only x and z.
			feetPosition.y = platformBoxBounds.center.y;
		}
		else
		{
			// Feet outside the range are lowered by a half height before Contains is tested. This
			// lets feet resting just on top of a tall box still count.
			feetPosition.y -= platformBoxBounds.extents.y;
		}

		return platformBoxBounds.Contains(feetPosition);
	}
	//
	public static GameObject MakeScreenQuadBounds(Bounds bounds, Material mat)
	{
		Camera camera = WorldManager.s_worldCamera;
		
		// The quad's top-left comes from the bounds' min-x, max-y corner and its bottom-right from
		// max-x, min-y. The z used is the center's, so any depth in the bounds is ignored.
		Vector3 screenPosMin = camera.WorldToScreenPoint(new Vector3(bounds.center.x - bounds.extents.x, bounds.center.y + bounds.extents.y, bounds.center.z));
		Vector3 screenPosMax = camera.WorldToScreenPoint(new Vector3(bounds.center.x + bounds.extents.x, bounds.center.y - bounds.extents.y, bounds.center.z));
		//
		GameObject pQuad = MakeScreenQuad(screenPosMin.x, screenPosMin.y, 
		                                  screenPosMax.x - screenPosMin.x, 
		                                  screenPosMin.y - screenPosMax.y, 
		                                  mat);
		return pQuad;
	}
	//
	//
	public static GameObject MakeScreenQuad(float screenPositionX, float screenPositionY, float quadWidth, float quadHeight, Material mat)
	{
		Camera camera = WorldManager.s_worldCamera;
		//
		GameObject newPlane = new GameObject("Screen Quad");
		// This tag keeps the debug quad out of save and load.
		newPlane.tag = "ExcludeFromSaveLoad";
		newPlane.transform.parent = camera.transform;
		//
		
		// add renderer, set material
		MeshRenderer renderer = newPlane.AddComponent<MeshRenderer>();
		renderer.material = mat;
		// add mesh filter, create plane mesh
		MeshFilter meshFilter = newPlane.AddComponent<MeshFilter>();
		Mesh mesh = new Mesh();
		//
		Vector3 vertex1 = camera.ScreenToWorldPoint(new Vector3(screenPositionX, screenPositionY, camera.nearClipPlane + 0.01f));
		Vector3 vertex2 = camera.ScreenToWorldPoint(new Vector3(screenPositionX + quadWidth, screenPositionY, camera.nearClipPlane + 0.01f));
		Vector3 vertex3 = camera.ScreenToWorldPoint(new Vector3(screenPositionX + quadWidth, screenPositionY - quadHeight, camera.nearClipPlane + 0.01f));
		Vector3 vertex4 = camera.ScreenToWorldPoint(new Vector3(screenPositionX, screenPositionY - quadHeight, camera.nearClipPlane + 0.01f));
		//
		newPlane.transform.position = (vertex1 + vertex2 + vertex4 + vertex3) * 0.25f;
		newPlane.transform.localRotation = Quaternion.identity;
		//
		vertex1 = newPlane.transform.InverseTransformPoint( vertex1 );
		vertex2 = newPlane.transform.InverseTransformPoint( vertex2 );
		vertex3 = newPlane.transform.InverseTransformPoint( vertex3 );
		vertex4 = newPlane.transform.InverseTransformPoint( vertex4 );
		//
		Vector3[] vertices = new Vector3[4];
		vertices[0] = vertex1;
		vertices[1] = vertex2;
		vertices[2] = vertex3;
		vertices[3] = vertex4;
		//
		Vector2[] uvs = new Vector2[4];
		uvs[0] = new Vector2(0, 1);
		uvs[1] = new Vector2(1, 1);
		uvs[2] = new Vector2(1, 0);
		uvs[3] = new Vector2(0, 0);
		//
		int[] triangles = new int[6];
		triangles[0] = 0;
		triangles[1] = 1;
		triangles[2] = 2;
		//
		triangles[3] = 2;
		triangles[4] = 3;
		triangles[5] = 0;

		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = triangles;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		//
		meshFilter.mesh = mesh;
		//
		return newPlane;
	}
	
	//
	//Utility function to calculate the top of the head of a body
	//which may be any number of ways ... See the notes on GetFeetPosition above.
	//
	public static Vector3 GetHeadTopPosition(Bounds effectiveBounds)
	{
		//
		Vector3 headPosition = effectiveBounds.center;
		//
		//I was going to make this use the lowest common denominator between
		//capsule or boxdata extents, but it turned out that especially on common usages, it was
		//causing NPCs to be unable to reach their destination due to unforeseen requirements
		//of top-down only vs. 3D node foraging of the map, and so I chose to make this
		//strictly use the actual rendered bounds' Y, as this mirrors what the players
		//reason about when determining how high they can jump up, etc.
		//
		headPosition.y += effectiveBounds.extents.y;
		//
		return headPosition;
	}


	//---------------------------------------------------------------------------
	// Returns true if the given object's velocity is parallel to the shorter
	//  angle between it and the input vector. Modifies the velocity such that
	//  it lies perpendicular to the shorter angle vector.
	public static bool EnsureSteeringVectorDirectionAgreement(ref Vector3 originalVector, Vector3 vectorToAgreeWith)	
	{
		//
		if(originalVector.sqrMagnitude < 0.001f)
			return false;
		//
		if(vectorToAgreeWith.sqrMagnitude < 0.001f)
			return false;
		//
		float dotProduct = Vector3.Dot(originalVector, vectorToAgreeWith);
		// For vectors that face away, the opposing part is removed, leaving originalVector at
		// right angles to vectorToAgreeWith. Vectors already at right angles, with a dot of 0, are
		// left as they are.
		if(dotProduct < 0.0f)
		{
			originalVector = Vector3.ProjectOnPlane(originalVector, vectorToAgreeWith.normalized);
			return false;
		}
		//
		return true;
	}

	
	//
	//
	//

	public static float Square(float value)
	{
		return value * value;
	}
	//
	//
	public static float MaxExtent(Vector3 extents)
	{
		return Mathf.Max(extents.x, Mathf.Max(extents.y, extents.z));
	}
	//
	//Is the provided object 'vaguely in front of' the source transform?
	//
	public static float RetractedDotProduct(Transform eyeTransform, Vector3 targetPosition, float retractionLeeway, out float distanceFromTarget)
	{
		Vector3 forward = eyeTransform.forward;
		Vector3 employingPosition = eyeTransform.position;
		Vector3 employingToTargetVectorShort = targetPosition - employingPosition;
		distanceFromTarget = employingToTargetVectorShort.magnitude;
		//
		//Arbitrarily move back the effective viewing position to improve the limiting cases, which it turns out
		//I don't care enough to precisely calculate, and can instead afford to arbitrarily decide based on squinting
		//at how well it behaves during gameplay.
		employingPosition -= retractionLeeway * forward;
		Vector3 employingToTargetUnitVector = targetPosition - employingPosition;
		//
		{
			// A negative dot means the target sits between the eye and the moved-back point. It is
			// then reported as directly behind.
			float dotProductWithOriginalPosition = Vector3.Dot(employingToTargetVectorShort, employingToTargetUnitVector);
			if(dotProductWithOriginalPosition < 0.0f)
			{
				//This isn't actually possible with small retractionLeeway values, and I am really not certain I should
				//include this but I will anyways.
				return -1.0f;
			}
		}
		//
		employingToTargetUnitVector.Normalize();
		float dotProductTargetIsInFrontOfSelf = Vector3.Dot(employingToTargetUnitVector, forward);
		return(dotProductTargetIsInFrontOfSelf);
	}
	//
	static private bool IsWithinAllowedAngle(bool targetIsInFront, float offsetFromNormalInLocalSpace, float angleLimitDeg, out float sineValueSelfToTarget, out float maxSineValue, out bool forwardLimitCone)
	{
		bool retVal = false;
		//
		//This is the amount of deviation between center and where the person is looking, expressed
		//as a sine value.
		sineValueSelfToTarget = Mathf.Abs(offsetFromNormalInLocalSpace);
		//
		//Now, this is what allowed deviation we permit.
		maxSineValue = Mathf.Sin(Mathf.Deg2Rad * angleLimitDeg);
		//
		forwardLimitCone = angleLimitDeg < 90.0f;
		if(forwardLimitCone)
		{
			//
			//0 degrees deviation == 0 == center of the cone
			//1.0 is outside the cone since cos(90.0f) == 0
			//
			if(targetIsInFront)
			{
				// In this branch the limit is below 90 degrees, so a smaller sine means a smaller
				// deviation, and the test is plain less-than.
				retVal = (sineValueSelfToTarget < maxSineValue);		
			}
			else
			{
				//Within a 90 degree or less angle, we can not be behind
				retVal = false;
			}
		}
		else
		{
			//If the body is facing backwards (>= 90.0f) then
			//the point is within our allowed angles if it's in front of us,
			//OR if it's behind us, but only within our allowed area.
			if(targetIsInFront)
			{
				retVal = true;
			}
			else
			{
				//Outside the frontal cone
				retVal = (sineValueSelfToTarget > maxSineValue);
			}
		}
		//
		return retVal;
	}
	//
	//
	static private bool IsWithinAngles(Transform selfTransform, Vector3 selfPosition, Vector3 targetPosition, float fYawLimitDeg, float fPitchLimitDeg, bool attemptHorizontalPitch)
	{
		//
		//
		Vector3 selfToTargetVectorUnit = targetPosition - selfPosition;
		// The local direction is normalized here, so its x and y parts are the sines of the yaw
		// and pitch deviation that the angle checks expect.
		selfToTargetVectorUnit = ConvertDirectionFromWorldToLocal(selfToTargetVectorUnit, selfTransform);
		//
		selfToTargetVectorUnit.Normalize();
		bool targetIsInFront = selfToTargetVectorUnit.z > 0.0f;
		//
		//
		float sineValueSelfToTargetYaw;
		float maxSineValueYaw;
		bool forwardLimitConeYaw;
		bool yawSuccess = IsWithinAllowedAngle(	targetIsInFront, 
											selfToTargetVectorUnit.x, 
											fYawLimitDeg, 
											out sineValueSelfToTargetYaw, 
											out maxSineValueYaw, 
											out forwardLimitConeYaw);
		//
		//
		if(!yawSuccess)
			return false;
		//
		//
		//
		float sineValueSelfToTargetPitch;
		float maxSineValuePitch;
		bool forwardLimitConePitch;
		// Pitch always passes targetIsInFront as true, so a pitch limit of 90 or more accepts any
		// pitch.
		bool pitchSuccess = IsWithinAllowedAngle(	true,
											selfToTargetVectorUnit.y, 
											fPitchLimitDeg, 
											out sineValueSelfToTargetPitch, 
											out maxSineValuePitch, 
											out forwardLimitConePitch);
		if(!pitchSuccess)
		{
			//
			if(attemptHorizontalPitch)
			{
				//
				//If the pitch is the cause of our failure, we can at least try to attempt, it's just coded to try to pitch up and down,
				//which for most cases should just work. However, it would be preferable to consider pitching by the angle of 
				//the slope we're standing on.
				//
				sineValueSelfToTargetPitch = selfToTargetVectorUnit.y; //Yeah.
				// The signed y is used here, so any target below eye level passes, and only ones
				// too far above still fail.
				pitchSuccess = sineValueSelfToTargetPitch < maxSineValuePitch;
			}
			//
			if(!pitchSuccess)
			{
				return false;
			}
		}
		//
		//If the two cones are in conjunction, we have to evaluate not as two checks, but one check.
		//HACKHACK: This algo is a total hack compared with what could be used, but it'll work fine considering
		//that we're not talking substantial ranges of angles... basically evaluates the angles by pretending
		//they're taxicab metric as a convenient way to kind of conjoin inspection of both cones as a hack.
		//Should probably replace this with a more rigorously comprehended algo.
		if(forwardLimitConePitch && forwardLimitConeYaw)
		{
			//
			float fPitchSq = (sineValueSelfToTargetYaw * sineValueSelfToTargetYaw + sineValueSelfToTargetPitch * sineValueSelfToTargetPitch);
			float fAllowSq = (maxSineValueYaw * maxSineValueYaw + maxSineValuePitch * maxSineValuePitch);
			if(fPitchSq > fAllowSq)
			{
				return false;
			}
		}
		//
		return true;
	}
	//
	//
	//
	public static bool IsWithinTransformDistanceAndAngles(Transform selfTransform, Vector3 targetPosition, float fMinDistance, float fMaxDistance, float fYawLimitDeg, float fPitchLimitDeg)
	{
		//
		Vector3 selfPosition = selfTransform.position;
		Vector3 selfToTargetVector = targetPosition - selfPosition;
		//
		float selfToTargetDistanceSq = selfToTargetVector.magnitude;
		if(selfToTargetDistanceSq > fMaxDistance)
		{
			return false;
		}
		//
		if(selfToTargetDistanceSq < fMinDistance)
		{
			return false;
		}
		//
		return IsWithinAngles(selfTransform, selfPosition, targetPosition, fYawLimitDeg, fPitchLimitDeg, false);
	}

	public static bool IsTargetWithinBodyHeightPlane(BodyComponent selfBody, Vector3 targetPosition)
	{
		// Vertical leeway is 42 percent of body height, at least 1 unit. Example: a 3 unit body
		// gets 1.26 above its head and below its feet.
		float EPSILON_VERT = Mathf.Max(1.0f, 0.42f * selfBody.GetEffectiveHeight()); //Hackhack
		float selfHeadHeight = selfBody.GetBodyHeadTopPosition().y + EPSILON_VERT;
		//
		if(targetPosition.y > selfHeadHeight)
		{
			return false;
		}
		//
		float selfFeetHeight = selfBody.GetBodyFeetPosition().y - EPSILON_VERT;
		return targetPosition.y > selfFeetHeight;
	}
	//
	public static bool IsWithinCreatureBodyDistanceAndAngles(BodyComponentNPC selfBody, Vector3 targetPosition, float fMinDistance, float fMaxDistance, float fYawLimitDeg, float fPitchLimitDeg)
	{
		//
		Vector3 selfPosition = selfBody.GetHeadPosition();
		if(IsTargetWithinBodyHeightPlane(selfBody, targetPosition))
		{
			// A target within the body's height band is judged on the level plane, so only yaw
			// matters for it. Pitch becomes zero.
			selfPosition.y = targetPosition.y;
		}
		Vector3 selfToTargetVector = targetPosition - selfPosition;
		//
		float selfToTargetDistance = selfToTargetVector.magnitude;
		//
		if(selfToTargetDistance > fMaxDistance)
		{
			return false;
		}
		//
		if(selfToTargetDistance < fMinDistance)
		{
			return false;
		}
		//
		return IsWithinAngles(selfBody.transform, selfPosition, targetPosition, fYawLimitDeg, fPitchLimitDeg, true);
	}
	//
	public static bool DoesLineIntersectSphereApproximation(Vector3 linePt0, Vector3 linePt1, Vector3 sphereCenter, float sphereRadius)
	{
		//
		//Squared since vector math for intersections can operate entirely in terms of sqrMagnitudes
		float sphereRadiusSq = sphereRadius * sphereRadius;
		//
		//
		//See if the point is entirely contained within the sphere
		Vector3 toTargetVect = sphereCenter - linePt1;
		if(toTargetVect.sqrMagnitude <= sphereRadiusSq)
		{
			return true;
		}
		toTargetVect = sphereCenter - linePt0;
		float distanceSq = toTargetVect.sqrMagnitude;
		if(distanceSq <= sphereRadiusSq)
		{
			return true;
		}
		//
		Vector3 toPointUnitVector = linePt1 - linePt0;
		float distanceToPt1 = toPointUnitVector.magnitude;
		toPointUnitVector.Normalize();
		//
		//
		//First, check where all points lie on a continuum from selfPosition to the point.
		//This here is what we adjust to differentiate the path to the point
		//
		toTargetVect.Normalize();
		//
		float dot = Vector3.Dot(toPointUnitVector, toTargetVect);
		if( dot <= 0.0f )
		{
			return false;
		}
		//
		//
		float targetDistanceFromSpherePoint = Mathf.Sqrt(distanceSq);
		// This is the half angle of the tangent cone from linePt0. Example: radius 1 at distance 2
		// gives asin(0.5) = 30 degrees, and any direction inside that cone counts only if the
		// segment is longer than 2 - 1 = 1.
		float sphereRadiusToTangentHalfAngle = Mathf.Asin(sphereRadius / targetDistanceFromSpherePoint);
		// Vector3.Dot can go slightly past 1 through rounding, and Acos would give NaN there, so
		// those cases are treated as zero angle.
		float interceptedArcSinValue = ((dot > 1.0f) ? (0.0f) : (Mathf.Acos( dot )));
		if(	interceptedArcSinValue < sphereRadiusToTangentHalfAngle )
		{
			//
			//Hackhack: Desperate to find the right outcome ...
			return distanceToPt1 > (targetDistanceFromSpherePoint - sphereRadius);
		}
		else
		{
			return false; //The sphere does not fully intercept the vector
		}
	}


	//---------------------------------------------------------------------------
	public static Rect CovertScreenPositionToRect(Vector2 screenPosition, bool bHorizontallyCentered)
	{
		
		//
		float rectWidth = bHorizontallyCentered ? (Screen.width - 2.0f * screenPosition.x) : (Screen.width - screenPosition.x);
		
		Rect rectPosition = new Rect(screenPosition.x, screenPosition.y, rectWidth, Screen.height - screenPosition.y);
		return rectPosition;
	}


	//---------------------------------------------------------------------------
	public static void DrawTextInWorld(Camera whichCamera, Vector3 worldPosition, string msg, Color msgColor)
	{
		Vector3 pos = whichCamera.WorldToScreenPoint(worldPosition);
		//
		if(pos.z > 0) // in front of camera
		{
			Color saveGuiColor = GUI.color;
			
			// Draw label
			GUI.color = Color.black;
			
			Vector2 screenPosition = new Vector2(pos.x, Screen.height - pos.y);
			//Player messages are tucked against the right hand side, so they are not horizontally centered,
			//since we can't reliably estimate the font length between localized languages
			Rect rectPosition = CovertScreenPositionToRect(screenPosition, false);
			
			GUI.Label(rectPosition, msg);
			GUI.color = msgColor;
			
			// The colored label is drawn one pixel up-left over the black one to give a drop
			// shadow. The saved GUI color is put back afterwards.
			screenPosition.x--;
			screenPosition.y--;
			
			//Player messages are tucked against the right hand side, so they are not horizontally centered,
			//since we can't reliably estimate the font length between localized languages
			rectPosition = CovertScreenPositionToRect(screenPosition, false);
			
			GUI.Label(rectPosition, msg);
			GUI.color = saveGuiColor;
		}
	}


	//---------------------------------------------------------------------------
	public static void DrawInfoWithArrow(Vector3 position, Vector3 normal, string label)
	{
		float blend = 1.0f;
		// This draws a fading column of labels from 1.0 down along the normal. Because of float
		// steps, the last one can show close to zero rather than exactly 0.2.
		while(blend > 0.0f)
		{
			DrawTextInWorld(WorldManager.s_worldCamera, position + blend * normal, blend.ToString(".0"), Color.Lerp(Color.black, Color.yellow, blend));
			blend -= 0.2f;
		}
		DrawTextInWorld(WorldManager.s_worldCamera, position, label, Color.yellow);
	}


	//---------------------------------------------------------------------------
	public static T EnsureComponent<T>(this GameObject rOwningObject) where T : Component
	{
		// Because of the null check, an existing component is reused and a second one is never
		// added.
		T pComponent = rOwningObject.GetComponent<T>();
		//
		//See if the component object already exists...
		if(null == pComponent)
		{
			//It does not exist, so create the component object here, on the character.
			pComponent = rOwningObject.AddComponent<T>();
		}
		//
		//Return the component now.
		return pComponent;
	}
	//
	//



	//---------------------------------------------------------------------------
	public static int ExtractIntFromFloat(ref float accumulatorFloat)
	{
		// Values up to 1.01 are kept for the next call, so a pool of exactly 1.0 gives nothing
		// yet. Above that, the whole part is returned and the fraction is kept. Example: 2.7
		// returns 2 and leaves 0.7. Negative input returns 0 and stays the same.
		if(accumulatorFloat < 1.01f)
			return 0;
		int returnValue = Mathf.FloorToInt(accumulatorFloat);
		accumulatorFloat = accumulatorFloat % 1.0f;
		//
		return returnValue;    
	}
	//
	//
	//
	public static Vector3 FindThrowPosition(Transform PlayersPos, Transform MyTransform, float BoundsOffset)
	{
		RaycastHit hit; //Raylayerinfo
		//
		//
		if(MyTransform.collider)
		{
			// The probe starts a third of BoundsOffset behind the object and runs 2 * BoundsOffset
			// along the player's forward. With no hit it keeps the object's position. With a hit
			// it tries the player's right, then left, and falls back to the player's own position.
			if(Physics.Raycast(MyTransform.position - PlayersPos.forward * BoundsOffset / 3, PlayersPos.forward, 
			                   out hit, BoundsOffset * 2))
			{
				if(Physics.Raycast(PlayersPos.position, PlayersPos.right, out hit, BoundsOffset))
				{
					if(Physics.Raycast(PlayersPos.position, -PlayersPos.right, out hit, BoundsOffset))
					{
						return PlayersPos.position;
					}
					else//-right wasn't good
					{
						return PlayersPos.position - PlayersPos.right * BoundsOffset;//-right
					}
				}
				else
				{
					return PlayersPos.position + PlayersPos.right * BoundsOffset;//right
				}
			}
			else
			{
				return MyTransform.position;
			}   
		}
		else
		{
			return MyTransform.position;
		}
	}


	// Samples the surface around hitPos in a ring of rays and returns the averaged normal
	//  of what was hit, or hitNormal if nothing was hit.
	public static Vector3 GetSurfaceAverageNormal(GameObject referenceObject, Vector3 hitPos, Vector3 hitNormal, float relevantRadius, int normalSamples)
	{
		//
		RaycastHit hit;
		//
		Vector3 averageNormal = Vector3.zero;
		int hits = 0;
		//
		float sampleAngularOffset = 45.0f;
		Quaternion normalAngularOffset;
		Vector3 offsetAxis = referenceObject.transform.right;
		normalAngularOffset = Quaternion.AngleAxis(sampleAngularOffset, offsetAxis);
		Vector3 inverseNormal = -hitNormal;
		// Each ray points 45 degrees off straight into the surface, then the ring spins around the
		// normal, starting one radius out from hitPos.
		Vector3 initialDirection = normalAngularOffset * inverseNormal;
		//
		Vector3 rayOrigin = hitPos + relevantRadius * hitNormal;
		//
		float spinDeg =  360 / normalSamples;
		for(float i = 0; i < 360.0f; i += spinDeg)
		{
			Quaternion spinQuat = Quaternion.AngleAxis(i, hitNormal);
			Vector3 sampledDirection = spinQuat * initialDirection;
			bool didHit = SprayCast(referenceObject, 
			                              rayOrigin, 
			                              sampledDirection, 
			                              out hit, 
			                              relevantRadius * 2, 
			                              WorldManager.s_playerSprayLayerMask);
			if(didHit)
			{
				averageNormal += hit.normal;
				++hits;
			}
		}
		//
		//
		if(hits > 0)
		{
			// Dividing before normalizing does not change the direction. Opposite normals can
			// cancel to zero, and zero normalizes to zero.
			averageNormal /= (float)hits;
			//
			//Believe or not this CAN happen since our weighting is entirely based on sampled directions, not the distance of the samples
			//when consistently sampling the reflection point.
			return (averageNormal.normalized);
			//
		}
		//
		return hitNormal;
	}
	//
	//
	public static bool SprayCast(GameObject owningObject, Vector3 rayOrigin, Vector3 rayDirection, out RaycastHit hit, float rayLength, int layerMask)
	{
		//
		RaycastHit[] rayHitArray = Physics.RaycastAll(	rayOrigin, 
		                          						rayDirection, 
		                         						rayLength, 
		                         						layerMask);
		bool hasValidHits = false;
		float closestHit = float.PositiveInfinity;
		//
		int hitsLen = rayHitArray.Length;
		// When nothing valid is hit, hit stays as the shared default RaycastHit and has no
		// collider.
		hit = s_dummyRaycastHit;
		//
		for(int i = 0; i < hitsLen; i ++)
		{
			RaycastHit pathCast = rayHitArray[i];
			//
			//Exclude collider-less hits as they don't count.
			if(null != pathCast.collider)
			{
				//Ignore any rays that hit on ourselves, or children of ourselves,
				//as that would clutter up our real reports on what is blocking our gaze in these instances.
				if(pathCast.collider.gameObject == owningObject ||
				   pathCast.collider.transform.IsChildOf(owningObject.transform))
				{
					continue;
				}
			}
			//
			//
			if(pathCast.distance < closestHit)
			{
				hit = pathCast;
				closestHit = pathCast.distance;
			}
			//
			hasValidHits = true;
		}
		//
		return hasValidHits;
	}



	//
	// find && cast y val/height
	//
	public static bool CheckForGroundUnderneath(ref Vector3 groundPosition,
	                                            float allowedDepth, 
	                                            float leeway 
	                                             )
	{
		RaycastHit hit;
		//
		RaycastHit[] rayHitArray = Physics.RaycastAll(	groundPosition + (leeway*Vector3.up),
		                          						Vector3.down,
		                         						leeway + allowedDepth,
		                         						WorldManager.s_terrainLayerMask);
		int hitsLen = rayHitArray.Length;
		bool hasValidHits = false;
		RaycastHit closestHit = s_dummyRaycastHit;
		float closestDistance = float.PositiveInfinity;
		for(int i = 0; i < hitsLen; i ++)
		{
			//
			hit = rayHitArray[i];
			//
			if(null != hit.collider && hit.collider.isTrigger)
			{
				continue;
			}
			//
			if(hit.distance < closestDistance)
			{
				closestHit = hit;
				closestDistance = hit.distance;
			}
			//
			hasValidHits = true;
		}
		//
		if(hasValidHits)
		{
			groundPosition = closestHit.point;
			groundPosition.y += leeway;
		}
		//
		//
		return hasValidHits;
	}
	//
	public static bool IsNearAnEdge(	Vector3 selfPosition, 
	                                	Vector3 upVector, 
	                              		Vector3 heading, 
	                                	int numSpinIncrements, 
	                                	float radius, 
	                                	LayerMask terrainLayerMask)
	//
	{
		float horizontalRayLen = 5.0f;
		// 360 / numSpinIncrements is integer division before the conversion to float. Example: 7
		// gives 51, so 8 samples come out. Zero throws, and more than 360 gives a zero step, so
		// the loop never ends.
		float spinDeg =  360 / numSpinIncrements;
		for(float i = 0; i < 360.0f; i += spinDeg)
		{
			Quaternion spinQuat = Quaternion.AngleAxis(i, upVector);
			Vector3 sampledDirection = spinQuat * heading;
			//
			bool hitSomething = Physics.Raycast(selfPosition, sampledDirection, radius, terrainLayerMask);
			// A direction that hits terrain within radius counts as blocked, not as an edge. Only
			// open directions get a downward probe, and that probe reaches 5 units.
			if(!hitSomething)
			{
				bool hitGround = hitSomething ? true : Physics.Raycast(selfPosition + radius * sampledDirection, 
				                           													Vector3.down, 
				                           													horizontalRayLen, 
				                                 												terrainLayerMask);
				if(!hitGround)
				{
					return true;
				}
			}
		}
		return false;
	}
	//
	public static Vector3 CalculateEdgeAvoidance(	Vector3 selfPosition, 
	                                            	Vector3 upVector,
	                                            	Vector3 heading, 
	                                            	int numSpinIncrements, 
	                                            	float radius, 
	                                            	LayerMask terrainLayerMask)
	//
	{
		//
		//
		float horizontalRayLen = 5.0f;
		Vector3 summedAvoid = Vector3.zero;
		float spinDeg =  360 / numSpinIncrements;
		for(float i = 0; i < 360.0f; i += spinDeg)
		{
			Quaternion spinQuat = Quaternion.AngleAxis(i, upVector);
			Vector3 sampledDirection = spinQuat * heading;
			//
			bool hitSomething = Physics.Raycast(selfPosition, sampledDirection, radius, terrainLayerMask);
			bool hitGround = hitSomething ? true : Physics.Raycast( selfPosition + radius * sampledDirection, 
			                                                       				Vector3.down, 
			                                                       				horizontalRayLen, 
			                                                      				terrainLayerMask);
			if(!hitGround)
			{
				summedAvoid -= sampledDirection;
			}
			//
		}
		//
		//
		if(summedAvoid.sqrMagnitude > 1.0f)
		{
			summedAvoid.Normalize();
		}
		//
		//
		return summedAvoid;
	}
	//
	//Combination of CalculateEdgeAvoidance + CalculateWallAvoidance,
	//as it is common to avoid edges and walls vs. edges only as a movement constraint for NPCs.
	//
	public static Vector3 CalculateEdgeAndWallAvoidance(	Vector3 selfPosition, 
	                                                   	Vector3 heading, 
	                                                   	int numSpinIncrements, 
	                                                    float radius, 
	                                                    float rayFatness, 
	                                                    LayerMask terrainLayerMask)
	//
	{
		//
		//
		float horizontalRayLen = 5.0f;
		Vector3 summedAvoid = Vector3.zero;
		float spinDeg =  360 / numSpinIncrements;
		for(float i = 0; i < 360.0f; i += spinDeg)
		{
			Quaternion spinQuat = Quaternion.AngleAxis(i, Vector3.up);
			Vector3 sampledDirection = spinQuat * heading;
			//
			Ray forwardRay = new Ray(selfPosition, sampledDirection);
			bool hitSomething = Physics.SphereCast(forwardRay, rayFatness, radius, terrainLayerMask);
			if(hitSomething)
			{
				summedAvoid -= sampledDirection;
				continue;
			}
			//
			bool hitGround = Physics.Raycast(	selfPosition + radius * sampledDirection, 
			                                Vector3.down, 
			                                horizontalRayLen, 
			                                terrainLayerMask);
			if(!hitGround)
			{
				summedAvoid -= sampledDirection;
			}
			//
		}
		//
		//
		if(summedAvoid.sqrMagnitude > 0.0f)
		{
			summedAvoid.Normalize();
		}
		//
		//
		return summedAvoid;
	}
	//
	//Much of this function is stolen from CalculateEdgeAndWallAvoidance except we take a more
	//forgiving raycast along the premise that DamageVolumes are much easier to evaluate
	//if their model doesn't very closely match the affected collider.
	//
	public static Vector3 CalculateHazardAvoidance(Vector3 selfPosition, Vector3 heading, 
	                                               int numSpinIncrements, float radius, 
	                                               bool canFly, bool vulnerableToZapWall, bool vulnerableToFire)
	//
	{
		// A creature that is neither zap nor fire vulnerable skips everything and returns zero.
		// That includes Fear volumes, which HazardRaycast would otherwise report.
		if(!(vulnerableToZapWall || vulnerableToFire))
			return Vector3.zero;
		//
		//
		float horizontalRayLen = 5.0f;
		Vector3 summedAvoid = Vector3.zero;
		float spinDeg =  360 / numSpinIncrements;
		for(float i = 0; i < 360.0f; i += spinDeg)
		{
			Quaternion spinQuat = Quaternion.AngleAxis(i, Vector3.up);
			Vector3 sampledDirection = spinQuat * heading;
			//
			//
			//Workhorse part of this function
			bool hitSomething = HazardRaycast(	selfPosition, 
												sampledDirection, 
												radius, 
			                                	vulnerableToZapWall, 
			                                	vulnerableToFire);
			//
			//
			if(hitSomething)
			{
				summedAvoid -= sampledDirection;
				continue;
			}
			//
			if(!canFly)
			{
				//
				//Can you tell I hate the way Unity evaluates this much? 
				bool hitGround = HazardRaycast(	selfPosition + radius * sampledDirection, 
			                               		Vector3.down, 
			                               		horizontalRayLen, 
				                               	vulnerableToZapWall, 
				                              	vulnerableToFire);		                               	
				//
				if(hitGround)
				{
					summedAvoid -= sampledDirection;
				}
			}
			//
		}
		//
		if(summedAvoid.sqrMagnitude > 0.0f)
		{
			summedAvoid.Normalize();
		}
		//
		return summedAvoid;
	}


	//
	// Originally copied from CalculateEdgeAndWallAvoidance, built to match only walls
	//This does NOT calculate the normal to the wall as its primary goal.
	//Instead, it weights the heading by how slipping perpendicular to the wall avoids the wall.
	//
	public static Vector3 CalculateWallAvoidance(	Vector3 selfPosition, 
	                                             	Vector3 heading, 
	                                             	int numSpinIncrements, 
	                                             	float radius, 
	                                            	float rayFatness, 
	                                             	LayerMask terrainLayerMask)
	//
	{
		//
		//
		Vector3 summedAvoid = Vector3.zero;
		float spinDeg =  360 / numSpinIncrements;
		for(float i = 0; i < 360.0f; i += spinDeg)
		{
			Quaternion spinQuat = Quaternion.AngleAxis(i, Vector3.up);
			Vector3 sampledDirection = spinQuat * heading;
			//
			Ray forwardRay = new Ray(selfPosition, sampledDirection);
			// No ground probe here: only walls within radius plus rayFatness push back.
			bool hitSomething = Physics.SphereCast(forwardRay, rayFatness, radius, terrainLayerMask);
			if(hitSomething)
			{
				summedAvoid -= sampledDirection;
				continue;
			}
		}
		//
		//
		if(summedAvoid.sqrMagnitude > 0.0f)
		{
			summedAvoid.Normalize();
		}
		//
		//
		return summedAvoid;
	}


	//---------------------------------------------------------------------------
	public static bool HazardRaycast(Vector3 selfPosition, Vector3 direction, float distance, 
	                                 bool vulnerableToZapWall, bool vulnerableToFire)
	{
		// Only trigger colliders on the hazard mask count. Zap walls match by layer, Fire by
		// vulnerability, and Fear volumes always count, whatever the flags.
		RaycastHit[] rayHitArray = Physics.RaycastAll(	selfPosition,
		                                          		direction,
		                                        		distance,
		                                            	WorldManager.s_hazardLayerMask);
		int hitLen = rayHitArray.Length;
		for(int i = 0; i < hitLen; i ++)
		{
			RaycastHit hit = rayHitArray[i];
			Collider hitCollider = hit.collider;
			if(null == hitCollider)
				continue;
			//
			if(!hitCollider.isTrigger)
				continue;
			//This raycast only deals with DamageVolumes and their kin.
			GameObject hitGo = hitCollider.gameObject;
			if(hitGo.layer.Equals(WorldManager.s_zapWallLayer) && vulnerableToZapWall)
			{
				return true;
			}
			//
			//
			DamageVolume dam = hitCollider.GetComponent<DamageVolume>();
			if(null != dam)
			{
				switch(dam.localDamageType)
				{
				case DamageType.Fire:
					//
					//
					if(vulnerableToFire)
						return true;
					//
					break;
				// Fear is returned before the vulnerability flags are looked at, so every creature
				// that reaches this check avoids it.
				case DamageType.Fear:
					//
					//
					return true;
				}
			}
		}
		return false;
	}
	//
	//Test if something in the way ...
	public static bool HasClearLineFromSelf(BodyComponent selfBody, Vector3 targetPosition, out RaycastHit hit, bool useSphereCast, GameObject targetToIgnore, LayerMask layerMask)
	{
		// Players cast from the head and everyone else from the collider center, so the same
		// target can be visible to one and not the other.
		Vector3 rayOrigin = selfBody.IsPlayer() ? selfBody.GetHeadPosition() : selfBody.GetColliderCenter();
		float selfRadius = useSphereCast ? selfBody.GetEffectiveRadius() : 0.0f;
		//
		Vector3 unit = targetPosition - rayOrigin;
		float rayLength = unit.magnitude;
		unit.Normalize();
		//
		rayOrigin -= selfRadius * unit;
		RaycastHit[] RayHitArray = selfRadius > 0.0f ? Physics.SphereCastAll(rayOrigin, selfRadius, unit, rayLength, layerMask) :
													Physics.RaycastAll(rayOrigin, unit, rayLength, layerMask);
		//
		bool visualClearance = true;
		int hitsLen = RayHitArray.Length;
		hit = s_dummyRaycastHit;
		// Triggers, the caster and its children, and targetToIgnore with its children are skipped.
		// The first hit left blocks the line. RaycastAll results are not sorted, so the returned
		// hit need not be the nearest one.
		for(int i = 0; i < hitsLen; ++i)
		{
			RaycastHit pathCast = RayHitArray[i];
			if(null != pathCast.collider)
			{
				if(pathCast.collider.isTrigger)
				{
					continue;
				}
				//
				if(pathCast.collider.gameObject == selfBody.gameObject)
				{
					continue;
				}
				//
				//
				if(pathCast.collider.transform.IsChildOf(selfBody.transform))
				{
					continue;
				}
				//
				if(pathCast.collider.gameObject == targetToIgnore) 
				{
					continue;
				}
				//
				if(null != targetToIgnore) 
				if(pathCast.collider.transform.IsChildOf(targetToIgnore.transform))
				{
					continue;
				}
			}
			//
			hit = pathCast;
			visualClearance = false;
			break;
		}
		return visualClearance;
	}
	//
	//
	//
	public static bool HasClearLineFromSelfToTarget(BodyComponent selfBody, GameObject target, bool useColliderCenter, out RaycastHit hit, bool useSphereCast, LayerMask layerMask)
	{
		Vector3 rayOrigin = selfBody.IsPlayer() ? selfBody.GetHeadPosition() : selfBody.GetColliderCenter();
		float selfRadius = useSphereCast ? selfBody.GetEffectiveRadius() : 0.0f;
		//
		//Zomg: Hackhack: 
		Vector3 targetCenter = target.transform.position + Vector3.up;
		//
		//The issue with this that has to be fixed is that it's way more accurate
		//for Brains to have a line to something they can reasonably hit than a line to something
		//it should be considered to have a line-of-sight.
		//
		if(useColliderCenter)
		{
			Collider targetCollider = target.collider;
			if(null != targetCollider)
			{
				targetCenter = targetCollider.bounds.center;
				// The aim point is raised by the cast radius. Example: radius 0.5 aims 0.5 above
				// the bounds center.
				targetCenter.y += selfRadius;
			}
		}
		//
		Vector3 unit = targetCenter - rayOrigin;
		float rayLength = unit.magnitude;
		unit.Normalize();
		//
		rayOrigin -= selfRadius * unit;
		RaycastHit[] RayHitArray = selfRadius > 0.0f ? Physics.SphereCastAll(rayOrigin, selfRadius, unit, rayLength, layerMask) :
													Physics.RaycastAll(rayOrigin, unit, rayLength, layerMask);
		//
		//
		bool visualClearance = true;
		int hitsLen = RayHitArray.Length;
		hit = s_dummyRaycastHit;
		for(int i = 0; i < hitsLen; ++i)
		{
			RaycastHit pathCast = RayHitArray[i];
			if(null != pathCast.collider)
			{
				if(pathCast.collider.isTrigger)
				{
					continue;
				}
				//
				//If we just hit our target, cool beans
				if(pathCast.collider.gameObject == target)
				{
					continue;
				}
				//
				if(pathCast.collider.transform.IsChildOf(target.transform))
				{
					continue;
				}
				//
				//
				if(pathCast.collider.gameObject == selfBody.gameObject)
				{
					continue;
				}
				//
				if(pathCast.collider.transform.IsChildOf(selfBody.transform))
				{
					continue;
				}
			}
			//
			hit = pathCast;
			visualClearance = false;
			break;
		}
		return visualClearance;
	}
	//
	//
	//
	public static bool HasClearLineFromSelfToBody(BodyComponent selfBody, BodyComponent targetBody, out RaycastHit hit, bool useSphereCast, LayerMask layerMask)
	{
		Vector3 rayOrigin = selfBody.IsPlayer() ? selfBody.GetHeadPosition() : selfBody.GetColliderCenter();
		//
		Vector3 goalOffset = targetBody.GetColliderCenter();
		//
		Vector3 rayDirection = goalOffset - rayOrigin;
		float rayLength = rayDirection.magnitude;
		rayDirection.Normalize();
		
		// Unlike the two casts above, this origin is not pulled back by the radius.
		RaycastHit[] rayHitArray = useSphereCast ? Physics.SphereCastAll(rayOrigin, selfBody.GetEffectiveRadius(), rayDirection, rayLength, layerMask) :
													Physics.RaycastAll(rayOrigin, rayDirection, rayLength, layerMask);
		//
		bool visualClearance = true;
		int hitsLen = rayHitArray.Length;
		hit = s_dummyRaycastHit;
		for(int i = 0; i < hitsLen; i ++)
		{
			RaycastHit pathCast = rayHitArray[i];
			//
			if(null != pathCast.collider)
			{
				//Exclude triggers
				if(pathCast.collider.isTrigger)
				{
					continue;
				}
				//
				//If we just hit our target, cool beans
				if(pathCast.collider.gameObject == targetBody.gameObject)
				{
					continue;
				}
				//
				//
				if(pathCast.collider.transform.IsChildOf(targetBody.transform))
				{
					continue;
				}
				//
				//
				if(pathCast.collider.gameObject == selfBody.gameObject)
				{
					continue;
				}
				//
				if(pathCast.collider.transform.IsChildOf(selfBody.transform))
				{
					continue;
				}
			}
			//
			hit = pathCast;
			visualClearance = false;
			break;
		}
		//
		return visualClearance;
	}


	//---------------------------------------------------------------------------
	public static bool CanPathAlongGround(BrainComponentAI queryingBrain, Vector3 to)
	{
		// With no active A* graph, or no nearest node at either end, this reports no path instead
		// of throwing.
		if(null == AstarPath.active)
			return false;
		
		GraphNode selfNode = queryingBrain.GetNearestNodeToSelf();
		if(null == selfNode)
			return false;
		
		GraphNode targetNode = AstarPath.active.GetNearest(to, BrainComponentAI.s_defaultPathingConstraint).node;
		if(null == targetNode)
			return false;
				
		// IsPathPossible checks area connectivity between the nodes only. It ignores distance and
		// does not build a path.
		return PathUtilities.IsPathPossible(selfNode, targetNode);
	}
	//
	public static bool CanLandOn(BrainComponentAI queryingBrain, Vector3 to)
	{
		if(null == AstarPath.active)
			return false;
		
		GraphNode ourNode = queryingBrain.GetNearestNodeToSelf();
		if(null == ourNode)
			return false;
		//
		//The goal may be floating. This has been addressed elsewhere already.
		//If this function is hit with a floating goal, it will sink it to the
		//ground before path determining.
		//
		if(!UtilityMethods.CheckForGroundUnderneath(ref to, 5.0f, 1.0f))
			return false;
		//
		GraphNode myTargetNode = AstarPath.active.GetNearest(to, BrainComponentAI.s_defaultPathingConstraint, ourNode).node;
		if(null == myTargetNode)
			return false;
		//
		return (ourNode.Walkable && myTargetNode.Walkable);
	}


	//
	//
	//
	//---------------------------------------------------------------------------
	public static void LockPlayerCursorToMouseLook(bool wantMouseLook)
	{
		//
		WorldManager.m_PlayerCursorLocked = wantMouseLook;
		// The cursor is hidden exactly when it is locked, so the two are always kept opposite.
		Screen.lockCursor = wantMouseLook;
		Screen.showCursor = !wantMouseLook;
	}


	//---------------------------------------------------------------------------
	private static string FullGameObjectPathName(GameObject go)
	{
		Transform parent = go.transform.parent;
		//
		return (null == parent) ? (go.name) :
			(FullGameObjectPathName(parent.gameObject) + "/" + go.name);
	}


	//---------------------------------------------------------------------------
	public static void Log(string logMsg, GameObject contextObject = null)
	{
		// All of these log helpers do nothing unless debugging is enabled, including Assert and
		// Error, so they must never carry behaviour.
		if(!DebugConsoleScript.IsDebuggingEnabled())
			return;
		//
		if(null == contextObject)
			Debug.Log(logMsg);
		else
			Debug.Log("[" + FullGameObjectPathName(contextObject) + "] " + logMsg, contextObject);
	}


	//---------------------------------------------------------------------------
	public static void LogWarning(string warnMsg, GameObject contextObject)
	{
		if(!DebugConsoleScript.IsDebuggingEnabled())
			return;
		//
		if(null == contextObject)
			Debug.LogWarning(warnMsg);
		else
			Debug.LogWarning("[" + FullGameObjectPathName(contextObject) + "] " + warnMsg, contextObject);
	}


	//---------------------------------------------------------------------------
	public static void Warn(bool bTest, string warnMsg, GameObject contextObject = null)
	{
		if(!DebugConsoleScript.IsDebuggingEnabled())
			return;
		//
		if(!bTest)
		{
			if(null == contextObject)
				Debug.LogWarning(warnMsg);
			else
				Debug.LogWarning("[" + FullGameObjectPathName(contextObject) + "] " + warnMsg, contextObject);
		}
	}


	//---------------------------------------------------------------------------
	public static void Assert(bool bTest, string assertMsg, GameObject contextObject = null)
	{
		if(!DebugConsoleScript.IsDebuggingEnabled())
			return;
		//
		if(!bTest)
		{
			if(null == contextObject)
				Debug.LogError(assertMsg);
			else
				Debug.LogError("[" + FullGameObjectPathName(contextObject) + "] " + assertMsg, contextObject);
		}
	}


	//---------------------------------------------------------------------------
	public static void Error(string errorMsg, GameObject contextObject = null)
	{
		if(!DebugConsoleScript.IsDebuggingEnabled())
			return;
		//
		if(null == contextObject)
			Debug.LogError(errorMsg);
		else
			Debug.LogError("[" + FullGameObjectPathName(contextObject) + "] " + errorMsg, contextObject);
	}


	//---------------------------------------------------------------------------
	// Localize the string and replace tags and newlines. 
	public static string GetOptionallyLocalizedString(string text)
	{
		// Text with the prefix is looked up by the ID after the prefix and gets the tag
		// replacement. Plain text only gets its newlines converted, and the action tags are left
		// as written.
		if(text.StartsWith(kLocalizationPrefix))
		{
			string stringID = text.Substring(kLocalizationPrefix.Length);
			return GetLocalizedString(stringID);
		}
		else if(text.Length > 0) // If we're not doing proper localization, we still want to use newlines and tags.
		{
			text = text.Replace("NEWLINE", "\n");
			text = text.Replace("\\n", "\n");
			
			if(DebugConsoleScript.IsInDEVMode())
			{
				text = "[LOC NEEDED] " + text;
			}
		}
		
		return text;
	}


	//---------------------------------------------------------------------------
	public static string GetLocalizedString(string stringID)
	{
		string translation = I2.Loc.ScriptLocalization.Get(stringID, false);
		
		// A missing key comes back as empty text outside DEV mode. In DEV mode it becomes a
		// visible marker naming the key and language, and that marker skips tag replacement.
		if(translation.Length == 0)
		{
			if(DebugConsoleScript.IsInDEVMode())
			{
				translation = "[LOC MISSING] " + stringID + " (" + I2.Loc.LocalizationManager.CurrentLanguage + ")";
				Debug.LogWarning(translation);
			}
			
			return translation;
		}
		
		// Replace newlines, both the NEWLINE keyword and escaped "\n" sequences.
		translation = translation.Replace("NEWLINE", "\n");
		translation = translation.Replace("\\n", "\n");
		
		// Replace tags
		bool usingMouseAndKeyboard = TMCInputManager.IsUsingMouseAndKeyboard();
		
		ReplaceActionTagWithMappedInput(ref translation, "[Frob]", TMCInputManager.s_inputMappingFrob, usingMouseAndKeyboard);
		ReplaceActionTagWithMappedInput(ref translation, "[ThrowPickup]", TMCInputManager.s_inputMappingThrowPickup, usingMouseAndKeyboard);
		ReplaceActionTagWithMappedInput(ref translation, "[Fill]", TMCInputManager.s_inputMappingFill, usingMouseAndKeyboard);
		ReplaceActionTagWithMappedInput(ref translation, "[Drain]", TMCInputManager.s_inputMappingDrain, usingMouseAndKeyboard);
		ReplaceActionTagWithMappedInput(ref translation, "[Inspect]", TMCInputManager.s_inputMappingInspect, usingMouseAndKeyboard);
		ReplaceActionTagWithMappedInput(ref translation, "[Inventory]", TMCInputManager.s_inputMappingInventory, usingMouseAndKeyboard);
		ReplaceActionTagWithMappedInput(ref translation, "[Map]", TMCInputManager.s_inputMappingMap, usingMouseAndKeyboard);
		ReplaceActionTagWithMappedInput(ref translation, "[CycleEquipment]", TMCInputManager.s_inputMappingCycleEquipment, usingMouseAndKeyboard);
		ReplaceActionTagWithMappedInput(ref translation, "[EquipTrap]", TMCInputManager.s_inputMappingEquipTrap, usingMouseAndKeyboard);
		ReplaceActionTagWithMappedInput(ref translation, "[EquipWaypoint]", TMCInputManager.s_inputMappingEquipWaypoint, usingMouseAndKeyboard);
		ReplaceActionTagWithMappedInput(ref translation, "[CycleAlly]", TMCInputManager.s_inputMappingCycleAlly, usingMouseAndKeyboard);
		ReplaceActionTagWithMappedInput(ref translation, "[MoveForward]", TMCInputManager.s_inputMappingMoveForward, usingMouseAndKeyboard);
		ReplaceActionTagWithMappedInput(ref translation, "[MoveLeft]", TMCInputManager.s_inputMappingMoveLeft, usingMouseAndKeyboard);
		ReplaceActionTagWithMappedInput(ref translation, "[MoveBackwards]", TMCInputManager.s_inputMappingMoveBackwards, usingMouseAndKeyboard);
		ReplaceActionTagWithMappedInput(ref translation, "[MoveRight]", TMCInputManager.s_inputMappingMoveRight, usingMouseAndKeyboard);
		
		return translation;
	}


	//---------------------------------------------------------------------------
	private static void ReplaceActionTagWithMappedInput(ref string stringToEvaluate, string actionTag, TMCInputMapping inputMapping, bool usingMouseAndKeyboard)
	{
		if(stringToEvaluate.Contains(actionTag))
		{
			// The bound input name is put back inside square brackets, so a [Frob] tag reads as
			// something like [E] in the shown text.
			stringToEvaluate = stringToEvaluate.Replace(actionTag, "[" + inputMapping.GetInputName(usingMouseAndKeyboard, false) + "]");
		}
	}


	//---------------------------------------------------------------------------
	public static string GetSystemInfo()
	{
		string systemInfo = string.Empty;
		
		// DEV takes precedence, and QA is shown only when debugging is on but the build is not in
		// DEV mode.
		if(DebugConsoleScript.IsInDEVMode())
		{
			systemInfo += "[DEV] ";
		}
		else if(DebugConsoleScript.IsDebuggingEnabled())
		{
			systemInfo += "[QA] ";
		}
		
		systemInfo += DebugConsoleScript.GetBuildLabel() + "\n";

		systemInfo += SystemInfo.deviceName + " | " + SystemInfo.processorCount + " Cores | " + Screen.width + " x " + Screen.height + "\n";

		systemInfo += SystemInfo.operatingSystem + "\n";
		systemInfo += "[" + SystemInfo.systemMemorySize + "MB RAM] " + SystemInfo.processorType + "\n";
		systemInfo += "[" + SystemInfo.graphicsMemorySize + "MB VRAM] " + SystemInfo.graphicsDeviceVendor + " " + SystemInfo.graphicsDeviceName + "\n";
		systemInfo += "[" + TMCOptions.DetectGraphicsPixelQuality().ToString() + "PixelQuality] " + "[" + TMCOptions.DetectGraphicsTextureQuality().ToString() + "TextureQuality] " + "Shader: " + SystemInfo.graphicsShaderLevel + " | FillRate: " + SystemInfo.graphicsPixelFillrate;
		
		return systemInfo;
	}


	//---------------------------------------------------------------------------
	public static string GetSaveFileInfo()
	{
		string saveFileInfo = "SavePath: " + SaveLoadManager.GetSaveFilePath() + "\n";
		saveFileInfo += "PROgressSaveVersion: " + SaveLoadManager.kPROgressFileVersion.ToString() + " (Loaded " + SaveLoadManager.s_loadedPROgressFileVersion.ToString() + ")\n";
		saveFileInfo += "SceneSaveVersion: " + SaveLoadManager.kSceneFileVersion.ToString() + " (Loaded " + SaveLoadManager.s_loadedSceneFileVersion.ToString() + ")\n";
		saveFileInfo += "OptionsSaveVersion: " + SaveLoadManager.kOptionsFileVersion.ToString() + " (Loaded " + SaveLoadManager.s_loadedOptionsFileVersion.ToString() + ")\n";
		saveFileInfo += "LayoutSaveVersion: " + SaveLoadManager.kLayoutFileVersion.ToString() + " (Loaded " + SaveLoadManager.s_loadedLayoutFileVersion.ToString() + ")";
		
		return saveFileInfo;
	}


	//---------------------------------------------------------------------------
	public static T GetComponentAmongstFirstLevelChildren<T>(this Transform root) where T : Behaviour // Used for searching the instantiated children of a spawn point.
	{
		int childCount = root.childCount;
		for(int i = 0; i < childCount; i ++)
		{
			Transform child = root.GetChild(i);
			// Only direct children are searched, not grandchildren or the root itself. The first
			// match in child order wins.
			T pComp = child.GetComponent<T>();
			if(pComp)
			{
				return pComp;
			}
		}
		
		// No T found directly attached to any child transform.
		return null;
	}


	//---------------------------------------------------------------------------
	public static Transform FindInChildren(this Transform parent, string name) 
	{		
		int childCount = parent.childCount;
		
		if(childCount == 0)
		{
			return null; 
		}
		
		for(int i = 0; i < childCount; i++) 
		{
			Transform child = parent.GetChild(i);
			
			if(child.name.Equals(name)) 
			{
				return child;
			}
		}
		
		// The search is breadth-first by level: direct children are checked by name before any
		// recursion, so the shallowest match wins over an earlier deep one.
		for(int i = 0; i < childCount; i++) 
		{
			Transform child = parent.GetChild(i);
			Transform recurse = FindInChildren(child, name);
			
			if(recurse) 
			{
				return recurse;
			}
		}

		return null;
	}


	//---------------------------------------------------------------------------
	// Rotate rotatingSocket towards targetPosition.
	public static void AimTowards(ref Transform rotatingSocket, Transform bodyTransform, Vector3 targetPosition, float rotationPerSecondInDegrees, float deltaSeconds, float maxRotationInDegrees)
	{
		// This is looked up relative to the socket's position but rolled about the body's up
		// vector. A target right on the socket position gives a zero look vector.
		Quaternion targetToQuat = Quaternion.LookRotation(targetPosition - rotatingSocket.position, bodyTransform.up);
		
		// If we're asking the body to rotate too quickly, reduce the amount by which it should be rotated on this pass (slerp).
		
		Quaternion bodyRotation = bodyTransform.rotation;
		// The clamp is measured against the body's rotation, not the socket's. The aim may stray
		// at most maxRotationInDegrees from where the body faces. Example: a 120 degree target
		// with a 60 degree limit slerps halfway (60/120) from the body rotation.
		float rotationAngle = Quaternion.Angle(bodyRotation, targetToQuat);
		if(rotationAngle > maxRotationInDegrees)
		{
			targetToQuat = Quaternion.Slerp(bodyRotation, targetToQuat, maxRotationInDegrees / rotationAngle);
		}
		
		// After the clamp, the socket turns at most rotationPerSecondInDegrees * deltaSeconds this
		// frame. Example: 90 deg/s over 0.02 s is 1.8 degrees.
		rotatingSocket.rotation = Quaternion.RotateTowards(rotatingSocket.rotation, targetToQuat, rotationPerSecondInDegrees * deltaSeconds);
	}


	//---------------------------------------------------------------------------
	public static void Swap<T>(ref T a, ref T b)
	{
		T temp = a;
		a = b;
		b = temp;
	}


	//---------------------------------------------------------------------------
	public static bool AddToListIfUnique<T>(ref System.Collections.Generic.List<T> listToAddTo, T value)
	{
		// Contains is a linear scan, so each add costs O(n) on the list size.
		if(listToAddTo.Contains(value))
		{
			return false;
		}
		else
		{
			listToAddTo.Add(value);
			return true;
		}
	}


	//---------------------------------------------------------------------------
	public static bool TrimNullsFromList<T>(ref System.Collections.Generic.List<T> listToTrimNullsFrom)
	{
		bool wasChanged = false;
		
		int itemCount = listToTrimNullsFrom.Count;
		// This walks backwards so RemoveAt does not shift entries that have not been checked yet.
		for(int i = itemCount - 1; i >= 0; -- i)
		{
			T comparable = listToTrimNullsFrom[i];
			// The cast to object makes this a reference null test. A destroyed Unity object that
			// still has a live reference is not removed.
			if((object)comparable == null)
			{
				listToTrimNullsFrom.RemoveAt(i);
				wasChanged = true;
			}
		}
		
		return wasChanged;
	}


	//---------------------------------------------------------------------------
	public static Vector3 CalculateRicochet(Vector3 incoming, Vector3 normal, float restitution)
	{
		Vector3 reflection = Vector3.Reflect(incoming, normal);
		reflection *= restitution;
		return reflection;
	}


	//---------------------------------------------------------------------------
	public static void ExitApplication()
	{
		Application.Quit();
	}


	//---------------------------------------------------------------------------
	public static bool CollidesWithLayer(GameObject testedObject, LayerMask layerMask)
	{
		// Bit N of the mask matches layer N. Example: layer 8 tests the bit 1 << 8 = 256.
		bool result = ((int)layerMask & (1 << testedObject.layer)) != 0;
		
		return result;
	}


	//---------------------------------------------------------------------------
	public static void HermiteSplinePosition(ref Vector3 lerpedPosition, Vector3 startPosition, Vector3 startTangent, Vector3 endPosition, Vector3 endTangent, float t)
	{
		// When t=0 this returns startPosition and when t=1 it returns endPosition. The tangents
		// only shape the curve in between, and t outside 0..1 extrapolates.
		float tSquared = t * t;
		float tCubed = tSquared * t;
		
		// http://cubic.org/docs/hermite.htm
		// The math:
		//  x = starting position * (2t^3 - 3t^2 + 1)
		//      + starting tangent * (t^3 - 2t^2 + t)
		//      + ending position * (3t^2 - 2t^3)
		//      + ending tangent  * (t^3 - t^2)
		lerpedPosition = startPosition * (2.0f * tCubed - 3.0f * tSquared + 1.0f)
			+ startTangent * (tCubed - 2.0f * tSquared + t)
			+ endPosition * (3.0f * tSquared - 2.0f * tCubed)
			+ endTangent * (tCubed - tSquared);
		
		// Note: I'm ignoring the specialized case where the spline is linear in x and z. 
		// Didn't seem worth the added comparison/branch code just to save two multiplications, four additions, and two absolute values.
	}


	//---------------------------------------------------------------------------
	public static void HermiteVerticalSplinePosition(ref Vector3 lerpedPosition, Vector3 startPosition, float startTangent, Vector3 endPosition, float endTangent, float t)
	{
		float tSquared = t * t;
		float tCubed = tSquared * t;
		
		// Only y follows the Hermite curve. x and z move linearly, so a horizontal path stays
		// straight while the height arcs.
		lerpedPosition.x = Mathf.Lerp(startPosition.x, endPosition.x, t);
		lerpedPosition.z = Mathf.Lerp(startPosition.z, endPosition.z, t);
		
		// http://cubic.org/docs/hermite.htm
		// The math:
		//  y = starting position * (2t^3 - 3t^2 + 1)
		//      + starting tangent * (t^3 - 2t^2 + t)
		//      + ending position * (3t^2 - 2t^3)
		//      + ending tangent  * (t^3 - t^2)
		lerpedPosition.y = startPosition.y * (2.0f * tCubed - 3.0f * tSquared + 1.0f)
			+ startTangent * (tCubed - 2.0f * tSquared + t)
			+ endPosition.y * (3.0f * tSquared - 2.0f * tCubed)
			+ endTangent * (tCubed - tSquared);
	}


	//---------------------------------------------------------------------------
	public static Coroutine WaitForRealtimeSeconds(MonoBehaviour coroutineOwner, float realtimeSeconds)
	{
		// The coroutine belongs to coroutineOwner, so disabling or destroying that owner stops the
		// wait.
		return coroutineOwner.StartCoroutine(DoWaitForRealtimeSeconds(realtimeSeconds));
	}


	//---------------------------------------------------------------------------
	// Grr. Unity annoyances.
	// You can't directly iterate over < System.Collections.Generic.IEnumerator<MonoBehaviour> > returning results from this function.
	private static System.Collections.Generic.IEnumerator<MonoBehaviour> DoWaitForRealtimeSeconds(float realtimeSeconds)
	{
		float timeRemaining = realtimeSeconds;
		// The countdown uses unscaled time, so it keeps running while timeScale is zero. It stops
		// only while s_isAppExecutionPaused is set. A zero or negative duration ends without
		// waiting a frame.
		while(timeRemaining > 0.0f)
		{
			if(!GlobalManagers.s_isAppExecutionPaused)
			{
				timeRemaining -= Time.unscaledDeltaTime;
			}
			
			yield return null; // Wait till the next frame.
		}
	}


	//---------------------------------------------------------------------------
	// Handles the case where the tag we're looking for doesn't exist - in which case we don't want to read.
	// The result is stored in varToRead.
	//  - Returns true if we read from the file, false if we did not.
	public static bool SafeRead<T>(ref T varToRead, ES2Reader activeReader, string descriptionTag)
	{
		// When the tag is absent, varToRead keeps whatever the caller put in it, so callers should
		// preset it to the default they want.
		bool hasTag = activeReader.TagExists( descriptionTag );
		if(hasTag)
		{
			varToRead = activeReader.Read<T>( descriptionTag );
		}
		
		return hasTag;
	}


	//---------------------------------------------------------------------------
	public static void SafeIgnoreCollision(Collider a, Collider b, bool wantIgnore)
	{
		// Passing the same collider twice, a destroyed or null one, or a disabled one makes this a
		// silent no-op rather than a call into Physics.IgnoreCollision.
		if(a == b)		return;
		if(!a || !a.enabled)	return;
		if(!b || !b.enabled)	return;
		//
		//
		Physics.IgnoreCollision( a, b, wantIgnore );
	}


	//---------------------------------------------------------------------------
	public static bool SanitizeUserString(ref string userString)
	{
		bool dirty = false;
		// Bad characters are replaced one for one with '_', so the length never changes, and a new
		// string is built only when something was replaced.
		char[] characters = userString.ToCharArray();
		int strLen = characters.Length;
		//
		for(int i = 0; i < strLen; ++i)
		{
			if(!IsSupportedChar(characters[i]))
			{
				dirty = true;
				characters[i] = '_';
			}
		}
		//
		if(dirty)
		{
			userString = new string(characters);
		}
		//
		return dirty;
	}


	//---------------------------------------------------------------------------
	private static bool IsSupportedChar(char c)
	{
		// Only printable ASCII from space through tilde passes, so tabs, newlines and every
		// non-ASCII letter are rejected.
		if(c < ' ')
			return false;
		//
		if(c > '~')
			return false;
		//
		return true;
	}


	//---------------------------------------------------------------------------
	public static SupportedLanguage DetectDefaultLanguage()
	{
		SystemLanguage detectedLanguage = Application.systemLanguage;
		
		switch(detectedLanguage)
		{
		case SystemLanguage.French:
			return SupportedLanguage.French;
		case SystemLanguage.Italian:
			return SupportedLanguage.Italian;
		case SystemLanguage.German:
			return SupportedLanguage.German;
		case SystemLanguage.Spanish:
			return SupportedLanguage.Spanish;
		default:
			//Hackhack: Should buckets use flags to show unsupported or non-implemented languages?
			return SupportedLanguage.English;
		}
	}


	//---------------------------------------------------------------------------
	//This differs fundamentally from a circle test
	public static bool IsInsideEllipsoid(float x, float y, float xMax, float yMax)
	{
		if(Mathf.Abs(x) > xMax)
		{
			return false;
		}
		//
		if(Mathf.Abs(y) > yMax)
		{
			return false;
		}
		//
		//
		//
		return((x*x*yMax*yMax + y*y*xMax*xMax) < (xMax*xMax*yMax*yMax));
	}
}
