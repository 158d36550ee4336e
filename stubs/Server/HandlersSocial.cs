// Stand-in for the game server's social requests: player and alliance leaderboards, player info, the alliance
// (clan) commands with the mail they cause, clan chat with the online list, and claiming achievement rewards.
// Clan ranks: 1 leader, 2 vice, 3 member; status 0 open, 1 join on request, 2 closed.
using System;
using System.Collections.Generic;
using MongoDB.Bson;

namespace Server
{
	public static partial class Handlers
	{
		const int PageSize = 5;

		static List<User> Ranking()
		{
			List<User> users = new List<User>(State.Users.Values);
			users.Sort((a, b) => a.Skulls != b.Skulls ? b.Skulls.CompareTo(a.Skulls) : a.Xp != b.Xp ? b.Xp.CompareTo(a.Xp) : a.Id.CompareTo(b.Id));
			return users;
		}

		/// <summary>
		/// Page -1 is the page holding the given index; pages count from 1.
		/// </summary>
		static int PageOf(int page, int count, int ownIndex)
		{
			int total = Math.Max(1, (count + PageSize - 1) / PageSize);
			if (page < 1)
			{
				page = ownIndex >= 0 ? ownIndex / PageSize + 1 : 1;
			}
			return Math.Min(page, total);
		}

		static void ReplyLeaderboard(Session s, BsonDocument r, string meta, List<User> listed, int page)
		{
			List<User> ranking = Ranking();
			int current = PageOf(page, listed.Count, listed.IndexOf(s.User));
			BsonArray entries = new BsonArray();
			for (int i = (current - 1) * PageSize; i < Math.Min(listed.Count, current * PageSize); i++)
			{
				User user = listed[i];
				BsonDocument entry = new BsonDocument
				{
					{ "id", user.Id }, { "pid", user.Pid }, { "serverRef", user.ServerRef }, { "rank", ranking.IndexOf(user) + 1 },
					{ "name", user.Name }, { "xp", user.Xp }, { "skulls", user.Skulls }, { "language", user.Language },
					{ "clanId", user.ClanId }
				};
				if (State.Clans.ContainsKey(user.ClanId))
				{
					entry["clanName"] = State.Clans[user.ClanId].Name;
				}
				entries.Add(entry);
			}
			s.Reply(r, meta, new BsonDocument
			{
				{ "leaderboard", entries }, { "currentPage", current }, { "totalPages", Math.Max(1, (listed.Count + PageSize - 1) / PageSize) }
			});
		}

		static void LeaderBoard(Session s, BsonDocument r, User u)
		{
			ReplyLeaderboard(s, r, "ClientCmdLeaderBoardResp", Ranking(), Int(r, "page"));
		}

		static void LeaderBoardSearch(Session s, BsonDocument r, User u)
		{
			string search = Str(r, "searchString");
			List<User> found = Ranking().FindAll(user => user.Name.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0);
			ReplyLeaderboard(s, r, "ClientCmdLeaderBoardSearchResp", found, Math.Max(1, Int(r, "page")));
		}

		static int ClanSkulls(Clan clan)
		{
			int skulls = 0;
			foreach (User member in State.Members(clan.Id))
			{
				skulls += member.Skulls;
			}
			return skulls;
		}

		static void ClanLeaderboard(Session s, BsonDocument r, User u)
		{
			List<Clan> clans = new List<Clan>(State.Clans.Values);
			clans.Sort((a, b) => ClanSkulls(b).CompareTo(ClanSkulls(a)));
			int own = clans.FindIndex(clan => clan.Id == u.ClanId);
			int current = PageOf(Int(r, "page"), clans.Count, own);
			BsonArray entries = new BsonArray();
			for (int i = (current - 1) * PageSize; i < Math.Min(clans.Count, current * PageSize); i++)
			{
				Clan clan = clans[i];
				entries.Add(new BsonDocument
				{
					{ "clanId", clan.Id }, { "clanName", clan.Name }, { "rank", i + 1 }, { "skulls", ClanSkulls(clan) },
					{ "status", clan.Status }, { "minSkulls", clan.MinSkulls }, { "members", State.Members(clan.Id).Count }
				});
			}
			s.Reply(r, "ClientCmdClanLeaderboardResp", new BsonDocument
			{
				{ "leaderboard", entries }, { "currentPage", current }, { "totalPages", Math.Max(1, (clans.Count + PageSize - 1) / PageSize) }
			});
		}

