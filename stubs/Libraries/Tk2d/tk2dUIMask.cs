// Stands in for 2D Toolkit's tk2dUIMask (a clipping mask); headless, nothing is drawn, so it does nothing.
using UnityEngine;

/// <summary>
/// A mask that hides what lies outside it.
/// </summary>
public class tk2dUIMask : MonoBehaviour
{
}
