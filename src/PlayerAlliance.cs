/*
 * Keeps the client's copy of the player's alliance and sends alliance requests to the server. Each
 * public request method increments the pending counter and pushes a server command through
 * CommandQueue. Activate registers handlers with CommandProcessor for the response types. Most
 * handlers decrement the counter, rebuild the alliance state through Set from the returned clan
 * data, and show an on-screen message or write a log line. While recording is enabled, the Create,
 * Modify, Kick, Join, Leave, List and Update handlers queue an action/error-code pair. LastAction
 * and LastErrorCode read the oldest pair, and ClearLastErrorCodeAndAction removes it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using UnityBSONClient;

public static class PlayerAlliance
{
        /// <summary>
        /// Kinds of response that can be recorded in the actions queue. None is never enqueued;
        /// LastAction returns it only when the queue is empty.
        /// </summary>
        public enum ActionType 
        {
		None = 0,
		Create,
                Modify,
		Kick,
		Join,
		Leave,
		List,
		Update
	};

        /// <summary>
        /// One recorded server response: which request it answered and the error code it carried.
        /// List responses are always stored with -1, whatever happened.
        /// </summary>
        private struct AllianceAction
	{
            public ActionType   Action;
            public int          ErrorCode;

            public AllianceAction(ActionType action, int errorCode)
            {
                Action      = action;
                ErrorCode   = errorCode;
                return;
            }
        };
        
	/// <summary>
	/// Gates recording into the actions queue. It starts false, so no actions are recorded until
	/// SetEnabled(true) is called.
	/// </summary>
	static bool enabled = false;
	/// <summary>
	/// Number of requests sent whose response handler has not yet decremented it. The request
	/// methods add one before pushing their command.
	/// </summary>
	static int waitingForResponse = 0;
	/// <summary>
	/// FIFO of recorded responses. The Last* properties report the oldest entry until
	/// ClearLastErrorCodeAndAction removes it, so callers consume responses in arrival order.
	/// </summary>
	static Queue<AllianceAction> actions = new Queue<AllianceAction>();

        /// <summary>
        /// True from the moment a request method increments the counter until enough handlers have
        /// decremented it back to zero or below.
        /// </summary>
        public static bool WaitingForResponse
	{
            get
            {
        	return waitingForResponse>0;
            }
        }
        /// <summary>
        /// Returns -1 when nothing is recorded. A recorded List response also reads -1, so callers
        /// must check LastAction to tell the two cases apart.
        /// </summary>
        public static int LastErrorCode
	{
            get
            {
                if(actions.Count <= 0)
		    return -1;
		return actions.Peek().ErrorCode;
            }
        }
        public static ActionType LastAction
	{
            get
            {
                if(actions.Count <= 0)
		    return ActionType.None;
		return actions.Peek().Action;
            }
        }

        /// <summary>
        /// The argument order follows the ListCallback call: ID, rank, skulls, min skulls, status,
        /// name, member count. Starting with zeros and a null name makes AllianceID read 0 and
        /// AllianceName read null before any Set call.
        /// </summary>
        static AllianceEntry _allianceEntry = new AllianceEntry(0,0,0,0,0,null,0);
	static string _creatorName = null;
        static List<string> _memberNames = null;
        static List<AllianceMemberEntry> _members = null;

	/// <summary>
	/// Returns the player's rank in the alliance. If there is no member list it will return 0; if the player is not in the list it will return 99.
	/// </summary>
	/// <value>The player rank.</value>
	public static int PlayerRank
	{
		// Scans Members in order and returns the rank of the first entry whose userRef equals the
		// local player's UserID. For example, if the player's entry has rank 3, it returns 3.
		// ClanMemberRankCallback treats rank 1 as the leader.
		get
		{
			
			if(Members == null)
				return 0;
			
			foreach( AllianceMemberEntry member in Members)
			{
				if(member.member.userRef == GameState.PlayerState.UserID)
					return member.member.rank;
			}
			
			return 99;
		}
	}
	
	/// <summary>
	/// Returns the alliance ID. Zero means no alliance.
	/// </summary>
	/// <value>The alliance ID.</value>
	public static int AllianceID
	{
		get
		{
			// Reads 0 again after a successful leave, because LeaveCallback calls Set with all
			// zero values.
			return _allianceEntry.ID;
		}
	}
	
	/// <summary>
	/// Returns alliance status. Zero means closed, one means open, two means invite only.
	/// </summary>
	/// <value>The status.</value>
	public static int Status
	{
		get
		{
			return _allianceEntry.Status;
		}
	}
	
	/// <summary>
	/// The minimum amount of skulls to enter the alliance.
	/// </summary>
	/// <value>The minimum skulls to enter.</value>
        public static int MinSkullsToEnter
        {
            get
            {
                return _allianceEntry.MinSkullsToEnter;
            }
        }
	
	/// <summary>
	/// The name of the current alliance. This will be null when the player is not the member of an alliance.
	/// </summary>
	/// <value>The name of the alliance.</value>
	public static string AllianceName
	{
		get
		{
			return _allianceEntry.Name;
		}
	}
	
	/// <summary>
	/// Gets the name of the creator.
	/// </summary>
	/// <value>The name of the creator.</value>
        public static string CreatorName
        {
            get
            {
                return _creatorName;
            }
        }
        
        /// <summary>
	/// Returns the list of member names in the current alliance.
	/// </summary>
	/// <value>The names of all alliance members.</value>
	public static List<string> MemberNames
	{
		get
		{
			return _memberNames;
		}
	}
	
	/// <summary>
	/// Returns the list of members in the current alliance.
	/// </summary>
	/// <value>All alliance members.</value>
	public static List<AllianceMemberEntry> Members
	{
		get
		{
			return _members;
		}
	}
	
	/// <summary>
	/// Matches by exact string comparison of member names. The early return on an ID below 1 covers
	/// the no-alliance state, in which Set has stored a null member list.
	/// </summary>
	public static bool isMember(string PlayerName)
	{
		if(AllianceID < 1)
			return false;
		
		foreach( AllianceMemberEntry member in _members)
		{
			if(member.member.name == PlayerName)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Filled by ListCallback. After the first list, the same List instance is cleared and
	/// refilled, so a reference a caller already holds sees the new contents.
	/// </summary>
	static List<AllianceEntry> _alliancesList = null;
	/// <summary>
	/// Returns the list of all available alliances. Will return null if the list has not been retrieved from the server.
	/// </summary>
	/// <value>List of all available alliances.</value>
        public static List<AllianceEntry> AlliancesList
        {
            get
            {
                return _alliancesList;
            }
        }
        
        /// <summary>
        /// Submit a join request denial for the specified user.
        /// </summary>
        /// <param name='userId'>
        /// The user that is to be denied.
        /// </param>
	public static void DenyJoinRequest(int userId, int userPid, int userServerref)
        {
		// The increment comes before the push so WaitingForResponse is already true when the
		// command is queued. The matching decrement is in ClanRequestDeclineCallback, the handler
		// for the corresponding response type.
		waitingForResponse++;
		CommandQueue.PushToServer(new ServerCmdClanRequestDecline(userId, userPid, userServerref));
	}

        public static void DenyInviteRequest(int clanId)
        {
		// Balanced by ClanInviteDeclineCallback. No local state changes until that response
		// arrives.
		waitingForResponse++;
		CommandQueue.PushToServer(new ServerCmdClanInviteDecline(clanId));
	}

	public static void Rank(int userId, int userPid, int userServerref, int rank)
        {
		// The resulting rank change is applied locally only in ClanMemberRankCallback, and only on
		// success.
		waitingForResponse++;
		CommandQueue.PushToServer(new ServerCmdClanMemberRank(userId, userPid, userServerref, rank));
	}
        
        /// <summary>
        /// Submit a join request acceptance for the specified user.
        /// </summary>
        /// <param name='userId'>
        /// The user that is to be admitted.
        /// </param>
	public static void AcceptJoinRequest(int userId, int userPid, int userServerref)
        {
		// On success, ClanRequestAcceptCallback replaces the whole local alliance state with the
		// clan data in the response.
		waitingForResponse++;
		CommandQueue.PushToServer(new ServerCmdClanRequestAccept(userId, userPid, userServerref));
	}

	public static void AcceptJoinInvitation(int clanRef)
        {
		// Balanced by ClanInviteAcceptCallback. That callback adopts the returned clan as the
		// player's alliance on success.
		waitingForResponse++;
		CommandQueue.PushToServer(new ServerCmdClanInviteAccept(clanRef));
	}
	
	/// <summary>
	/// Creates the alliance.
	/// </summary>
	/// <param name='allianceName'>
	/// The name of the new alliance.
	/// </param>
	/// <param name='allianceStatus'>
	/// The status of the new alliance, 0 means closed, 1 means open, 2 means invite only.
	/// </param>
	/// <param name='minSkullsToEnter'>
	/// The minimum amount of skulls to enter this alliance.
	/// </param>
	public static void Create(string allianceName, int allianceStatus, int minSkullsToEnter)
        {
		// Sent without any local checks on the name, status or skulls. The server's error code,
		// handled in CreateCallback, decides the outcome.
		waitingForResponse++;
		CommandQueue.PushToServer(new ServerCmdClanCreate(allianceName, allianceStatus, minSkullsToEnter));
	}

	/// <summary>
	/// Modifies the alliance.
	/// </summary>
	/// <param name='allianceStatus'>
	/// The status of the new alliance, 0 means closed, 1 means open, 2 means invite only.
	/// </param>
	/// <param name='minSkullsToEnter'>
	/// The minimum amount of skulls to enter this alliance.
	/// </param>
	public static void Modify(int allianceStatus, int minSkullsToEnter)
        {
		// Only the status and minimum skulls are sent. ModifyCallback keeps the existing ID, name,
		// creator and members when it applies the result.
		waitingForResponse++;
		CommandQueue.PushToServer(new ServerCmdClanStatus(allianceStatus, minSkullsToEnter));
	}

	/// <summary>
	/// Kick the specified member.
	/// </summary>
	/// <param name='memberId'>
	/// The member to be kicked.
	/// </param>
	public static void Kick(int memberId, int userPid, int userServerref)
        {
		// Balanced by KickCallback. On success, that callback rebuilds the member list from the
		// server and updates the alliance screen.
		waitingForResponse++;
		CommandQueue.PushToServer(new ServerCmdClanKick(memberId, userPid, userServerref));
	}
	
	/// <summary>
	/// Join the alliance with the specified allianceID.
	/// </summary>
	/// <param name='allianceID'>
	/// The ID of the alliance to be joined.
	/// </param>
	public static void Join(int allianceID)
        {
		// Answered through JoinCallback. A success response may come back without clan data, in
		// which case only a message is shown and no state changes.
		waitingForResponse++;
		CommandQueue.PushToServer(new ServerCmdClanJoin(allianceID));
	}
	
	/// <summary>
	/// Leaves the alliance.
	/// </summary>
	public static void Leave()
        {
            // On success, LeaveCallback resets all alliance fields to the empty state.
            waitingForResponse++;
            CommandQueue.PushToServer(new ServerCmdClanLeave());
	}

	public static void Invite(int userID, int userPid, int userServerref)
        {
		// InviteCallback only shows a message for the result and changes no local state.
		waitingForResponse++;
		CommandQueue.PushToServer(new ServerCmdClanInvite(userID, userPid, userServerref));
	}

	/// <summary>
	/// Lists all available alliances.
	/// </summary>
	public static void List()
        {
		// The response fills AlliancesList via ListCallback rather than changing the player's own
		// alliance fields.
		waitingForResponse++;
		CommandQueue.PushToServer(new ServerCmdClanLeaderboard());
	}
	
	/// <summary>
	/// Requests updated alliance information. Returned data will contain:
	/// AllianceID
	/// AllianceName
	/// AllianceStatus
	/// MinSkullsToEnter
	/// CreatorName
	/// </summary>
	public static void Update()
        {
		// UpdateCallback replaces the entry, creator name and member list with the server's copy
		// on success.
		waitingForResponse++;
		CommandQueue.PushToServer(new ServerCmdClanUpdate());
	}

        public static void Activate()
        {
            // Resetting the counter to zero drops any count left from earlier requests. Callbacks
            // are registered only here, so responses change this state only after Activate has
            // run.
            waitingForResponse = 0;
	    NetworkSetup();
        }
	
	/// <summary>
	/// Replaces the whole entry, always passing zero for its rank and skulls arguments. The members
	/// list is stored by reference, so later edits through Members, as in ClanMemberRankCallback,
	/// change this state directly. memberCount is taken as given rather than read from the list.
	/// </summary>
	public static void Set(int allianceID, int allianceStatus, int minSkullsToEnter, string allianceName, string creatorName, List<AllianceMemberEntry> members, int memberCount)
	{
            _allianceEntry              = new AllianceEntry(allianceID, 0,0, minSkullsToEnter,allianceStatus,allianceName, memberCount);
            _creatorName                = creatorName;
            _members                    = members;
        }
        
	/// <summary>
	/// While disabled, nothing is enqueued, so the queue is already empty when a disable repeats.
	/// Turning recording off clears whatever was recorded while it was on.
	/// </summary>
	public static void SetEnabled(bool value)
	{
            // ignore if it is already set.
            if(enabled == value)
                return;
            
            enabled = value;
            
            if(!value)
                actions.Clear();
	}
	
	/// <summary>
	/// Drops the oldest record so the Last* properties move on to the next response. It does
	/// nothing on an empty queue.
	/// </summary>
	public static void ClearLastErrorCodeAndAction()
	{
		if(actions.Count > 0)
		    actions.Dequeue();
	}

    /// <summary>
    /// Registers 14 response handlers, each with a null parameter. A response type not listed here
    /// gets no handling from this class.
    /// </summary>
    private static void NetworkSetup()
    {
		CommandProcessor.RegisterCallback(typeof(ClientCmdClanCreateResp), new CommandProcessor.CommandCallback(CreateCallback), null);
		CommandProcessor.RegisterCallback(typeof(ClientCmdClanStatusResp), new CommandProcessor.CommandCallback(ModifyCallback), null);
		CommandProcessor.RegisterCallback(typeof(ClientCmdClanJoinResp), new CommandProcessor.CommandCallback(JoinCallback), null);
		CommandProcessor.RegisterCallback(typeof(ClientCmdClanLeaveResp), new CommandProcessor.CommandCallback(LeaveCallback), null);
		CommandProcessor.RegisterCallback(typeof(ClientCmdClanLeaderboardResp), new CommandProcessor.CommandCallback(ListCallback), null);
		CommandProcessor.RegisterCallback(typeof(ClientCmdClanUpdateResp), new CommandProcessor.CommandCallback(UpdateCallback), null);
		CommandProcessor.RegisterCallback(typeof(ClientCmdClanInviteResp), new CommandProcessor.CommandCallback(InviteCallback), null);
		CommandProcessor.RegisterCallback(typeof(ClientCmdClanKickResp), new CommandProcessor.CommandCallback(KickCallback), null);
		CommandProcessor.RegisterCallback(typeof(ClientCmdClanRequestAcceptResp), new CommandProcessor.CommandCallback(ClanRequestAcceptCallback), null);
		CommandProcessor.RegisterCallback(typeof(ClientCmdClanRequestDeclineResp), new CommandProcessor.CommandCallback(ClanRequestDeclineCallback), null);
		CommandProcessor.RegisterCallback(typeof(ClientCmdClanMemberRankResp), new CommandProcessor.CommandCallback(ClanMemberRankCallback), null);
		CommandProcessor.RegisterCallback(typeof(ClientCmdClanInviteAcceptResp), new CommandProcessor.CommandCallback(ClanInviteAcceptCallback), null);
		CommandProcessor.RegisterCallback(typeof(ClientCmdClanInviteDeclineResp), new CommandProcessor.CommandCallback(ClanInviteDeclineCallback), null);
		CommandProcessor.RegisterCallback(typeof(ClientCmdClanInfoResp), new CommandProcessor.CommandCallback(ClanInfoCallback), null);
	}

	/// <summary>
	/// Chooses what ClanInfoCallback does with a result. 0 opens the detail screen. 1 stores the
	/// result in cMembers and cEntry, then resets the mode to 0, so the mode must be set to 1 again
	/// before each request whose result should be stored. Any other value discards the response.
	/// </summary>
	public static int clanInfoProcessType = 0;
	public static List<AllianceMemberEntry> cMembers = null;
	public static AllianceEntry cEntry = null;
	/// <summary>
	/// Error responses return at once. Unlike the other handlers, this one neither records an
	/// action nor changes the pending counter.
	/// </summary>
	private static void ClanInfoCallback(IClientCmd command, UnityEngine.Object parameter) {	
		ClientCmdClanInfoResp cmd = (ClientCmdClanInfoResp)command;
		if (cmd.errorCode != NetworkErrorCodes.ERROR_NO_ERROR)
			return;
		if (clanInfoProcessType == 0) {
			AllianceRealDetailScreen screen = AllianceRealDetailScreen.Create();
			List<AllianceMemberEntry> tmpMembers = new List<AllianceMemberEntry>(cmd.clan.members.Count);
			// Total alliance skulls is the sum over members. For example, members with 120 and 80
			// skulls give 200, which is passed as the entry's skulls argument with a rank of 0.
			int clanSkulls = 0;
			foreach(ClanMemberDAO entry in cmd.clan.members) 
			{
				tmpMembers.Add(new AllianceMemberEntry(entry));
				clanSkulls += entry.skulls;
			}
			AllianceEntry tmpEntry = new AllianceEntry(cmd.clan.clanId, 0, clanSkulls, cmd.clan.minSkulls, cmd.clan.clanStatus, cmd.clan.clanName, cmd.clan.members.Count);
			screen.Setup(tmpEntry, tmpMembers);
		} else if (clanInfoProcessType == 1) {
		List<AllianceMemberEntry> tmpMembers = new List<AllianceMemberEntry>(cmd.clan.members.Count);
			int clanSkulls = 0;
			foreach(ClanMemberDAO entry in cmd.clan.members) 
			{
				tmpMembers.Add(new AllianceMemberEntry(entry));
				clanSkulls += entry.skulls;
			}
			AllianceEntry tmpEntry = new AllianceEntry(cmd.clan.clanId, 0, clanSkulls, cmd.clan.minSkulls, cmd.clan.clanStatus, cmd.clan.clanName, cmd.clan.members.Count);
			// The result is kept for a caller to read later, and the mode goes back to 0 so the
			// next response opens the detail screen again.
			cMembers = tmpMembers;
			cEntry = tmpEntry;
			clanInfoProcessType = 0;
		}
	}

    /// <summary>
    /// Shows a message only on success; any other code is silent. The counter is decremented in
    /// every case.
    /// </summary>
    private static void ClanInviteDeclineCallback(IClientCmd command, UnityEngine.Object parameter)
    {
		ClientCmdClanInviteDeclineResp cmd = command as ClientCmdClanInviteDeclineResp;
		if(cmd.errorCode == NetworkErrorCodes.ERROR_NO_ERROR)
        {
            OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(193), OnscreenMessages.ActiveInstance.alertColor, false);
        }
        waitingForResponse--;
    }

    /// <summary>
    /// On success, the joined clan becomes the player's alliance, with the creator name taken from
    /// clan.creator. Error code 1 has its own message, and any other code is shown as raw text.
    /// </summary>
    private static void ClanInviteAcceptCallback(IClientCmd command, UnityEngine.Object parameter)
    {
		ClientCmdClanInviteAcceptResp cmd = command as ClientCmdClanInviteAcceptResp;
		if(cmd.errorCode == NetworkErrorCodes.ERROR_NO_ERROR)
		{
			ClanDAO clan = cmd.clan;
			List<AllianceMemberEntry> tmpMembers = new List<AllianceMemberEntry>(clan.members.Count);
			foreach(ClanMemberDAO member in clan.members)
			{
				tmpMembers.Add(new AllianceMemberEntry(member));
			}
			Set(clan.clanId, clan.clanStatus, clan.minSkulls, clan.clanName, clan.creator.name, tmpMembers, tmpMembers.Count);

            OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(187).Replace("[NAME]", clan.clanName), OnscreenMessages.ActiveInstance.greenColor, false);			
		}
        else if(cmd.errorCode == 1)
        {
            OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(122), OnscreenMessages.ActiveInstance.alertColor, false);
        }
        else
        {
            OnscreenMessages.ActiveInstance.Enqueue("unknown errorcode: " + cmd.errorCode, OnscreenMessages.ActiveInstance.alertColor, false);
        }
        waitingForResponse--;
    }

    /// <summary>
    /// Applies a rank change locally. If the new rank is 1 and the local player is currently rank
    /// 1, leadership moves: the player drops to rank 2 and the promoted member moves to the front
    /// of the list. removeCurrentLeader is computed before the loop because PlayerRank reads ranks
    /// that the loop changes.
    /// </summary>
    private static void ClanMemberRankCallback(IClientCmd command, UnityEngine.Object parameter)
    {
		ClientCmdClanMemberRankResp cmd = command as ClientCmdClanMemberRankResp;
		if(cmd.errorCode == NetworkErrorCodes.ERROR_NO_ERROR)
		{
			// demote current leader if necessary
			bool removeCurrentLeader = (cmd.member.rank == 1)?(PlayerRank == 1):false;
			
			AllianceMemberEntry foundMember = null; 
			// set new member rank
			foreach(AllianceMemberEntry entry in Members)
			{
				if(entry.member.userRef == cmd.member.userRef)
				{
					foundMember = entry;
					entry.member.rank = cmd.member.rank;
				}
				
				// For example, if the player is rank 1 and member B is promoted to 1, this loop
				// sets B to rank 1 and the player to rank 2.
				if(removeCurrentLeader == true && entry.member.userRef == GameState.PlayerState.UserID)
				{
					entry.member.rank = 2;
				}
			}
			
			if(removeCurrentLeader == true && foundMember != null)
			{
				// Remove followed by Insert at index 0 puts the new leader first without changing
				// the list's count.
				Members.Remove(foundMember);
				Members.Insert(0, foundMember);
			}
			
			AllianceScreen.ActiveInstance.UpdateAllianceMembersList();
		}
        waitingForResponse--;
    }

    /// <summary>
    /// Shows a confirmation on success and writes an error log line for any other code. Local state
    /// is unchanged either way.
    /// </summary>
    private static void ClanRequestDeclineCallback( IClientCmd command, UnityEngine.Object parameter )
    {
		ClientCmdClanRequestDeclineResp cmd = command as ClientCmdClanRequestDeclineResp;
		if(cmd.errorCode == NetworkErrorCodes.ERROR_NO_ERROR)
		{
			OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(180), OnscreenMessages.ActiveInstance.greenColor, false);
		}
		else
		{
            UnityEngine.Debug.LogError("unknown errorcode in ClientCmdClanRequestDeclineResp");
		}
        waitingForResponse--;
    }

    /// <summary>
    /// The confirmation is queued before the state is rebuilt. The returned clan then replaces the
    /// whole alliance state, including the member list.
    /// </summary>
    private static void ClanRequestAcceptCallback( IClientCmd command, UnityEngine.Object parameter )
    {
		ClientCmdClanRequestAcceptResp cmd = command as ClientCmdClanRequestAcceptResp;
		if(cmd.errorCode == NetworkErrorCodes.ERROR_NO_ERROR)
		{
			OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(166), OnscreenMessages.ActiveInstance.greenColor, false);

			ClanDAO clan = cmd.clan;
			List<AllianceMemberEntry> tmpMembers = new List<AllianceMemberEntry>(clan.members.Count);
			foreach(ClanMemberDAO member in clan.members)
			{
				tmpMembers.Add(new AllianceMemberEntry(member));
			}
			
			Set(clan.clanId, clan.clanStatus, clan.minSkulls, clan.clanName, clan.creator.name, tmpMembers, tmpMembers.Count);
		}
        else if(cmd.errorCode == 1)
        {
            OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(167), OnscreenMessages.ActiveInstance.alertColor, false);
        }
        else
        {
            OnscreenMessages.ActiveInstance.Enqueue("unknown errorcode: " + cmd.errorCode, OnscreenMessages.ActiveInstance.alertColor, false);
        }
        waitingForResponse--;
    }
	
    /// <summary>
    /// Maps the result to one of three messages: 166 for success, 167 for code 1, and 168 for
    /// anything else. Alliance state is not touched.
    /// </summary>
    private static void InviteCallback( IClientCmd command, UnityEngine.Object        parameter )
    {
       	ClientCmdClanInviteResp cmd = command as ClientCmdClanInviteResp;
		if(cmd.errorCode == NetworkErrorCodes.ERROR_NO_ERROR)
		{
			OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(166), OnscreenMessages.ActiveInstance.greenColor, false);
		}
        else if(cmd.errorCode == 1)
        {
            OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(167), OnscreenMessages.ActiveInstance.alertColor, false);
        }
        else
        {
            OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(168), OnscreenMessages.ActiveInstance.alertColor, false);
        }
        waitingForResponse--;
    }

    /// <summary>
    /// The action is recorded before anything else, so it appears even on failure. The storage and
    /// UI refresh from cmd.buildings also run for every error code. The meanings of codes 1 to 3
    /// are given by the log lines.
    /// </summary>
    private static void CreateCallback( IClientCmd command, UnityEngine.Object        parameter )
    {
        ClientCmdClanCreateResp cmd = command as ClientCmdClanCreateResp;
        if(enabled)
            actions.Enqueue(new AllianceAction(ActionType.Create, cmd.errorCode));
        BuildModeUI.UpdatePlayerStorages(cmd.buildings);
        IngameUi.ActiveInstance.UpdateValues();
        if (cmd.errorCode == NetworkErrorCodes.ERROR_NO_ERROR)
        {
            UnityEngine.Debug.Log("Server has accepted the creation of the alliance "+cmd.clan.clanName+" ("+cmd.clan.clanId+").");
			ClanDAO clan = cmd.clan;
			List<AllianceMemberEntry> tmpMembers = new List<AllianceMemberEntry>(clan.members.Count);
			foreach(ClanMemberDAO member in clan.members)
			{
				tmpMembers.Add(new AllianceMemberEntry(member));
			}
			Set(clan.clanId, clan.clanStatus, clan.minSkulls, clan.clanName, clan.creator.name, tmpMembers, tmpMembers.Count);
        }
        else if (cmd.errorCode == 1)
        {
            UnityEngine.Debug.Log("Server has denied the creation of an alliance: The alliance name already exists.");
        }
        else if (cmd.errorCode == 2)
        {
            UnityEngine.Debug.Log("Server has denied the creation of an alliance: The player is already a member of an alliance.");
        }
        else if (cmd.errorCode == 3)
        {
            UnityEngine.Debug.Log("Server has denied the creation of an alliance: The player does not have enough money to create an alliance.");
        }
        else
        {
            UnityEngine.Debug.Log("Server has denied the creation of an alliance: Unexpected error code " + cmd.errorCode +".");
        }
        waitingForResponse--;
    }

    private static void ModifyCallback( IClientCmd command, UnityEngine.Object parameter )
    {
        ClientCmdClanStatusResp cmd = command as ClientCmdClanStatusResp;
        if(enabled)
            actions.Enqueue(new AllianceAction(ActionType.Modify, cmd.errorCode));

        // Only the status and minimum skulls come back, so the current ID, name, creator and
        // member list are passed through. The member count falls back to 0 when there is no member
        // list.
        if (cmd.errorCode == NetworkErrorCodes.ERROR_NO_ERROR)
        {
            UnityEngine.Debug.Log("Server has accepted the modification of the alliance "+_allianceEntry.Name+" ("+_allianceEntry.ID+").");
			int memberCount = 0;
			if(_members != null)
				memberCount = _members.Count;
            Set(_allianceEntry.ID, cmd.clanStatus, cmd.minSkulls, _allianceEntry.Name, _creatorName, _members, memberCount);
        }
        else if (cmd.errorCode == 1)
        {
            UnityEngine.Debug.Log("Server has denied the modification of an alliance: The player is not the alliance creator.");
        }
        else if (cmd.errorCode == 2)
        {
            UnityEngine.Debug.Log("Server has denied the modification of an alliance: The minimum amount of skulls to enter the alliance is too low.");
        }
        else if (cmd.errorCode == 3)
        {
            UnityEngine.Debug.Log("Server has denied the modification of an alliance: The selected alliance status is invalid.");
        }
        else if (cmd.errorCode == 4)
        {
            UnityEngine.Debug.Log("Server has denied the modification of an alliance: The player is not a member of the alliance.");
        }
        else
        {
            UnityEngine.Debug.Log("Server has denied the modification of an alliance: Unexpected error code " + cmd.errorCode +".");
        }
        waitingForResponse--;
    }
    
    /// <summary>
    /// On success, the member list is rebuilt from the returned clan, and the alliance screen
    /// removes its selected member and refreshes. Codes 1 and 2 show messages; other codes show
    /// nothing.
    /// </summary>
    private static void KickCallback( IClientCmd command, UnityEngine.Object        parameter )
    {
        ClientCmdClanKickResp cmd = command as ClientCmdClanKickResp;
        if(enabled)
            actions.Enqueue(new AllianceAction(ActionType.Kick, cmd.errorCode));
        
        if (cmd.errorCode == NetworkErrorCodes.ERROR_NO_ERROR)
        {
            UnityEngine.Debug.Log("Server has accepted the kick of a member "+cmd.clan.clanName+" ("+cmd.clan.clanId+").");
			ClanDAO clan = cmd.clan;
			List<AllianceMemberEntry> tmpMembers = new List<AllianceMemberEntry>(clan.members.Count);
			foreach(ClanMemberDAO member in clan.members)
			{
				tmpMembers.Add(new AllianceMemberEntry(member));
			}
			Set(clan.clanId, clan.clanStatus, clan.minSkulls, clan.clanName, clan.creator.name, tmpMembers, tmpMembers.Count);
            AllianceScreen.ActiveInstance.kickSelectedMember();
            AllianceScreen.ActiveInstance.UpdateAllianceMembersList();
        }
        else if (cmd.errorCode == 1)
        {
            OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(175), OnscreenMessages.ActiveInstance.alertColor, false);
        }
        else if (cmd.errorCode == 2)
        {
            OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(176), OnscreenMessages.ActiveInstance.alertColor, false);
        }
        waitingForResponse--;
    }

    private static void JoinCallback( IClientCmd command, UnityEngine.Object        parameter )
    {
        ClientCmdClanJoinResp cmd = command as ClientCmdClanJoinResp;
        if(enabled)
            actions.Enqueue(new AllianceAction(ActionType.Join, cmd.errorCode));
            
        if (cmd.errorCode == NetworkErrorCodes.ERROR_NO_ERROR)
        {
            // A success response without clan data shows message 191 and leaves the alliance state
            // unchanged. This branch decrements the counter itself before returning, so the
            // counter drops exactly once.
            if(cmd.clan == null)
            {
				OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(191), OnscreenMessages.ActiveInstance.greenColor, false);
                waitingForResponse--;
                return;
            }

			UnityEngine.Debug.Log("Server has accepted the player joining the alliance "+cmd.clan.clanName+" ("+cmd.clan.clanId+").");
			ClanDAO clan = cmd.clan;
			List<AllianceMemberEntry> tmpMembers = new List<AllianceMemberEntry>(clan.members.Count);
			foreach(ClanMemberDAO member in clan.members)
			{
				tmpMembers.Add(new AllianceMemberEntry(member));
			}
			Set(clan.clanId, clan.clanStatus, clan.minSkulls, clan.clanName, clan.creator.name, tmpMembers, tmpMembers.Count);
			// The screen may not exist when a join succeeds, so the refresh happens only if it
			// does.
			if(AllianceScreen.ActiveInstance != null)
				AllianceScreen.ActiveInstance.UpdateAllianceMembersList();
				
            OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(187).Replace("[NAME]", clan.clanName), OnscreenMessages.ActiveInstance.greenColor, false);
		}
        else if (cmd.errorCode == 1)
        {
            UnityEngine.Debug.Log("Server has denied the creation of an alliance: The player is already a member of an alliance.");
        }
        else
        {
            UnityEngine.Debug.Log("Server has denied the player joining an alliance: Unexpected error code " + cmd.errorCode +".");
        }
        waitingForResponse--;
    }

    private static void LeaveCallback( IClientCmd command, UnityEngine.Object        parameter )
    {
        ClientCmdClanLeaveResp cmd = command as ClientCmdClanLeaveResp;
        if(enabled)
            actions.Enqueue(new AllianceAction(ActionType.Leave, cmd.errorCode));

        if (cmd.errorCode == NetworkErrorCodes.ERROR_NO_ERROR)
        {
            UnityEngine.Debug.Log("Server has accepted the player leaving the alliance "+_allianceEntry.Name+" ("+_allianceEntry.ID+").");
            // All zeros and nulls put the state back to no alliance: AllianceID 0, AllianceName
            // and Members null, and PlayerRank 0.
            Set(0, 0, 0, null, null, null, 0);
			ChatScreen.ActiveInstance.clearMessages();
        }
        else if (cmd.errorCode == 1)
        {
            UnityEngine.Debug.Log("Server has denied the creation of an alliance: The player is not a member of the alliance.");
        }
        else if (cmd.errorCode == 2)
        {
            UnityEngine.Debug.Log("Server has denied the creation of an alliance: The player is the creator of the alliance and there are other members still left.");
        }
        else
        {
            UnityEngine.Debug.Log("Server has denied the player leaving an alliance: Unexpected error code " + cmd.errorCode +".");
        }
        waitingForResponse--;
    }
	
    private static void ListCallback( IClientCmd command, UnityEngine.Object        parameter )
    {
        ClientCmdClanLeaderboardResp cmd = command as ClientCmdClanLeaderboardResp;

		// Success is judged by whether a leaderboard is present, not by an error code. Both
		// branches record -1, so LastAction is List either way and AlliancesList shows the result.
		Collection<ClanLeaderboardDAO> list = cmd.leaderboard;
        if (list != null)
        {
            UnityEngine.Debug.Log("Server has accepted listing "+list.Count+" available alliances.");
            if(enabled)
                actions.Enqueue(new AllianceAction(ActionType.List, -1));
			if(_alliancesList != null)
				_alliancesList.Clear();
			else
				_alliancesList = new List<AllianceEntry>(list.Count);
			
			foreach(ClanLeaderboardDAO clanEntry in list)
			{
				// Leaderboard entries carry the server's rank and skulls, unlike entries built by
				// Set, which always pass zero for both.
				_alliancesList.Add(new AllianceEntry(clanEntry.clanId, clanEntry.rank, clanEntry.skulls, clanEntry.minSkulls, clanEntry.status, clanEntry.clanName, clanEntry.members));
			}
        }
        else
        {
            // On failure, any earlier AlliancesList is left as it was.
            UnityEngine.Debug.Log("Server has denied listing all available alliances.");
            if(enabled)
                actions.Enqueue(new AllianceAction(ActionType.List, -1));
        }
        waitingForResponse--;
    }

    /// <summary>
    /// Same rebuild as the other success paths: the returned clan's members are wrapped and passed
    /// to Set with the creator's name. Code 1 means the player is not in an alliance, as the log
    /// line states.
    /// </summary>
    private static void UpdateCallback( IClientCmd command, UnityEngine.Object        parameter )
    {
        ClientCmdClanUpdateResp cmd = command as ClientCmdClanUpdateResp;
        if(enabled)
            actions.Enqueue(new AllianceAction(ActionType.Update, cmd.errorCode));

        if (cmd.errorCode == NetworkErrorCodes.ERROR_NO_ERROR)
        {
            UnityEngine.Debug.Log("Server has accepted the update of the alliance "+cmd.clan.clanName+" ("+cmd.clan.clanId+").");
			ClanDAO clan = cmd.clan;
			List<AllianceMemberEntry> tmpMembers = new List<AllianceMemberEntry>(clan.members.Count);
			foreach(ClanMemberDAO member in clan.members)
			{
				tmpMembers.Add(new AllianceMemberEntry(member));
			}
			Set(clan.clanId, clan.clanStatus, clan.minSkulls, clan.clanName, clan.creator.name, tmpMembers, tmpMembers.Count);
        }
        else if (cmd.errorCode == 1)
        {
            UnityEngine.Debug.Log("Server has denied the update of an alliance: The player is not a member of an alliance.");
        }
        else
        {
            UnityEngine.Debug.Log("Server has denied the update of an alliance: Unexpected error code " + cmd.errorCode +".");
        }
        waitingForResponse--;
    }
}
