/*
 * Static math and input utilities: quadratic Bezier points, heading angles, screen-to-ground
 * raycasts, a 240 by 240 grid quantization of ground positions, a screen-relative drag threshold,
 * a pop scale tween and a portal name check. The quantization methods all go through
 * ComputeQuantizedWorldCoordinates, so snapped positions, packed ushort indices and dequantized
 * positions agree with each other.
 */
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public static class GeneralHelper
{
    /// <summary>
    /// Ground plane at y = 0 facing up; every screen hit is measured on it, whatever geometry lies
    /// above.
    /// </summary>
    private static readonly Plane groundPlane = new Plane(Vector3.up, 0f);

    private const short quantizationWorldExtents = 60;
    private const short quantizationWorldSubdivisions = 4; // 0.25 = 1 world unit / 4
    /// <summary>
    /// 4 cells per unit times 60 units gives 240 cells per axis, each 0.25 units wide.
    /// </summary>
    private const short quantizationSteps = quantizationWorldSubdivisions * quantizationWorldExtents; // 240
    /// <summary>
    /// Offsetting by 120 cells centers the grid, so it spans -30 to 29.75 world units on x and z.
    /// </summary>
    private const short quantizationWorldOffset = 120; // world box extents / 2
    private const short quantizationMin = 0;
    private const short quantizationMax = quantizationSteps - 1;
    private const float quantizationStepLength = 1f / quantizationWorldSubdivisions;

    /// <summary>
    /// Any occurrence of one of these substrings rejects a name; the list order decides which one
    /// is reported.
    /// </summary>
    private static List<string> invalidPortalNameChars = new List<string>() {" ", "$", "?", "/", "\\", "%", "&", "<", ">", ";",
                                                ",", "|", "~", "*", "#", "§", "{", "}", "\"", "'", "=", "!", "^", "°", 
                                                "(", ")", ":", "[", "]", "´", "`", "+" };

    private static int PortalNameMinLength = 5;

    /// <summary>
    /// Returns a point on a bezier path, beginning at start, bending towards a control point and ending at end
    /// </summary>
    public static Vector3 DoBezier(Vector3 start, Vector3 control, Vector3 end, float t)
    {
        // Quadratic Bezier: t = 0 gives start, t = 1 gives end, t = 0.5 gives 0.25 start + 0.5
        // control + 0.25 end.
        return (1f - t) * (1f - t) * start + 2f * t * (1f - t) * control + t * t * end;
    }

    public static Vector3 DoBezierWithEasing(Vector3 start, Vector3 control, Vector3 end, float t)
    {
        // Cubing t makes movement start slow and speed up, e.g. t = 0.5 becomes 0.125.
        t = EaseIn(t);
        return (1f - t) * (1f - t) * start + 2f * t * (1f - t) * control + t * t * end;
    }

    private static float EaseIn(float value)
    {
        return value * value * value;
    }

    /// <summary>
    /// Returns the (degrees) euler angles of a direction vector pointing away from this ground plane origin
    /// </summary>
    public static float GetAngleFromDirection(Vector3 direction)
    {
        // Atan2(x, z) measures from +Z toward +X, so +X gives 90 and -X gives -90, which is
        // wrapped to 270, keeping results in 0 to 360.
        float angle = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
        if (angle < 0) angle += 360f;
        return angle;
    }

    /// <summary>
    /// Computes a hit position by using a ray hitting a plane placed at the map base
    /// </summary>
    /// <param name="screenPosition">screen position to compute ray vector from</param>
    /// <param name="hitPosition">out param containing the resulting hit position or Vector3.zero</param>
    /// <returns>True if the hit was successful, false if not</returns>
    public static bool CalculateHitPosition(Vector3 screenPosition, out Vector3 hitPosition)
    {
        var ray = Camera.main.ScreenPointToRay(screenPosition);
        float rayDistance;
        // Plane.Raycast returns false for a ray parallel to the plane or pointing away from it.
        bool hitObject = groundPlane.Raycast(ray, out rayDistance);
        if (!hitObject)
        {
            Debug.LogWarning("Plane raycast failed!");
            hitPosition = Vector3.zero;
        }
        else
        {
            hitPosition = ray.origin + ray.direction * rayDistance;
        }
        return hitObject;
    }

	public static Vector3 ComputeQuantizedWorldPosition(Vector3 position)
	{
		int quantizedX, quantizedZ;
		ComputeQuantizedWorldCoordinates(position, out quantizedX, out quantizedZ);
		position.x = (quantizedX - quantizationWorldOffset) * quantizationStepLength; 
		// Height is flattened to ground level; only x and z are snapped.
		position.y = 0;
		position.z = (quantizedZ - quantizationWorldOffset) * quantizationStepLength;
		return position;
	}

	public static ushort ComputeQuantizedWorldIndex(Vector3 position)
	{
		int quantizedX, quantizedZ;
		ComputeQuantizedWorldCoordinates(position, out quantizedX, out quantizedZ);
		// Row-major packing z * 240 + x; the largest value, 239 * 240 + 239 = 57599, fits in a
		// ushort.
		return (ushort)(quantizedZ * quantizationSteps + quantizedX);
	}

    public static void ComputeQuantizedWorldCoordinates(Vector3 position, out int quantizedX, out int quantizedZ)
	{
		// E.g. x = 1.3: 1.3 / 0.25 = 5.2, rounds to 5, plus 120 gives cell 125, which snaps back
		// to 1.25.
		quantizedX = Mathf.RoundToInt(position.x / quantizationStepLength) + quantizationWorldOffset;
        quantizedZ = Mathf.RoundToInt(position.z / quantizationStepLength) + quantizationWorldOffset;
		// Positions outside the grid clamp to the border cell, so x = 100 snaps to 29.75.
		quantizedX = Mathf.Clamp(quantizedX, quantizationMin, quantizationMax);
		quantizedZ = Mathf.Clamp(quantizedZ, quantizationMin, quantizationMax);
	}

	public static Vector3 ComputeDequantizedWorldPosition(ushort quantizedPosition)
	{
		// Inverts the packing, e.g. 30125 gives x = 125 and z = 125, i.e. world (1.25, 0, 1.25).
		int quantizedX = quantizedPosition % quantizationSteps;
		int quantizedZ = (quantizedPosition - quantizedX) / quantizationSteps;
		quantizedX -= quantizationWorldOffset;
		quantizedZ -= quantizationWorldOffset;
		return new Vector3(quantizationStepLength * quantizedX, 0, quantizationStepLength * quantizedZ);
	}

    public static bool PointerBelowScreenThreshold(Vector3 currentScreenPosition, Vector3 lastScreenPosition, float thresholdScreenPercentage)
    {
        // reference = smaller screen space
        float referenceSpace = Mathf.Min(Screen.width, Screen.height);
        // With a zero-sized screen no ratio can be formed, so movement counts as below the
        // threshold.
        if (referenceSpace <= 0)
        {
            Debug.LogWarning("At least one of the screen dimensions is 0! The pointer is considered below the threshold.");
            return true;
        }

        // compute AA space = 1 unit = 1 pixel / screen reference space
        float referencePixelSpace = 1f / referenceSpace;
        
        // Distance is expressed as a fraction of the shorter screen side, e.g. 54 px on a 1080 px
        // side is 0.05, below a 0.1 threshold.
        return Vector3.Distance(currentScreenPosition, lastScreenPosition) * referencePixelSpace < thresholdScreenPercentage;
    }

	public static void TweenPop2D(GameObject popObject, float startScale = 0.9f, float stopScale = 1.0f){

		// Sets the start scale at once, then tweens x and y to stopScale over 0.4 s with an
		// elastic overshoot; z stays 1.
		popObject.transform.localScale = new Vector3(startScale,startScale,1);
		HOTween.To(popObject.transform,0.4f, new TweenParms().Prop("localScale", new Vector3(stopScale,stopScale,1), false)
													.Ease(EaseType.EaseOutElastic));
	}


	/// <summary>
	/// Returns "YES" when valid, otherwise a localized message; characters are checked before
	/// length, so a short name with a bad character reports the character.
	/// </summary>
	public static string IsValidPortalName(string name){

		foreach(string c in invalidPortalNameChars){
			if(name.IndexOf(c) > -1) return LocalizationDB.GetStringForID(350).Replace("[CHAR]", c);
		}

		if(name.Length < PortalNameMinLength) return LocalizationDB.GetStringForID(349);

		return "YES";
	}
}
