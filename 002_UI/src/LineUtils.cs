using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Utility class for liquid lines.  Used to calculate them colliders for interactiving with the environment.
/// </summary>
public class LineUtils
{
	/// <summary>
	/// Adds the collision to line.  This adds a series of capsule colliders along a line for collision detection
	/// </summary>
	/// <param name="line">Line.</param>
	/// <param name="currentDrawingPoints">Current drawing points.</param>
	/// <param name="layer">Layer.</param>
	/// <param name="colliderScale">Collider scale.</param>
	public static void AddCollisionToLine(LineRenderer line, Vector3[] currentDrawingPoints, int layer = 17, float colliderScale = 1)
	{
		// Only read once i > 0, and by then it holds the previous point, so this starting value is
		// never used.
		Vector3 end = Vector3.one;
		Vector3 actualCenter = line.GetComponent<Renderer>().bounds.center;
		//Fix line to center
		line.transform.position = actualCenter;

		List<Vector3> relativeLinePoints = new List<Vector3>();
		Vector2 newSize = Vector2.down;
		Vector3 relative = Vector3.back;
		Vector3 point = Vector3.forward;
		for (int i = 0, count = currentDrawingPoints.Length; i < count; ++i)
		{
			point = currentDrawingPoints[i];
			relative = point - actualCenter;
			relativeLinePoints.Add(relative);
			
			if (i > 0)
			{
				GameObject go = new GameObject();
				go.name = "LineCollider"; //testing only
				go.layer = layer;
				go.transform.SetParent(line.transform, false);
				CapsuleCollider2D capCollider = go.AddComponent<CapsuleCollider2D>();
				// Measured before end is overwritten with the midpoint below; swapping the order
				// would give half the segment length.
				float distance = Vector3.Distance(end, point);
				// Example: segment (0,0) to (2,2) gives distance about 2.83 and a collider centred
				// at (1,1).
				end.x = (end.x + point.x) / 2;
				end.y = (end.y + point.y) / 2;
				go.transform.position = end;
				capCollider.offset = Vector2.zero;
				//Get angle between the two points
				float angle = Mathf.Atan2(point.y - end.y, point.x - end.x);
				// The capsule spans the segment plus one line width, so its rounded ends overlap
				// the neighbouring capsules; distance 2 and width 0.2 give 2.2 by 0.2 ×
				// colliderScale.
				newSize.x = distance + line.startWidth;
				newSize.y = line.startWidth * colliderScale;
				capCollider.direction = CapsuleDirection2D.Horizontal;
				capCollider.size = newSize;
				// 57.29578 converts the radian angle to degrees (180/π); rotation is about the z
				// axis only.
				go.transform.Rotate(Vector3.forward, 57.29578f * angle);
			}
			end = point;
		}
	}

	/// <summary>
	/// Returns the nearest vertex, not a projection onto a segment; a line with no positions
	/// returns inputPos unchanged.
	/// </summary>
	public static Vector3 ClosestPointOnLine(LineRenderer line, Vector3 inputPos)
	{
		Vector3 resultPos = inputPos;
		float minDist = float.MaxValue;
		int resultIndex = -1;
		Vector3[] linePoints = new Vector3[line.positionCount];
		line.GetPositions(linePoints);
		for (int i = 0, iCount = linePoints.Length; i < iCount; ++i)
		{
			// Squared distance keeps the same ordering as distance without a square root.
			float currentDist = Vector3.SqrMagnitude(linePoints[i] - inputPos);
			if (currentDist < minDist)
			{
				minDist = currentDist;
				resultIndex = i;
			}
		}

		if (resultIndex > -1)
		{
			resultPos = linePoints[resultIndex];
		}
			
		return resultPos;
	}
}