		// ---- Alliances ----------------------------------------------------------------------------------------

		static Clan ClanOf(User u)
		{
			Clan clan;
			return State.Clans.TryGetValue(u.ClanId, out clan) ? clan : null;
		}

		static BsonDocument ClanReply(int errorCode, Clan clan)
		{
			BsonDocument reply = new BsonDocument("errorCode", errorCode);
			if (errorCode == -1 && clan != null)
			{
				reply["clan"] = State.ClanDao(clan);
			}
			return reply;
		}

		/// <summary>
		/// Mail to the leader and vices of a clan.
		/// </summary>
		static void MailLeaders(int authorId, Clan clan, int type)
		{
			foreach (User member in State.Members(clan.Id))
			{
				if (member.ClanRank <= 2 && member.Id != authorId)
				{
					State.Send(authorId, member.Id, clan.Id, type, "");
				}
			}
		}

		static void Enter(User u, Clan clan)
		{
			u.ClanId = clan.Id;
			u.ClanRank = 3;
			clan.Requests.Remove(u.Id);
			clan.Invites.Remove(u.Id);
			PushClanOnline(clan.Id);
		}

		/// <summary>
		/// A clan without members is dissolved.
		/// </summary>
		static void LeaveClan(int clanId)
		{
			if (State.Members(clanId).Count == 0)
			{
				State.Clans.Remove(clanId);
			}
			else
			{
				PushClanOnline(clanId);
			}
		}

		/// <summary>
		/// ClientCmdClanMemberOnline {members} to every online member of the clan.
		/// </summary>
		public static void PushClanOnline(int clanId)
		{
			List<User> online = State.Members(clanId).FindAll(member => member.Session != null);
			BsonArray members = new BsonArray();
			foreach (User member in online)
			{
				members.Add(State.MemberDao(member));
			}
			foreach (User member in online)
			{
				member.Session.Push("ClientCmdClanMemberOnline", new BsonDocument("members", members));
			}
		}

		/// <summary>
		/// errorCode 1 name taken, 2 already in a clan, 3 not enough gold (AllianceFoundGold); the storages follow
		/// under `buildings`.
		/// </summary>
		static void ClanCreate(Session s, BsonDocument r, User u)
		{
			string name = Str(r, "name").Trim();
			bool taken = name.Length == 0;
			foreach (Clan other in State.Clans.Values)
			{
				taken |= string.Equals(other.Name, name, StringComparison.OrdinalIgnoreCase);
			}
			int error = -1;
			Clan clan = null;
			if (u.ClanId != 0)
			{
				error = 2;
			}
			else if (taken)
			{
				error = 1;
			}
			else if (!State.Charge(u, Statics.Gold, Statics.IntValue("AllianceFoundGold")))
			{
				error = 3;
			}
			else
			{
				clan = new Clan { Id = State.NewId(), Name = name, Status = Math.Clamp(Int(r, "status"), 0, 2), MinSkulls = Math.Max(0, Int(r, "minSkulls")) };
				State.Clans.Add(clan.Id, clan);
				u.ClanId = clan.Id;
				u.ClanRank = 1;
				PushClanOnline(clan.Id);
			}
			BsonDocument reply = ClanReply(error, clan);
			reply["buildings"] = State.StorageDaos(u);
			s.Reply(r, "ClientCmdClanCreateResp", reply);
		}

