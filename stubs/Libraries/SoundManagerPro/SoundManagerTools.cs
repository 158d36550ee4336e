// Stands in for SoundManagerPro's SoundManagerTools (audio helpers); headless and silent.
using UnityEngine;

/// <summary>
/// Helpers for audio sources.
/// </summary>
public class SoundManagerTools
{
	/// <summary>Makes the source play flat, without distance falloff; headless nothing is heard either way.</summary>
	public static void make2D(ref AudioSource theAudioSource)
	{
	}
}
