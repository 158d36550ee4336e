// Stands in for 2D Toolkit's tk2dUILayout (a resizable layout box); headless, it holds its bounds, kept relative
// to its object's position, and resizes nothing.
using UnityEngine;

/// <summary>
/// A layout box given by its minimum and maximum corners.
/// </summary>
public class tk2dUILayout : MonoBehaviour
{
	private Vector3 bMin = Vector3.zero;
	private Vector3 bMax = Vector3.zero;

	/// <summary>The lower corner in world space.</summary>
	public Vector3 GetMinBounds()
	{
		return transform.position + bMin;
	}

	/// <summary>The upper corner in world space.</summary>
	public Vector3 GetMaxBounds()
	{
		return transform.position + bMax;
	}

	/// <summary>Sets both corners, given in world space.</summary>
	public void SetBounds(Vector3 pMin, Vector3 pMax)
	{
		bMin = pMin - transform.position;
		bMax = pMax - transform.position;
	}
}
