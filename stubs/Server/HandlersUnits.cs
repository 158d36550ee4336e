// Stand-in for the game server's unit requests: hiring units (they train one after another per building and board
// the ship when done and there is room), cancelling and force-finishing them, hiring workers for generators, and the
// unit type upgrades run in the camp, one at a time.
using System;
using System.Collections.Generic;
using MongoDB.Bson;

namespace Server
{
	public static partial class Handlers
	{
		/// <summary>
		/// The building trains the unit if its type is the one of the unit's produce_building_ref, at that level
		/// or higher.
		/// </summary>
		static bool Trains(Building building, BsonDocument unit)
		{
			BsonDocument producer = Statics.Building(Statics.I(unit, "produce_building_ref"));
			BsonDocument own = building.Template;
			return producer != null && building.Status != 1
				&& Statics.I(own, "sub_category_ref") == Statics.I(producer, "sub_category_ref")
				&& Statics.I(own, "level") >= Statics.I(producer, "level");
		}

		static int QueueOccupation(User u, int buildingId)
		{
			int occupation = 0;
			foreach (Unit unit in u.Units)
			{
				if (unit.BuildingId == buildingId && unit.Status != 0)
				{
					occupation += Statics.I(unit.Template, "size");
				}
			}
			return occupation;
		}

		static BsonDocument WorkerDao(int buildingId, int workerTemplateId)
		{
			return new BsonDocument
			{
				{ "id", State.NewId() }, { "unitRef", workerTemplateId }, { "userBuildingRef", buildingId }, { "status", 0 },
				{ "createTimer", 0 }, { "isZombie", false }
			};
		}

		/// <summary>
		/// errorCode 0 building missing, 1 resources, 2 no room in the building's queue, 3 the building does not
		/// train this unit. The unit queues behind the others of its building (createTimer = its own training time).
		/// A denial names the unit asked for, with id -1 (the client matches its pending unit by that).
		/// </summary>
		static void UnitBuy(Session s, BsonDocument r, User u)
		{
			Building building = State.FindBuilding(u, Int(r, "userBuildingId"));
			BsonDocument template = Statics.Unit(Int(r, "unitTypeId"));
			bool withJewels = Bool(r, "withJewels");
			BsonDocument reply = new BsonDocument();
			if (building == null)
			{
				reply["errorCode"] = 0;
			}
			else if (template == null || !Trains(building, template))
			{
				reply["errorCode"] = 3;
			}
			else if (QueueOccupation(u, building.Id) + Statics.I(template, "size") > Statics.I(building.Template, "slots"))
			{
				reply["errorCode"] = 2;
			}
			else
			{
				int cost = Statics.I(template, "produce_cost");
				int currency = Statics.I(template, "produce_cost_currency_ref");
				if (!Pay(u, withJewels, currency, cost, 0))
				{
					reply["errorCode"] = 1;
				}
				else
				{
					Unit unit = new Unit();
					unit.Id = State.NewId();
					unit.TemplateId = Statics.I(template, "id");
					unit.BuildingId = building.Id;
					unit.Status = 1;
					u.Units.Add(unit);
					State.Reschedule(u, building.Id);
					reply["errorCode"] = -1;
					reply["unit"] = State.UnitDao(unit);
				}
			}
			if (!reply.Contains("unit"))
			{
				reply["unit"] = State.UnitDao(new Unit { Id = -1, TemplateId = Int(r, "unitTypeId"), BuildingId = Int(r, "userBuildingId") });
			}
			reply.AddRange(Wallet(u));
			s.Reply(r, "ClientCmdUnitBuyResp", reply);
		}

		/// <summary>
		/// Refunds half the training cost of a unit not yet on the ship; userUnitId -1 if denied.
		/// </summary>
		static void UnitBuyCancel(Session s, BsonDocument r, User u)
		{
			Unit unit = State.FindUnit(u, Int(r, "userUnitId"));
			int answer = -1;
			if (unit != null && unit.Status != 0)
			{
				BsonDocument template = unit.Template;
				State.Add(u, Statics.I(template, "produce_cost_currency_ref"), Statics.I(template, "produce_cost") / 2);
				u.Units.Remove(unit);
				State.Reschedule(u, unit.BuildingId);
				answer = unit.Id;
			}
			BsonDocument reply = Wallet(u);
			reply["userUnitId"] = answer;
			s.Reply(r, "ClientCmdUnitBuyCancelResp", reply);
		}

