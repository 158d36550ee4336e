using UnityEngine;

/// <summary>
/// The builders of the scenes, doing what the scene files do in the editor: they create the
/// scene's objects and components and wire the references a scene holds.
/// </summary>
public static partial class Scenes
{
	public const string Loader = "loader";

	/// <summary>
	/// The sound scene the main scene loads additively once (SoundHelper.LoadSoundManager).
	/// </summary>
	public const string SoundMan = "SoundMan";

	public static void Register()
	{
		EngineHost.RegisterScene(Loader, BuildLoader);
		EngineHost.RegisterScene(LoginScreen.MainSceneName, BuildMain);
		EngineHost.RegisterScene(SoundMan, BuildSoundMan);
	}

	/// <summary>
	/// The loader: the data loader must be awake before the login starts a load, and the network
	/// pump runs in every scene.
	/// </summary>
	public static void BuildLoader()
	{
		GameObject loader = new GameObject("Loader");
		loader.AddComponent<DebugOutput>();
		loader.AddComponent<StaticDataInitializer>();
		loader.AddComponent<NetworkUpdater>();
		loader.AddComponent<LoginScreen>();
	}

	/// <summary>
	/// The sound manager and the ambience. SoundHelper loads them once per run, so they outlive
	/// the main scene's reloads.
	/// </summary>
	public static void BuildSoundMan()
	{
		GameObject sound = new GameObject("SoundMan");
		sound.AddComponent<SoundManager>();
		sound.AddComponent<AtmoSoundUtility>();
		Object.DontDestroyOnLoad(sound);
	}
}
