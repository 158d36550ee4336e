// Stand-in for the game server's player state: the users (the ones logged in and the other players of
// data/world.json), their island buildings, units, unit upgrades, storages, jewels and experience, the world map each
// user sees, island snapshots, battles, clans, messages and clan chat. Kept in memory for as long as the server runs;
// the DAO documents the replies carry are built here, with keys as the client's DAO classes read them.
using System;
using System.Collections.Generic;
using System.IO;
using MongoDB.Bson;

namespace Server
{
	public class User
	{
		public int Id;
		public int Pid;
		public int ServerRef = 1;
		public string Name;
		public string Nickname = "";
		public string Language = "en";
		public string DeviceId;
		public string PortalToken;
		public int Xp;
		public int Jewels;
		public int Skulls;
		public int TutorialLevel;
		public int JakeLvl;
		/// <summary>Payment bonuses: bonus type to amount.</summary>
		public SortedDictionary<int, int> Bonus = new SortedDictionary<int, int>();
		public bool Shield;
		public long LastLogin;
		public long LastLogout;
		public int ClanId;
		public int ClanRank;
		public int GorillaRef;
		public List<Building> Buildings = new List<Building>();
		public List<Unit> Units = new List<Unit>();
		public List<Upgrade> Upgrades = new List<Upgrade>();
		public List<MapIsland> Map = new List<MapIsland>();
		public List<AchievementStatus> Achievements = new List<AchievementStatus>();
		public Session Session;
	}

	public class Building
	{
		public int Id;
		public int TemplateId;
		public int Position;
		/// <summary>0 idle, 1 first construction, 2 upgrading.</summary>
		public int Status;
		/// <summary>Epoch ms when the construction or upgrade is due.</summary>
		public long End;
		public int Workers;
		/// <summary>Stored resource (storages) or produced and not yet collected (generators).</summary>
		public double Stored;
		public long Accrued;

		public BsonDocument Template { get { return Statics.Building(TemplateId); } }
	}

	public class Unit
	{
		public int Id;
		public int TemplateId;
		public int BuildingId;
		/// <summary>0 ready (on the ship), 1 training, 2 trained and waiting for ship space.</summary>
		public int Status;
		/// <summary>Epoch ms when training is due; units of one building train one after another.</summary>
		public long End;

		public BsonDocument Template { get { return Statics.Unit(TemplateId); } }
	}

	public class Upgrade
	{
		/// <summary>Current level template of the unit type.</summary>
		public int TemplateId;
		/// <summary>Next level template while an upgrade runs, else 0.</summary>
		public int Target;
		public long End;
	}

	public class MapIsland
	{
		public int IslandRef;
		public int OwnerId;
		public int SnapshotId;
		public double Stored;
		public long Accrued;
	}

	public class AchievementStatus
	{
		public int Ref;
		public int Value;
		/// <summary>Stages 1..3: 0 locked, 1 unlocked, 2 claimed.</summary>
		public int[] Loot = new int[3];
	}

	public class Snapshot
	{
		public int Id;
		public int UserId;
		/// <summary>The map island the visit named (0: none).</summary>
		public int IslandRef;
		public BsonArray Buildings;
		public int GorillaRef;
	}

	public class Battle
	{
		public int Id;
		public int AttackerId;
		public int DefenderId;
		public int SnapshotId;
		public int IslandRef;
		public int Ring;
		public int Seed;
		public int Duration;
		public long Start;
		public bool Done;
		public int WinnerId;
		public int AverageDamage;
		public int OccupiedIslandRef;
		public bool Protected;
		public BsonDocument Loot;
		public List<int> Spawned = new List<int>();
		public BsonDocument Replay;
	}

	public class Clan
	{
		public int Id;
		public string Name;
		/// <summary>0 open, 1 join on request, 2 closed.</summary>
		public int Status;
		public int MinSkulls;
		public List<int> Requests = new List<int>();
		public List<int> Invites = new List<int>();
		public List<BsonDocument> Chat = new List<BsonDocument>();
	}

	public class Message
	{
		public int Id;
		public int AuthorId;
		public int ReceiverId;
		public int ClanId;
		/// <summary>1 join, 2 kick, 3 invite, 4 invite declined, 5 invite accepted, 6 request, 7 request declined,
		/// 8 request accepted, 9 left.</summary>
		public int Type;
		public string Text = "";
		public long Created;
	}

