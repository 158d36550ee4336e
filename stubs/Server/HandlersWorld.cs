// Stand-in for the game server's world and battle requests: the world map each player sees (other players'
// islands, and islands the player conquered, which produce resources), changing the enemy on an island, visiting
// and scouting (a snapshot of the island as it is), attacks with their loot, the battle log, replays and the gift of
// honour.
using System;
using System.Collections.Generic;
using MongoDB.Bson;

namespace Server
{
	public static partial class Handlers
	{
		/// <summary>
		/// ClientCmdIslandOverviewResp {islands: [WorldMapIslandDAO]}, one per static island in island order.
		/// </summary>
		static void IslandOverview(Session s, BsonDocument r, User u)
		{
			BsonArray islands = new BsonArray();
			foreach (MapIsland island in u.Map)
			{
				State.Accrue(island, u.Id);
				islands.Add(State.MapIslandDao(u, island));
			}
			s.Reply(r, "ClientCmdIslandOverviewResp", new BsonDocument("islands", islands));
		}

		/// <summary>
		/// Collects what a conquered island produced into the storages (jewels to the user).
		/// </summary>
		static void IslandGrab(Session s, BsonDocument r, User u)
		{
			MapIsland island = State.FindMapIsland(u, Int(r, "userIslandId"));
			if (island == null)
			{
				Fail(s, "No island " + Int(r, "userIslandId"));
				return;
			}
			if (island.OwnerId == u.Id)
			{
				State.Accrue(island, u.Id);
				int added = State.Add(u, Statics.I(Statics.Island(island.IslandRef), "resource_type_ref"), (int)island.Stored);
				island.Stored -= added;
			}
			BsonDocument reply = Wallet(u);
			reply["island"] = State.MapIslandDao(u, island);
			s.Reply(r, "ClientCmdIslandGrabResp", reply);
		}

		/// <summary>
		/// For ring x EnemyChangeGoldPerRing gold, another player who holds no island of the user's map takes the
		/// island: errorCode 0 invalid ring or nobody left, 1 resources.
		/// </summary>
		static void IslandNewEnemy(Session s, BsonDocument r, User u)
		{
			MapIsland island = State.FindMapIsland(u, Int(r, "islandRef"));
			if (island == null)
			{
				Fail(s, "No island " + Int(r, "islandRef"));
				return;
			}
			int ring = Statics.I(Statics.Island(island.IslandRef), "ring");
			List<User> candidates = new List<User>();
			foreach (User other in State.Users.Values)
			{
				if (other != u && !u.Map.Exists(held => held.OwnerId == other.Id))
				{
					candidates.Add(other);
				}
			}
			int error = -1;
			if (ring < 1 || candidates.Count == 0)
			{
				error = 0;
			}
			else if (!State.Charge(u, Statics.Gold, ring * Statics.IntValue("EnemyChangeGoldPerRing")))
			{
				error = 1;
			}
			else
			{
				User enemy = candidates[State.Random(candidates.Count)];
				island.OwnerId = enemy.Id;
				island.SnapshotId = State.TakeSnapshot(enemy).Id;
				island.Stored = 0;
				island.Accrued = State.Now();
			}
			BsonDocument reply = Wallet(u);
			reply["errorCode"] = error;
			reply["island"] = State.MapIslandDao(u, island);
			s.Reply(r, "ClientCmdIslandNewEnemyResp", reply);
		}

		/// <summary>
		/// What an attack could take now: the loot percentage (the protected one under a shield) of what the
		/// island's resource buildings hold. A scouted snapshot's resource buildings then hold that lootable part,
		/// which the client adds up as the battle's loot.
		/// </summary>
		static BsonDocument MaxLoot(User target, Snapshot snapshot, bool isScout)
		{
			double percent = Statics.Value(target.Shield ? "LootProtectedPercentage" : "LootBasePercentage") / 100.0;
			int[] amounts = new int[4];
			foreach (BsonValue building in snapshot.Buildings)
			{
				BsonDocument template = Statics.Building(building["buildingRef"].ToInt32());
				if (State.IsStorage(template) || State.IsGenerator(template))
				{
					int lootable = (int)(building["storage"].ToInt32() * percent);
					amounts[Statics.I(template, "resource_type_ref")] += lootable;
					if (isScout)
					{
						building["storage"] = lootable;
					}
				}
			}
			return new BsonDocument
			{
				{ "id", 0 }, { "jewels", amounts[Statics.Jewels] }, { "gold", amounts[Statics.Gold] },
				{ "chicken", amounts[Statics.Chicken] }, { "skulls", 0 }, { "xp", 0 }
			};
		}

