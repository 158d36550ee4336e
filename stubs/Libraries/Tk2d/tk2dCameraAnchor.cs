// Stands in for 2D Toolkit's tk2dCameraAnchor (pins an object to a screen corner); headless, it does nothing.
using UnityEngine;

/// <summary>
/// Anchors its object to the camera's screen.
/// </summary>
public class tk2dCameraAnchor : MonoBehaviour
{
}