	/// <summary>
	/// All server state and the operations the handlers share. Callers hold <see cref="Sync"/>.
	/// </summary>
	public static class State
	{
		public static readonly object Sync = new object();
		public static readonly Dictionary<int, User> Users = new Dictionary<int, User>();
		public static readonly Dictionary<int, Clan> Clans = new Dictionary<int, Clan>();
		public static readonly Dictionary<int, Snapshot> Snapshots = new Dictionary<int, Snapshot>();
		public static readonly List<Battle> Battles = new List<Battle>();
		public static readonly List<Message> Messages = new List<Message>();
		public static readonly BsonArray News = new BsonArray();
		/// <summary>The jewel packs of the store by item id: {id, jewels, bonus?: [{bonus, amount}]}.</summary>
		public static readonly Dictionary<string, BsonDocument> JewelPacks = new Dictionary<string, BsonDocument>();
		static BsonDocument start;
		static BsonArray map;
		static int gridCellsX;
		static int lastId = 1000;
		static int lastUserId = 100;
		static readonly Random random = new Random();

		/// <summary>Early tolerance for Done requests.</summary>
		const long ToleranceMs = 2000;

		public static int NewId()
		{
			return ++lastId;
		}

		public static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		public static int Remaining(long end)
		{
			return (int)Math.Max(0, Math.Ceiling((end - Now()) / 1000.0));
		}

		/// <summary>
		/// True when the time is up, allowing a client that is up to two seconds early.
		/// </summary>
		public static bool Due(long end)
		{
			return end - Now() <= ToleranceMs;
		}

		public static int Random(int max)
		{
			return random.Next(max);
		}

		/// <summary>
		/// Reads data/world.json; new players start from its entry startKey ("start", or "tutorialStart" for a
		/// fresh island whose player begins the tutorial).
		/// </summary>
		public static void Load(string dataDir, string startKey)
		{
			BsonDocument world = BsonDocument.Parse(File.ReadAllText(Path.Combine(dataDir, "world.json")));
			gridCellsX = world["gridCellsX"].ToInt32();
			start = world[startKey].AsBsonDocument;
			map = world["map"].AsBsonArray;
			foreach (BsonValue alliance in world["alliances"].AsBsonArray)
			{
				Clan clan = new Clan();
				clan.Id = alliance["id"].ToInt32();
				clan.Name = alliance["name"].AsString;
				clan.Status = alliance["status"].ToInt32();
				clan.MinSkulls = alliance["minSkulls"].ToInt32();
				Clans.Add(clan.Id, clan);
			}
			foreach (BsonValue player in world["players"].AsBsonArray)
			{
				User user = new User();
				user.Id = player["id"].ToInt32();
				user.Name = player["name"].AsString;
				user.Xp = player["xp"].ToInt32();
				user.Skulls = player["skulls"].ToInt32();
				user.Jewels = player["jewels"].ToInt32();
				user.ClanId = player["clan"].ToInt32();
				user.ClanRank = player["rank"].ToInt32();
				user.GorillaRef = player["gorilla"].ToInt32();
				user.TutorialLevel = 400;
				user.LastLogin = user.LastLogout = Now();
				FillIsland(user, player["buildings"].AsBsonArray);
				Users.Add(user.Id, user);
			}
			foreach (BsonValue pack in world["jewelPacks"].AsBsonArray)
			{
				JewelPacks.Add(pack["id"].AsString, pack.AsBsonDocument);
			}
			foreach (BsonValue news in world["news"].AsBsonArray)
			{
				News.Add(new BsonDocument
				{
					{ "id", NewId() }, { "msg", news["msg"] }, { "title", news["title"] }, { "language", "en" },
					{ "isEveryLogin", false }, { "isOnlyOneDay", false },
					{ "startTime", Now() - 86400000L }, { "endTime", Now() + 365L * 86400000L }
				});
			}
		}

		/// <summary>
		/// Buildings of data/world.json: { type, level, x, z, workers?, storage? }; the cell index is z * gridCellsX + x.
		/// </summary>
		static void FillIsland(User user, BsonArray buildings)
		{
			foreach (BsonValue entry in buildings)
			{
				BsonDocument template = Statics.BuildingByType(entry["type"].ToInt32(), entry["level"].ToInt32());
				Building building = new Building();
				building.Id = NewId();
				building.TemplateId = Statics.I(template, "id");
				building.Position = entry["z"].ToInt32() * gridCellsX + entry["x"].ToInt32();
				building.Workers = entry.AsBsonDocument.GetValue("workers", 0).ToInt32();
				building.Stored = entry.AsBsonDocument.GetValue("storage", 0).ToInt32();
				building.Accrued = Now();
				user.Buildings.Add(building);
			}
		}