		/// <summary>
		/// leftTime &gt; 0 while training runs. When it is over the unit boards the ship if there is room (status 0,
		/// then the pushes ClientCmdUnitStatusUpdate and ClientCmdUnitBuyComplete with the experience), else waits
		/// (status 2).
		/// </summary>
		static void UnitBuyDone(Session s, BsonDocument r, User u)
		{
			Unit unit = State.FindUnit(u, Int(r, "userUnitId"));
			if (unit == null)
			{
				Fail(s, "No unit " + Int(r, "userUnitId"));
				return;
			}
			if (unit.Status == 1 && !State.Due(unit.End))
			{
				s.Reply(r, "ClientCmdUnitBuyDoneResp", new BsonDocument
				{
					{ "unit", State.UnitDao(unit) }, { "leftTime", State.UnitTimer(unit) }
				});
				return;
			}
			int xp = unit.Status != 0 ? State.FinishUnit(u, unit) : 0;
			s.Reply(r, "ClientCmdUnitBuyDoneResp", new BsonDocument { { "unit", State.UnitDao(unit) }, { "leftTime", 0 } });
			if (xp > 0)
			{
				s.Push("ClientCmdUnitStatusUpdate", new BsonDocument("units", new BsonArray { State.UnitDao(unit) }));
				s.Push("ClientCmdUnitBuyComplete", new BsonDocument { { "xp", xp }, { "unit", State.UnitDao(unit) } });
			}
		}

		/// <summary>
		/// Training seconds left to count, converted once for all the units as the client's hire queue does.
		/// </summary>
		static int UnitForcePrice(int seconds)
		{
			return Statics.Discounted(Statics.SecondsToJewels(seconds * Statics.IntValue("UnitForceCostMultiplicator")));
		}

		/// <summary>
		/// Ends a unit's training for its remaining seconds in jewels (errorCode 0 if short); the client then sends
		/// UnitBuyDone.
		/// </summary>
		static void UnitBuyForce(Session s, BsonDocument r, User u)
		{
			Unit unit = State.FindUnit(u, Int(r, "userUnitId"));
			if (unit == null)
			{
				Fail(s, "No unit " + Int(r, "userUnitId"));
				return;
			}
			int error = -1;
			if (unit.Status != 1)
			{
				error = 1;
			}
			else if (!State.Charge(u, Statics.Jewels, UnitForcePrice(State.UnitTimer(unit))))
			{
				error = 0;
			}
			else
			{
				unit.End = State.Now();
				State.Reschedule(u, unit.BuildingId);
			}
			s.Reply(r, "ClientCmdUnitBuyForceResp", new BsonDocument
			{
				{ "errorCode", error }, { "credit", State.Credit(u) }, { "unit", State.UnitDao(unit) }
			});
		}

		static void UnitBuyListForce(Session s, BsonDocument r, User u)
		{
			List<Unit> units = new List<Unit>();
			int seconds = 0;
			foreach (int id in Ints(r, "userUnitIds"))
			{
				Unit unit = State.FindUnit(u, id);
				if (unit != null && unit.Status == 1)
				{
					units.Add(unit);
					seconds += State.UnitTimer(unit);
				}
			}
			if (!State.Charge(u, Statics.Jewels, UnitForcePrice(seconds)))
			{
				s.Reply(r, "ClientCmdUnitBuyListForceResp", new BsonDocument
				{
					{ "errorCode", 0 }, { "credit", State.Credit(u) }, { "units", new BsonArray() }
				});
				return;
			}
			BsonArray daos = new BsonArray();
			foreach (Unit unit in units)
			{
				unit.End = State.Now();
			}
			foreach (Unit unit in units)
			{
				State.Reschedule(u, unit.BuildingId);
				daos.Add(State.UnitDao(unit));
			}
			s.Reply(r, "ClientCmdUnitBuyListForceResp", new BsonDocument
			{
				{ "errorCode", -1 }, { "credit", State.Credit(u) }, { "units", daos }
			});
		}