		/// <summary>
		/// Visits or scouts the island of the snapshot's owner (or of userRef when snapshotRef is -1) as it is now:
		/// `island` is a new snapshot (home base and ship included) of the map island islandRef, which an attack on
		/// it conquers, `loot` what an attack could take. Without such a user the reply carries no island (refused).
		/// </summary>
		static void IslandVisit(Session s, BsonDocument r, User u)
		{
			int snapshotRef = Int(r, "snapshotRef");
			User target = State.Snapshots.ContainsKey(snapshotRef)
				? State.FindUser(State.Snapshots[snapshotRef].UserId) : State.FindUser(Int(r, "userRef"));
			bool isScout = Bool(r, "isScout");
			BsonDocument reply = new BsonDocument("isScout", isScout);
			if (target != null)
			{
				Snapshot snapshot = State.TakeSnapshot(target);
				snapshot.IslandRef = Int(r, "islandRef");
				reply["island"] = State.IslandDao(snapshot);
				reply["loot"] = MaxLoot(target, snapshot, isScout);
			}
			s.Reply(r, "ClientCmdIslandVisitResp", reply);
		}

		/// <summary>
		/// Starts a battle on a scouted snapshot for ring x AttackCostGoldPerRing gold: errorCode 0 invalid snapshot,
		/// 1 invalid ring, 2 resources, 3 own island; battleRef -1 and duration 0 when refused.
		/// </summary>
		static void IslandAttack(Session s, BsonDocument r, User u)
		{
			int snapshotRef = Int(r, "snapshotRef");
			int ring = Int(r, "ring");
			Snapshot snapshot = State.Snapshots.ContainsKey(snapshotRef) ? State.Snapshots[snapshotRef] : null;
			int error = -1;
			if (snapshot == null || State.FindUser(snapshot.UserId) == null)
			{
				error = 0;
			}
			else if (ring < 1)
			{
				error = 1;
			}
			else if (snapshot.UserId == u.Id)
			{
				error = 3;
			}
			else if (!State.Charge(u, Statics.Gold, ring * Statics.IntValue("AttackCostGoldPerRing")))
			{
				error = 2;
			}
			BsonDocument reply = Wallet(u);
			reply["errorCode"] = error;
			if (error != -1)
			{
				reply["battleRef"] = -1;
				reply["duration"] = 0;
				reply["seed"] = 0;
				s.Reply(r, "ClientCmdIslandAttackResp", reply);
				return;
			}
			Battle battle = new Battle();
			battle.Id = State.NewId();
			battle.AttackerId = u.Id;
			battle.DefenderId = snapshot.UserId;
			battle.SnapshotId = snapshot.Id;
			battle.Ring = ring;
			battle.Seed = State.Random(int.MaxValue);
			battle.Duration = Statics.IntValue("BattleDuration");
			battle.Start = State.Now();
			battle.Protected = State.FindUser(snapshot.UserId).Shield;
			MapIsland island = State.FindMapIsland(u, snapshot.IslandRef);
			if (island != null && island.OwnerId == snapshot.UserId)
			{
				battle.IslandRef = island.IslandRef;
			}
			State.Battles.Add(battle);
			reply["battleRef"] = battle.Id;
			reply["duration"] = battle.Duration;
			reply["seed"] = battle.Seed;
			s.Reply(r, "ClientCmdIslandAttackResp", reply);
		}

