// Stand-in for the game server's request handling: dispatches each ServerCmd by its `meta` to the handler that
// answers it with the ClientCmd the client decodes. This file holds the dispatch, the version check, the login and
// the account requests; HandlersVillage.cs, HandlersUnits.cs, HandlersWorld.cs and HandlersSocial.cs the rest.
using System;
using System.Collections.Generic;
using MongoDB.Bson;

namespace Server
{
	/// <summary>
	/// One static method per request. All run with <see cref="State.Sync"/> held, in the order received.
	/// </summary>
	public static partial class Handlers
	{
		public static void Dispatch(Session s, BsonDocument r)
		{
			string meta = r.GetValue("meta", "").AsString;
			Console.WriteLine("<- " + meta + (s.User != null ? " (" + s.User.Name + ")" : ""));
			try
			{
				switch (meta)
				{
					case "ServerCmdVersionCheck": VersionCheck(s, r); return;
					case "ServerCmdKeepAliveResp": return;
					case "ServerCmdLogin": Login(s, r); return;
					case "ServerCmdLoginMobile": LoginMobile(s, r); return;
				}
				if (s.User == null)
				{
					Fail(s, meta + " needs a login first.");
					return;
				}
				User u = s.User;
				switch (meta)
				{
					case "ServerCmdLogout": Logout(s, r); return;
					case "ServerCmdLogoutUrl": LogoutUrl(s, r); return;
					case "ServerCmdUserDelete": UserDelete(s, r, u); return;
					case "ServerCmdPortalLoginMobile": PortalLogin(s, r, u); return;
					case "ServerCmdPortalRegisterMobile": PortalRegister(s, r, u); return;
					case "ServerCmdUserInfo": UserInfo(s, r); return;
					case "ServerCmdChangeUsername": ChangeUsername(s, r, u); return;
					case "ServerCmdTutorialLevel": TutorialLevel(s, r, u); return;

					case "ServerCmdBuildingBuy": BuildingBuy(s, r, u); return;
					case "ServerCmdBuildingMove": BuildingMove(s, r, u); return;
					case "ServerCmdBuildingUpgrade": BuildingUpgrade(s, r, u); return;
					case "ServerCmdBuildingUpgradeCancel": BuildingUpgradeCancel(s, r, u); return;
					case "ServerCmdBuildingDone": BuildingDone(s, r, u); return;
					case "ServerCmdBuildingForce": BuildingForce(s, r, u); return;
					case "ServerCmdBuildingGrab": BuildingGrab(s, r, u); return;
					case "ServerCmdBuildingObstacleRemove": ObstacleRemove(s, r, u); return;
					case "ServerCmdResourceBuy": ResourceBuy(s, r, u); return;

					case "ServerCmdUnitBuy": UnitBuy(s, r, u); return;
					case "ServerCmdUnitBuyCancel": UnitBuyCancel(s, r, u); return;
					case "ServerCmdUnitBuyDone": UnitBuyDone(s, r, u); return;
					case "ServerCmdUnitBuyForce": UnitBuyForce(s, r, u); return;
					case "ServerCmdUnitBuyListForce": UnitBuyListForce(s, r, u); return;
					case "ServerCmdUnitBuyWorker": UnitBuyWorker(s, r, u); return;
					case "ServerCmdUnitUpgrade": UnitUpgrade(s, r, u); return;
					case "ServerCmdUnitUpgradeCancel": UnitUpgradeCancel(s, r, u); return;
					case "ServerCmdUnitUpgradeDone": UnitUpgradeDone(s, r, u); return;
					case "ServerCmdUnitUpgradeForce": UnitUpgradeForce(s, r, u); return;
					case "ServerCmdUnitShipKill": UnitShipKill(s, r, u); return;

					case "ServerCmdIslandOverview": IslandOverview(s, r, u); return;
					case "ServerCmdIslandGrab": IslandGrab(s, r, u); return;
					case "ServerCmdIslandNewEnemy": IslandNewEnemy(s, r, u); return;
					case "ServerCmdIslandVisit": IslandVisit(s, r, u); return;
					case "ServerCmdIslandAttack": IslandAttack(s, r, u); return;
					case "ServerCmdIslandAttackSpawnUnit": IslandAttackSpawnUnit(s, r, u); return;
					case "ServerCmdIslandAttackDone": IslandAttackDone(s, r, u); return;
					case "ServerCmdIslandAttackHistory": IslandAttackHistory(s, r, u); return;
					case "ServerCmdIslandAttackReplay": IslandAttackReplay(s, r, u); return;
					case "ServerCmdBattleGift": BattleGift(s, r, u); return;

					case "ServerCmdLeaderBoard": LeaderBoard(s, r, u); return;
					case "ServerCmdLeaderBoardSearch": LeaderBoardSearch(s, r, u); return;
					case "ServerCmdClanLeaderboard": ClanLeaderboard(s, r, u); return;
					case "ServerCmdClanCreate": ClanCreate(s, r, u); return;
					case "ServerCmdClanStatus": ClanStatus(s, r, u); return;
					case "ServerCmdClanJoin": ClanJoin(s, r, u); return;
					case "ServerCmdClanLeave": ClanLeave(s, r, u); return;
					case "ServerCmdClanKick": ClanKick(s, r, u); return;
					case "ServerCmdClanMemberRank": ClanMemberRank(s, r, u); return;
					case "ServerCmdClanInvite": ClanInvite(s, r, u); return;
					case "ServerCmdClanInviteAccept": ClanInviteAccept(s, r, u); return;
					case "ServerCmdClanInviteDecline": ClanInviteDecline(s, r, u); return;
					case "ServerCmdClanRequestAccept": ClanRequestAccept(s, r, u); return;
					case "ServerCmdClanRequestDecline": ClanRequestDecline(s, r, u); return;
					case "ServerCmdClanInfo": ClanInfo(s, r, u); return;
					case "ServerCmdClanUpdate": ClanUpdate(s, r, u); return;
					case "ServerCmdClanChatMsg": ClanChatMsg(s, r, u); return;
					case "ServerCmdAchievementLootGrab": AchievementLootGrab(s, r, u); return;
				}
				Fail(s, "Unknown command " + meta);
			}
			catch (Exception e)
			{
				Console.WriteLine(e);
				Fail(s, meta + " failed: " + e.Message);
			}
		}