		/// <summary>
		/// errorCode 1 neither leader nor vice, 2 minSkulls below 0, 3 invalid status, 4 not in a clan.
		/// </summary>
		static void ClanStatus(Session s, BsonDocument r, User u)
		{
			Clan clan = ClanOf(u);
			int status = Int(r, "clanStatus");
			int minSkulls = Int(r, "minSkulls");
			int error = -1;
			if (clan == null)
			{
				error = 4;
			}
			else if (u.ClanRank > 2)
			{
				error = 1;
			}
			else if (minSkulls < 0)
			{
				error = 2;
			}
			else if (status < 0 || status > 2)
			{
				error = 3;
			}
			else
			{
				clan.Status = status;
				clan.MinSkulls = minSkulls;
			}
			s.Reply(r, "ClientCmdClanStatusResp", new BsonDocument
			{
				{ "errorCode", error }, { "clanStatus", clan != null ? clan.Status : status }, { "minSkulls", clan != null ? clan.MinSkulls : minSkulls }
			});
		}

		/// <summary>
		/// An open clan is joined at once (reply with clan); one that takes requests gets one, mailed to its leaders
		/// (reply -1 without clan). errorCode 1 already in a clan, 2 unknown or closed, 3 too few skulls, 4 full.
		/// </summary>
		static void ClanJoin(Session s, BsonDocument r, User u)
		{
			Clan clan;
			State.Clans.TryGetValue(Int(r, "clanId"), out clan);
			int error = -1;
			if (u.ClanId != 0)
			{
				error = 1;
			}
			else if (clan == null || clan.Status == 2)
			{
				error = 2;
			}
			else if (u.Skulls < clan.MinSkulls)
			{
				error = 3;
			}
			else if (State.Members(clan.Id).Count >= Statics.IntValue("ClanMaxMembers"))
			{
				error = 4;
			}
			else if (clan.Status == 1)
			{
				if (!clan.Requests.Contains(u.Id))
				{
					clan.Requests.Add(u.Id);
				}
				MailLeaders(u.Id, clan, 6);
				s.Reply(r, "ClientCmdClanJoinResp", new BsonDocument("errorCode", -1));
				return;
			}
			else
			{
				Enter(u, clan);
				MailLeaders(u.Id, clan, 1);
			}
			s.Reply(r, "ClientCmdClanJoinResp", ClanReply(error, clan));
		}

		/// <summary>
		/// errorCode 1 not in a clan, 2 the leader while others remain.
		/// </summary>
		static void ClanLeave(Session s, BsonDocument r, User u)
		{
			Clan clan = ClanOf(u);
			int error = -1;
			if (clan == null)
			{
				error = 1;
			}
			else if (u.ClanRank == 1 && State.Members(clan.Id).Count > 1)
			{
				error = 2;
			}
			else
			{
				u.ClanId = 0;
				u.ClanRank = 0;
				MailLeaders(u.Id, clan, 9);
				LeaveClan(clan.Id);
			}
			s.Reply(r, "ClientCmdClanLeaveResp", new BsonDocument("errorCode", error));
		}

		/// <summary>
		/// Another member of the same clan, not its leader; the requester must be leader or vice.
		/// </summary>
		static User Subordinate(User u, int memberId)
		{
			User member = State.FindUser(memberId);
			if (member == null || member.ClanId == 0 || member.ClanId != u.ClanId || member == u)
			{
				return null;
			}
			return u.ClanRank <= 2 && member.ClanRank > 1 ? member : null;
		}

		/// <summary>
		/// errorCode 1 not allowed, 2 not a member of the clan.
		/// </summary>
		static void ClanKick(Session s, BsonDocument r, User u)
		{
			User member = State.FindUser(Int(r, "memberId"));
			Clan clan = ClanOf(u);
			int error = -1;
			if (member == null || clan == null || member.ClanId != clan.Id)
			{
				error = 2;
			}
			else if (Subordinate(u, member.Id) == null)
			{
				error = 1;
			}
			else
			{
				member.ClanId = 0;
				member.ClanRank = 0;
				State.Send(u.Id, member.Id, clan.Id, 2, "");
				PushClanOnline(clan.Id);
				if (member.Session != null)
				{
					// The member's client takes this as having left.
					member.Session.Push("ClientCmdClanLeaveResp", new BsonDocument("errorCode", -1));
				}
			}
			s.Reply(r, "ClientCmdClanKickResp", ClanReply(error, clan));
		}

