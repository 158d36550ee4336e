using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;

/// <summary>
/// Runs the program as the host does: the server stand-in on free ports in its own process, then
/// the loader scene, frames stepped until the island stands in build mode.
/// </summary>
public sealed class GameRun : IDisposable
{
	private Process server;
	private readonly int port;
	private readonly int httpPort;

	/// <summary>What the server stand-in has printed, line by line.</summary>
	public readonly System.Collections.Concurrent.ConcurrentQueue<string> ServerLog = new System.Collections.Concurrent.ConcurrentQueue<string>();

	/// <summary>Extra arguments of the server stand-in, e.g. "--start", "tutorialStart".</summary>
	private readonly string[] serverArgs;

	/// <summary>
	/// The game's clock runs ahead of the server's in a test, so the server sends its keep-alives
	/// every second: the client never goes the timeout without word from it.
	/// </summary>
	public GameRun(params string[] serverArgs)
	{
		this.serverArgs = serverArgs;
		port = FreePort();
		httpPort = FreePort();
		StartServer();

		EngineHost.Reset();
		PlayerPrefs.SetInt(LoginScreen.ServerPortKey, port);
		PlayerPrefs.SetString(LoginScreen.DataLocationKey, "http://localhost:" + httpPort + "/");
		Scenes.Register();
		Application.LoadLevel(Scenes.Loader);
		if (!StepUntil(() => EngineHost.LoadedLevelName == LoginScreen.MainSceneName
			&& GameState.ActiveMode == GameState.BUILDMODE, 60))
		{
			throw new TimeoutException("The island did not come up in build mode.");
		}
	}

	/// <summary>
	/// Steps frames of the host's length, giving the server time to answer, until the condition
	/// holds or the seconds of real time have passed.
	/// </summary>
	public bool StepUntil(Func<bool> condition, float seconds = 10)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!condition())
		{
			if (clock.Elapsed.TotalSeconds > seconds)
			{
				return false;
			}
			EngineHost.Step(Program.FrameSeconds);
			Thread.Sleep(1);
		}
		return true;
	}

	/// <summary>Steps the given number of frames.</summary>
	public void Step(int frames = 1)
	{
		for (int i = 0; i < frames; i++)
		{
			EngineHost.Step(Program.FrameSeconds);
			Thread.Sleep(1);
		}
	}

	/// <summary>Starts the server stand-in in its own process and waits until it listens.</summary>
	public void StartServer()
	{
		string root = Root();
		ProcessStartInfo start = new ProcessStartInfo("dotnet");
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Server.dll"));
		foreach (string arg in new[] { "--port", port.ToString(), "--http-port", httpPort.ToString(), "--data", Path.Combine(root, "data"), "--keepalive", "1" }.Concat(serverArgs))
		{
			start.ArgumentList.Add(arg);
		}
		ServerLog.Clear();
		start.RedirectStandardOutput = true;
		start.RedirectStandardError = true;
		server = Process.Start(start);
		server.OutputDataReceived += (s, e) => { if (e.Data != null) ServerLog.Enqueue(e.Data); };
		server.ErrorDataReceived += (s, e) => { if (e.Data != null) ServerLog.Enqueue(e.Data); };
		server.BeginOutputReadLine();
		server.BeginErrorReadLine();
		WaitForPort(port);
	}

	/// <summary>The folder of Game.sln, above the tests' build output.</summary>
	public static string Root()
	{
		string root = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(root, "Game.sln")))
		{
			root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
		}
		return root;
	}

	/// <summary>Stops the server stand-in, as a lost server would.</summary>
	public void StopServer()
	{
		if (!server.HasExited)
		{
			server.Kill(true);
			server.WaitForExit();
		}
		server.Dispose();
	}

	/// <summary>
	/// Presses the pointer over a point of the world for the given frames and releases it, as a
	/// user's tap.
	/// </summary>
	public void Tap(Vector3 ground, int pressedFrames = 1, int releasedFrames = 1)
	{
		Input.mousePosition = Camera.main.WorldToScreenPoint(ground);
		Input.PressButton("Left Click");
		Step(pressedFrames);
		Input.ReleaseButton("Left Click");
		Step(releasedFrames);
	}

	/// <summary>Clicks a shown button and lets a frame pass.</summary>
	public void Click(tk2dUIItem button)
	{
		Xunit.Assert.True(button.gameObject.activeInHierarchy, button.name + " is not shown.");
		button.SimulateClick();
		Step();
	}

	/// <summary>Closes the news shown at login.</summary>
	public void CloseNews()
	{
		foreach (NewsScreen news in EngineHost.FindObjectsOfType<NewsScreen>())
		{
			Click(news.CloseButton);
		}
	}

	/// <summary>
	/// Opens the shop, buys the type's card from the first tab that shows it, places the building
	/// with a tap over the cell (its lower-left cell given) and confirms it in the context menu.
	/// </summary>
	public BuildingState PlaceFromShop(int typeID, int cellX, int cellZ)
	{
		Click(IngameUi.ActiveInstance.shopBtn);
		ShopUi shop = IngameUi.ActiveInstance.shopWindowLayout.GetComponent<ShopUi>();
		ShopCard card = null;
		foreach (tk2dUIItem tab in new[] { shop.tab1Btn, shop.tab2Btn, shop.tab3Btn })
		{
			Click(tab);
			card = EngineHost.FindObjectsOfType<ShopCard>().FirstOrDefault(c => Private<BuildingTemplate>(c, "template").TypeID == typeID);
			if (card != null)
			{
				break;
			}
		}
		Click(card.buyBtn);
		BuildingState placed = BuildModeUI.ActiveInstance.Selection;
		Xunit.Assert.NotNull(placed);
		Xunit.Assert.Equal(-1, placed.InstanceID);
		Tap(CellCentre(cellX, cellZ, placed.Template.Size));
		Click(PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>().ButtonBuildConfirm);
		Step(2);
		return placed;
	}

	/// <summary>The ground point at the centre of a footprint whose lower-left cell is given.</summary>
	public static Vector3 CellCentre(int cellX, int cellZ, int size)
	{
		float first = Grid.ActiveInstance.transform.position.x - Grid.ActiveInstance.CellCountX * 0.5f;
		return new Vector3(first + cellX + size * 0.5f, 0f, first + cellZ + size * 0.5f);
	}

	/// <summary>A private field's value: what a card or screen shows without a label for it.</summary>
	public static T Private<T>(object owner, string field)
	{
		return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
	}

	/// <summary>Whether an on-screen message shows the text.</summary>
	public static bool Shown(string text)
	{
		return EngineHost.FindObjectsOfType<OnscreenMessage>().Any(message => message.texMesh.text == text);
	}

	/// <summary>
	/// Quits as the program does (its OnApplicationQuit closes the connection), so no reply of this
	/// run is left on the socket for the next run's loader to handle.
	/// </summary>
	public void Dispose()
	{
		Application.Quit();
		Step();
		StopServer();
	}

	private static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	private static void WaitForPort(int port)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (clock.Elapsed.TotalSeconds < 30)
		{
			try
			{
				using (TcpClient probe = new TcpClient())
				{
					probe.Connect(IPAddress.Loopback, port);
					return;
				}
			}
			catch (SocketException)
			{
				Thread.Sleep(100);
			}
		}
		throw new TimeoutException("The server stand-in did not start.");
	}
}
