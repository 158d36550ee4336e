// Stands in for 2D Toolkit's tk2dUIProgressBar (a progress bar); headless, it holds its value.
using UnityEngine;

/// <summary>
/// A progress bar; Value is the filled part from 0 to 1.
/// </summary>
public class tk2dUIProgressBar : MonoBehaviour
{
	private float progress;

	/// <summary>The filled part, kept within 0 and 1.</summary>
	public float Value
	{
		get { return progress; }
		set { progress = Mathf.Clamp01(value); }
	}
}