		/// <summary>
		/// Sets a member's rank (1 to 5), not above the requester's; a leader naming a new leader becomes vice.
		/// errorCode 1 not allowed.
		/// </summary>
		static void ClanMemberRank(Session s, BsonDocument r, User u)
		{
			User member = Subordinate(u, Int(r, "memberId"));
			int rank = Int(r, "rank");
			int error = -1;
			if (member == null || rank < u.ClanRank || rank > 5)
			{
				error = 1;
			}
			else
			{
				member.ClanRank = rank;
				if (rank == 1)
				{
					u.ClanRank = 2;
				}
			}
			User shown = member ?? State.FindUser(Int(r, "memberId")) ?? u;
			s.Reply(r, "ClientCmdClanMemberRankResp", new BsonDocument { { "errorCode", error }, { "member", State.MemberDao(shown) } });
		}

		/// <summary>
		/// Mails an invitation (type 3): errorCode 1 the player is already in a clan, 2 not possible.
		/// </summary>
		static void ClanInvite(Session s, BsonDocument r, User u)
		{
			User invitee = State.FindUser(Int(r, "userId"));
			Clan clan = ClanOf(u);
			int error = -1;
			if (invitee == null || clan == null || u.ClanRank > 2 || State.Members(clan.Id).Count >= Statics.IntValue("ClanMaxMembers"))
			{
				error = 2;
			}
			else if (invitee.ClanId != 0)
			{
				error = 1;
			}
			else
			{
				if (!clan.Invites.Contains(invitee.Id))
				{
					clan.Invites.Add(invitee.Id);
				}
				State.Send(u.Id, invitee.Id, clan.Id, 3, "");
			}
			s.Reply(r, "ClientCmdClanInviteResp", new BsonDocument("errorCode", error));
		}

		/// <summary>
		/// errorCode 1 already in a clan, 2 no such invitation or clan full.
		/// </summary>
		static void ClanInviteAccept(Session s, BsonDocument r, User u)
		{
			Clan clan;
			State.Clans.TryGetValue(Int(r, "clanId"), out clan);
			int error = -1;
			if (u.ClanId != 0)
			{
				error = 1;
			}
			else if (clan == null || !clan.Invites.Contains(u.Id) || State.Members(clan.Id).Count >= Statics.IntValue("ClanMaxMembers"))
			{
				error = 2;
			}
			else
			{
				Enter(u, clan);
				MailLeaders(u.Id, clan, 5);
			}
			s.Reply(r, "ClientCmdClanInviteAcceptResp", ClanReply(error, clan));
		}

		static void ClanInviteDecline(Session s, BsonDocument r, User u)
		{
			Clan clan;
			State.Clans.TryGetValue(Int(r, "clanId"), out clan);
			if (clan != null && clan.Invites.Remove(u.Id))
			{
				MailLeaders(u.Id, clan, 4);
			}
			s.Reply(r, "ClientCmdClanInviteDeclineResp", new BsonDocument("errorCode", -1));
		}

		/// <summary>
		/// errorCode 1 the player is in a clan by now or the clan is full, 2 not allowed or no such request.
		/// </summary>
		static void ClanRequestAccept(Session s, BsonDocument r, User u)
		{
			User applicant = State.FindUser(Int(r, "userId"));
			Clan clan = ClanOf(u);
			int error = -1;
			if (applicant == null || clan == null || u.ClanRank > 2 || !clan.Requests.Contains(applicant.Id))
			{
				error = 2;
			}
			else if (applicant.ClanId != 0 || State.Members(clan.Id).Count >= Statics.IntValue("ClanMaxMembers"))
			{
				error = 1;
				clan.Requests.Remove(applicant.Id);
			}
			else
			{
				Enter(applicant, clan);
				State.Send(u.Id, applicant.Id, clan.Id, 8, "");
				if (applicant.Session != null)
				{
					// The applicant's client takes this as having joined.
					applicant.Session.Push("ClientCmdClanJoinResp", ClanReply(-1, clan));
				}
			}
			s.Reply(r, "ClientCmdClanRequestAcceptResp", ClanReply(error, clan));
		}