		static Battle FindBattle(int battleRef)
		{
			foreach (Battle battle in State.Battles)
			{
				if (battle.Id == battleRef)
				{
					return battle;
				}
			}
			return null;
		}

		/// <summary>
		/// The unit left the ship for the battle; it is gone when the battle ends. No reply.
		/// </summary>
		static void IslandAttackSpawnUnit(Session s, BsonDocument r, User u)
		{
			Battle battle = FindBattle(Int(r, "battleRef"));
			if (battle != null && battle.AttackerId == u.Id && !battle.Done)
			{
				battle.Spawned.Add(Int(r, "unitId"));
			}
		}

		/// <summary>
		/// Ends a battle. The attacker takes what the destroyed resource buildings (damage = all their health) held as loot
		/// in the scouted snapshot, as the client counts it; the defender loses the workers but one of destroyed generators, counted by the
		/// generator's resource as workerGold, workerChicken and workerJewels;
		/// skulls (won: +5 x ring, lost: -2 x ring, the defender the opposite) and, when won, 10 x ring experience
		/// and the island the defender held on the attacker's map. Deployed and killed units are gone.
		/// Reply ClientCmdIslandAttackDoneResp {errorCode (-1, 0 unknown or ended battle), battleLoot: BattleLootDAO
		/// with loot: LootDAO, credit, storageBuildings}; the defender, if online, gets ClientCmdIslandAttackInfo.
		/// </summary>
		static void IslandAttackDone(Session s, BsonDocument r, User u)
		{
			Battle battle = FindBattle(Int(r, "battleRef"));
			if (battle == null || battle.AttackerId != u.Id || battle.Done)
			{
				BsonDocument refused = Wallet(u);
				refused["errorCode"] = 0;
				s.Reply(r, "ClientCmdIslandAttackDoneResp", refused);
				return;
			}
			User defender = State.FindUser(battle.DefenderId);
			bool won = Int(r, "winnerUserRef") == u.Id;
			Snapshot snapshot = State.Snapshots[battle.SnapshotId];
			int[] loot = new int[4];
			int[] workerLoot = new int[4];
			BsonValue damaged = r.GetValue("damagedBuildings", new BsonArray());
			foreach (BsonValue entry in damaged.IsBsonArray ? damaged.AsBsonArray : new BsonArray())
			{
				Building building = defender != null ? State.FindBuilding(defender, entry["userBuildingRef"].ToInt32()) : null;
				if (building == null)
				{
					continue;
				}
				BsonDocument template = building.Template;
				int hitpoints = Math.Max(1, Statics.I(template, "hitpoints"));
				double share = Math.Min(1.0, entry["damage"].ToInt32() / (double)hitpoints);
				if (State.IsStorage(template) || State.IsGenerator(template))
				{
					State.Accrue(building);
					int taken = share < 1.0 ? 0 : (int)Math.Min(building.Stored, SnapshotStorage(snapshot, building.Id));
					building.Stored -= taken;
					loot[Statics.I(template, "resource_type_ref")] += taken;
				}
				if (State.IsGenerator(template) && share >= 1.0 && building.Workers > 1)
				{
					workerLoot[Statics.I(template, "resource_type_ref")] += building.Workers - 1;
					building.Workers = 1;
				}
			}
			for (int resource = Statics.Jewels; resource <= Statics.Gold; resource++)
			{
				State.Add(u, resource, loot[resource]);
			}
			int skulls;
			if (won)
			{
				skulls = 5 * battle.Ring;
				if (defender != null)
				{
					defender.Skulls = Math.Max(0, defender.Skulls - skulls);
				}
			}
			else
			{
				skulls = -Math.Min(u.Skulls, 2 * battle.Ring);
				if (defender != null)
				{
					defender.Skulls += 2 * battle.Ring;
				}
			}
			u.Skulls += skulls;
			int xp = won ? 10 * battle.Ring : 0;
			u.Xp += xp;
			if (won)
			{
				u.JakeLvl++;
				MapIsland island = State.FindMapIsland(u, battle.IslandRef);
				if (island != null)
				{
					island.OwnerId = u.Id;
					island.SnapshotId = -1;
					island.Stored = 0;
					island.Accrued = State.Now();
					battle.OccupiedIslandRef = island.IslandRef;
				}
			}
			List<int> gone = Ints(r, "killedUnitIds");
			gone.AddRange(battle.Spawned);
			u.Units.RemoveAll(unit => unit.Status == 0 && gone.Contains(unit.Id));

			battle.Done = true;
			battle.WinnerId = won ? u.Id : battle.DefenderId;
			battle.AverageDamage = Int(r, "averageDamage");
			battle.Loot = new BsonDocument
			{
				{ "battleRef", battle.Id }, { "averageDamage", battle.AverageDamage }, { "winStatus", won ? 1 : 0 },
				{ "workerGold", workerLoot[Statics.Gold] }, { "workerChicken", workerLoot[Statics.Chicken] },
				{ "workerJewels", workerLoot[Statics.Jewels] },
				{ "loot", new BsonDocument
					{
						{ "id", battle.Id }, { "jewels", loot[Statics.Jewels] }, { "gold", loot[Statics.Gold] },
						{ "chicken", loot[Statics.Chicken] }, { "skulls", skulls }, { "xp", xp }
					} }
			};
			battle.Replay = new BsonDocument();
			foreach (string key in new string[] { "replayBuildingTable", "replayBuildingStatusTable", "replayOffensiveUnitTable",
				"replayDefensiveUnitTable" })
			{
				battle.Replay[key] = r.GetValue(key, new BsonArray());
			}
			battle.Replay["replayEventData"] = r.GetValue("replayEventData", new BsonBinaryData(new byte[0]));
			if (won)
			{
				State.Progress(u, 2, 1);
			}

			BsonDocument reply = Wallet(u);
			reply["errorCode"] = -1;
			reply["battleLoot"] = battle.Loot;
			s.Reply(r, "ClientCmdIslandAttackDoneResp", reply);
			if (defender != null && defender.Session != null)
			{
				PushAttackInfo(defender, new List<Battle> { battle });
			}
		}