		// ---- Helpers ------------------------------------------------------------------------------------------

		/// <summary>
		/// An integer key of a request; the client sends int32, int64 (uint ids) or double alike.
		/// </summary>
		static int Int(BsonDocument r, string key)
		{
			BsonValue value = r.GetValue(key, BsonNull.Value);
			return value.IsNumeric ? value.ToInt32() : 0;
		}

		static string Str(BsonDocument r, string key)
		{
			BsonValue value = r.GetValue(key, BsonNull.Value);
			return value.IsString ? value.AsString : "";
		}

		static bool Bool(BsonDocument r, string key)
		{
			BsonValue value = r.GetValue(key, BsonNull.Value);
			return value.IsBoolean ? value.AsBoolean : value.IsNumeric && value.ToInt32() != 0;
		}

		static List<int> Ints(BsonDocument r, string key)
		{
			List<int> list = new List<int>();
			BsonValue value = r.GetValue(key, BsonNull.Value);
			if (value.IsBsonArray)
			{
				foreach (BsonValue item in value.AsBsonArray)
				{
					list.Add(item.ToInt32());
				}
			}
			return list;
		}

		/// <summary>
		/// A server-side failure with no typed reply; the client only logs the message.
		/// </summary>
		static void Fail(Session s, string message)
		{
			Console.WriteLine("   " + message);
			s.Push("ClientCmdMessageException", new BsonDocument("message", message));
		}

		/// <summary>
		/// credit and storageBuildings, which most replies carry after a cost or gain.
		/// </summary>
		static BsonDocument Wallet(User u)
		{
			return new BsonDocument { { "credit", State.Credit(u) }, { "storageBuildings", State.StorageDaos(u) } };
		}

