// Stand-in for the game server's village requests: buying, moving, upgrading, cancelling, finishing and
// force-finishing buildings, collecting from generators, removing obstacles and buying resources with jewels. Costs
// and durations are the statics' own; buildings finish when their time is due.
using System;
using MongoDB.Bson;

namespace Server
{
	public static partial class Handlers
	{
		static int HomeBaseLevel(User u)
		{
			Building homeBase = State.FirstOfCategory(u, Statics.HomeBase);
			return homeBase == null ? 1 : Statics.I(homeBase.Template, "level");
		}

		/// <summary>
		/// How many buildings of a type the home base level allows (buildingMainAmountDependencies; 1 without rows).
		/// </summary>
		static int MaxAmount(int typeId, int homeBaseLevel)
		{
			int max = 0;
			int bestLevel = 0;
			bool any = false;
			foreach (BsonDocument row in Statics.AmountDependencies)
			{
				if (Statics.I(row, "sub_category_ref") != typeId)
				{
					continue;
				}
				any = true;
				int level = Statics.I(Statics.Building(Statics.I(row, "main_building_ref")), "level");
				if (level <= homeBaseLevel && level >= bestLevel)
				{
					bestLevel = level;
					max = Statics.I(row, "amount");
				}
			}
			return any ? max : 1;
		}

		/// <summary>
		/// A template with a dependency needs a finished building of its parent's type at the parent's level.
		/// </summary>
		static bool Unlocked(User u, BsonDocument template)
		{
			foreach (BsonDocument dependency in Statics.Dependencies)
			{
				if (Statics.I(dependency, "child_building_id_ref") != Statics.I(template, "id"))
				{
					continue;
				}
				BsonDocument parent = Statics.Building(Statics.I(dependency, "parent_building_id_ref"));
				bool found = false;
				foreach (Building building in u.Buildings)
				{
					BsonDocument own = building.Template;
					found |= building.Status != 1 && Statics.I(own, "sub_category_ref") == Statics.I(parent, "sub_category_ref")
						&& Statics.I(own, "level") >= Statics.I(parent, "level");
				}
				if (!found)
				{
					return false;
				}
			}
			return true;
		}

		static int CountOfType(User u, int typeId)
		{
			int count = 0;
			foreach (Building building in u.Buildings)
			{
				if (Statics.I(building.Template, "sub_category_ref") == typeId)
				{
					count++;
				}
			}
			return count;
		}

		static bool BuilderFree(User u, BsonDocument template)
		{
			if (Statics.I(template, "build_duration") <= 1)
			{
				return true;
			}
			Building hut = State.BuilderHut(u);
			return hut != null && State.BusyBuilders(u) < Statics.I(hut.Template, "slots");
		}

		/// <summary>
		/// errorCode 0 resources, 1 dependency or amount, 2 no free builder. The new building's position is the
		/// request's (the client matches it by that).
		/// </summary>
		static void BuildingBuy(Session s, BsonDocument r, User u)
		{
			BsonDocument template = Statics.Building(Int(r, "buildingId"));
			int position = Int(r, "position");
			int error = -1;
			if (template == null || !Unlocked(u, template)
				|| CountOfType(u, Statics.I(template, "sub_category_ref")) >= MaxAmount(Statics.I(template, "sub_category_ref"), HomeBaseLevel(u)))
			{
				error = 1;
			}
			else if (!BuilderFree(u, template))
			{
				error = 2;
			}
			else if (!State.Charge(u, Statics.I(template, "build_cost_currency_ref"), Statics.I(template, "build_cost")))
			{
				error = 0;
			}
			if (error != -1)
			{
				BsonDocument denied = Wallet(u);
				denied["errorCode"] = error;
				denied["building"] = State.BuildingDao(new Building { Id = -1, TemplateId = Int(r, "buildingId"), Position = position });
				s.Reply(r, "ClientCmdBuildingBuyResp", denied);
				return;
			}
			Building building = new Building();
			building.Id = State.NewId();
			building.TemplateId = Statics.I(template, "id");
			building.Position = position;
			building.Status = 1;
			building.End = State.Now() + Statics.I(template, "build_duration") * 1000L;
			building.Accrued = State.Now();
			u.Buildings.Add(building);
			// Without a duration the client takes it as ready at once and sends no Done.
			int xp = Statics.I(template, "build_duration") <= 0 ? State.FinishBuilding(u, building) : 0;
			BsonDocument reply = Wallet(u);
			reply["errorCode"] = -1;
			reply["building"] = State.BuildingDao(building);
			s.Reply(r, "ClientCmdBuildingBuyResp", reply);
			if (xp > 0)
			{
				s.Push("ClientCmdBuildingComplete", new BsonDocument { { "xp", xp }, { "building", State.BuildingDao(building) } });
			}
		}