		/// <summary>
		/// What the building held in the snapshot fought on: the lootable part, for a scouted one.
		/// </summary>
		static int SnapshotStorage(Snapshot snapshot, int buildingId)
		{
			foreach (BsonValue building in snapshot.Buildings)
			{
				if (building["id"].ToInt32() == buildingId)
				{
					return building["storage"].ToInt32();
				}
			}
			return 0;
		}

		static BsonDocument BattleMsgDao(Battle battle, User viewer)
		{
			User attacker = State.FindUser(battle.AttackerId);
			User defender = State.FindUser(battle.DefenderId);
			return new BsonDocument
			{
				{ "battleRef", battle.Id }, { "defenderRef", battle.DefenderId }, { "defenderName", defender != null ? defender.Name : "" },
				{ "attackerRef", battle.AttackerId }, { "attackerName", attacker != null ? attacker.Name : "" },
				{ "attackerSkulls", attacker != null ? attacker.Skulls : 0 }, { "attackerXp", attacker != null ? attacker.Xp : 0 },
				{ "winnerRef", battle.WinnerId }, { "islandRef", battle.IslandRef },
				{ "secondsAgo", (State.Now() - battle.Start) / 1000 }, { "averageDamage", battle.AverageDamage },
				{ "occupiedVictimIslandId", battle.OccupiedIslandRef }, { "isProtected", battle.Protected },
				{ "battleLoot", battle.Loot }, { "creditUpdate", State.Credit(viewer) }
			};
		}

		/// <summary>
		/// The viewer's map islands the battles name as occupied, each once.
		/// </summary>
		static BsonArray OccupiedIslands(User viewer, List<Battle> battles)
		{
			BsonArray islands = new BsonArray();
			List<int> seen = new List<int>();
			foreach (Battle battle in battles)
			{
				MapIsland island = State.FindMapIsland(viewer, battle.OccupiedIslandRef);
				if (island != null && !seen.Contains(island.IslandRef))
				{
					seen.Add(island.IslandRef);
					islands.Add(State.MapIslandDao(viewer, island));
				}
			}
			return islands;
		}