		/// <summary>
		/// Charges the cost in its currency or, withJewels, the cost and that many seconds in jewels; false if short.
		/// </summary>
		static bool Pay(User u, bool withJewels, int currency, int cost, int seconds)
		{
			return withJewels
				? State.Charge(u, Statics.Jewels, Statics.Discounted(Statics.ResourceToJewels(currency, cost) + Statics.SecondsToJewels(seconds)))
				: State.Charge(u, currency, cost);
		}

		// ---- Version check ------------------------------------------------------------------------------------

		/// <summary>
		/// hashCheck[i] is true when hashes[i] is the MD5 of the file served as fileNames[i].
		/// </summary>
		static void VersionCheck(Session s, BsonDocument r)
		{
			BsonArray names = r.GetValue("fileNames", new BsonArray()).AsBsonArray;
			BsonArray hashes = r.GetValue("hashes", new BsonArray()).AsBsonArray;
			BsonArray check = new BsonArray();
			for (int i = 0; i < names.Count; i++)
			{
				string served = Statics.HashFor(names[i].AsString);
				check.Add(served != null && i < hashes.Count && hashes[i].AsString == served);
			}
			s.Reply(r, "ClientCmdVersionCheckResp", new BsonDocument("hashCheck", check));
		}

		// ---- Login --------------------------------------------------------------------------------------------

		/// <summary>
		/// ServerCmdLogin {name, isPortal, serverId}: logs in the user of that name; an unknown name is answered
		/// errorCode 0.
		/// </summary>
		static void Login(Session s, BsonDocument r)
		{
			User user = State.FindByName(Str(r, "name"));
			if (user == null)
			{
				s.Reply(r, "ClientCmdLoginResp", new BsonDocument("errorCode", 0));
				return;
			}
			CompleteLogin(s, r, user);
		}

		/// <summary>
		/// ServerCmdLoginMobile {deviceId, language}: the user bound to the device, created on its first login.
		/// </summary>
		static void LoginMobile(Session s, BsonDocument r)
		{
			string deviceId = Str(r, "deviceId");
			User user = State.FindByDevice(deviceId);
			if (user == null)
			{
				user = State.CreateUser("Captain", Str(r, "language"));
				user.Name = "Captain " + user.Id;
				user.DeviceId = deviceId;
			}
			CompleteLogin(s, r, user);
		}