		static void BuildingMove(Session s, BsonDocument r, User u)
		{
			Building building = State.FindBuilding(u, Int(r, "userBuildingId"));
			if (building == null)
			{
				Fail(s, "No building " + Int(r, "userBuildingId"));
				return;
			}
			building.Position = Int(r, "position");
			s.Reply(r, "ClientCmdBuildingMoveResp", new BsonDocument("building", State.BuildingDao(building)));
		}

		/// <summary>
		/// Charges the next level's cost (or, withJewels, its cost and duration in jewels, done at once) and starts
		/// the upgrade: errorCode 0 resources, 2 no free builder, 3 not upgradable now.
		/// </summary>
		static void BuildingUpgrade(Session s, BsonDocument r, User u)
		{
			Building building = State.FindBuilding(u, Int(r, "userBuildingId"));
			if (building == null)
			{
				Fail(s, "No building " + Int(r, "userBuildingId"));
				return;
			}
			bool withJewels = Bool(r, "withJewels");
			BsonDocument next = Statics.NextBuilding(building.Template);
			int error = -1;
			if (building.Status != 0 || next == null)
			{
				error = 3;
			}
			else if (!withJewels && !BuilderFree(u, next))
			{
				error = 2;
			}
			else
			{
				int currency = Statics.I(next, "build_cost_currency_ref");
				int cost = Statics.I(next, "build_cost");
				int duration = Statics.I(next, "build_duration");
				if (!Pay(u, withJewels, currency, cost, duration))
				{
					error = 0;
				}
				else
				{
					State.Accrue(building);
					building.Status = 2;
					building.End = State.Now() + (withJewels ? 0 : duration * 1000L);
				}
			}
			BsonDocument reply = Wallet(u);
			reply["errorCode"] = error;
			reply["building"] = State.BuildingDao(building);
			s.Reply(r, "ClientCmdBuildingUpgradeResp", reply);
		}

		/// <summary>
		/// Refunds half the cost: a first construction is removed, an upgrade goes back to idle. Without a running
		/// activity the reply carries no building (denied).
		/// </summary>
		static void BuildingUpgradeCancel(Session s, BsonDocument r, User u)
		{
			Building building = State.FindBuilding(u, Int(r, "userBuildingId"));
			BsonDocument reply = new BsonDocument();
			if (building != null && building.Status != 0)
			{
				BsonDocument paidFor = State.BuildTarget(building);
				State.Add(u, Statics.I(paidFor, "build_cost_currency_ref"), Statics.I(paidFor, "build_cost") / 2);
				reply["building"] = State.BuildingDao(building);
				if (building.Status == 1)
				{
					u.Buildings.Remove(building);
				}
				else
				{
					State.Accrue(building);
					building.Status = 0;
					building.End = 0;
				}
			}
			reply.AddRange(Wallet(u));
			s.Reply(r, "ClientCmdBuildingUpgradeCancelResp", reply);
		}

		/// <summary>
		/// leftTime &gt; 0 while the time is not yet up; when it is, the building is finished (the next level's
		/// template after an upgrade) and ClientCmdBuildingComplete follows with the experience.
		/// </summary>
		static void BuildingDone(Session s, BsonDocument r, User u)
		{
			Building building = State.FindBuilding(u, Int(r, "userBuildingId"));
			if (building == null)
			{
				Fail(s, "No building " + Int(r, "userBuildingId"));
				return;
			}
			if (building.Status != 0 && !State.Due(building.End))
			{
				s.Reply(r, "ClientCmdBuildingDoneResp", new BsonDocument
				{
					{ "building", State.BuildingDao(building) }, { "leftTime", State.Remaining(building.End) }
				});
				return;
			}
			int xp = building.Status != 0 ? State.FinishBuilding(u, building) : 0;
			s.Reply(r, "ClientCmdBuildingDoneResp", new BsonDocument { { "building", State.BuildingDao(building) }, { "leftTime", 0 } });
			if (xp > 0)
			{
				s.Push("ClientCmdBuildingComplete", new BsonDocument { { "xp", xp }, { "building", State.BuildingDao(building) } });
			}
		}

