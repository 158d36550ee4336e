using UnityEngine;
using System.Collections.ObjectModel;
using Kernys.Bson;

namespace UnityBSONClient
{
	//**********IMPLEMENTATIONS****************
	/// <summary>
	/// Island D.
	/// </summary>
	public class IslandDAO : BaseDAO
	{
		/// <summary>
		/// userRef, snapshotRef and gorillaRef are filled from keys of the same names.
		/// </summary>
		public int userRef;
		public int snapshotRef;
		public Collection<BuildingDAO> buildings;
		public int gorillaRef;

	
		public IslandDAO(){}

		/// <summary>decode</summary>
		public override void decode (BSONValue obj)
		{
			// The three ids are read unconditionally, so a record needs them all; only "buildings"
			// is optional.
			snapshotRef = (int) obj["snapshotRef"];
			userRef = (int) obj ["userRef"];
			gorillaRef = (int) obj ["gorillaRef"];
			
			// Without a "buildings" key, the field keeps its previous value, which is null on a
			// fresh instance; callers must check for null before iterating.
			if(!obj["buildings"].isNone){
				// Unlike targets in StaticBuildingDAO, a fresh collection is made on every decode,
				// so a reused instance holds only the latest record's buildings.
				buildings = new Collection<BuildingDAO>();
				BSONArray arr = (BSONArray)obj["buildings"];
				// Each element is decoded into its own BuildingDAO, in array order, so
				// buildings[i] matches arr[i].
				for (int i = 0; i < arr.Count; i++) {
					BuildingDAO dao = new BuildingDAO();
					dao.decode(arr[i]);
					buildings.Add (dao);
				}
			}
		}
		
		/// <summary>encode</summary>
		public override BSONValue encode ()
		{
			// Writing back is not supported, so callers get null from encode and must not send its
			// result.
			return null;
		}
	}

	// -------------------------------------------------------
	/// <summary>
	/// KEY value d.
	/// </summary>
	public class KeyValueDAO : BaseDAO
	{
		public string key;
		public double value;

		public KeyValueDAO(){}

		public override void decode (BSONValue obj)
		{
			// key is read as a string and value as a double, so fractional numbers survive here,
			// unlike the int fields elsewhere.
			key = obj["key"].stringValue;
			value = obj["value"].doubleValue;
		}
		
		public override BSONValue encode ()
		{
			return null;
		}
	}



	
	// -------------------------------------------------------
	/// <summary>
	/// Leader board user d.
	/// </summary>
	public class LeaderBoardUserDAO : BaseDAO
	{
		/// <summary>
		/// The identifier.
		/// </summary>
		public int id;
		/// <summary>
		/// The pid.
		/// </summary>
		public int pid;
		/// <summary>
		/// The server reference.
		/// </summary>
		public int serverRef;
		/// <summary>
		/// The rank.
		/// </summary>
		public int rank;
		/// <summary>
		/// The name.
		/// </summary>
		public string name;
		/// <summary>
		/// The xp.
		/// </summary>
		public int xp;
		/// <summary>
		/// The skulls.
		/// </summary>
		public int skulls;
		/// <summary>
		/// The  language.
		/// </summary>
		public string language;
		/// <summary>
		/// The clan identifier.
		/// </summary>
		public int clanId;
		/// <summary>
		/// The name of the clan.
		/// </summary>
		public string clanName;


		public LeaderBoardUserDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			id = (int)obj["id"];
			pid = (int)obj["pid"];
			serverRef = (int)obj["serverRef"];
			rank = (int)obj["rank"];
			name = (string)obj["name"];
			xp = (int)obj["xp"];
			skulls = (int)obj["skulls"];
			language = (string)obj["language"];
			clanId = (int)obj["clanId"];
			
			// clanName is the only optional field. A player without it keeps a null name while
			// clanId is still read.
			if (!(obj["clanName"].isNone))
			{
				clanName = (string)obj["clanName"];
			}

		}
		
