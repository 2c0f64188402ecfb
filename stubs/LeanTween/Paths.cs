// Replacement for LeanTween's LTSpline and LTBezierPath, written from their two callers (MapLogic
// and HubLogicScript), not from LeanTween's code: a curve measured by length, and place2d.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Catmull-Rom curve through pts[1..n-2]; pts[0] and pts[n-1] only steer its ends.
/// </summary>
public class LTSpline
{
	readonly PathByLength path;

	public LTSpline(params Vector3[] pts)
	{
		List<Vector3> samples = new List<Vector3>();
		for (int i = 1; i + 2 < pts.Length; i++)
			for (int s = 0; s <= PathByLength.Steps; s++)
			{
				float t = (float)s / PathByLength.Steps, t2 = t * t, t3 = t2 * t;
				Vector3 p0 = pts[i - 1], p1 = pts[i], p2 = pts[i + 1], p3 = pts[i + 2];
				samples.Add(0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3));
			}
		path = new PathByLength(samples);
	}

	public void place2d(Transform transform, float ratio) { path.Place2d(transform, ratio); }
}

/// <summary>
/// One cubic Bezier segment per four points: start, control, control, end.
/// </summary>
public class LTBezierPath
{
	readonly PathByLength path;

	public LTBezierPath(Vector3[] pts)
	{
		List<Vector3> samples = new List<Vector3>();
		for (int i = 0; i + 3 < pts.Length; i += 4)
			for (int s = 0; s <= PathByLength.Steps; s++)
			{
				float t = (float)s / PathByLength.Steps, u = 1 - t;
				samples.Add(u * u * u * pts[i] + 3f * u * u * t * pts[i + 1] + 3f * u * t * t * pts[i + 2] + t * t * t * pts[i + 3]);
			}
		path = new PathByLength(samples);
	}

	public void place2d(Transform transform, float ratio) { path.Place2d(transform, ratio); }
}

/// <summary>
/// A curve as a fine polyline, so that a ratio can be taken by length along it.
/// </summary>
class PathByLength
{
	internal const int Steps = 32;
	readonly List<Vector3> points;
	readonly float[] lengthTo;

	internal PathByLength(List<Vector3> points)
	{
		this.points = points;
		lengthTo = new float[points.Count];
		for (int i = 1; i < points.Count; i++)
			lengthTo[i] = lengthTo[i - 1] + Vector3.Distance(points[i - 1], points[i]);
	}

	// Puts the transform at the point ratio (0..1) of the way along by length, turned about z to
	// face along the curve.
	internal void Place2d(Transform transform, float ratio)
	{
		if (points.Count == 0) return;
		float target = Mathf.Clamp(ratio, 0f, 1f) * lengthTo[points.Count - 1];
		int i = 1;
		while (i < points.Count - 1 && lengthTo[i] < target) i++;
		if (points.Count == 1) { transform.position = points[0]; return; }
		float span = lengthTo[i] - lengthTo[i - 1];
		Vector3 dir = points[i] - points[i - 1];
		transform.position = span > 0 ? points[i - 1] + dir * ((target - lengthTo[i - 1]) / span) : points[i];
		transform.eulerAngles = new Vector3(0, 0, (float)Math.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
	}
}