		/// <summary>
		/// The reply to Login and LoginMobile, ClientCmdLoginResp. Keys:
		///   errorCode     i32  -1 ok; 0 unknown name. On an error nothing else is sent.
		///   user          UserDAO  {id, pid, serverRef, name, nickname, level, xp, jewels, skulls, tutorialLevel,
		///                      isShield, lastLogin i64, lastLogout i64, jakeLvl}
		///   island        IslandDAO  the own island: {snapshotRef, userRef, gorillaRef, buildings: [BuildingDAO]};
		///                      storages carry the gold and chicken, generators what they produced until now,
		///                      status/upgradeTimer any running construction or upgrade
		///   units         [UnitDAO]  status 0 on the ship, 1 training (createTimer = seconds of its own training
		///                      still to count), 2 trained and waiting for ship space
		///   unitUpgrades  [UnitUpgradeDAO]  one per trainable unit type: unitId = its current level template,
		///                      userBuildingId = the camp, status 4 and upgradeTimer while an upgrade runs
		///   achievements  [AchievementStatusDAO]
		///   bonus         [PaymentBonusDAO]  the bonuses of the jewel packs bought
		///   inbox, outbox [MessageDAO]
		///   adminMsgs     [AdminMsgDAO]  the news
		///   clan          ClanDAO with creator and members; only when the user is in a clan
		/// Timers that ran out while the user was away are finished first; their experience is in user.xp.
		/// After the reply come the pushes: ClientCmdClanChatMsgResp (chat backlog) and ClientCmdClanMemberOnline
		/// when in a clan, ClientCmdIslandAttackInfo when the user was attacked while away.
		/// </summary>
		static void CompleteLogin(Session s, BsonDocument r, User user)
		{
			long lastLogout = user.LastLogout;
			if (user.Session != null && user.Session != s)
			{
				user.Session.Push("ClientCmdLogout", new BsonDocument("errorCode", 0));
				user.Session.Close();
			}
			s.User = user;
			user.Session = s;
			user.LastLogin = State.Now();
			State.SetUpPlayer(user);
			State.FinishDue(user);

			Snapshot own = State.TakeSnapshot(user);
			BsonArray units = new BsonArray();
			foreach (Unit unit in user.Units)
			{
				units.Add(State.UnitDao(unit));
			}
			BsonArray upgrades = new BsonArray();
			foreach (Upgrade upgrade in user.Upgrades)
			{
				upgrades.Add(State.UpgradeDao(user, upgrade, upgrade.TemplateId));
			}
			BsonArray achievements = new BsonArray();
			foreach (AchievementStatus status in user.Achievements)
			{
				achievements.Add(State.AchievementDao(status));
			}
			BsonArray inbox = new BsonArray();
			BsonArray outbox = new BsonArray();
			foreach (Message message in State.Messages)
			{
				if (message.ReceiverId == user.Id)
				{
					inbox.Add(State.MessageDao(message));
				}
				else if (message.AuthorId == user.Id)
				{
					outbox.Add(State.MessageDao(message, true));
				}
			}
			BsonDocument reply = new BsonDocument
			{
				{ "errorCode", -1 },
				{ "user", State.UserDao(user) },
				{ "island", new BsonDocument
					{
						{ "snapshotRef", own.Id }, { "userRef", user.Id }, { "gorillaRef", 0 }, { "buildings", own.Buildings }
					} },
				{ "units", units },
				{ "unitUpgrades", upgrades },
				{ "achievements", achievements },
				{ "bonus", State.BonusDaos(user) },
				{ "inbox", inbox },
				{ "outbox", outbox },
				{ "adminMsgs", State.News },
			};
			Clan clan = ClanOf(user);
			if (clan != null)
			{
				reply["clan"] = State.ClanDao(clan);
			}
			s.Reply(r, "ClientCmdLoginResp", reply);
			Console.WriteLine("   logged in " + user.Name + " (" + user.Id + ")");

			if (clan != null)
			{
				if (clan.Chat.Count > 0)
				{
					s.Push("ClientCmdClanChatMsgResp", new BsonDocument("chatMsgs", new BsonArray(clan.Chat)));
				}
				PushClanOnline(user.ClanId);
			}
			List<Battle> missed = new List<Battle>();
			foreach (Battle battle in State.Battles)
			{
				if (battle.Done && battle.DefenderId == user.Id && battle.Start >= lastLogout)
				{
					missed.Add(battle);
				}
			}
			if (missed.Count > 0)
			{
				PushAttackInfo(user, missed);
			}
		}

		// ---- Account ------------------------------------------------------------------------------------------

		/// <summary>
		/// No reply: the client closes the connection right after.
		/// </summary>
		static void Logout(Session s, BsonDocument r)
		{
			s.Close();
		}

		static void LogoutUrl(Session s, BsonDocument r)
		{
			s.Reply(r, "ClientCmdLogoutUrl", new BsonDocument("logoutUrl", "http://127.0.0.1:" + Program.HttpPort + "/"));
		}

		static void UserDelete(Session s, BsonDocument r, User u)
		{
			State.Users.Remove(u.Id);
			if (ClanOf(u) != null)
			{
				int clanId = u.ClanId;
				u.ClanId = 0;
				LeaveClan(clanId);
			}
			s.Reply(r, "ClientCmdUserDeleteResp", new BsonDocument("errorCode", -1));
			u.Session = null;
			s.User = null;
		}

		/// <summary>
		/// The token names the portal account. A device whose account is another user is rebound to that user and
		/// told to log in again; an unknown account is errorCode 1.
		/// </summary>
		static void PortalLogin(Session s, BsonDocument r, User u)
		{
			User owner = State.FindByToken(Str(r, "token"));
			if (owner == null)
			{
				s.Reply(r, "ClientCmdPortalLoginMobile", new BsonDocument
				{
					{ "errorCode", 1 }, { "loginRequired", false }, { "username", u.Name }, { "portalId", u.Pid }
				});
				return;
			}
			bool other = owner != u;
			if (other)
			{
				owner.DeviceId = Str(r, "deviceId");
				u.DeviceId = null;
			}
			s.Reply(r, "ClientCmdPortalLoginMobile", new BsonDocument
			{
				{ "errorCode", -1 }, { "loginRequired", other }, { "username", owner.Name }, { "portalId", owner.Pid }
			});
		}

