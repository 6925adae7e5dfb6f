/*
 * Builds line visuals for the UI and converts colours. Box drawing starts from an object's
 * renderer bounds or from combined mesh corners. It ends as four LineRenderer segments, each made
 * by SpawnBeam from a prefab on MindSpaceUIManager and parented under a new "LineBox" object.
 * ConnectCircuitry builds an axis-aligned path point by point, and SpawnCircuit then turns
 * consecutive points into textured beams. The hex helpers convert Color channels to and from
 * "#RRGGBB" strings, and the cycle helper maps elapsed time to a blend of cyan, yellow and
 * magenta.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TMC_GUIUtilityMethods
{
	/// <summary>
	/// Shared by every SpawnCircuit call and replaced at the start of each one.
	/// </summary>
	static List<Vector3>.Enumerator s_circuitNodesIterator;

    /// <summary>
    /// Renderer bounds are in world space, and the resulting LineBox is parented under the object
    /// so it moves and is destroyed with it.
    /// </summary>
    public static GameObject DrawBoxAroundObject(GameObject boxedObject, Color lineColor, float lineWidth, Vector2 padding)
    {
		Bounds boxedObBounds = boxedObject.renderer.bounds;
        GameObject spawnedBox = DrawBoxAroundBounds(boxedObBounds, lineColor, lineWidth, padding);
		spawnedBox.transform.parent = boxedObject.transform;

		return spawnedBox;
    }

    public static GameObject DrawBoxAroundBounds(Bounds boxedObBounds, Color lineColor, float lineWidth, Vector2 padding)
    {
        // A 0 or negative thickness would apply paddingX across the whole width 
        // we don't want that since we just want to increase the border thickness
        // not make the whole element wider
        float paddingX = padding.x * Mathf.Min(Mathf.Ceil(boxedObBounds.extents.x - 0.1f), 1);

        // Padding on X applies only when the half-width exceeds 0.1. An extent of 0.05 gives
        // Ceil(-0.05) = 0 and no padding, while 0.5 gives Ceil(0.4) = 1 and the full padding.x.
        // Depth follows the same rule but also uses padding.x.
        float extentX = boxedObBounds.extents.x + paddingX;
        float extentY = boxedObBounds.extents.y + padding.y;

        float paddingZ = padding.x * Mathf.Min(Mathf.Ceil(boxedObBounds.extents.z - 0.1f), 1);
        float extentZ = boxedObBounds.extents.z + paddingZ;

        // The corners run front-left to back-right, so the quad lies on the box's diagonal plane;
        // for flat bounds with zero depth it is the padded rectangle. They are listed in loop
        // order so the lines trace the outline instead of crossing it.
        Vector3 topLeftFront = new Vector3(boxedObBounds.center.x - extentX, boxedObBounds.center.y + extentY, boxedObBounds.center.z - extentZ);
        Vector3 topRightBack = new Vector3(boxedObBounds.center.x + extentX, boxedObBounds.center.y + extentY, boxedObBounds.center.z + extentZ);
        Vector3 bottomLeftFront = new Vector3(boxedObBounds.center.x - extentX, boxedObBounds.center.y - extentY, boxedObBounds.center.z - extentZ);
        Vector3 bottomRightBack = new Vector3(boxedObBounds.center.x + extentX, boxedObBounds.center.y - extentY, boxedObBounds.center.z + extentZ);

        List<Vector3> points = new List<Vector3>();
        points.Add(topLeftFront);
        points.Add(topRightBack);
        points.Add(bottomRightBack);
        points.Add(bottomLeftFront);

        GameObject drawnBox = DrawBoxAroundPoints(points, lineColor, lineWidth);
        return drawnBox;
    }

    /// <summary>
    /// Needs at least four points and uses only the first four. The lines join 0-1, 1-2, 2-3 and
    /// 3-0 to close the loop.
    /// </summary>
    public static GameObject DrawBoxAroundPoints(List<Vector3> points, Color lineColor, float lineWidth)
    {
        GameObject drawnBox = new GameObject("LineBox");

        // Spawn all the lines
        Vector3 point0 = points[0];
        Vector3 point1 = points[1];
        Vector3 point2 = points[2];
        Vector3 point3 = points[3];

        SpawnLine(drawnBox, point0, point1, lineColor, lineWidth);
        SpawnLine(drawnBox, point1, point2, lineColor, lineWidth);
        SpawnLine(drawnBox, point2, point3, lineColor, lineWidth);
        SpawnLine(drawnBox, point3, point0, lineColor, lineWidth);

		return drawnBox;
    }

	/// <summary>
	/// Moves from source to destination one axis at a time, X, then Z, then Y, adding only corners
	/// that differ from the previous one. Example: (0,0,0) to (2,1,3) appends (0,0,0), (2,0,0),
	/// (2,0,3), (2,1,3).
	/// </summary>
	public static void ConnectCircuitry(ref List<Vector3> circuit, Vector3 source, Vector3 destination)
	{
		// Skipping a source that already ends the list lets chained calls share corners without
		// duplicates.
		if (circuit.Count < 1 || !circuit[circuit.Count - 1].Equals(source))
		{
			circuit.Add(source);
		}

		Vector3 prevEndPoint = source;
		Vector3 newEndPoint = source;

		newEndPoint.x = destination.x;
		if (!prevEndPoint.Equals(newEndPoint))
		{
			circuit.Add(newEndPoint);
		}

		prevEndPoint = newEndPoint;
		newEndPoint.z = destination.z;
		if (!prevEndPoint.Equals(newEndPoint))
		{
			circuit.Add(newEndPoint);
		}

		prevEndPoint = newEndPoint;
		newEndPoint.y = destination.y;
		if (!prevEndPoint.Equals(newEndPoint))
		{
			circuit.Add(newEndPoint);
		}
	}

	/// <summary>
	/// Consecutive pairs become beams, so n points give n-1 beams and an empty or single-point list
	/// gives none.
	/// </summary>
	public static void SpawnCircuit(GameObject owner, List<Vector3> circuit)
	{
		Vector3 start = Vector3.zero;

		s_circuitNodesIterator = circuit.GetEnumerator();

		Vector3 end;
		bool bFirst = true;
		while (s_circuitNodesIterator.MoveNext())
		{
			end = s_circuitNodesIterator.Current;
			if (bFirst)
			{
				bFirst = false;
			}
			else
			{
				LineRenderer spawnedBeam;
				float distance = Vector3.Distance(start, end);
				spawnedBeam = SpawnBeam(owner, MindSpaceUIManager.s_circuitryPrefab, start, end, MindSpaceUIManager.s_HeroGUIColor, MindSpaceUIManager.kCircuitryWidth);
				// Tiling grows with length to keep texture density constant; a 4-unit segment
				// repeats it 3 times.
				spawnedBeam.material.SetTextureScale("_MainTex", new Vector2(distance * .75f, 1.0f));
			}
			start = end;
		}
	}



	public static LineRenderer SpawnLine(GameObject owner, Vector3 start, Vector3 end, Color lineColor, float lineWidth)
	{
		return SpawnBeam(owner, MindSpaceUIManager.s_boxLinePrefab, start, end, lineColor, lineWidth);
    }

	/// <summary>
	/// The prefab must carry a LineRenderer. The beam is placed at start with the owner's rotation
	/// and set to one two-point segment of uniform width and colour.
	/// </summary>
	public static LineRenderer SpawnBeam(GameObject owner, GameObject beamPrefab, Vector3 start, Vector3 end, Color lineColor, float lineWidth)
	{
		GameObject spawnedBeam = UnityEngine.Object.Instantiate(beamPrefab, start, owner.transform.rotation) as GameObject;
		LineRenderer actualBeam = spawnedBeam.GetComponent<LineRenderer>();

		actualBeam.SetVertexCount(2);
		actualBeam.SetWidth(lineWidth, lineWidth);
		actualBeam.SetPosition(0, start);
		actualBeam.SetPosition(1, end);
		actualBeam.SetColors(lineColor, lineColor);

		spawnedBeam.transform.SetParent(owner.transform);

		return actualBeam;
	}

    /// <summary>
    /// Returns the top-left, top-right, bottom-right and bottom-left corners of the XY rectangle
    /// around all the meshes, at the depth of the combined bounds' centre.
    /// </summary>
    public static List<Vector3> GetCornersCombinedMesh(List<MeshFilter> filters)
    {
        List<Vector3> ret = new List<Vector3>(4);

        GameObject combinerObj = new GameObject();
        MeshFilter meshFilter = combinerObj.AddComponent<MeshFilter>();

        CombineInstance[] combine = new CombineInstance[filters.Count];
        for (int i = 0; i < filters.Count; i++)
        {
            combine[i].mesh = filters[i].mesh;
            // Baking each mesh with its local-to-world matrix puts the combined bounds in world
            // space. The new combiner object has an identity transform, so TransformPoint below
            // leaves the corners unchanged.
            combine[i].transform = filters[i].transform.localToWorldMatrix;
        }

        Mesh combinedMesh = new Mesh();
        combinedMesh.CombineMeshes(combine, true);
        combinedMesh.RecalculateBounds();
        meshFilter.sharedMesh = combinedMesh;

        // Determine new box corner points
        Vector3 topLeft = new Vector3(combinedMesh.bounds.center.x - combinedMesh.bounds.extents.x,
                                    combinedMesh.bounds.center.y + combinedMesh.bounds.extents.y,
                                    combinedMesh.bounds.center.z);
        topLeft = meshFilter.transform.TransformPoint(topLeft);

        Vector3 topRight = new Vector3(combinedMesh.bounds.center.x + combinedMesh.bounds.extents.x,
                                    combinedMesh.bounds.center.y + combinedMesh.bounds.extents.y,
                                    combinedMesh.bounds.center.z);
        topRight = meshFilter.transform.TransformPoint(topRight);

        Vector3 bottomRight = new Vector3(combinedMesh.bounds.center.x + combinedMesh.bounds.extents.x,
                                        combinedMesh.bounds.center.y - combinedMesh.bounds.extents.y,
                                        combinedMesh.bounds.center.z);
        bottomRight = meshFilter.transform.TransformPoint(bottomRight);

        Vector3 bottomLeft = new Vector3(combinedMesh.bounds.center.x - combinedMesh.bounds.extents.x,
                                    combinedMesh.bounds.center.y - combinedMesh.bounds.extents.y,
                                    combinedMesh.bounds.center.z);
        bottomLeft = meshFilter.transform.TransformPoint(bottomLeft);

        // Construct corners
        ret.Add(topLeft);
        ret.Add(topRight);
        ret.Add(bottomRight);
        ret.Add(bottomLeft);

        // Destroy the combiner object and mesh used to generate these
        GameObject.Destroy(combinerObj);
        // The corners are already copied out as values, so the deferred destruction does not
        // affect the returned list.
        GameObject.Destroy(combinedMesh);

        return ret;
    }

    public static string ConvertColorToHTMLString(Color entryColor)
    {
        string hexString = "#" + ConvertRatioToHEXString(entryColor.r) + ConvertRatioToHEXString(entryColor.g) + ConvertRatioToHEXString(entryColor.b);

        return hexString;
    }

    public static string ConvertRatioToHEXString(float ratio)
    {
        ratio = Mathf.Clamp01(ratio);
        // Example: 0.2 becomes 51, written "33"; 0.04 becomes 10, written "A" and padded to "0A".
        // Alpha is never written.
        int intValue = Mathf.RoundToInt(255.0f * ratio);
        string hexString = string.Format("{0:X}", intValue).PadLeft(2, '0');

        return hexString;
    }


    /// <summary>
    /// Reads only characters 1 to 6 after a leading character, and alpha stays 1. A shorter string
    /// makes Substring throw, and non-hex digits make the parse throw.
    /// </summary>
    public static Color ConvertHTMLStringToColor(string htmlString)
    {
        Color ret = Color.white;

        ret.r = Convert2DigitHEXStringToColorRatio(htmlString.Substring(1, 2));
        ret.g = Convert2DigitHEXStringToColorRatio(htmlString.Substring(3, 2));
        ret.b = Convert2DigitHEXStringToColorRatio(htmlString.Substring(5, 2));

        return ret;
    }

    public static float Convert2DigitHEXStringToColorRatio(string hexString)
    {
        // "FF" gives 255 / 255 = 1.0, and "80" gives about 0.502.
        int intValue = Int32.Parse(hexString, System.Globalization.NumberStyles.HexNumber);
        float ratioValue = (float)intValue / 255;

        return ratioValue;
    }

    // Old pro cyan-magenta-yellow cycle
    public static Color CalculateOldProCycleColor(float timeSinceStartup)
    {
        // The sine and cosine are remapped from [-1, 1] to [0, 1]. The first blends cyan toward
        // yellow, and the second pulls that toward magenta, so at time 0 the result is fully
        // magenta. With hackApexAlpha at 1, the multiply and clamp change nothing.
        const float cosTime = 5.5f;
        const float sinTime = 9.9f;
        const float hackApexAlpha = 1;
        float sinAlpha = Mathf.Sin(timeSinceStartup * sinTime);
        sinAlpha *= hackApexAlpha;
        sinAlpha = Mathf.Clamp(sinAlpha, -1, 1);
        sinAlpha = 0.5f + 0.5f * sinAlpha;

        float cosAlpha = Mathf.Cos(timeSinceStartup * cosTime);
        cosAlpha *= hackApexAlpha;
        cosAlpha = Mathf.Clamp(cosAlpha, -1, 1);
        cosAlpha = 0.5f + 0.5f * cosAlpha;

        Color ret = Color.Lerp(Color.cyan, Color.yellow, sinAlpha);
        ret = Color.Lerp(ret, Color.magenta, cosAlpha);
        return ret;
    }
}
