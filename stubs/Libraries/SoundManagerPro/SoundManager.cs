// Stands in for SoundManagerPro's SoundManager (music and sound effects); headless and silent: clips are blank
// placeholders, sound effects get an AudioSource that plays nothing, and the mute states are kept.
using UnityEngine;

/// <summary>
/// Plays music connections and sound effects, and mutes them.
/// </summary>
public class SoundManager : MonoBehaviour
{
	private static bool musicMuted;
	private static bool sfxMuted;

	/// <summary>The clip of that name (a blank placeholder).</summary>
	public static AudioClip Load(string clipname)
	{
		AudioClip clip = new AudioClip();
		clip.name = clipname;
		return clip;
	}

	/// <summary>A clip of the named group (a blank placeholder).</summary>
	public static AudioClip LoadFromGroup(string group)
	{
		return Load(group);
	}

	/// <summary>Whether the sound group exists; with no sound bank every group is accepted.</summary>
	public static bool GroupNameIsValid(string groupName)
	{
		return true;
	}

	/// <summary>Plays the clip on a new sound object.</summary>
	public static AudioSource PlaySFX(AudioClip clip)
	{
		return PlaySFX(clip, false, 0f, 1f, 1f, Vector3.zero);
	}

	/// <summary>
	/// Plays the clip on a new sound object at location. Nothing is heard, so a clip that does not loop is
	/// over once its delay has passed and its object is then destroyed.
	/// </summary>
	public static AudioSource PlaySFX(AudioClip clip, bool looping, float delay, float volume, float pitch, Vector3 location)
	{
		GameObject soundObject = new GameObject("SFX " + (clip != null ? clip.name : string.Empty));
		soundObject.transform.position = location;
		AudioSource source = soundObject.AddComponent<AudioSource>();
		if (!looping)
			Destroy(soundObject, delay);
		return source;
	}

	/// <summary>Plays the clip on the given object, through its AudioSource (added if missing).</summary>
	public static AudioSource PlaySFX(GameObject objectToPlayOn, AudioClip clip)
	{
		AudioSource source = objectToPlayOn.GetComponent<AudioSource>();
		if (source == null)
			source = objectToPlayOn.AddComponent<AudioSource>();
		return source;
	}

	/// <summary>Starts the music of the named level; silent.</summary>
	public static void PlayConnection(string levelName)
	{
	}

	/// <summary>Starts the music of the named level at a track; silent.</summary>
	public static void PlayConnection(string levelName, bool immediately, int startIndex)
	{
	}

	/// <summary>Stops the music; silent.</summary>
	public static void StopMusic()
	{
	}

	/// <summary>Toggles the music between muted and not.</summary>
	public static void MuteMusic()
	{
		musicMuted = !musicMuted;
	}

	/// <summary>Toggles the sound effects between muted and not.</summary>
	public static void MuteSFX()
	{
		sfxMuted = !sfxMuted;
	}

	public static bool IsMusicMuted()
	{
		return musicMuted;
	}

	public static bool IsSFXMuted()
	{
		return sfxMuted;
	}
}