		/// <summary>
		/// A new player gets the start island, units and resources of data/world.json; the login that follows gives
		/// the rest (<see cref="SetUpPlayer"/>).
		/// </summary>
		public static User CreateUser(string name, string language)
		{
			User user = new User();
			user.Id = ++lastUserId;
			user.Name = name;
			user.Language = string.IsNullOrEmpty(language) ? "en" : language;
			user.Xp = start["xp"].ToInt32();
			user.Jewels = start["jewels"].ToInt32();
			user.Skulls = start["skulls"].ToInt32();
			user.TutorialLevel = start["tutorialLevel"].ToInt32();
			user.LastLogin = user.LastLogout = Now();
			FillIsland(user, start["buildings"].AsBsonArray);
			Building tavern = FirstOfCategory(user, 32772);
			foreach (BsonValue entry in start["units"].AsBsonArray)
			{
				for (int i = 0; i < entry["count"].ToInt32(); i++)
				{
					Unit unit = new Unit();
					unit.Id = NewId();
					unit.TemplateId = Statics.I(Statics.UnitByType(entry["type"].ToInt32(), entry["level"].ToInt32()), "id");
					unit.BuildingId = tavern != null ? tavern.Id : 0;
					user.Units.Add(unit);
				}
			}
			Users.Add(user.Id, user);
			return user;
		}

		/// <summary>
		/// What a user needs to play and the other players of data/world.json lack until they log in: one upgrade
		/// entry per unit type something trains (level 1; none for workers and spawned units), the achievement
		/// statuses and the world map of data/world.json.
		/// </summary>
		public static void SetUpPlayer(User user)
		{
			if (user.Upgrades.Count == 0)
			{
				foreach (BsonDocument template in Statics.Units.Values)
				{
					if (Statics.I(template, "level") == 1 && Statics.I(template, "produce_building_ref") > 0)
					{
						user.Upgrades.Add(new Upgrade { TemplateId = Statics.I(template, "id") });
					}
				}
			}
			if (user.Achievements.Count == 0)
			{
				foreach (BsonDocument achievement in Statics.Achievements.Values)
				{
					user.Achievements.Add(new AchievementStatus { Ref = Statics.I(achievement, "id") });
				}
			}
			if (user.Map.Count == 0)
			{
				foreach (BsonValue entry in map)
				{
					MapIsland island = new MapIsland();
					island.IslandRef = entry["island"].ToInt32();
					island.OwnerId = entry["owner"].ToInt32();
					foreach (User other in Users.Values)
					{
						if (island.OwnerId == user.Id && other.Id != user.Id)
						{
							island.OwnerId = other.Id;
						}
					}
					island.SnapshotId = Users.ContainsKey(island.OwnerId) ? TakeSnapshot(Users[island.OwnerId]).Id : -1;
					island.Accrued = Now();
					user.Map.Add(island);
				}
			}
		}

		public static User FindByName(string name)
		{
			foreach (User user in Users.Values)
			{
				if (string.Equals(user.Name, name, StringComparison.OrdinalIgnoreCase))
				{
					return user;
				}
			}
			return null;
		}

		/// <summary>
		/// The last user bound to that device; none for an empty id.
		/// </summary>
		public static User FindByDevice(string deviceId)
		{
			return FindLast(deviceId, user => user.DeviceId);
		}

		/// <summary>
		/// The last user bound to that portal token; none for an empty token.
		/// </summary>
		public static User FindByToken(string token)
		{
			return FindLast(token, user => user.PortalToken);
		}

		/// <summary>
		/// The last user whose key (device id or portal token) is the one given; none for an empty key.
		/// </summary>
		static User FindLast(string key, Func<User, string> keyOf)
		{
			User found = null;
			foreach (User user in Users.Values)
			{
				if (key.Length > 0 && keyOf(user) == key)
				{
					found = user;
				}
			}
			return found;
		}

		public static User FindUser(int id)
		{
			User user;
			return Users.TryGetValue(id, out user) ? user : null;
		}

		public static void Logout(User user)
		{
			user.Session = null;
			user.LastLogout = Now();
			Handlers.PushClanOnline(user.ClanId);
		}

		// ---- Templates and categories -------------------------------------------------------------------------

