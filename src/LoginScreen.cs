using System.Collections.Generic;
using UnityEngine;
using UnityBSONClient;

/// <summary>
/// The loader scene's script: resets the static state for a fresh session, connects to the game
/// server, loads the static data, logs in with this device and then loads the main scene. The
/// server address, port, data location and portal host come from the settings, defaulting to this
/// machine.
/// </summary>
public class LoginScreen : MonoBehaviour
{
	/// <summary>
	/// The name of the main scene the loader hands over to.
	/// </summary>
	public const string MainSceneName = "main";

	public const string ServerAddressKey = "ServerAddress";
	public const string ServerPortKey = "ServerPort";
	public const string DataLocationKey = "DataLocation";
	public const string PortalHostKey = "PortalHost";

	private const string DefaultServerAddress = "localhost";
	private const int DefaultServerPort = 9339;
	private const string DefaultDataLocation = "http://localhost:9340/";

	private enum State
	{
		Connecting,
		LoadingData,
		LoggingIn,
		Done
	}

	/// <summary>
	/// Set before the loader is loaded again after a lost connection or a portal login, so the next
	/// loader logs in without waiting for the player.
	/// </summary>
	private static bool automaticLogin = false;

	private State state = State.Connecting;

	public static void DoAutomaticLogin()
	{
		automaticLogin = true;
	}

	/// <summary>
	/// The host of the mobile portal's sign-in service; the data location's host unless set.
	/// </summary>
	public static string GetMobilePortalHost()
	{
		string host = ValueStore.ReadString(PortalHostKey);
		return host.Length > 0 ? host : GetDataLocation();
	}

	private static string GetDataLocation()
	{
		string location = ValueStore.ReadString(DataLocationKey);
		return location.Length > 0 ? location : DefaultDataLocation;
	}

	private void Start()
	{
		if (automaticLogin)
		{
			Debug.Log("Logging in again automatically.");
			automaticLogin = false;
		}

		// The static state of an earlier session goes, so a reload starts as a first start does.
		NetworkConnection.Initialize();
		CommandQueue.Initialize();
		CommandProcessor.Initialize();
		GameState.Initialize();
		SessionStrings.Initialize();
		MessageManager.Initialize();
		Session.RequestID();

		string address = ValueStore.ReadString(ServerAddressKey);
		if (address.Length <= 0)
		{
			address = DefaultServerAddress;
		}
		NetworkConnection.ConnectAsync(address, ValueStore.ReadInt(ServerPortKey, DefaultServerPort));
		state = State.Connecting;
	}

	private void Update()
	{
		switch (state)
		{
		case State.Connecting:
			if (NetworkConnection.IsOpen())
			{
				StaticDataInitializer.ActiveInstance.LoadDataAsync(GetDataLocation());
				state = State.LoadingData;
			}
			break;
		case State.LoadingData:
			if (StaticDataInitializer.ActiveInstance.IsDataComplete())
			{
				Debug.Log("Static data loaded, logging in.");
				CommandProcessor.RegisterCallback(typeof(ClientCmdLoginResp), LoginCallback, null);
				CommandQueue.PushToServer(new ServerCmdLoginMobile(GameConfiguration.DeviceUID, GameConfiguration.Language));
				state = State.LoggingIn;
			}
			break;
		}
	}

	private void LoginCallback(IClientCmd command, Object parameter)
	{
		ClientCmdLoginResp response = (ClientCmdLoginResp)command;
		CommandProcessor.DeregisterCallback(typeof(ClientCmdLoginResp), LoginCallback);
		if (response.errorCode != -1 || response.user == null || response.island == null)
		{
			Debug.LogError("The server has refused the login (" + response.errorCode + ").");
			return;
		}

		FillPlayerState(response);

		Achievements.Fill(response.achievements);
		Achievements.Activate();
		FillAlliance(response.clan);
		PlayerAlliance.Activate();
		MessageManager.handleLoginMessages(response.inbox, response.outbox);
		MessageManager.AdminMessages = response.adminMsgs;

		// Replies and pushes wait until the main scene's handlers are registered.
		CommandQueue.Pause();
		state = State.Done;
		Debug.Log("Logged in as " + GameState.PlayerState.Name + ", loading the main scene.");
		Application.LoadLevel(MainSceneName);
	}

	private static void FillPlayerState(ClientCmdLoginResp response)
	{
		UserState player = GameState.PlayerState;
		UserDAO user = response.user;
		player.UserID = user.id;
		player.PortalID = user.pid;
		player.ServerRef = user.serverRef;
		player.Name = user.name;
		player.ExperiencePoints = user.xp;
		player.Jewels = user.jewels;
		player.Skulls = user.skulls;
		player.TutorialLevel = user.tutorialLevel;
		player.HasShield = user.isShield;
		player.LastLoginTimestamp = user.lastLogin;
		player.LastLogoutTimestamp = user.lastLogout;
		player.JakeLevel = user.jakeLvl;
		player.boni = response.bonus;

		foreach (BuildingDAO buildingDAO in response.island.buildings)
		{
			BuildingState buildingState = BuildingState.FromDAO(buildingDAO);
			buildingState.HasUpgradeBonus = buildingDAO.bonus;
			player.AddBuildingState(buildingState);
		}

		// Upgrade entries come before the units, so each trainable type is unlocked.
		foreach (UnitUpgradeDAO upgradeDAO in response.unitUpgrades)
		{
			AgentUpgrade upgrade = player.AddAgentUpgrade(TemplateDB.GetAgentTemplateByID(upgradeDAO.unitId));
			upgrade.Status = upgradeDAO.status;
			upgrade.WaitSeconds = upgradeDAO.upgradeTimer;
		}

		List<AgentState> queuedAgentStates = new List<AgentState>();
		foreach (UnitDAO unitDAO in response.units)
		{
			AgentState agentState = new AgentState();
			agentState.InstanceID = unitDAO.id;
			agentState.BuildingInstanceID = unitDAO.userBuildingRef;
			agentState.Status = unitDAO.status;
			agentState.WaitSeconds = unitDAO.createTimer;
			agentState.IsDefensive = false;
			agentState.Template = TemplateDB.GetAgentTemplateByID(unitDAO.unitRef);
			if (agentState.Status == AgentStatus.Ready)
			{
				player.AddReadyAgentState(agentState);
			}
			else
			{
				player.AddQueuedAgentState(agentState);
				queuedAgentStates.Add(agentState);
			}
		}
		HireQueue.SetUpQueues(queuedAgentStates);
	}

	private static void FillAlliance(ClanDAO clan)
	{
		if (clan == null || clan.clanId <= 0)
		{
			// No alliance (any more): nothing of an earlier login's alliance is kept.
			PlayerAlliance.Set(0, 0, 0, null, null, null, 0);
			return;
		}
		List<AllianceMemberEntry> members = new List<AllianceMemberEntry>();
		if (clan.members != null)
		{
			foreach (ClanMemberDAO member in clan.members)
			{
				members.Add(new AllianceMemberEntry(member));
			}
		}
		string creatorName = clan.creator != null ? clan.creator.name : string.Empty;
		PlayerAlliance.Set(clan.clanId, clan.clanStatus, clan.minSkulls, clan.clanName, creatorName, members, members.Count);
	}
}