		public override BSONValue encode ()
		{
			return null;
		}
		

	}

	// -------------------------------------------------------
	/// <summary>
	/// Loot d.
	/// </summary>
	public class LootDAO : BaseDAO
	{
		/// <summary>
		/// The identifier.
		/// </summary>
		public int id;
		/// <summary>
		/// The jewels.
		/// </summary>
		public int jewels;
		/// <summary>
		/// The gold.
		/// </summary>
		public int gold;
		/// <summary>
		/// The chicken.
		/// </summary>
		public int chicken;
		/// <summary>
		/// The skulls.
		/// </summary>
		public int skulls;
		/// <summary>
		/// The xp.
		/// </summary>
		public int xp;
		
	
		public LootDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			// Every loot amount is required and read as a 32-bit int.
			id = (int)obj["id"];
			jewels = (int)obj["jewels"];
			gold = (int)obj["gold"];
			chicken = (int)obj["chicken"];
			skulls = (int)obj["skulls"];
			xp = (int)obj["xp"];
		}
		
		public override BSONValue encode ()
		{
			return null;
		}
	}


	// -------------------------------------------------------
	/// <summary>
	/// Message d.
	/// </summary>
	public class MessageDAO : BaseDAO
	{
		/// <summary>
		/// The message type clan join.
		/// </summary>
		public const int MSG_TYPE_CLAN_JOIN = 1;
		/// <summary>
		/// The message type clan kick.
		/// </summary>
		public const int MSG_TYPE_CLAN_KICK = 2;
		/// <summary>
		/// The message type clan invite.
		/// </summary>
		public const int MSG_TYPE_CLAN_INVITE = 3;
		/// <summary>
		/// The message type clan invite deny.
		/// </summary>
		public const int MSG_TYPE_CLAN_INVITE_DENY = 4;
		/// <summary>
		/// The message type clan invite accept.
		/// </summary>
		public const int MSG_TYPE_CLAN_INVITE_ACCEPT = 5;
		/// <summary>
		/// The message type clan request.
		/// </summary>
		public const int MSG_TYPE_CLAN_REQUEST = 6;
		/// <summary>
		/// The message type clan request deny.
		/// </summary>
		public const int MSG_TYPE_CLAN_REQUEST_DENY = 7;
		/// <summary>
		/// The message type clan request accept.
		/// </summary>
		public const int MSG_TYPE_CLAN_REQUEST_ACCEPT = 8;
		/// <summary>
		/// The message type clan left.
		/// </summary>
		public const int MSG_TYPE_CLAN_LEFT = 9;
	

		/// <summary> The identifier. </summary>
		public int id;
		/// <summary> The author reference. </summary>
		public int authorRef;
		/// <summary> The author pid. </summary>
		public int authorPid;
		/// <summary> The author server ref. </summary>
		public int authorServerRef;
		/// <summary> The name of the author. </summary>
		public string authorName;
		/// <summary> The receiver reference. </summary>
		public int receiverRef;
		/// <summary> The receiver pid. </summary>
		public int receiverPid;
		/// <summary> The receiver server reference. </summary>
		public int receiverServerRef;
		/// <summary> The name of the receiver. </summary>
		public string receiverName;
		/// <summary> The type. </summary>
		public int type;
		/// <summary> The is clan message. </summary>
		public bool isClanMsg;
		/// <summary> The clan reference. </summary>
		public int clanRef;
		/// <summary> The name of the clan. </summary>
		public string clanName;
		/// <summary> The header. </summary>
		public string header;
		/// <summary> The message. </summary>
		public string msg;
		/// <summary> The status. </summary>
		public int status;
		/// <summary> The created. </summary>
		public long created;

		
		public MessageDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			id = (int)obj["id"];
			authorRef = (int)obj["authorRef"];
			authorPid = (int)obj["authorPid"];
			authorServerRef = (int)obj["authorServerRef"];
			// authorName, receiverName, clanName, msg and header are optional and stay null when
			// missing. The numeric refs beside them are always required.
			if(!(obj["authorName"].isNone))
			{
				authorName = (string)obj["authorName"];
			}
			receiverRef = (int)obj["receiverRef"];
			receiverPid = (int)obj["receiverPid"];
			receiverServerRef = (int)obj["receiverServerRef"];
			
			if(!(obj["receiverName"].isNone))
			{
				receiverName = (string)obj["receiverName"];
			}
			// isClanMsg is read through boolValue rather than a cast, the same way as the other
			// flags in this file.
			isClanMsg = obj["isClanMsg"].boolValue;
			clanRef = (int)obj["clanRef"];
			
			if(!(obj["clanName"].isNone))
			{
				clanName = (string)obj["clanName"];
			}
			if(!(obj["msg"].isNone))
			{
				msg = (string)obj["msg"];
			}
			if(!(obj["header"].isNone))
			{
				header = (string)obj["header"];
			}
			// type is compared against the MSG_TYPE_ constants above, whose values run from 1 to
			// 9.
			type = (int)obj["type"];
			status = (int)obj["status"];
			// created is read as a 64-bit value, as are lastLogin and lastLogout in UserDAO. The
			// int fields here use 32-bit casts.
			created = (long)obj["created"];

		}
		
		public override BSONValue encode ()
		{
			return null;
		}
		

	}

	// -------------------------------------------------------
	/// <summary>
	/// Payment bonus d.
	/// </summary>
	public class PaymentBonusDAO : BaseDAO
	{
		/// <summary>
		/// The identifier.
		/// </summary>
		public int id;
		/// <summary>
		/// The user identifier.
		/// </summary>
		public int userId;
		/// <summary>
		/// The bonus.
		/// </summary>
		public int bonus;
		/// <summary>
		/// The amount.
		/// </summary>
		public int amount;
		
		public PaymentBonusDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			// All four ids and amounts are required; a missing key is not skipped.
			id = (int)obj["id"];
			userId = (int)obj["userId"];
			bonus = (int)obj["bonus"];
			amount = (int)obj["amount"];
		}
		
		public override BSONValue encode ()
		{
			return null;
		}

	}

	

	// -------------------------------------------------------
	/// <summary>
	/// Unit d.
	/// </summary>
	public class UnitDAO : BaseDAO
	{
		/// <summary>
		/// The identifier.
		/// </summary>
		public int id;
		/// <summary>
		/// The unit reference.
		/// </summary>
		public int unitRef;
		/// <summary>
		/// The user building reference.
		/// </summary>
		public int userBuildingRef;
		/// <summary>
		/// The status.
		/// </summary>
		public int status;
		/// <summary>
		/// The create timer.
		/// </summary>
		public int createTimer;
		/// <summary>
		/// The is zombie.
		/// </summary>
		public bool isZombie;
		
		public UnitDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			id = (int)obj["id"];
			unitRef = (int)obj["unitRef"];
			userBuildingRef = (int)obj["userBuildingRef"];
			status = (int)obj["status"];
			createTimer = (int)obj["createTimer"];
			// isZombie is read as a boolean; the other fields are required 32-bit ints.
			isZombie = obj["isZombie"].boolValue;
		}
		
		public override BSONValue encode ()
		{
			return null;
		}
	}

	// -------------------------------------------------------
	/// <summary>
	/// Unit upgrade d.
	/// </summary>
	public class UnitUpgradeDAO : BaseDAO
	{
		/// <summary>
		/// The unit identifier.
		/// </summary>
		public int unitId;
		/// <summary>
		/// The user building identifier.
		/// </summary>
		public int userBuildingId;
		/// <summary>
		/// The upgrade timer.
		/// </summary>
		public int upgradeTimer;
		/// <summary>
		/// The status.
		/// </summary>
		public int status;
		
		public UnitUpgradeDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			// All four values are required 32-bit ints.
			unitId = (int)obj["unitId"];
			userBuildingId = (int)obj["userBuildingId"];
			upgradeTimer = (int)obj["upgradeTimer"];
			status = (int)obj["status"];
		}
		
		public override BSONValue encode ()
		{
			return null;
		}

	}

	// -------------------------------------------------------
	/// <summary>
	/// User condition D.
	/// </summary>
	public class UserConditionDAO : BaseDAO
	{
		/// <summary>
		/// The identifier.
		/// </summary>
		public int id;
		/// <summary>
		/// The condition category identifier.
		/// </summary>
		public int conditionCategoryId;
		/// <summary>
		/// The condition identifier.
		/// </summary>
		public int conditionId;
		/// <summary>
		/// The current value.
		/// </summary>
		public int currentValue;
		/// <summary>
		/// The status.
		/// </summary>
		public int status;
		/// <summary>
		/// The status loot1.
		/// </summary>
		public int statusLoot1;
		/// <summary>
		/// The status loot2.
		/// </summary>
		public int statusLoot2;
		/// <summary>
		/// The status loot3.
		/// </summary>
		public int statusLoot3;
	
		public UserConditionDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			// The three statusLoot fields are read independently, one for each loot slot.
			id = (int)obj["id"];
			conditionCategoryId = (int)obj["conditionCategoryId"];
			conditionId = (int)obj["conditionId"];
			currentValue = (int)obj["currentValue"];
			status = (int)obj["status"];
			statusLoot1 = (int)obj["statusLoot1"];
			statusLoot2 = (int)obj["statusLoot2"];
			statusLoot3 = (int)obj["statusLoot3"];
		}
		
		public override BSONValue encode ()
		{
			return null;
		}

	}

	// ---------------------------------------------------------
	/// <summary>
	/// User D.
	/// </summary>
	public class UserDAO : BaseDAO
	{
		/// <summary>
		/// The identifier.
		/// </summary>
		public int id;
		/// <summary>
		/// The pid.
		/// </summary>
		public int pid;
		/// <summary>
		/// The server reference.
		/// </summary>
		public int serverRef;
		/// <summary>
		/// The name.
		/// </summary>
		public string name;
		/// <summary>
		/// The nickname.
		/// </summary>
		public string nickname;
		/// <summary>
		/// The level.
		/// </summary>
		public int level;
		/// <summary>
		/// The xp.
		/// </summary>
		public int xp;
		/// <summary>
		/// The jewels.
		/// </summary>
		public int jewels;
		/// <summary>
		/// The skulls.
		/// </summary>
		public int skulls;
		/// <summary>
		/// The tutorial level.
		/// </summary>
		public int tutorialLevel;
		/// <summary>
		/// The is shield.
		/// </summary>
		public bool isShield;
		/// <summary>
		/// The last login.
		/// </summary>
		public long lastLogin;
		/// <summary>
		/// The last logout.
		/// </summary>
		public long lastLogout;
		/// <summary>
		/// The jake lvl.
		/// </summary>
		public int jakeLvl;
		
		public UserDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			id = (int)obj["id"];
			pid = (int)obj["pid"];
			serverRef = (int)obj["serverRef"];
			name = (string)obj["name"];
			nickname = (string)obj["nickname"];
			level = (int)obj["level"];
			xp = (int)obj["xp"];
			jewels = (int)obj["jewels"];
			skulls = (int)obj["skulls"];
			tutorialLevel = (int)obj["tutorialLevel"];
			// isShield is taken through boolValue, like the other flags in this file.
			isShield = obj["isShield"].boolValue;
			// lastLogin and lastLogout are 64-bit; the other numbers in this record are 32-bit.
			lastLogin = (long)obj["lastLogin"];
			lastLogout = (long)obj["lastLogout"];
			jakeLvl = (int)obj["jakeLvl"];
		}
		
		public override BSONValue encode ()
		{
			return null;
		}


	}

	// ---------------------------------------------------
	/// <summary>
	/// User info D.
	/// </summary>
	public class UserInfoDAO : BaseDAO
	{
		/// <summary>
		/// The identifier.
		/// </summary>
		public int id;
		/// <summary>
		/// The name.
		/// </summary>
		public string name;
		/// <summary>
		/// The nickname.
		/// </summary>
		public string nickname;
		/// <summary>
		/// The xp.
		/// </summary>
		public int xp;
		/// <summary>
		/// The skulls.
		/// </summary>
		public int skulls;
		/// <summary>
		/// The  language.
		/// </summary>
		public string language;
		/// <summary>
		/// The clan identifier.
		/// </summary>
		public int clanId;
		/// <summary>
		/// The name of the clan.
		/// </summary>
		public string clanName;
		
		public UserInfoDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			id = (int)obj["id"];
			name = (string)obj["name"];
			nickname = (string)obj["nickname"];
			xp = (int)obj["xp"];
			skulls = (int)obj["skulls"];
			language = (string)obj["language"];
			clanId = (int)obj["clanId"];
			
			// As in LeaderBoardUserDAO, only clanName may be missing, and it stays null then.
			// name, nickname and language are read without a check.
			if (!(obj["clanName"].isNone))
			{
				clanName = (string)obj["clanName"];
			}

		}
		
		public override BSONValue encode ()
		{
			return null;
		}

	}

	// -------------------------------------------------------
	/// <summary>
	/// User island D.
	/// </summary>
	public class WorldMapIslandDAO : BaseDAO
	{
		/// <summary>
		/// The identifier.
		/// </summary>
		public int id;
		/// <summary>
		/// The snapshot identifier.
		/// </summary>
		public int snapshotRef;
		/// <summary>
		/// The island reference.
		/// </summary>
		public int islandRef;
		/// <summary>
		/// The user reference.
		/// </summary>
		public int userRef;
		/// <summary>
		/// The name of the user.
		/// </summary>
		public string userName;
		/// <summary>
		/// The user xp.
		/// </summary>
		public int userXp;
		/// <summary>
		/// The user skulls.
		/// </summary>
		public int userSkulls;
		/// <summary>
		/// either the castle is destroyed or the shield is on
		/// </summary>
		public bool isOccupiedVictim;
		/// <summary>
		/// The storage.
		/// </summary>
		public int storage;
		/// <summary>
		/// The production timer.
		/// </summary>
		public int productionTimer;
		
		public WorldMapIslandDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			id = (int)obj["id"];
			snapshotRef = (int)obj["snapshotRef"];
			islandRef = (int)obj["islandRef"];
			userRef = (int)obj["userRef"];
			// userName alone is guarded, so it can be null while userRef and the other numbers are
			// set.
			if(!(obj["userName"].isNone)){
				userName = (string)obj["userName"];
			}
			userXp = (int)obj["userXp"];
			userSkulls = (int)obj["userSkulls"];
			// One flag covers both cases named in the summary above; the record gives no way to
			// tell them apart.
			isOccupiedVictim = obj["isOccupiedVictim"].boolValue;
			storage = (int)obj["storage"];
			productionTimer = (int)obj["productionTimer"];
		}
		
		public override BSONValue encode ()
		{
			return null;
		}
	}

	// -------------------------------------------------------
	/// <summary>
	/// Static achievement condition d.
	/// </summary>
	public class StaticAchievementConditionDAO : BaseDAO
	{
		/// <summary>
		/// The identifier.
		/// </summary>
		public int id;
		/// <summary>
		/// The category identifier.
		/// </summary>
		public int categoryId;
		/// <summary>
		/// The desc.
		/// </summary>
		public string desc;
		
		public StaticAchievementConditionDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			// All three fields are required, including desc.
			id = (int)obj["id"];
			categoryId = (int)obj["categoryId"];
			desc = (string)obj["desc"];
		}
		
		public override BSONValue encode ()
		{
			return null;
		}

	}

	// -------------------------------------------------------
	/// <summary>
	/// Static achievement d.
	/// </summary>
	public class StaticAchievementDAO : BaseDAO
	{
		/// <summary>
		/// The identifier.
		/// </summary>
		public int id;
		/// <summary>
		/// The name.
		/// </summary>
		public string name;
		/// <summary>
		/// The desc.
		/// </summary>
		public string desc;
		/// <summary>
		/// The condition.
		/// </summary>
		public StaticAchievementConditionDAO condition;
		/// <summary>
		/// The default value.
		/// </summary>
		public int defaultValue;
		/// <summary>
		/// The star value1.
		/// </summary>
		public int starValue1;
		/// <summary>
		/// The star value2.
		/// </summary>
		public int starValue2;
		/// <summary>
		/// The star value3.
		/// </summary>
		public int starValue3;
		/// <summary>
		/// The star loot1.
		/// </summary>
		public StaticLootDAO starLoot1;
		/// <summary>
		/// The star loot2.
		/// </summary>
		public StaticLootDAO starLoot2;
		/// <summary>
		/// The star loot3.
		/// </summary>
		public StaticLootDAO starLoot3;

		
		public StaticAchievementDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			id = (int)obj["id"];
			name = (string)obj["name"];
			desc = (string)obj["desc"];
			// A sub-object is created only when the key is present. If it is absent, condition
			// stays null on a fresh instance, so readers must test it before use.
			if (!(obj["condition"].isNone))
			{
				condition = new StaticAchievementConditionDAO ();
				condition.decode(obj["condition"]);
			}
			// The star thresholds and defaultValue are required and read as ints even when the
			// matching loot objects are missing.
			defaultValue = (int)obj["defaultValue"];
			starValue1 = (int)obj["starValue1"];
			starValue2 = (int)obj["starValue2"];
			starValue3 = (int)obj["starValue3"];
			// Each star loot is optional on its own. Any of the three can be null while the others
			// are filled, for example starLoot1 set and starLoot3 null.
			if (!(obj["starLoot1"].isNone))
			{
				starLoot1 = new StaticLootDAO ();
				starLoot1.decode(obj["starLoot1"]);
			}
			if (!(obj["starLoot2"].isNone))
			{
				starLoot2 = new StaticLootDAO ();
				starLoot2.decode(obj["starLoot2"]);
			}
			if (!(obj["starLoot3"].isNone))
			{
				starLoot3 = new StaticLootDAO ();
				starLoot3.decode(obj["starLoot3"]);
			}

		}
		
		public override BSONValue encode ()
		{
			return null;
		}


	}

	// -------------------------------------------------------
	/// <summary>
	/// Static building d.
	/// </summary>
	public class StaticBuildingDAO : BaseDAO
	{
		/// <summary> The identifier.</summary>
		public int id;
		/// <summary>The global_category_ref</summary>
		public int global_category_ref;
		/// <summary>The category_ref.</summary>
		public int category_ref;
		/// <summary>The sub_category_ref.</summary>
		public int sub_category_ref;
		/// <summary>The name.</summary>
		public string name;
		/// <summary>The desc.</summary>
		public string desc;
		/// <summary>The size.</summary>
		public int size;
		/// <summary>The hitpoints.</summary>
		public int hitpoints;
		/// <summary>The level.</summary>
		public int level;
		/// <summary>The user level dependency</summary>
		public int userLevelDep;
		/// <summary>The slots.</summary>
		public int slots;
		/// <summary>The build_duration.</summary>
		public int build_duration;
		/// <summary>The build_cost.</summary>
		public int build_cost;
		/// <summary>The build_cost_currency_ref.</summary>
		public int build_cost_currency_ref;
		/// <summary>The damage.</summary>
		public int damage;
		/// <summary>The damage_radius.</summary>
		public int damage_radius;
		/// <summary>The damage_type_ref .</summary>
		public int damage_type_ref;
		/// <summary>The attack_rate.</summary>
		public int attack_rate;
		/// <summary>The attack_range_min.</summary>
		public int attack_range_min;
		/// <summary>The attack_range_max.</summary>
		public int attack_range_max;
		/// <summary>The resource_type_ref.</summary>
		public int resource_type_ref;
		/// <summary>The resource_production_rate.</summary>
		public int resource_production_rate;
		/// <summary>The resource_capacity.</summary>
		public int resource_capacity;
		/// <summary>The targets.</summary>
		public Collection<StaticBuildingTargetDAO> targets;
		
		public StaticBuildingDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			id = (int)obj["id"];
			global_category_ref = (int)obj["global_category_ref"];
			category_ref = (int)obj["category_ref"];
			sub_category_ref = (int)obj["sub_category_ref"];
			name = (string)obj["name"];
			desc = (string)obj["desc"];
			size = (int)obj["size"];
			hitpoints = (int)obj["hitpoints"];
			level = (int)obj["level"];
			userLevelDep = (int)obj["userLevelDep"];
			slots = (int)obj["slots"];
			build_duration = (int)obj["build_duration"];
			build_cost = (int)obj["build_cost"];
			build_cost_currency_ref = (int)obj["build_cost_currency_ref"];
			damage = (int)obj["damage"];
			damage_radius = (int)obj["damage_radius"];
			damage_type_ref = (int)obj["damage_type_ref"];
			attack_rate = (int)obj["attack_rate"];
			attack_range_min = (int)obj["attack_range_min"];
			attack_range_max = (int)obj["attack_range_max"];
			resource_type_ref = (int)obj["resource_type_ref"];
			resource_production_rate = (int)obj["resource_production_rate"];
			resource_capacity = (int)obj["resource_capacity"];
			
			// When "targets" is absent, the field is left as it was: null on a fresh instance, or
			// the earlier list on a reused one.
			if(!obj["targets"].isNone){
				// An existing list is kept and added to, so decoding the same instance twice
				// doubles the targets. Two records with 2 targets each give 4.
				if (targets == null) {
					targets = new Collection<StaticBuildingTargetDAO>();
				}
				BSONArray arr = (BSONArray)obj["targets"];
				for (int i = 0; i < arr.Count; i++) {
					StaticBuildingTargetDAO dao = new StaticBuildingTargetDAO();
					dao.decode(arr[i]);
					targets.Add (dao);
				}
			}

		}
		
		public override BSONValue encode ()
		{
			return null;
		}
		

	}

	// -------------------------------------------------------
	/// <summary>
	/// Static building dependency d.
	/// </summary>
	public class StaticBuildingDependencyDAO : BaseDAO
	{
		/// <summary>
		/// The identifier.
		/// </summary>
		public int id;
		/// <summary>
		/// The parent building identifier reference.
		/// </summary>
		public int parent_building_id_ref;
		/// <summary>
		/// The child building identifier reference.
		/// </summary>
		public int child_building_id_ref;
	
		public StaticBuildingDependencyDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			// parent and child refs are both required for every dependency row.
			id = (int)obj["id"];
			parent_building_id_ref = (int)obj["parent_building_id_ref"];
			child_building_id_ref = (int)obj["child_building_id_ref"];
		}
		
		public override BSONValue encode ()
		{
			return null;
		}
		

	}


	// -------------------------------------------------------
	/// <summary>
	/// Static main building amount dependency d.
	/// </summary>
	public class StaticBuildingMainAmountDependencyDAO : BaseDAO
	{
		/// <summary>
		/// The identifier.
		/// </summary>
		public int id;
		/// <summary>
		/// The main_building_ref.
		/// </summary>
		public int main_building_ref;
		/// <summary>
		/// The sub_category_ref.
		/// </summary>
		public int sub_category_ref;
		/// <summary>
		/// The amount.
		/// </summary>
		public int amount;
		
		public StaticBuildingMainAmountDependencyDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			// amount is read as a 32-bit int together with the two refs it links.
			id = (int)obj["id"];
			main_building_ref = (int)obj["main_building_ref"];
			sub_category_ref = (int)obj["sub_category_ref"];
			amount = (int)obj["amount"];
		}
		
		public override BSONValue encode ()
		{
			return null;
		}

	}

	// -------------------------------------------------------
	/// <summary>
	/// Static building position d.
	/// </summary>
	public class StaticBuildingPositionDAO : BaseDAO
	{
		/// <summary>
		/// The building identifier.
		/// </summary>
		public int building_id;
		/// <summary>
		/// The building position.
		/// </summary>
		public int building_position;
	
		public StaticBuildingPositionDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			// Both values are required; building_position is read as a plain int.
			building_id = (int)obj["building_id"];
			building_position = (int)obj["building_position"];
		}
		
		public override BSONValue encode ()
		{
			return null;
		}
		

	}

	// -------------------------------------------------------
	/// <summary>
	/// Static building target d.
	/// </summary>
	public class StaticBuildingTargetDAO : BaseDAO
	{
		/// <summary>
		/// The identifier.
		/// </summary>
		public int id;
		/// <summary>
		/// The building reference.
		/// </summary>
		public int building_ref;
		/// <summary>The target_global_category_ref</summary>
		public int target_global_category_ref;
		/// <summary>
		/// The target_category_ref.
		/// </summary>
		public int target_category_ref;
		/// <summary>
		/// The target_sub_category_ref.
		/// </summary>
		public int target_sub_category_ref;
		/// <summary>
		/// The target_id_ref.
		/// </summary>
		public int target_id_ref;
	
		public StaticBuildingTargetDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			// Every target row needs all five refs; none of them is optional.
			id = (int)obj["id"];
			building_ref = (int)obj["building_ref"];
			target_global_category_ref = (int)obj["target_global_category_ref"];
			target_category_ref = (int)obj["target_category_ref"];
			target_sub_category_ref = (int)obj["target_sub_category_ref"];
			target_id_ref = (int)obj["target_id_ref"];

		}
		
		public override BSONValue encode ()
		{
			return null;
		}
		

	}

	// -------------------------------------------------------
	/// <summary>
	/// Category building.
	/// </summary>
	public class StaticCategoryBuildingDAO : BaseDAO
	{
		public int id;
		public string desc;
		
		public StaticCategoryBuildingDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			// Only id and desc are read; both are required.
			id = (int)obj["id"];
			desc = (string)obj["desc"];
		}
		
		public override BSONValue encode ()
		{
			return null;
		}
		

	}

	// --------------------------------------------------
	/// <summary>
	/// Static unit category d.
	/// </summary>
	public class StaticCategoryUnitDAO : BaseDAO
	{
		public int id;
		public string desc;
		
		public StaticCategoryUnitDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			// Only id and desc are read; both are required.
			id = (int)obj["id"];
			desc = (string)obj["desc"];
		}
		
		public override BSONValue encode ()
		{
			return null;
		}

	}

	// --------------------------------------
	/// <summary>
	/// Global category d.
	/// </summary>
	public class StaticGlobalCategoryDAO : BaseDAO
	{
		public int id;
		
		public StaticGlobalCategoryDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			// Only the id is read from the record.
			id = (int)obj["id"];
		}
		
		public override BSONValue encode ()
		{
			return null;
		}
	}

	// ------------------------------------------------
	/// <summary>
	/// Static island d.
	/// </summary>
	public class StaticIslandDAO : BaseDAO
	{
		/// <summary>
		/// The identifier.
		/// </summary>
		public int id;
		/// <summary>
		/// The ring.
		/// </summary>
		public int ring;
		/// <summary>
		/// The resource_type_ref.
		/// </summary>
		public int resource_type_ref;
		/// <summary>
		/// The resource_production_rate.
		/// </summary>
		public int resource_production_rate;
		/// <summary>
		/// The resource_capacity.
		/// </summary>
		public int resource_capacity;
	
		public StaticIslandDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			// All island values are required 32-bit ints.
			id = (int)obj["id"];
			ring = (int)obj["ring"];
			resource_type_ref = (int)obj["resource_type_ref"];
			resource_production_rate = (int)obj["resource_production_rate"];
			resource_capacity = (int)obj["resource_capacity"];
		}
		
		public override BSONValue encode ()
		{
			return null;
		}

	}

	// ------------------------------------------------
	/// <summary>
	/// Static localization d.
	/// </summary>
	public class StaticLocalizationDAO : BaseDAO
	{
		/// <summary>
		/// The identifier.
		/// </summary>
		public int id;
		/// <summary>
		/// The value.
		/// </summary>
		public string value;
	
		public StaticLocalizationDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			// value is read as a string and paired with its numeric id.
			id = (int)obj["id"];
			value = (string)obj["value"];
		}
		
		public override BSONValue encode ()
		{
			return null;
		}
	}

	// ------------------------
	/// <summary>
	/// Static loot d.
	/// </summary>
	public class StaticLootDAO : BaseDAO
	{
		public int id;
		public int xp;
		public int jewels;
		public int chicken;
		public int gold;
		
		public StaticLootDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			// The fields are read in a different order from their declarations. Order is not
			// significant here, since each value is looked up by key.
			id = (int)obj["id"];
			xp = (int)obj["xp"];
			gold = (int)obj["gold"];
			chicken = (int)obj["chicken"];
			jewels = (int)obj["jewels"];
		}
		
		public override BSONValue encode ()
		{
			return null;
		}

	}

	// ----------------------------
	/// <summary>
	/// Static production loot d.
	/// </summary>
	public class StaticProductionLootDAO : BaseDAO
	{
		public int id;
		public int type;
		public int maxValue;
		public int seconds;
		
		public StaticProductionLootDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			// All four values are required 32-bit ints.
			id = (int)obj["id"];
			type = (int)obj["type"];
			maxValue = (int)obj["maxValue"];
			seconds = (int)obj["seconds"];
		}
		
		public override BSONValue encode ()
		{
			return null;
		}

	}

	// -------------------------------------------------------
	/// <summary>
	/// Static shop building sub category DAO.
	/// </summary>
	public class StaticShopBuildingSubCategoryDAO : BaseDAO
	{
		/// <summary>
		/// The sub category reference.
		/// </summary>
		public int subCategoryRef;
		/// <summary>
		/// The shop identifier.
		/// </summary>
		public int shopId;

		public StaticShopBuildingSubCategoryDAO() : base(){}

		public override void decode (BSONValue obj)
		{
			// These two ids are read with int32Value, not with the (int) cast used by the other
			// classes in this file.
			subCategoryRef = obj["subCategoryRef"].int32Value;
			shopId = obj["shopId"].int32Value;
		}

		public override BSONValue encode ()
		{
			return null;
		}

	}

	// -----------------------------
	/// <summary>
	/// Static sub category building d.
	/// </summary>
	public class StaticSubCategoryBuildingDAO : BaseDAO
	{
		public int id;
		public string desc;
		public bool destruction;
		
		public StaticSubCategoryBuildingDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			// id and desc are required, alongside the destruction flag.
			id = (int)obj["id"];
			desc = (string)obj["desc"];
			// destruction is a flag read with boolValue, so the record must hold a boolean at this
			// key.
			destruction = obj["destruction"].boolValue;
		}
		
		public override BSONValue encode ()
		{
			return null;
		}

	}

	// ------------------------------------------------
	/// <summary>
	/// Static sub category unit d.
	/// </summary>
	public class StaticSubCategoryUnitDAO : BaseDAO
	{
		public int id;
		public string desc;
		public int zombieRef;
		
		public StaticSubCategoryUnitDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			// All three fields are required.
			id = (int)obj["id"];
			desc = (string)obj["desc"];
			// zombieRef is required, so every record of this type must carry it, even when desc
			// alone is used.
			zombieRef = (int)obj["zombieRef"];
		}

		public override BSONValue encode ()
		{
			return null;
		}

	}

	// -------------------------------
	/// <summary>
	/// Static unit d.
	/// </summary>
	public class StaticUnitDAO : BaseDAO
	{
		/// <summary>
		/// The identifier.
		/// </summary>
		public int id;
		/// <summary>
		/// The meta.
		/// </summary>
		public int meta;
		/// <summary>
		/// The global category_ref.
		/// </summary>
		public int global_category_ref;
		/// <summary>
		/// The category_ref.
		/// </summary>
		public int category_ref;
		/// <summary>
		/// The sub_category_ref.
		/// </summary>
		public int sub_category_ref;
		/// <summary>
		/// The name.
		/// </summary>
		public string name;
		/// <summary>
		/// The desc.
		/// </summary>
		public string desc;
		/// <summary>
		/// The level.
		/// </summary>
		public int level;
		/// <summary>
		/// The hitpoints.
		/// </summary>
		public int hitpoints;
		/// <summary>
		/// The produce_building_ref.
		/// </summary>
		public int produce_building_ref;
		/// <summary>
		/// The produce_duration.
		/// </summary>
		public int produce_duration;
		/// <summary>
		/// The produce_cost.
		/// </summary>
		public int produce_cost;
		/// <summary>
		/// The produce_cost_currency_ref.
		/// </summary>
		public int produce_cost_currency_ref;
		/// <summary>
		/// The upgrade_duration.
		/// </summary>
		public int upgrade_duration;
		/// <summary>
		/// The upgrade_cost.
		/// </summary>
		public int upgrade_cost;
		/// <summary>
		/// The upgrade_cost_currency_ref.
		/// </summary>
		public int upgrade_cost_currency_ref;
		/// <summary>
		/// The size.
		/// </summary>
		public int size;
		/// <summary>
		/// The damage.
		/// </summary>
		public int damage;
		/// <summary>
		/// The damage_radius.
		/// </summary>
		public int damage_radius;
		/// <summary>
		/// The attack_rate.
		/// </summary>
		public int attack_rate;
		/// <summary>
		/// The attack_range.
		/// </summary>
		public int attack_range;
		/// <summary>
		/// The damage_type_ref.
		/// </summary>
		public int damage_type_ref;
		/// <summary>
		/// The move_speed.
		/// </summary>
		public int move_speed;
		/// <summary>
		/// The move_type.
		/// </summary>
		public int move_type;
		/// <summary>
		/// The target_global_category_ref.
		/// </summary>
		public int target_global_category_ref;
		/// <summary>
		/// The target_category_ref.
		/// </summary>
		public int target_category_ref;
		/// <summary>
		/// The target_sub_category_ref.
		/// </summary>
		public int target_sub_category_ref;
		/// <summary>
		/// The target_damage_modifier.
		/// </summary>
		public int target_damage_modifier;
	
		public StaticUnitDAO() : base(){}
		
		public override void decode (BSONValue obj)
		{
			// Each field is looked up by its own key, so reordering these lines does not change
			// the result.
			id = (int)obj["id"];
			global_category_ref = (int)obj["global_category_ref"];
			category_ref = (int)obj["category_ref"];
			sub_category_ref = (int)obj["sub_category_ref"];
			name = (string)obj["name"];
			desc = (string)obj["desc"];
			level = (int)obj["level"];
			hitpoints = (int)obj["hitpoints"];
			produce_building_ref = (int)obj["produce_building_ref"];
			produce_duration = (int)obj["produce_duration"];
			produce_cost = (int)obj["produce_cost"];
			meta = (int)obj["meta"];
			produce_cost_currency_ref = (int)obj["produce_cost_currency_ref"];
			upgrade_duration = (int)obj["upgrade_duration"];
			upgrade_cost = (int)obj["upgrade_cost"];
			upgrade_cost_currency_ref = (int)obj["upgrade_cost_currency_ref"];
			size = (int)obj["size"];
			damage = (int)obj["damage"];
			damage_radius = (int)obj["damage_radius"];
			attack_rate = (int)obj["attack_rate"];
			attack_range = (int)obj["attack_range"];
			damage_type_ref = (int)obj["damage_type_ref"];
			move_speed = (int)obj["move_speed"];
			move_type = (int)obj["move_type"];
			target_global_category_ref = (int)obj["target_global_category_ref"];
			target_category_ref = (int)obj["target_category_ref"];
			target_sub_category_ref = (int)obj["target_sub_category_ref"];
			target_damage_modifier = (int)obj["target_damage_modifier"];

		}
		
		public override BSONValue encode ()
		{
			return null;
		}
	}




	// --------------------
	/// <summary>
	/// Static client loader file d.
	/// </summary>
	public class StaticClientLoaderFileDAO : BaseDAO
	{
		/// <summary>
		/// The client localization.
		/// </summary>
		public Collection<StaticLocalizationDAO> clientLocalization;

		/// <summary>
		/// The collection is created up front, so it is never null, even before decode. A caller
		/// can enumerate it without a check.
		/// </summary>
		public StaticClientLoaderFileDAO() : base(){
			clientLocalization = new Collection<StaticLocalizationDAO>();
		}

		public override void decode (BSONValue obj)
		{
			// The array key is read without an isNone check, so every loader record must carry
			// "clientLocalization"; an array is expected there.
			BSONArray arr = (BSONArray)obj["clientLocalization"];
			// Entries are appended to the collection made in the constructor, so decoding twice
			// into one instance adds the strings again after the first set. With 3 entries per
			// record, two decodes leave 6 items.
			for (int i = 0; i < arr.Count; i++) {
				StaticLocalizationDAO dao = new StaticLocalizationDAO();
				dao.decode(arr[i]);
				clientLocalization.Add(dao);
			}
		}

		public override BSONValue encode ()
		{
			return null;
		}
	}

	// -------------------------
	/// <summary>
	/// Static client localization file d.
	/// </summary>
	public class StaticClientLocalizationFileDAO : BaseDAO
	{
		/// <summary>
		/// The client localization.
		/// </summary>
		public Collection<StaticLocalizationDAO> clientLocalization;
		
		/// <summary>
		/// The list exists from construction on, so it is empty rather than null when no record has
		/// been decoded.
		/// </summary>
		public StaticClientLocalizationFileDAO() : base(){
			clientLocalization = new Collection<StaticLocalizationDAO>();
		}
		
		public override void decode (BSONValue obj)
		{
			// "clientLocalization" is expected to be present and to be an array; there is no
			// isNone guard here, as there is for optional fields elsewhere.
			BSONArray arr = (BSONArray)obj["clientLocalization"];
			// Entries are appended, not replaced, so a second decode on the same instance keeps
			// the earlier entries and adds the new ones after them.
			for (int i = 0; i < arr.Count; i++) {
				StaticLocalizationDAO dao = new StaticLocalizationDAO();
				dao.decode(arr[i]);
				clientLocalization.Add(dao);
			}
		}
		
		public override BSONValue encode ()
		{
			return null;
		}

	}




}