		static void ClanRequestDecline(Session s, BsonDocument r, User u)
		{
			Clan clan = ClanOf(u);
			int userId = Int(r, "userId");
			if (clan != null && u.ClanRank <= 2 && clan.Requests.Remove(userId))
			{
				State.Send(u.Id, userId, clan.Id, 7, "");
			}
			s.Reply(r, "ClientCmdClanRequestDeclineResp", new BsonDocument("errorCode", clan != null ? -1 : 1));
		}

		static void ClanInfo(Session s, BsonDocument r, User u)
		{
			Clan clan;
			State.Clans.TryGetValue(Int(r, "clanId"), out clan);
			s.Reply(r, "ClientCmdClanInfoResp", ClanReply(clan != null ? -1 : 1, clan));
		}

		static void ClanUpdate(Session s, BsonDocument r, User u)
		{
			Clan clan = ClanOf(u);
			s.Reply(r, "ClientCmdClanUpdateResp", ClanReply(clan != null ? -1 : 1, clan));
		}

		/// <summary>
		/// Stores the line and sends it (ClientCmdClanChatMsgResp) to the sender and every other online member.
		/// </summary>
		static void ClanChatMsg(Session s, BsonDocument r, User u)
		{
			Clan clan = ClanOf(u);
			if (clan == null)
			{
				s.Reply(r, "ClientCmdClanChatMsgResp", new BsonDocument("chatMsgs", new BsonArray()));
				return;
			}
			BsonDocument line = new BsonDocument
			{
				{ "id", (long)State.NewId() }, { "msg", Str(r, "msg") }, { "author", u.Name }, { "timestamp", State.Now() }
			};
			clan.Chat.Add(line);
			if (clan.Chat.Count > 50)
			{
				clan.Chat.RemoveAt(0);
			}
			s.Reply(r, "ClientCmdClanChatMsgResp", new BsonDocument("chatMsgs", new BsonArray { line }));
			foreach (User member in State.Members(clan.Id))
			{
				if (member != u && member.Session != null)
				{
					member.Session.Push("ClientCmdClanChatMsgResp", new BsonDocument("chatMsgs", new BsonArray { line }));
				}
			}
		}

		// ---- Achievements -------------------------------------------------------------------------------------

		/// <summary>
		/// Claims an unlocked stage (loot 1..3): it becomes claimed and its starLoot jewels are added (the client adds
		/// them on its side too). Reply {status}; no status for an unknown achievement.
		/// </summary>
		static void AchievementLootGrab(Session s, BsonDocument r, User u)
		{
			int achievementRef = Int(r, "achievementRef");
			int stage = Int(r, "loot");
			BsonDocument reply = new BsonDocument();
			foreach (AchievementStatus status in u.Achievements)
			{
				if (status.Ref != achievementRef)
				{
					continue;
				}
				if (stage >= 1 && stage <= 3 && status.Loot[stage - 1] == 1)
				{
					status.Loot[stage - 1] = 2;
					BsonDocument achievement = Statics.Achievements[achievementRef];
					BsonValue loot = achievement.GetValue("starLoot" + stage, BsonNull.Value);
					if (loot.IsBsonDocument)
					{
						u.Jewels += loot["jewels"].ToInt32();
					}
				}
				reply["status"] = State.AchievementDao(status);
			}
			s.Reply(r, "ClientCmdAchievementLootGrabResp", reply);
		}
	}
}