		public static int Category(Building building)
		{
			return Statics.I(building.Template, "category_ref");
		}

		public static Building FirstOfCategory(User user, int category)
		{
			foreach (Building building in user.Buildings)
			{
				if (Category(building) == category)
				{
					return building;
				}
			}
			return null;
		}

		public static Building FindBuilding(User user, int id)
		{
			foreach (Building building in user.Buildings)
			{
				if (building.Id == id)
				{
					return building;
				}
			}
			return null;
		}

		public static Unit FindUnit(User user, int id)
		{
			foreach (Unit unit in user.Units)
			{
				if (unit.Id == id)
				{
					return unit;
				}
			}
			return null;
		}

		public static Upgrade FindUpgrade(User user, int typeId)
		{
			foreach (Upgrade upgrade in user.Upgrades)
			{
				if (Statics.I(Statics.Unit(upgrade.TemplateId), "sub_category_ref") == typeId)
				{
					return upgrade;
				}
			}
			return null;
		}

		public static bool IsGenerator(BsonDocument template)
		{
			return (Statics.I(template, "category_ref") & Statics.Resource) != 0 && Statics.I(template, "resource_production_rate") > 0
				&& Statics.I(template, "resource_capacity") > 0;
		}

		public static bool IsStorage(BsonDocument template)
		{
			return (Statics.I(template, "category_ref") & Statics.Resource) != 0 && Statics.I(template, "resource_production_rate") <= 0
				&& Statics.I(template, "resource_capacity") > 0;
		}

		// ---- Resources ----------------------------------------------------------------------------------------

		/// <summary>
		/// A generator produces workers / slots of its hourly rate, up to its capacity; nothing during its first
		/// construction.
		/// </summary>
		public static void Accrue(Building building)
		{
			long now = Now();
			BsonDocument template = building.Template;
			if (IsGenerator(template) && building.Status != 1 && Statics.I(template, "slots") > 0)
			{
				double perMs = Statics.I(template, "resource_production_rate") / 3600000.0 * building.Workers / Statics.I(template, "slots");
				building.Stored = Math.Min(Statics.I(template, "resource_capacity"), building.Stored + perMs * (now - building.Accrued));
			}
			building.Accrued = now;
		}

		public static void Accrue(MapIsland island, int ownerId)
		{
			long now = Now();
			BsonDocument template = Statics.Island(island.IslandRef);
			if (island.OwnerId == ownerId && template != null)
			{
				island.Stored = Math.Min(Statics.I(template, "resource_capacity"),
					island.Stored + Statics.I(template, "resource_production_rate") / 3600000.0 * (now - island.Accrued));
			}
			island.Accrued = now;
		}

		/// <summary>
		/// Storages of that resource that hold it now (not those under first construction).
		/// </summary>
		public static List<Building> Storages(User user, int resource)
		{
			List<Building> storages = new List<Building>();
			foreach (Building building in user.Buildings)
			{
				BsonDocument template = building.Template;
				if (IsStorage(template) && Statics.I(template, "resource_type_ref") == resource && building.Status != 1)
				{
					storages.Add(building);
				}
			}
			return storages;
		}

		public static int Amount(User user, int resource)
		{
			if (resource == Statics.Jewels)
			{
				return user.Jewels;
			}
			double amount = 0;
			foreach (Building storage in Storages(user, resource))
			{
				amount += storage.Stored;
			}
			return (int)amount;
		}

		public static int Capacity(User user, int resource)
		{
			int capacity = 0;
			foreach (Building storage in Storages(user, resource))
			{
				capacity += Statics.I(storage.Template, "resource_capacity");
			}
			return capacity;
		}

		public static bool CanAfford(User user, int resource, int amount)
		{
			return amount <= 0 || Amount(user, resource) >= amount;
		}

		/// <summary>
		/// Takes the amount from the jewels or the storages; false, and nothing taken, if there is not enough.
		/// </summary>
		public static bool Charge(User user, int resource, int amount)
		{
			if (!CanAfford(user, resource, amount))
			{
				return false;
			}
			if (amount <= 0)
			{
				return true;
			}
			if (resource == Statics.Jewels)
			{
				user.Jewels -= amount;
				return true;
			}
			double left = amount;
			foreach (Building storage in Storages(user, resource))
			{
				double taken = Math.Min(storage.Stored, left);
				storage.Stored -= taken;
				left -= taken;
			}
			return true;
		}