		/// <summary>
		/// Binds the user to the portal account of the token; errorCode 2 if the account is already bound.
		/// </summary>
		static void PortalRegister(Session s, BsonDocument r, User u)
		{
			string token = Str(r, "token");
			User owner = State.FindByToken(token);
			if (token.Length == 0 || (owner != null && owner != u))
			{
				s.Reply(r, "ClientCmdPortalRegisterMobile", new BsonDocument
				{
					{ "errorCode", 2 }, { "loginRequired", false }, { "username", u.Name }, { "portalId", u.Pid }
				});
				return;
			}
			u.PortalToken = token;
			if (u.Pid <= 0)
			{
				u.Pid = State.NewId();
			}
			s.Reply(r, "ClientCmdPortalRegisterMobile", new BsonDocument
			{
				{ "errorCode", -1 }, { "loginRequired", false }, { "username", u.Name }, { "portalId", u.Pid }
			});
		}

		static void UserInfo(Session s, BsonDocument r)
		{
			User user = State.FindUser(Int(r, "userRef")) ?? new User { Id = Int(r, "userRef"), Name = "" };
			s.Reply(r, "ClientCmdUserInfoResp", new BsonDocument("userInfo", State.UserInfoDao(user)));
		}

		static void ChangeUsername(Session s, BsonDocument r, User u)
		{
			string name = Str(r, "username").Trim();
			User other = State.FindByName(name);
			bool ok = name.Length > 0 && (other == null || other == u);
			if (ok)
			{
				u.Name = name;
			}
			s.Reply(r, "ClientCmdChangeUsername", new BsonDocument("errorCode", ok ? -1 : 1));
		}

		/// <summary>
		/// The payment service (HTTP POST /payment, the form of the client's PaymentCommunication: userId, gameId,
		/// country, server, payArtId, itemId, receipt): books the pack's jewels and bonuses for the user and pushes
		/// ClientCmdPayment {credit, jewels} and, when the pack has bonuses, ClientCmdPaymentBonusUpdate {bonus}.
		/// False (not accepted) for an unknown user or item.
		/// </summary>
		public static bool Payment(System.Collections.Specialized.NameValueCollection form)
		{
			int userId;
			User u = int.TryParse(form["userId"], out userId) ? State.FindUser(userId) : null;
			BsonDocument pack;
			if (u == null || form["itemId"] == null || !State.JewelPacks.TryGetValue(form["itemId"], out pack))
			{
				return false;
			}
			int jewels = pack["jewels"].ToInt32();
			u.Jewels += jewels;
			BsonArray bonuses = pack.GetValue("bonus", new BsonArray()).AsBsonArray;
			foreach (BsonValue bonus in bonuses)
			{
				int type = bonus["bonus"].ToInt32();
				u.Bonus[type] = (u.Bonus.ContainsKey(type) ? u.Bonus[type] : 0) + bonus["amount"].ToInt32();
			}
			Console.WriteLine("   payment of " + u.Name + ": " + form["itemId"] + " (" + jewels + " jewels)");
			if (u.Session != null)
			{
				u.Session.Push("ClientCmdPayment", new BsonDocument { { "credit", State.Credit(u) }, { "jewels", jewels } });
				if (bonuses.Count > 0)
				{
					u.Session.Push("ClientCmdPaymentBonusUpdate", new BsonDocument("bonus", State.BonusDaos(u)));
				}
			}
			return true;
		}

		static void TutorialLevel(Session s, BsonDocument r, User u)
		{
			u.TutorialLevel = Int(r, "tutorialLevel");
			s.Reply(r, "ClientCmdTutorialLevel", new BsonDocument { { "errorCode", -1 }, { "tutorialLevel", u.TutorialLevel } });
		}
	}
}
