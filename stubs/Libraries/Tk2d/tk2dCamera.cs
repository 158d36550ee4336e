// Stands in for 2D Toolkit's tk2dCamera (the 2D UI camera); headless, it gives its Camera and the screen's
// extents, one world unit per pixel, centred on the camera.
using UnityEngine;

/// <summary>
/// The 2D camera. Instance is the one that woke first, or else the first one found.
/// </summary>
public class tk2dCamera : MonoBehaviour
{
	private static tk2dCamera instance;

	/// <summary>The tk2d camera in use.</summary>
	public static tk2dCamera Instance
	{
		get
		{
			if (!instance)
				instance = FindObjectOfType<tk2dCamera>();
			return instance;
		}
	}

	/// <summary>The Camera on this object.</summary>
	public Camera ScreenCamera
	{
		get { return GetComponent<Camera>(); }
	}

	/// <summary>The screen's extents relative to the camera's position.</summary>
	public Rect ScreenExtents
	{
		get { return new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height); }
	}

	private void Awake()
	{
		if (!instance)
			instance = this;
	}
}