		/// <summary>
		/// Adds to the jewels, or fills the storages up to their capacity; returns what was added.
		/// </summary>
		public static int Add(User user, int resource, int amount)
		{
			if (amount <= 0)
			{
				return 0;
			}
			if (resource == Statics.Jewels)
			{
				user.Jewels += amount;
				return amount;
			}
			double left = amount;
			foreach (Building storage in Storages(user, resource))
			{
				double room = Math.Max(0, Statics.I(storage.Template, "resource_capacity") - storage.Stored);
				double put = Math.Min(room, left);
				storage.Stored += put;
				left -= put;
			}
			return amount - (int)Math.Ceiling(left);
		}

		// ---- Timers -------------------------------------------------------------------------------------------

		public static Building BuilderHut(User user)
		{
			return FirstOfCategory(user, Statics.Builder);
		}

		/// <summary>
		/// The template a construction or upgrade leads to: the next level's while upgrading, else the building's own.
		/// </summary>
		public static BsonDocument BuildTarget(Building building)
		{
			return building.Status == 2 ? Statics.NextBuilding(building.Template) : building.Template;
		}

		/// <summary>
		/// Builders in use: buildings under construction or upgrade that took a builder (duration over 1 s).
		/// </summary>
		public static int BusyBuilders(User user)
		{
			int busy = 0;
			foreach (Building building in user.Buildings)
			{
				BsonDocument template = BuildTarget(building);
				if (building.Status != 0 && template != null && Statics.I(template, "build_duration") > 1)
				{
					busy++;
				}
			}
			return busy;
		}

		/// <summary>
		/// Ends a due construction or upgrade: the building takes the next level's template after an upgrade.
		/// Returns the experience earned.
		/// </summary>
		public static int FinishBuilding(User user, Building building)
		{
			Accrue(building);
			BsonDocument template = BuildTarget(building);
			building.TemplateId = Statics.I(template, "id");
			building.Status = 0;
			building.End = 0;
			int xp = Statics.ExperienceFor(Statics.I(template, "build_duration"));
			user.Xp += xp;
			Progress(user, 1, 1);
			return xp;
		}

		public static int ShipCapacity(User user)
		{
			Building ship = FirstOfCategory(user, Statics.Ship);
			return ship == null ? 0 : Statics.I(ship.Template, "slots");
		}

		public static int ShipSpaceUsed(User user)
		{
			int used = 0;
			foreach (Unit unit in user.Units)
			{
				if (unit.Status == 0)
				{
					used += Statics.I(unit.Template, "size");
				}
			}
			return used;
		}

		/// <summary>
		/// A unit whose training is over goes onto the ship (status 0) if it fits, else waits (status 2).
		/// Returns the experience earned when it boarded, else 0.
		/// </summary>
		public static int FinishUnit(User user, Unit unit)
		{
			if (ShipSpaceUsed(user) + Statics.I(unit.Template, "size") > ShipCapacity(user))
			{
				unit.Status = 2;
				return 0;
			}
			unit.Status = 0;
			unit.End = 0;
			int xp = Statics.ExperienceFor(Statics.I(unit.Template, "produce_duration"));
			user.Xp += xp;
			Progress(user, 3, 1);
			return xp;
		}

		/// <summary>
		/// Units of one building train one after another: a unit already in training keeps its end, the ones
		/// behind it start when the one before ends.
		/// </summary>
		public static void Reschedule(User user, int buildingId)
		{
			long now = Now();
			long previousEnd = now;
			foreach (Unit unit in user.Units)
			{
				if (unit.BuildingId != buildingId || unit.Status != 1)
				{
					continue;
				}
				int duration = Statics.I(unit.Template, "produce_duration");
				bool started = unit.End - duration * 1000L <= now;
				if (!started || unit.End == 0)
				{
					unit.End = Math.Max(previousEnd, now) + duration * 1000L;
				}
				previousEnd = unit.End;
			}
		}

		/// <summary>
		/// Seconds the client counts for a queued unit: its own training time, less what already passed.
		/// </summary>
		public static int UnitTimer(Unit unit)
		{
			if (unit.Status != 1)
			{
				return 0;
			}
			return Math.Min(Statics.I(unit.Template, "produce_duration"), Remaining(unit.End));
		}