		/// <summary>
		/// ClientCmdIslandAttackInfo to a defender: credit, battleMessages, occupiedIslands and all own buildings.
		/// </summary>
		public static void PushAttackInfo(User defender, List<Battle> battles)
		{
			BsonArray messages = new BsonArray();
			foreach (Battle battle in battles)
			{
				messages.Add(BattleMsgDao(battle, defender));
			}
			defender.Session.Push("ClientCmdIslandAttackInfo", new BsonDocument
			{
				{ "credit", State.Credit(defender) }, { "battleMessages", messages },
				{ "occupiedIslands", OccupiedIslands(defender, battles) }, { "buildings", State.BuildingDaos(defender) }
			});
		}

		/// <summary>
		/// The user's ended battles, as attacker or defender, newest first (at most 30).
		/// </summary>
		static void IslandAttackHistory(Session s, BsonDocument r, User u)
		{
			List<Battle> battles = new List<Battle>();
			for (int i = State.Battles.Count - 1; i >= 0 && battles.Count < 30; i--)
			{
				Battle battle = State.Battles[i];
				if (battle.Done && (battle.AttackerId == u.Id || battle.DefenderId == u.Id))
				{
					battles.Add(battle);
				}
			}
			BsonArray messages = new BsonArray();
			foreach (Battle battle in battles)
			{
				messages.Add(BattleMsgDao(battle, u));
			}
			s.Reply(r, "ClientCmdIslandAttackHistoryResp", new BsonDocument
			{
				{ "battleMsgs", messages }, { "occupiedIslands", OccupiedIslands(u, battles) }
			});
		}

		/// <summary>
		/// ClientCmdIslandAttackReplayResp {battleRef, seed, island: the snapshot fought on, and the replay tables and
		/// replayEventData as the attacker sent them}; battleRef, seed 0 and empty replayEventData, without island,
		/// for a battle without replay.
		/// </summary>
		static void IslandAttackReplay(Session s, BsonDocument r, User u)
		{
			Battle battle = FindBattle(Int(r, "battleRef"));
			if (battle == null || battle.Replay == null || !State.Snapshots.ContainsKey(battle.SnapshotId))
			{
				s.Reply(r, "ClientCmdIslandAttackReplayResp", new BsonDocument
				{
					{ "battleRef", Int(r, "battleRef") }, { "seed", 0 }, { "replayEventData", new BsonBinaryData(new byte[0]) }
				});
				return;
			}
			BsonDocument reply = new BsonDocument
			{
				{ "battleRef", battle.Id }, { "seed", battle.Seed }, { "island", State.IslandDao(State.Snapshots[battle.SnapshotId]) }
			};
			reply.AddRange(battle.Replay);
			s.Reply(r, "ClientCmdIslandAttackReplayResp", reply);
		}

		/// <summary>
		/// The attacker gives gold and chicken to the defender of the battle. Without a gift (or if it cannot be
		/// paid) the reply carries no storageBuildings: nothing changed.
		/// </summary>
		static void BattleGift(Session s, BsonDocument r, User u)
		{
			Battle battle = FindBattle(Int(r, "battleRef"));
			User defender = battle != null ? State.FindUser(battle.DefenderId) : null;
			int gold = Math.Max(0, Int(r, "gold"));
			int chicken = Math.Max(0, Int(r, "chicken"));
			BsonDocument reply = new BsonDocument();
			if (battle != null && battle.AttackerId == u.Id && defender != null && gold + chicken > 0
				&& State.CanAfford(u, Statics.Gold, gold) && State.CanAfford(u, Statics.Chicken, chicken))
			{
				State.Charge(u, Statics.Gold, gold);
				State.Charge(u, Statics.Chicken, chicken);
				State.Add(defender, Statics.Gold, gold);
				State.Add(defender, Statics.Chicken, chicken);
				reply["storageBuildings"] = State.StorageDaos(u);
			}
			s.Reply(r, "ClientCmdBattleGiftResp", reply);
		}
	}
}