		/// <summary>
		/// Jewels to end now an activity due at that time (a building's or a unit upgrade's).
		/// </summary>
		static int ForcePrice(long end)
		{
			return Statics.Discounted(Statics.SecondsToJewels(State.Remaining(end)));
		}

		/// <summary>
		/// Ends the running activity's time for its remaining seconds in jewels (errorCode 0 if short); the client
		/// then sends BuildingDone.
		/// </summary>
		static void BuildingForce(Session s, BsonDocument r, User u)
		{
			Building building = State.FindBuilding(u, Int(r, "userBuildingId"));
			if (building == null)
			{
				Fail(s, "No building " + Int(r, "userBuildingId"));
				return;
			}
			int error = -1;
			if (building.Status == 0)
			{
				error = 1;
			}
			else if (!State.Charge(u, Statics.Jewels, ForcePrice(building.End)))
			{
				error = 0;
			}
			else
			{
				building.End = State.Now();
			}
			s.Reply(r, "ClientCmdBuildingForceResp", new BsonDocument
			{
				{ "errorCode", error }, { "credit", State.Credit(u) }, { "building", State.BuildingDao(building) }
			});
		}

		/// <summary>
		/// Moves what a generator produced into the storages (jewels to the user), as much as fits.
		/// </summary>
		static void BuildingGrab(Session s, BsonDocument r, User u)
		{
			Building building = State.FindBuilding(u, Int(r, "userBuildingId"));
			if (building == null)
			{
				Fail(s, "No building " + Int(r, "userBuildingId"));
				return;
			}
			if (State.IsGenerator(building.Template))
			{
				State.Accrue(building);
				int added = State.Add(u, Statics.I(building.Template, "resource_type_ref"), (int)building.Stored);
				building.Stored -= added;
			}
			BsonDocument reply = Wallet(u);
			reply["productionBuilding"] = State.BuildingDao(building);
			s.Reply(r, "ClientCmdBuildingGrabResp", reply);
		}

		/// <summary>
		/// Charges the obstacle's build cost and removes it; what it holds (resource_type_ref/resource_capacity) is
		/// the reward. errorCode 0 not an obstacle, 1 resources, 2 missing.
		/// </summary>
		static void ObstacleRemove(Session s, BsonDocument r, User u)
		{
			Building building = State.FindBuilding(u, Int(r, "userBuildingId"));
			int error = -1;
			if (building == null)
			{
				error = 2;
			}
			else if (State.Category(building) != Statics.Obstacle)
			{
				error = 0;
			}
			else if (!State.Charge(u, Statics.I(building.Template, "build_cost_currency_ref"), Statics.I(building.Template, "build_cost")))
			{
				error = 1;
			}
			else
			{
				u.Buildings.Remove(building);
				State.Add(u, Statics.I(building.Template, "resource_type_ref"), Statics.I(building.Template, "resource_capacity"));
			}
			BsonDocument reply = Wallet(u);
			reply["errorCode"] = error;
			reply["userBuildingId"] = Int(r, "userBuildingId");
			s.Reply(r, "ClientCmdBuildingObstacleRemoveResp", reply);
		}

		/// <summary>
		/// Buys gold or chicken for jewels: errorCode 0 not enough free storage, 1 not enough jewels.
		/// </summary>
		static void ResourceBuy(Session s, BsonDocument r, User u)
		{
			int resource = Int(r, "resourceType");
			int amount = Int(r, "amount");
			int price = Statics.Discounted(Statics.ResourceToJewels(resource, amount));
			int error = -1;
			if (resource == Statics.Jewels || amount <= 0 || State.Capacity(u, resource) - State.Amount(u, resource) < amount)
			{
				error = 0;
			}
			else if (!State.Charge(u, Statics.Jewels, price))
			{
				error = 1;
			}
			else
			{
				State.Add(u, resource, amount);
			}
			BsonDocument reply = Wallet(u);
			reply["errorCode"] = error;
			s.Reply(r, "ClientCmdResourceBuyResp", reply);
		}
	}
}