		public static int FinishUpgrade(User user, Upgrade upgrade)
		{
			BsonDocument target = Statics.Unit(upgrade.Target);
			int oldTemplate = upgrade.TemplateId;
			upgrade.TemplateId = upgrade.Target;
			upgrade.Target = 0;
			upgrade.End = 0;
			// Units of that type already hired move up with it.
			foreach (Unit unit in user.Units)
			{
				if (unit.TemplateId == oldTemplate)
				{
					unit.TemplateId = upgrade.TemplateId;
				}
			}
			int xp = Statics.ExperienceFor(Statics.I(target, "upgrade_duration"));
			user.Xp += xp;
			return xp;
		}

		/// <summary>
		/// At login: whatever came due while the user was away is finished (its experience is in the login's xp).
		/// </summary>
		public static void FinishDue(User user)
		{
			foreach (Building building in user.Buildings)
			{
				Accrue(building);
				if (building.Status != 0 && Due(building.End))
				{
					FinishBuilding(user, building);
				}
			}
			foreach (Unit unit in user.Units)
			{
				if ((unit.Status == 1 && Due(unit.End)) || unit.Status == 2)
				{
					FinishUnit(user, unit);
				}
			}
			foreach (Upgrade upgrade in user.Upgrades)
			{
				if (upgrade.Target != 0 && Due(upgrade.End))
				{
					FinishUpgrade(user, upgrade);
				}
			}
			foreach (MapIsland island in user.Map)
			{
				Accrue(island, user.Id);
			}
		}

		// ---- Achievements -------------------------------------------------------------------------------------

		/// <summary>
		/// Adds to an achievement's value, unlocks the stages it reached and pushes the new status.
		/// </summary>
		public static void Progress(User user, int achievementRef, int amount)
		{
			BsonDocument achievement = Statics.Achievements.ContainsKey(achievementRef) ? Statics.Achievements[achievementRef] : null;
			if (achievement == null)
			{
				return;
			}
			foreach (AchievementStatus status in user.Achievements)
			{
				if (status.Ref != achievementRef)
				{
					continue;
				}
				status.Value += amount;
				for (int stage = 0; stage < 3; stage++)
				{
					if (status.Loot[stage] == 0 && status.Value >= Statics.I(achievement, "starValue" + (stage + 1)))
					{
						status.Loot[stage] = 1;
					}
				}
				if (user.Session != null)
				{
					user.Session.Push("ClientCmdAchievementStatusUpdate", new BsonDocument("status", AchievementDao(status)));
				}
			}
		}

		// ---- Snapshots ----------------------------------------------------------------------------------------

		/// <summary>
		/// A frozen copy of the user's island as it is now (storages and generator contents included).
		/// </summary>
		public static Snapshot TakeSnapshot(User user)
		{
			Snapshot snapshot = new Snapshot();
			snapshot.Id = NewId();
			snapshot.UserId = user.Id;
			snapshot.GorillaRef = user.GorillaRef;
			snapshot.Buildings = BuildingDaos(user);
			Snapshots.Add(snapshot.Id, snapshot);
			return snapshot;
		}

		// ---- DAO documents ------------------------------------------------------------------------------------

		public static int Level(User user)
		{
			return (int)Math.Sqrt(user.Xp / Statics.Value("ExperienceToLevelScale")) + 1;
		}

		/// <summary>The user's payment bonuses as [PaymentBonusDAO] {id, userId, bonus, amount}.</summary>
		public static BsonArray BonusDaos(User user)
		{
			BsonArray boni = new BsonArray();
			foreach (KeyValuePair<int, int> bonus in user.Bonus)
			{
				boni.Add(new BsonDocument { { "id", bonus.Key }, { "userId", user.Id }, { "bonus", bonus.Key }, { "amount", bonus.Value } });
			}
			return boni;
		}

		public static BsonDocument Credit(User user)
		{
			return new BsonDocument
			{
				{ "jewels", user.Jewels }, { "gold", Amount(user, Statics.Gold) }, { "chicken", Amount(user, Statics.Chicken) }
			};
		}

		public static BsonDocument BuildingDao(Building building)
		{
			return new BsonDocument
			{
				{ "id", building.Id }, { "buildingRef", building.TemplateId }, { "workers", building.Workers },
				{ "storage", (int)building.Stored }, { "workerTimer", 0 }, { "position", building.Position },
				{ "status", building.Status }, { "upgradeTimer", building.Status != 0 ? Remaining(building.End) : 0 },
				{ "bonus", false }
			};
		}