		/// <summary>
		/// Hires workers for a generator at the worker template's cost each: errorCode 0 building missing,
		/// 1 resources, 2 no free slot. `units` holds one worker per hire.
		/// </summary>
		static void UnitBuyWorker(Session s, BsonDocument r, User u)
		{
			Building building = State.FindBuilding(u, Int(r, "userBuildingId"));
			int amount = Math.Max(1, Int(r, "amount"));
			bool withJewels = Bool(r, "withJewels");
			BsonDocument worker = Statics.WorkerTemplate();
			int cost = Statics.I(worker, "produce_cost") * amount;
			int currency = Statics.I(worker, "produce_cost_currency_ref");
			BsonArray units = new BsonArray();
			int error = -1;
			if (building == null)
			{
				error = 0;
			}
			else if (building.Workers + amount > Statics.I(building.Template, "slots"))
			{
				error = 2;
			}
			else if (!Pay(u, withJewels, currency, cost, 0))
			{
				error = 1;
			}
			else
			{
				State.Accrue(building);
				building.Workers += amount;
				for (int i = 0; i < amount; i++)
				{
					units.Add(WorkerDao(building.Id, Statics.I(worker, "id")));
				}
			}
			BsonDocument reply = Wallet(u);
			reply["errorCode"] = error;
			reply["units"] = units;
			s.Reply(r, "ClientCmdUnitBuyWorkerResp", reply);
		}

		/// <summary>
		/// The upgrade entry whose next level is that template.
		/// </summary>
		static Upgrade UpgradeTo(User u, int nextTemplateId)
		{
			BsonDocument next = Statics.Unit(nextTemplateId);
			if (next == null)
			{
				return null;
			}
			Upgrade upgrade = State.FindUpgrade(u, Statics.I(next, "sub_category_ref"));
			if (upgrade == null)
			{
				return null;
			}
			BsonDocument following = Statics.NextUnit(Statics.Unit(upgrade.TemplateId));
			return following != null && Statics.I(following, "id") == nextTemplateId ? upgrade : null;
		}

