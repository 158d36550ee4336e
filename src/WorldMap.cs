using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using UnityBSONClient;

/// <summary>
/// The world map part of the scene: the islands around the home island. Showing it asks the server
/// for the island overview and fills the islands from the reply; until then no island can be
/// picked.
/// </summary>
public class WorldMap : MonoBehaviour
{
	/// <summary>
	/// The islands of the map, in the order of the static island data: island i has islandRef
	/// i + 1.
	/// </summary>
	public IslandWorldMap[] Islands;

	private static WorldMap activeInstance = null;

	public static WorldMap ActiveInstance
	{
		get { return activeInstance; }
	}

	/// <summary>
	/// Activates the map and the explore input, and requests the overview. Selection stays blocked
	/// until the reply has filled the islands.
	/// </summary>
	public static void Show()
	{
		if (activeInstance == null)
		{
			Debug.LogWarning("There is no world map to show! Ignoring.");
			return;
		}

		activeInstance.gameObject.SetActive(true);

		ExploreModeUI.BlockSelection(true);
		if (ExploreModeUI.ActiveInstance != null)
		{
			ExploreModeUI.ActiveInstance.enabled = true;
		}

		CommandQueue.PushToServer(new ServerCmdIslandOverview());
	}

	/// <summary>
	/// Deselects the islands and deactivates the map and the explore input. Does nothing while no
	/// map exists, e.g. when GameState.Initialize runs before the main scene.
	/// </summary>
	public static void Hide()
	{
		if (activeInstance == null)
		{
			return;
		}

		if (activeInstance.gameObject.activeSelf)
		{
			activeInstance.DeselectAllIslands();
		}
		activeInstance.gameObject.SetActive(false);

		if (ExploreModeUI.ActiveInstance != null)
		{
			ExploreModeUI.ActiveInstance.enabled = false;
		}
	}

	/// <summary>
	/// Also closes the island context menu that selecting an island opened.
	/// </summary>
	public void DeselectAllIslands()
	{
		foreach (IslandWorldMap island in Islands)
		{
			island.SetSelected(false);
		}

		PrefabLibrary.ActiveInstance.ContextBuilding.SetActive(false);
	}

	void Awake()
	{
		activeInstance = this;

		CommandProcessor.RegisterCallback(typeof(ClientCmdIslandOverviewResp), OverviewCallback);
	}

	private static void OverviewCallback(IClientCmd command, Object parameter)
	{
		ClientCmdIslandOverviewResp cmd = (ClientCmdIslandOverviewResp)command;

		// A reply arriving after the map was left is dropped; the next Show asks again.
		if (activeInstance == null || GameState.ActiveMode != GameState.EXPLOREMODE)
		{
			Debug.Log("Ignoring the island overview outside of explore mode.");
			return;
		}

		activeInstance.SetUpIslands(cmd.islands);

		ExploreModeUI.BlockSelection(false);
		Debug.Log("Server has sent the overview of " + (cmd.islands == null ? 0 : cmd.islands.Count) + " islands.");
	}

	/// <summary>
	/// Islands the overview leaves out stay unexplored. The player's own islands produce resources
	/// through IslandResourceTimer; the timers of all other islands are stopped.
	/// </summary>
	private void SetUpIslands(Collection<WorldMapIslandDAO> islandDAOs)
	{
		List<IslandTemplate> templates = TemplateDB.GetIslandTemplates();

		for (int i = 0; i < Islands.Length; i++)
		{
			if (i >= templates.Count)
			{
				Debug.LogWarning("There is no static data for the world map island #" + (i + 1) + "! Hiding it.");
				Islands[i].gameObject.SetActive(false);
				continue;
			}

			Islands[i].Initialize(templates[i]);
			IslandResourceTimer.Stop(Islands[i]);
		}

		if (islandDAOs != null)
		{
			foreach (WorldMapIslandDAO islandDAO in islandDAOs)
			{
				if (islandDAO.islandRef < 1 || islandDAO.islandRef > Mathf.Min(Islands.Length, templates.Count))
				{
					Debug.LogWarning("The world map has no island #" + islandDAO.islandRef + "! Ignoring.");
					continue;
				}

				IslandWorldMap island = Islands[islandDAO.islandRef - 1];
				// An owner id of zero or below leaves the island unexplored.
				if (islandDAO.userRef > 0)
				{
					island.SetOpponent(islandDAO.userName, islandDAO.userXp, islandDAO.userSkulls, islandDAO.userRef, islandDAO.snapshotRef);
				}
				island.ResourceAmount = islandDAO.storage;

				if (island.OwnerID == GameState.PlayerState.UserID)
				{
					IslandResourceTimer.Start(island);
				}
			}
		}

		for (int i = 0; i < Islands.Length && i < templates.Count; i++)
		{
			Islands[i].Show();
		}

		IslandResourceTimer.UpdateAll();
	}
}