		/// <summary>
		/// Every building of the user as it is now (generator contents accrued).
		/// </summary>
		public static BsonArray BuildingDaos(User user)
		{
			BsonArray buildings = new BsonArray();
			foreach (Building building in user.Buildings)
			{
				Accrue(building);
				buildings.Add(BuildingDao(building));
			}
			return buildings;
		}

		/// <summary>
		/// Every storage building of the user, for `storageBuildings` after a cost or gain.
		/// </summary>
		public static BsonArray StorageDaos(User user)
		{
			BsonArray storages = new BsonArray();
			foreach (Building building in user.Buildings)
			{
				if (IsStorage(building.Template))
				{
					storages.Add(BuildingDao(building));
				}
			}
			return storages;
		}

		public static BsonDocument UnitDao(Unit unit)
		{
			return new BsonDocument
			{
				{ "id", unit.Id }, { "unitRef", unit.TemplateId }, { "userBuildingRef", unit.BuildingId },
				{ "status", unit.Status }, { "createTimer", UnitTimer(unit) }, { "isZombie", false }
			};
		}

		/// <summary>
		/// unitId is the current level's template; status 4 while an upgrade runs.
		/// </summary>
		public static BsonDocument UpgradeDao(User user, Upgrade upgrade, int unitId)
		{
			Building camp = FirstOfCategory(user, Statics.Camp);
			bool running = upgrade.Target != 0;
			return new BsonDocument
			{
				{ "unitId", unitId }, { "userBuildingId", camp != null ? camp.Id : 0 },
				{ "upgradeTimer", running ? Remaining(upgrade.End) : 0 }, { "status", running ? 4 : 0 }
			};
		}

		public static BsonDocument UserDao(User user)
		{
			return new BsonDocument
			{
				{ "id", user.Id }, { "pid", user.Pid }, { "serverRef", user.ServerRef }, { "name", user.Name },
				{ "nickname", user.Nickname }, { "level", Level(user) }, { "xp", user.Xp }, { "jewels", user.Jewels },
				{ "skulls", user.Skulls }, { "tutorialLevel", user.TutorialLevel }, { "isShield", user.Shield },
				{ "lastLogin", user.LastLogin }, { "lastLogout", user.LastLogout }, { "jakeLvl", user.JakeLvl }
			};
		}

		public static BsonDocument UserInfoDao(User user)
		{
			BsonDocument info = new BsonDocument
			{
				{ "id", user.Id }, { "name", user.Name }, { "nickname", user.Nickname }, { "xp", user.Xp },
				{ "skulls", user.Skulls }, { "language", user.Language }, { "clanId", user.ClanId }
			};
			if (Clans.ContainsKey(user.ClanId))
			{
				info["clanName"] = Clans[user.ClanId].Name;
			}
			return info;
		}

		public static BsonDocument IslandDao(Snapshot snapshot)
		{
			return new BsonDocument
			{
				{ "snapshotRef", snapshot.Id }, { "userRef", snapshot.UserId }, { "gorillaRef", snapshot.GorillaRef },
				{ "buildings", snapshot.Buildings }
			};
		}

		/// <summary>
		/// An island of the viewer's world map: the owner (another player, or the viewer after conquering it) and,
		/// for the viewer's own islands, what it produced.
		/// </summary>
		public static BsonDocument MapIslandDao(User viewer, MapIsland island)
		{
			User owner = FindUser(island.OwnerId);
			BsonDocument dao = new BsonDocument
			{
				{ "id", island.IslandRef }, { "snapshotRef", island.SnapshotId }, { "islandRef", island.IslandRef },
				{ "userRef", owner != null ? owner.Id : -1 }
			};
			if (owner != null)
			{
				dao["userName"] = owner.Name;
			}
			dao["userXp"] = owner != null ? owner.Xp : 0;
			dao["userSkulls"] = owner != null ? owner.Skulls : 0;
			dao["isOccupiedVictim"] = island.OwnerId == viewer.Id;
			dao["storage"] = island.OwnerId == viewer.Id ? (int)island.Stored : 0;
			dao["productionTimer"] = 0;
			return dao;
		}

		public static MapIsland FindMapIsland(User user, int islandRef)
		{
			foreach (MapIsland island in user.Map)
			{
				if (island.IslandRef == islandRef)
				{
					return island;
				}
			}
			return null;
		}

		public static BsonDocument AchievementDao(AchievementStatus status)
		{
			return new BsonDocument
			{
				{ "id", status.Ref }, { "achievementRef", status.Ref }, { "currentValue", status.Value },
				{ "status", status.Loot[2] == 2 ? 1 : 0 }, { "statusLoot1", status.Loot[0] }, { "statusLoot2", status.Loot[1] },
				{ "statusLoot3", status.Loot[2] }
			};
		}