		static bool AnyUpgradeRunning(User u)
		{
			foreach (Upgrade upgrade in u.Upgrades)
			{
				if (upgrade.Target != 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// unitId is the next level's template. Charges its upgrade cost (withJewels: cost and duration in jewels,
		/// done at once); errorCode 0 resources, 1 no free camp slot (one upgrade at a time) or nothing to upgrade.
		/// </summary>
		static void UnitUpgrade(Session s, BsonDocument r, User u)
		{
			int nextId = Int(r, "unitId");
			bool withJewels = Bool(r, "withJewels");
			Upgrade upgrade = UpgradeTo(u, nextId);
			int error = -1;
			if (upgrade == null || AnyUpgradeRunning(u) || State.FirstOfCategory(u, Statics.Camp) == null)
			{
				error = 1;
			}
			else
			{
				BsonDocument next = Statics.Unit(nextId);
				int currency = Statics.I(next, "upgrade_cost_currency_ref");
				int cost = Statics.I(next, "upgrade_cost");
				int duration = Statics.I(next, "upgrade_duration");
				if (!Pay(u, withJewels, currency, cost, duration))
				{
					error = 0;
				}
				else
				{
					upgrade.Target = nextId;
					upgrade.End = State.Now() + (withJewels ? 0 : duration * 1000L);
				}
			}
			BsonDocument reply = Wallet(u);
			reply["errorCode"] = error;
			reply["unitUpgrade"] = upgrade != null ? State.UpgradeDao(u, upgrade, nextId) : new BsonDocument
			{
				{ "unitId", nextId }, { "userBuildingId", Int(r, "userBuildingId") }, { "upgradeTimer", 0 }, { "status", 0 }
			};
			s.Reply(r, "ClientCmdUnitUpgradeResp", reply);
		}

		/// <summary>
		/// Refunds half the upgrade cost; unitTypeId -1 if no such upgrade runs.
		/// </summary>
		static void UnitUpgradeCancel(Session s, BsonDocument r, User u)
		{
			int nextId = Int(r, "unitTypeId");
			Upgrade upgrade = UpgradeTo(u, nextId);
			int answer = -1;
			if (upgrade != null && upgrade.Target == nextId)
			{
				BsonDocument next = Statics.Unit(nextId);
				State.Add(u, Statics.I(next, "upgrade_cost_currency_ref"), Statics.I(next, "upgrade_cost") / 2);
				upgrade.Target = 0;
				upgrade.End = 0;
				answer = nextId;
			}
			BsonDocument reply = Wallet(u);
			reply["unitTypeId"] = answer;
			s.Reply(r, "ClientCmdUnitUpgradeCancelResp", reply);
		}

		/// <summary>
		/// leftTime &gt; 0 while the upgrade runs; when it is over the type takes the next level and the reply
		/// carries the experience (ForceResp and the ClientCmdUnitUpgradeComplete push that follows carry 0, as the
		/// client adds all three).
		/// </summary>
		static void UnitUpgradeDone(Session s, BsonDocument r, User u)
		{
			int nextId = Int(r, "unitTypeId");
			Upgrade upgrade = UpgradeTo(u, nextId);
			if (upgrade != null && upgrade.Target == nextId && !State.Due(upgrade.End))
			{
				s.Reply(r, "ClientCmdUnitUpgradeDoneResp", new BsonDocument
				{
					{ "xp", 0 }, { "upgradeUnit", State.UpgradeDao(u, upgrade, nextId) }, { "leftTime", State.Remaining(upgrade.End) }
				});
				return;
			}
			int xp = 0;
			if (upgrade != null && upgrade.Target == nextId)
			{
				xp = State.FinishUpgrade(u, upgrade);
			}
			else
			{
				BsonDocument next = Statics.Unit(nextId);
				upgrade = next != null ? State.FindUpgrade(u, Statics.I(next, "sub_category_ref")) : null;
				if (upgrade == null || upgrade.TemplateId != nextId)
				{
					Fail(s, "No upgrade to unit template " + nextId);
					return;
				}
			}
			s.Reply(r, "ClientCmdUnitUpgradeDoneResp", new BsonDocument
			{
				{ "xp", xp }, { "upgradeUnit", State.UpgradeDao(u, upgrade, nextId) }, { "leftTime", 0 }
			});
			if (xp > 0)
			{
				s.Push("ClientCmdUnitUpgradeComplete", new BsonDocument
				{
					{ "xp", 0 }, { "unitUprade", State.UpgradeDao(u, upgrade, nextId) }
				});
			}
		}

		/// <summary>
		/// Ends the running upgrade's time for its remaining seconds in jewels (errorCode 0 if short, 1 if none
		/// runs); the client then sends UnitUpgradeDone.
		/// </summary>
		static void UnitUpgradeForce(Session s, BsonDocument r, User u)
		{
			int nextId = Int(r, "unitTypeId");
			Upgrade upgrade = UpgradeTo(u, nextId);
			int error = -1;
			if (upgrade == null || upgrade.Target != nextId)
			{
				error = 1;
			}
			else if (!State.Charge(u, Statics.Jewels, ForcePrice(upgrade.End)))
			{
				error = 0;
			}
			else
			{
				upgrade.End = State.Now();
			}
			s.Reply(r, "ClientCmdUnitUpgradeForceResp", new BsonDocument
			{
				{ "errorCode", error }, { "credit", State.Credit(u) }, { "xp", 0 },
				{ "unitUpgrade", upgrade != null ? State.UpgradeDao(u, upgrade, nextId) : new BsonDocument
					{
						{ "unitId", nextId }, { "userBuildingId", 0 }, { "upgradeTimer", 0 }, { "status", 0 }
					} }
			});
		}

		/// <summary>
		/// Removes the units on the ship; no reply.
		/// </summary>
		static void UnitShipKill(Session s, BsonDocument r, User u)
		{
			u.Units.RemoveAll(unit => unit.Status == 0);
		}
	}
}
