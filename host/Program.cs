using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start of the program: takes the settings from the command line, registers the scenes,
/// loads the loader scene and steps frames in real time until stopped, or for --frames N.
/// </summary>
public static class Program
{
	public const float FrameSeconds = 1f / 60f;

	public static int Main(string[] args)
	{
		int frames = -1;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
			case "--server": PlayerPrefs.SetString(LoginScreen.ServerAddressKey, args[i + 1]); break;
			case "--port": PlayerPrefs.SetInt(LoginScreen.ServerPortKey, int.Parse(args[i + 1])); break;
			case "--data": PlayerPrefs.SetString(LoginScreen.DataLocationKey, args[i + 1]); break;
			case "--frames": frames = int.Parse(args[i + 1]); break;
			default:
				Console.Error.WriteLine("usage: Host [--server HOST] [--port N] [--data URL] [--frames N]");
				return 2;
			}
		}

		Scenes.Register();
		Application.LoadLevel(Scenes.Loader);
		Stopwatch clock = Stopwatch.StartNew();
		int shownMode = GameState.ActiveMode;
		for (int frame = 0; frames < 0 || frame < frames; frame++)
		{
			EngineHost.Step(FrameSeconds);
			if (GameState.ActiveMode != shownMode)
			{
				shownMode = GameState.ActiveMode;
				ShowStatus();
			}
			if (EngineHost.QuitRequested)
			{
				break;
			}
			int wait = (int)((frame + 1) * FrameSeconds * 1000 - clock.ElapsedMilliseconds);
			if (wait > 0)
			{
				Thread.Sleep(wait);
			}
		}
		return 0;
	}

	/// <summary>
	/// What a player would see after a mode change: the mode, the buildings on the grid and the HUD.
	/// </summary>
	private static void ShowStatus()
	{
		int placed = 0;
		foreach (BuildingState state in GameState.PlayerState.BuildingStates)
		{
			if (state.BuildingObject != null)
			{
				placed++;
			}
		}
		IngameUi hud = IngameUi.ActiveInstance;
		Console.WriteLine("[Host] mode " + GameState.ActiveMode + ": " + placed + " of the player's "
			+ GameState.PlayerState.BuildingStates.Count + " buildings placed on the grid"
			+ (hud == null ? string.Empty : "; HUD: " + hud.nameText.text + ", jewels " + hud.gemsText.text
				+ ", gold " + hud.coinsText.text + ", chicken " + hud.chickenText.text));
	}
}