		public static List<User> Members(int clanId)
		{
			List<User> members = new List<User>();
			foreach (User user in Users.Values)
			{
				if (clanId != 0 && user.ClanId == clanId)
				{
					members.Add(user);
				}
			}
			members.Sort((a, b) => a.ClanRank != b.ClanRank ? a.ClanRank.CompareTo(b.ClanRank) : b.Skulls.CompareTo(a.Skulls));
			return members;
		}

		public static BsonDocument MemberDao(User user)
		{
			return new BsonDocument
			{
				{ "userRef", user.Id }, { "userPid", user.Pid }, { "userServerRef", user.ServerRef }, { "rank", user.ClanRank },
				{ "skulls", user.Skulls }, { "xp", user.Xp }, { "name", user.Name }
			};
		}

		public static BsonDocument ClanDao(Clan clan)
		{
			BsonDocument dao = new BsonDocument
			{
				{ "clanId", clan.Id }, { "clanName", clan.Name }, { "clanStatus", clan.Status }, { "minSkulls", clan.MinSkulls }
			};
			BsonArray members = new BsonArray();
			foreach (User member in Members(clan.Id))
			{
				members.Add(MemberDao(member));
				if (member.ClanRank == 1 && !dao.Contains("creator"))
				{
					dao["creator"] = MemberDao(member);
				}
			}
			dao["members"] = members;
			return dao;
		}

		/// <summary>
		/// The mail as a box shows it: the header is the other side's name, the author's in the receiver's inbox and
		/// the receiver's in the author's outbox.
		/// </summary>
		public static BsonDocument MessageDao(Message message, bool outbox = false)
		{
			User author = FindUser(message.AuthorId);
			User receiver = FindUser(message.ReceiverId);
			BsonDocument dao = new BsonDocument
			{
				{ "id", message.Id }, { "authorRef", message.AuthorId }, { "authorPid", author != null ? author.Pid : 0 },
				{ "authorServerRef", 1 }, { "authorName", author != null ? author.Name : "" },
				{ "receiverRef", message.ReceiverId }, { "receiverPid", receiver != null ? receiver.Pid : 0 },
				{ "receiverServerRef", 1 }, { "receiverName", receiver != null ? receiver.Name : "" },
				{ "isClanMsg", message.ClanId != 0 }, { "clanRef", message.ClanId }
			};
			if (Clans.ContainsKey(message.ClanId))
			{
				dao["clanName"] = Clans[message.ClanId].Name;
			}
			dao["msg"] = message.Text;
			User other = outbox ? receiver : author;
			dao["header"] = other != null ? other.Name : "";
			dao["type"] = message.Type;
			dao["status"] = 0;
			dao["created"] = message.Created;
			return dao;
		}

		/// <summary>What a mail of each type (1 to 9) is about; {0} is the alliance's name.</summary>
		static readonly string[] MailTopics =
		{
			"", "Joined the alliance {0}", "Removed from the alliance {0}", "Invitation to the alliance {0}",
			"Invitation to {0} declined", "Invitation to {0} accepted", "Request to join {0}", "Request to join {0} declined",
			"Request to join {0} granted", "Left the alliance {0}"
		};

		/// <summary>
		/// Stores a message and delivers it: to the receiver's inbox and the author's outbox, if they are online. Without
		/// a text, the message's text says what it is about.
		/// </summary>
		public static void Send(int authorId, int receiverId, int clanId, int type, string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				text = string.Format(MailTopics[type], Clans.ContainsKey(clanId) ? Clans[clanId].Name : "");
			}
			Message message = new Message
			{
				Id = NewId(), AuthorId = authorId, ReceiverId = receiverId, ClanId = clanId, Type = type, Text = text,
				Created = Now()
			};
			Messages.Add(message);
			User receiver = FindUser(receiverId);
			if (receiver != null && receiver.Session != null)
			{
				receiver.Session.Push("ClientCmdMessage", new BsonDocument("inbox", new BsonArray { MessageDao(message) }));
			}
			User author = FindUser(authorId);
			if (author != null && author.Session != null && authorId != receiverId)
			{
				author.Session.Push("ClientCmdMessage", new BsonDocument("outbox", new BsonArray { MessageDao(message, true) }));
			}
		}
	}
}
