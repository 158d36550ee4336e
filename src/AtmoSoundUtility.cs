using UnityEngine;

/// <summary>
/// Ambient sound loops of the SoundMan scene: the island ambience in the island modes and the sea
/// ambience on the world map, at the AtmoVolume of the main camera's DistanceCamera. It plays only
/// once initialized and while the sound setting allows it.
/// </summary>
public class AtmoSoundUtility : MonoBehaviour
{
	public AudioSource IslandAtmo;

	public AudioSource WorldMapAtmo;

	/// <summary>
	/// Used when the main camera carries no DistanceCamera.
	/// </summary>
	private const float DefaultVolume = 0.1f;

	private bool initialized = false;
	private bool playing = false;

	/// <summary>
	/// The loop currently started, or null.
	/// </summary>
	private AudioSource currentAtmo = null;

	private static AtmoSoundUtility activeInstance;
	public static AtmoSoundUtility ActiveInstance
	{
		get { return activeInstance; }
	}

	private void Awake()
	{
		activeInstance = this;
	}

	/// <summary>
	/// Follows the active game mode; called on every mode switch. Does nothing before the SoundMan
	/// scene is loaded.
	/// </summary>
	public static void adjustToMode()
	{
		if (activeInstance != null)
			activeInstance.Apply();
	}

	/// <summary>
	/// Called once the sound manager is available; reads the stored sound setting (0 means on).
	/// </summary>
	public void initialize()
	{
		initialized = true;
		playing = ValueStore.ReadInt("SoundSetting", 0) == 0;
		Apply();
	}

	/// <summary>
	/// Switches the ambience on or off, e.g. with the sound option. Before initialize it only
	/// remembers the choice, which initialize then replaces with the stored setting.
	/// </summary>
	public void SetPlaying(bool playing)
	{
		this.playing = playing;
		Apply();
	}

	private void Apply()
	{
		AudioSource wanted = null;
		if (initialized && playing)
		{
			wanted = GetAtmoForMode(GameState.ActiveMode);
		}

		if (currentAtmo != wanted && currentAtmo != null)
		{
			currentAtmo.Stop();
		}

		if (wanted != null)
		{
			wanted.volume = GetVolume();
			if (currentAtmo != wanted)
			{
				wanted.Play();
			}
		}

		currentAtmo = wanted;
	}

	/// <summary>
	/// The world map has the sea; every island mode (build, scout, battle, loot, visit, replay) has
	/// the island. Before any mode is set there is no ambience.
	/// </summary>
	private AudioSource GetAtmoForMode(int mode)
	{
		switch (mode)
		{
		case GameState.EXPLOREMODE:
			return WorldMapAtmo;
		case GameState.BUILDMODE:
		case GameState.SCOUTMODE:
		case GameState.BATTLEMODE:
		case GameState.LOOTMODE:
		case GameState.VISITMODE:
		case GameState.REPLAYMODE:
			return IslandAtmo;
		default:
			return null;
		}
	}

	private float GetVolume()
	{
		Camera mainCamera = Camera.main;
		if (mainCamera != null)
		{
			DistanceCamera distanceCamera = mainCamera.GetComponent<DistanceCamera>();
			if (distanceCamera != null)
			{
				return distanceCamera.AtmoVolume;
			}
		}
		return DefaultVolume;
	}
}
