using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The main scene, as its scene file holds it: the managers, the camera with the mode inputs, the
/// island grid, the world map, the HUD, and the prefab registries (PrefabLibrary, FxLibrary,
/// PrefabDB) with blank prefabs that carry the scripts and child objects the code looks for. The
/// building and agent prefabs follow the templates of the loaded static data.
/// </summary>
public static partial class Scenes
{
	// The special ids of the static data in data/: agent type ids (unit sub-categories) and the
	// worker's unit template id.
	private const int GruntTypeID = 1;
	private const int PistoleraTypeID = 2;
	private const int PriestessTypeID = 3;
	private const int WhaleTypeID = 4;
	private const int ZombieChickenTypeID = 5;
	private const int HeroTypeID = 6;
	private const int CannonTypeID = 7;
	private const int WorkerTemplateID = 1081;

	/// <summary>
	/// Cells of the island grid along x and z (the server's gridCellsX in data/world.json); Grid
	/// takes them from its collider's size.
	/// </summary>
	private const int GridCells = 40;

	/// <summary>
	/// Builds the main scene in the order its scripts wake and start: GameInitializer first,
	/// SpecialIDsTable before BuildModeUI, PrefabLibrary and FxLibrary (which register in Start)
	/// and the other mode inputs before BuildModeUI and IngameUi, MessageManager before ChatScreen.
	/// </summary>
	public static void BuildMain()
	{
		new GameObject("GameInitializer").AddComponent<GameInitializer>();
		// The messenger keeps its own object across loads (a later copy destroys its object).
		new GameObject("Messenger").AddComponent<Messenger>();

		GameObject managers = new GameObject("Managers");
		managers.AddComponent<DebugOutput>();
		managers.AddComponent<NetworkUpdater>();
		managers.AddComponent<MasterTimer>();
		SpecialIDsTable ids = managers.AddComponent<SpecialIDsTable>();
		ids.GruntTypeID = GruntTypeID;
		ids.PistoleraTypeID = PistoleraTypeID;
		ids.PriestessTypeID = PriestessTypeID;
		ids.HeroTypeID = HeroTypeID;
		ids.ZombieChickenTypeID = ZombieChickenTypeID;
		ids.WhaleTypeID = WhaleTypeID;
		ids.CannonTypeID = CannonTypeID;
		ids.WorkerTemplateID = WorkerTemplateID;
		managers.AddComponent<MessageManager>();
		managers.AddComponent<BattleManager>();
		// The replay manager runs only while a battle is recorded or played back.
		managers.AddComponent<ReplayManager>().enabled = false;
		managers.AddComponent<PaymentController>();
		managers.AddComponent<PaymentCommunication>();
		managers.AddComponent<CustomCursor>();

		// The level: the island grid, the parents of what the game creates, the ship positions.
		GameObject level = new GameObject("Level");
		GameObject grid = Child(level.transform, "Grid");
		grid.AddComponent<BoxCollider>().size = new Vector3(GridCells, 1f, GridCells);
		grid.AddComponent<Grid>();
		Transform shipBuild = Child(level.transform, "ShipBuildPosition").transform;
		shipBuild.position = new Vector3(-GridCells * 0.5f - 6f, 0f, 0f);
		Transform shipAttack = Child(level.transform, "ShipAttackPosition").transform;
		shipAttack.position = new Vector3(-GridCells * 0.5f - 10f, 0f, -GridCells * 0.25f);

		// The cameras: the main camera carries the mode inputs and looks straight down, so every
		// screen point (512 + x, 384 + z) lies over the ground point (x, z) around the camera's
		// focus; the 2D camera holds the GUI, far below the island so its rays meet only the GUI.
		GameObject mainCamera = new GameObject("Main Camera");
		mainCamera.tag = "MainCamera";
		mainCamera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		mainCamera.AddComponent<Camera>();
		mainCamera.AddComponent<DistanceCamera>();
		mainCamera.AddComponent<CameraShake>();

		GameObject uiCamera = new GameObject("tk2dCamera");
		uiCamera.transform.position = new Vector3(0f, -1000f, -10f);
		uiCamera.AddComponent<Camera>();
		uiCamera.AddComponent<tk2dCamera>();
		Transform gui = Child(uiCamera.transform, "GUI").transform;
		gui.localPosition = new Vector3(0f, 0f, 10f);
		Transform lowerLeft = Child(gui, "LowerLeftAnchor").transform;
		lowerLeft.gameObject.AddComponent<tk2dCameraAnchor>();

		BuildPrefabLibrary(level.transform, gui, lowerLeft, shipBuild, shipAttack);
		BuildFxLibrary(managers);
		BuildPrefabDB(managers);

		BuildWorldMap(level.transform);

		// The other modes start (ScoutModeUI and VisitModeUI take their camera in Start) before
		// BuildModeUI.Start switches to build mode, which disables them.
		mainCamera.AddComponent<ExploreModeUI>();
		mainCamera.AddComponent<ScoutModeUI>();
		mainCamera.AddComponent<VisitModeUI>();
		BattleModeUI battleMode = mainCamera.AddComponent<BattleModeUI>();
		BuildModeUI buildMode = mainCamera.AddComponent<BuildModeUI>();
		GameObject mover = Prefab("Mover");
		mover.AddComponent<Mover>();
		for (int i = 0; i < 4; i++)
		{
			Child(mover.transform, "Arrow" + i);
		}
		buildMode.MoverPrefab = mover;

		battleMode.LootCounter = BuildHud(gui);
		BuildTutorial(gui);
	}

	/// <summary>
	/// The parents, the in-scene context menu and every prefab the code instantiates from the
	/// library, each with the script it is looked up by.
	/// </summary>
	private static void BuildPrefabLibrary(Transform level, Transform gui, Transform lowerLeft, Transform shipBuild, Transform shipAttack)
	{
		PrefabLibrary lib = new GameObject("PrefabLibrary").AddComponent<PrefabLibrary>();
		lib.LevelRoot = level.gameObject;
		lib.BuildingsParent = Child(level, "Buildings").transform;
		lib.AgentsParent = Child(level, "Agents").transform;
		lib.FXParent = Child(level, "FX").transform;
		lib.WeaponsParent = Child(level, "Weapons").transform;
		lib.GuiParent = gui;
		lib.CameraLowerLeftAnchor = lowerLeft;
		lib.ShipBuildPosition = shipBuild;
		lib.ShipAttackPosition = shipAttack;

		lib.ColorTextLight = Color.white;
		lib.ColorTextDark = new Color(0.2f, 0.15f, 0.1f, 1f);
		lib.ColorTextRed = Color.red;
		lib.ColorTextGreen = Color.green;
		lib.ColorTextJewels = new Color(0.4f, 0.8f, 1f, 1f);
		lib.ColorPerimeterGraphics = new Color(1f, 1f, 1f, 0.5f);
		lib.ColorTextOrange = new Color(1f, 0.6f, 0f, 1f);
		lib.ColorTextChocolate = new Color(0.5f, 0.3f, 0.1f, 1f);
		lib.ColorHealthbarAllies = Color.green;
		lib.ColorHealthbarEnemies = Color.red;
		lib.ColorZombieAllies = new Color(0.5f, 1f, 0.5f, 1f);
		lib.ColorZombieEnemies = new Color(0.6f, 0f, 0.6f, 1f);
		lib.ColorBgShielded = new Color(0.5f, 0.7f, 1f, 1f);

		// The context menu is one object of the GUI, shown and hidden by the modes.
		// Buttons the tutorial's hand points at have the collider it copies.
		ContextBuildings context = Child<ContextBuildings>(gui, "ContextBuilding");
		context.ButtonBuildConfirm = Button(context.transform, "ButtonBuildConfirm");
		context.ButtonScout = Button(context.transform, "ButtonScout");
		context.ButtonHireAgent = Button(context.transform, "ButtonHireAgent");
		AgentButtonSwitcher switcher = context.ButtonHireAgent.gameObject.AddComponent<AgentButtonSwitcher>();
		switcher.BuildingTypeIDs = new int[0];
		switcher.Icons = new GameObject[0];
		context.gameObject.SetActive(false);
		lib.ContextBuilding = context.gameObject;

		// Health bars: the first child is the bar that is scaled and coloured.
		lib.HealthBarPrefab = Prefab("HealthBar");
		Child(lib.HealthBarPrefab.transform, "Bar").AddComponent<MeshRenderer>();

		lib.CannonImpactFx1 = Prefab("CannonImpactFx");
		lib.ExplosionFx1 = Prefab("ExplosionFx");
		lib.SmokeFx1 = Prefab("SmokeFx");
		lib.SmokePuffFx1 = Prefab("SmokePuffFx");
		lib.VoodooExplosionFX = Prefab("VoodooExplosionFx");
		lib.projectileMortar1 = Prefab<Mortar>("MortarShell").gameObject;
		lib.projectileArcher1 = Prefab<Bullet>("Arrow").gameObject;
		lib.projectileSwivel = Prefab<Bullet>("SwivelBall").gameObject;
		lib.voodooProjectile = Prefab<Mortar>("VoodooProjectile").gameObject;
		lib.mortarSplash = Prefab<RangeDamage>("MortarSplash").gameObject;
		lib.mortarSplash.AddComponent<SphereCollider>().isTrigger = true;
		lib.RangeIndicator = Prefab("RangeIndicator");
		lib.RangeIndicator.tag = "RangeIndicator";
		lib.ObstacleDestructPrefab = Prefab("ObstacleDebris");
		lib.ObstacleDestructPrefab.tag = "Debris";
		lib.screenMuter = Prefab<ScreenMuter>("ScreenMuter");
		lib.UnknownBuildingPrefab = BuildingPrefab("UnknownBuilding", null);

		// Objects that follow a world object on the GUI.
		lib.ContextTimer = Prefab<ContextTimer>("ContextTimer").gameObject;
		lib.InteractionHint = Prefab<InteractionHint>("InteractionHint").gameObject;
		lib.WorldText = Prefab<WorldText>("WorldText").gameObject;
		lib.IslandOwnerMarker = Prefab<IslandOwnerMarker>("IslandOwnerMarker").gameObject;

		lib.VillagerPrefab = Prefab<VillagerMover>("Villager").gameObject;
		lib.VillagerPrefab.GetComponent<VillagerMover>().Model = AnimatedModel(lib.VillagerPrefab);
		lib.VillagerPrefab.AddComponent<SphereCollider>();
		lib.WorkerPrefab = Prefab<WorkerMover>("Worker").gameObject;
		lib.WorkerPrefab.GetComponent<WorkerMover>().Model = AnimatedModel(lib.WorkerPrefab);

		// The windows, with the card templates they clone.
		AchievementsScreen achievements = Window<AchievementsScreen>("AchievementsWindow");
		achievements.cardPrefab = Card<AchievementCard>(achievements, "AchievementCard");
		AchievementCard achievementCard = achievements.cardPrefab.GetComponent<AchievementCard>();
		achievementCard.claimButton = Button(achievementCard.transform, "ClaimButton");
		// The claim button takes clicks, and shows its background, only once SetUp finds a stage to claim.
		achievementCard.claimButton.collider.enabled = false;
		achievementCard.claimbuttonBg = Child<tk2dSlicedSprite>(achievementCard.claimButton.transform, "Background");
		achievementCard.claimbuttonBg.gameObject.SetActive(false);
		achievementCard.chest1 = Child<AchievementChest>(achievementCard.transform, "Chest1");
		achievementCard.chest2 = Child<AchievementChest>(achievementCard.transform, "Chest2");
		achievementCard.chest3 = Child<AchievementChest>(achievementCard.transform, "Chest3");
		lib.AchievementsWindowPrefab = achievements.gameObject;

		AllianceScreen alliance = Window<AllianceScreen>("AllianceWindow");
		alliance.memberCardPrefab = MemberCard(alliance);
		alliance.allianceCardPrefab = Card<AllianceCard>(alliance, "AllianceCard");
		// The second tab (members, or the alliances to join) sends its message to the window.
		MessageButton(alliance, "Tab2", "onTab2Clicked");
		lib.AllianceWindowPrefab = alliance.gameObject;
		AllianceRealDetailScreen allianceDetail = Window<AllianceRealDetailScreen>("AllianceRealDetailWindow");
		allianceDetail.memberCardPrefab = MemberCard(allianceDetail);
		lib.AllianceRealDetailWindowPrefab = allianceDetail.gameObject;
		lib.AllianceDetailWindowPrefab = Window<AllianceDetailScreen>("AllianceDetailWindow").gameObject;

		BattleLogScreen battleLog = Window<BattleLogScreen>("BattleLogWindow");
		battleLog.CardPrefab = Card<BattleLogCard>(battleLog, "BattleLogCard");
		lib.BattleLogWindowPrefab = battleLog.gameObject;
		BattleMenu battleMenu = Window<BattleMenu>("BattleMenu");
		battleMenu.AttackUnitCardPrefab = Card<BattleCard>(battleMenu, "BattleCard");
		BattleCard battleCard = battleMenu.AttackUnitCardPrefab.GetComponent<BattleCard>();
		battleCard.ClickTarget = Button(battleCard.transform, "ClickTarget");
		lib.BattleMenuPrefab = battleMenu.gameObject;

		HireScreen hire = Window<HireScreen>("HireWindow");
		hire.instantButton = Button(hire.transform, "InstantButton");
		hire.cardPrefab = Card<AgentCard>(hire, "AgentCard");
		hire.cardPrefab.GetComponent<AgentCard>().AgentButton = Button(hire.cardPrefab.transform, "AgentButton");
		hire.smallCardPrefab = Card<SmallAgentCard>(hire, "SmallAgentCard");
		lib.HireWindowPrefab = hire.gameObject;
		InfoScreenShip infoShip = Window<InfoScreenShip>("InfoWindowShip");
		infoShip.smallCardPrefab = Card<SmallAgentCard>(infoShip, "SmallAgentCard");
		lib.InfoWindowShipPrefab = infoShip.gameObject;

		LeaderboardScreen leaderboard = Window<LeaderboardScreen>("LeaderboardWindow");
		leaderboard.CardPrefab = Card<LeaderboardCard>(leaderboard, "LeaderboardCard");
		leaderboard.AllianceCardPrefab = Card<AllianceCard>(leaderboard, "AllianceCard");
		// The search field and the two tabs send their messages to the window (wired in the inspector).
		leaderboard.SearchField = Child<tk2dUITextInput>(leaderboard.transform, "SearchField");
		leaderboard.SearchField.sendMessageTarget = leaderboard.gameObject;
		leaderboard.SearchField.SendMessageOnTextChangeMethodName = "onSearchfieldChanged";
		MessageButton(leaderboard, "Tab1", "onTab1clicked");
		MessageButton(leaderboard, "Tab2", "onTab2clicked");
		lib.LeaderboardWindowPrefab = leaderboard.gameObject;
		NewsScreen news = Window<NewsScreen>("NewsWindow");
		news.NewsCardPrefab = Card<AdminMsgCard>(news, "NewsCard");
		news.NewsCardPrefab.GetComponent<AdminMsgCard>().detailsButton = Button(news.NewsCardPrefab.transform, "DetailsButton");
		news.NewsCardPrefab.GetComponent<AdminMsgCard>().newsScreen = news;
		lib.NewsWindowPrefab = news.gameObject;

		UpgradeBuildingScreen upgrade = Window<UpgradeBuildingScreen>("UpgradeWindow");
		upgrade.cardPrefab = Card<UnlockCard>(upgrade, "UnlockCard");
		lib.UpgradeWindowPrefab = upgrade.gameObject;
		UpgradeBuildingScreen upgradeUnlock = Window<UpgradeBuildingScreen>("UpgradeUnlockWindow");
		upgradeUnlock.cardPrefab = Card<UnlockCard>(upgradeUnlock, "UnlockCard");
		lib.UpgradeUnlockWindowPrefab = upgradeUnlock.gameObject;
		UpgradeAgentsScreen upgradeAgents = Window<UpgradeAgentsScreen>("UpgradeAgentsWindow");
		upgradeAgents.cardPrefab = Card<AgentUpgradeCard>(upgradeAgents, "AgentUpgradeCard");
		lib.UpgradeAgentsWindowPrefab = upgradeAgents.gameObject;

		OptionsScreen options = Window<OptionsScreen>("OptionsWindow");
		options.cursorCheck = Child<CursorCheckbox>(options.transform, "CursorCheckbox");
		options.jewelConfirmSlider = Child<tk2dUIScrollbar>(options.transform, "JewelConfirmSlider");
		options.jewelConfirmSlider.SendMessageTarget = options.gameObject;
		options.jewelConfirmSlider.SendMessageOnScrollMethodName = "ChangeJewelThreshold";
		lib.OpionsWindowPrefab = options.gameObject;

		lib.InfoWindowPrefab = Window<InfoScreen>("InfoWindow").gameObject;
		lib.InfoAgentWindowPrefab = Window<InfoScreenAgent>("InfoAgentWindow").gameObject;
		lib.IslandInfoWindow = Window<InfoIslandScreen>("IslandInfoWindow").gameObject;
		lib.ObstacleWindow = Window<InfoScreenEnv>("ObstacleWindow").gameObject;
		lib.ConfirmWindowPrefab = Window<ConfirmScreen>("ConfirmWindow").gameObject;
		lib.ForceConfirmWindowPrefab = Window<ForceConfirmScreen>("ForceConfirmWindow").gameObject;
		lib.AbortConfirmWindowPrefab = Window<AbortConfirmScreen>("AbortConfirmWindow").gameObject;
		lib.HireWorkerWindowPrefab = Window<WindowHireWorker>("HireWorkerWindow").gameObject;
		lib.BuyResourceWindowPrefab = Window<BuyResourceScreen>("BuyResourceWindow").gameObject;
		lib.BattleResultWindowPrefab = Window<BattleResultScreen>("BattleResultWindow").gameObject;
		lib.BattleLogDetailsWindowPrefab = Window<BattleLogDetailScreen>("BattleLogDetailsWindow").gameObject;
		lib.PortalWindowPrefab = Window<MobilePortalScreen>("PortalWindow").gameObject;
		lib.AGBWindowPrefab = Window<AGBScreen>("AGBWindow").gameObject;
		lib.NameChangePrefab = Window<NameChangeScreen>("NameChangeWindow").gameObject;
		lib.PlayerDetailWindowPrefab = Window<PlayerDetailScreen>("PlayerDetailWindow").gameObject;
		lib.MessageDetailWindowPrefab = Window<MessageDetailScreen>("MessageDetailWindow").gameObject;
	}

	/// <summary>
	/// The effects; the shells are the projectiles the replay fires.
	/// </summary>
	private static void BuildFxLibrary(GameObject managers)
	{
		FxLibrary fx = managers.AddComponent<FxLibrary>();
		fx.FxBuildingDestroySmall = Prefab("FxBuildingDestroySmall");
		fx.FxBuildingDestroyMedium = Prefab("FxBuildingDestroyMedium");
		fx.FxBuildingDestroyBig = Prefab("FxBuildingDestroyBig");
		fx.RoasterFlame = Prefab("RoasterFlame");
		fx.RoasterFlameWorldmap = Prefab("RoasterFlameWorldmap");
		fx.BuildingHit = Prefab("BuildingHit");
		fx.AgentHit = Prefab("AgentHit");
		fx.VoodooProjectile = Prefab<Mortar>("VoodooShell").gameObject;
		fx.VoodooExplosionFx = Prefab("VoodooExplosionFx");
		fx.healerProjectile = Prefab<Mortar>("HealerShell").gameObject;
		fx.healerExplosionFx = Prefab("HealerExplosionFx");
		fx.BuildingPlaceFx2 = Prefab("BuildingPlaceFx2");
		fx.BuildingPlaceFx4 = Prefab("BuildingPlaceFx4");
		fx.BuildingPlaceFx6 = Prefab("BuildingPlaceFx6");
		fx.CannonBallFakeFX = Prefab("CannonBallFakeFx");
		fx.CannonBallFakeObstaclesFX = Prefab("CannonBallFakeObstaclesFx");
		fx.CollectGoldFX = Prefab("CollectGoldFx");
		fx.CollectChickenFX = Prefab("CollectChickenFx");
		fx.CollectJewelsFX = Prefab("CollectJewelsFx");
		fx.FxPistolShot = Prefab("FxPistolShot");
	}

	/// <summary>
	/// One building type per building type of the templates, one level entry per template level;
	/// one agent type per agent type. Debris for every footprint size up to the largest.
	/// </summary>
	private static void BuildPrefabDB(GameObject managers)
	{
		PrefabDB db = managers.AddComponent<PrefabDB>();

		List<BuildingTypeData> buildingTypes = new List<BuildingTypeData>();
		int maxSize = 1;
		foreach (int typeID in TemplateDB.GetBuildingTypeIDs())
		{
			BuildingTypeData type = new BuildingTypeData();
			type.TypeID = typeID;
			type.Levels = new BuildingLevelData[TemplateDB.GetMaxLevelForBuildingType(typeID)];
			for (int level = 1; level <= type.Levels.Length; level++)
			{
				BuildingTemplate template = TemplateDB.GetBuildingTemplateByType(typeID, level);
				BuildingLevelData levelData = new BuildingLevelData();
				levelData.Level = level;
				levelData.BuildingPrefab = BuildingPrefab("Building" + typeID + "_" + level, template);
				if (template.Filter.Contains(BuildingFilter.SHIP_BIT))
				{
					levelData.ModelPrefab = Prefab("ShipModel" + typeID + "_" + level);
				}
				type.Levels[level - 1] = levelData;
				maxSize = Mathf.Max(maxSize, template.Size);
			}
			buildingTypes.Add(type);
		}
		buildingTypes.Sort();
		db.BuildingTypes = buildingTypes.ToArray();

		db.DebrisPrefabs = new GameObject[maxSize];
		for (int size = 1; size <= maxSize; size++)
		{
			db.DebrisPrefabs[size - 1] = Prefab("Debris" + size);
			db.DebrisPrefabs[size - 1].tag = "Debris";
		}

		Dictionary<int, AgentTypeData> agentTypes = new Dictionary<int, AgentTypeData>();
		foreach (int typeID in TemplateDB.GetAgentTypeIDs())
		{
			AgentTypeData type = new AgentTypeData();
			type.TypeID = typeID;
			type.Levels = new AgentLevelData[TemplateDB.GetMaxLevelForAgentType(typeID)];
			for (int level = 1; level <= type.Levels.Length; level++)
			{
				AgentLevelData levelData = new AgentLevelData();
				levelData.Level = level;
				levelData.AgentPrefab = AgentPrefab("Agent" + typeID + "_" + level, TemplateDB.GetAgentTemplateByType(typeID, level));
				levelData.PortraitPrefab = Prefab("Portrait" + typeID + "_" + level);
				TaggedSprite(levelData.PortraitPrefab.transform, "Sprite", "BuildingSprite");
				TaggedSprite(levelData.PortraitPrefab.transform, "Rendered", "RenderedAgent");
				type.Levels[level - 1] = levelData;
			}
			agentTypes.Add(typeID, type);
		}
		// A type that turns into a zombie uses the zombie type's prefab of the same level.
		foreach (AgentTypeData type in agentTypes.Values)
		{
			foreach (AgentLevelData levelData in type.Levels)
			{
				AgentTemplate template = TemplateDB.GetAgentTemplateByType(type.TypeID, levelData.Level);
				AgentTypeData zombie;
				if (template.ZombifiedID > 0 && agentTypes.TryGetValue(template.ZombifiedID, out zombie))
				{
					levelData.ZombifiedPrefab = zombie.Levels[Mathf.Min(levelData.Level, zombie.Levels.Length) - 1].AgentPrefab;
				}
			}
		}
		List<AgentTypeData> sortedAgentTypes = new List<AgentTypeData>(agentTypes.Values);
		sortedAgentTypes.Sort();
		db.AgentTypes = sortedAgentTypes.ToArray();
	}

	/// <summary>
	/// A building prefab: a child tagged BuildingSprite (BuildingFactory hangs the building on it),
	/// with the turret, archer and shot position of a shooter, the spawner script of a spawner,
	/// the fill levels of a storage, the upgrade marker, the scaffolding, and a worker slot per slot.
	/// </summary>
	private static GameObject BuildingPrefab(string name, BuildingTemplate template)
	{
		GameObject building = Prefab(name);
		GameObject sprite = TaggedSprite(building.transform, "Sprite", "BuildingSprite").gameObject;
		TaggedSprite(building.transform, "UpgradeMarker", "UpgradeMarker").gameObject.SetActive(false);
		Child(building.transform, "Scaffolding").tag = "Scaffolding";
		WorkersHandler workers = building.AddComponent<WorkersHandler>();
		workers.WorkerSlots = new GameObject[template == null ? 0 : template.Slots];
		for (int i = 0; i < workers.WorkerSlots.Length; i++)
		{
			workers.WorkerSlots[i] = Child(building.transform, "WorkerSlot" + i);
			workers.WorkerSlots[i].transform.localPosition = new Vector3(i % 4 - 1.5f, 0f, -1f - i / 4);
		}
		if (template == null)
		{
			return building;
		}

		if (template.Filter.Contains(BuildingFilter.SHOOTER_BIT))
		{
			TaggedSprite(sprite.transform, "SpriteAnim", "BuildingSpriteAnim");
			GameObject turret = Child(sprite.transform, "Turret");
			turret.tag = "Turret";
			turret.AddComponent<SpritesContainer>().Sprites = new Sprite[] { new Sprite() };
			turret.AddComponent<MeshRenderer>();
			Child(sprite.transform, "FxPosition").tag = "FxPosition";
			// As ShooterBuilding tells them apart: the archer tower (type 7) has its archer, the
			// swivel gun turns its turret, the mortar (splash) lobs from the sprite.
			if (template.TypeID == 7)
			{
				GameObject archer = AnimatedModel(sprite);
				archer.AddComponent<SpriteRenderer>();
				archer.AddComponent<Archer>();
			}
			else if (template.AttackSplashRadius <= 0f)
			{
				turret.AddComponent<SpriteRenderer>();
				turret.AddComponent<Turret>();
			}
		}
		else if (template.Filter.Contains(BuildingFilter.SPAWNER_BIT))
		{
			sprite.AddComponent<SpawnerBuilding>();
		}
		if (template.ResourceCapacity > 0)
		{
			foreach (string fill in new string[] { "fill_25", "fill_50", "fill_75", "fill_100" })
			{
				TaggedSprite(sprite.transform, fill, "Untagged").gameObject.SetActive(false);
			}
		}
		return building;
	}

	/// <summary>
	/// An agent prefab: the mover its filter asks for (Health comes with the ground and flying
	/// agents), a collider for traps and splash damage, and a model with an Animator.
	/// </summary>
	private static GameObject AgentPrefab(string name, AgentTemplate template)
	{
		GameObject agent = Prefab(name);
		if (template.Filter.Contains(AgentFilter.PROJECTILE_BIT))
		{
			agent.AddComponent<ProjectileAgent>();
			agent.AddComponent<Health>();
		}
		else if (template.Filter.Contains(AgentFilter.AIRBORNE_BIT))
		{
			agent.AddComponent<FlyingAgent>();
		}
		else
		{
			agent.AddComponent<GroundAgent>();
		}
		agent.AddComponent<SphereCollider>();
		AnimatedModel(agent);
		return agent;
	}

	/// <summary>
	/// The world map: one island per island of the static data, on the layer the explore mode
	/// picks, around the home island.
	/// </summary>
	private static void BuildWorldMap(Transform level)
	{
		WorldMap map = Child<WorldMap>(level, "WorldMap");
		GameObject home = Child(map.transform, "HomeIsland");
		home.tag = "HomeIsland";
		home.layer = 8;
		home.AddComponent<BoxCollider>().size = new Vector3(GridCells, 1f, GridCells);

		List<IslandTemplate> templates = TemplateDB.GetIslandTemplates();
		map.Islands = new IslandWorldMap[templates.Count];
		for (int i = 0; i < templates.Count; i++)
		{
			IslandWorldMap island = Child<IslandWorldMap>(map.transform, "Island" + (i + 1));
			float angle = i * Mathf.PI * 2f / templates.Count;
			island.transform.localPosition = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * (GridCells * 1.5f);
			island.gameObject.layer = 8;
			island.gameObject.AddComponent<BoxCollider>().size = new Vector3(GridCells * 0.5f, 1f, GridCells * 0.5f);
			map.Islands[i] = island;
		}
	}

	/// <summary>
	/// The HUD and the GUI singletons; returns the battle loot counter for the battle mode.
	/// </summary>
	private static BattleLootCounter BuildHud(Transform gui)
	{
		OnscreenMessages messages = Child<OnscreenMessages>(gui, "OnscreenMessages");
		GameObject message = Child(messages.transform, "Message");
		message.AddComponent<OnscreenMessage>();
		message.SetActive(false);
		messages.messagePrefab = message;

		IngameUi hud = Child<IngameUi>(gui, "HUD");
		hud.travelBtn = Button(hud.transform, "TravelButton");
		hud.travelBtn.gameObject.AddComponent<TooltipInfo>();
		hud.shopBtn = Button(hud.transform, "ShopButton");
		hud.achievementsBtn = Button(hud.transform, "AchievementsButton");
		hud.startBattleModeBtn = Button(hud.transform, "StartBattleButton");

		// The shop window is part of the HUD, hidden until opened.
		ShopUi shop = Child<ShopUi>(hud.transform, "Shop");
		hud.shopWindowLayout = shop.gameObject.AddComponent<tk2dUILayout>();
		shop.cardPrefab = Card<ShopCard>(shop, "ShopCard");
		shop.cardPrefab.GetComponent<ShopCard>().buyBtn = Button(shop.cardPrefab.transform, "BuyButton");
		shop.jewelPackCard = Card<JewelPackCard>(shop, "JewelPackCard");
		JewelPackCard jewelPack = shop.jewelPackCard.GetComponent<JewelPackCard>();
		jewelPack.packImages = new GameObject[3];
		for (int i = 0; i < jewelPack.packImages.Length; i++)
		{
			jewelPack.packImages[i] = Child(jewelPack.transform, "PackImage" + i);
		}
		shop.gameObject.SetActive(false);

		FastForwardBtn fastForward = Child<FastForwardBtn>(hud.transform, "FastForward");
		fastForward.SpeedValues = new float[] { 1f, 2f, 4f };
		fastForward.SpeedStates = new GameObject[fastForward.SpeedValues.Length];
		for (int i = 0; i < fastForward.SpeedStates.Length; i++)
		{
			fastForward.SpeedStates[i] = Child(fastForward.transform, "Speed" + i);
		}
		fastForward.gameObject.SetActive(false);
		hud.FastForwardButton = fastForward.gameObject;

		hud.EnemyStats = Child<EnemyResourceScreen>(hud.transform, "EnemyStats").gameObject;
		hud.EnemyStats.SetActive(false);
		hud.VisitorStats = Child<VisitResourceScreen>(hud.transform, "VisitorStats").gameObject;
		hud.VisitorStats.SetActive(false);
		BattleLootCounter loot = Child<BattleLootCounter>(hud.transform, "LootCounter");

		Child<BattleTimer>(hud.transform, "BattleTimer");
		Child<BuilderIcon>(hud.transform, "BuilderIcon");
		Child<BuilderIdle>(hud.transform, "BuilderIdle");
		Child<ShieldIcon>(hud.transform, "ShieldIcon");
		Child<ShipSlotCounter>(hud.transform, "ShipSlotCounter");

		// The chat hides its two card templates in Awake and clones them.
		ChatScreen chat = Child<ChatScreen>(hud.transform, "Chat");
		chat.content = Child<tk2dUILayout>(chat.transform, "Content");
		chat.content.gameObject.AddComponent<BoxCollider>();
		chat.msgCardPrefab = Child<ChatMessage>(chat.transform, "ChatCard").gameObject;
		chat.msgCardPrefab.AddComponent<BoxCollider>();
		chat.inOutBoxCardPrefab = Child<InOutBoxMessage>(chat.transform, "MailCard").gameObject;
		chat.inOutBoxCardPrefab.AddComponent<BoxCollider>();
		// The cards are filled in before they are shown, so they hold their texts and sprites.
		ChatMessage chatCard = chat.msgCardPrefab.GetComponent<ChatMessage>();
		chatCard.nameTextMesh = Child<tk2dTextMesh>(chatCard.transform, "NameText");
		chatCard.dateTextMesh = Child<tk2dTextMesh>(chatCard.transform, "DateText");
		chatCard.messageTextMesh = Child<tk2dTextMesh>(chatCard.transform, "MessageText");
		chatCard.onlineMarker = Child<tk2dSprite>(chatCard.transform, "OnlineMarker");
		InOutBoxMessage mailCard = chat.inOutBoxCardPrefab.GetComponent<InOutBoxMessage>();
		mailCard.nameTextMesh = Child<tk2dTextMesh>(mailCard.transform, "NameText");
		mailCard.dateTextMesh = Child<tk2dTextMesh>(mailCard.transform, "DateText");
		mailCard.messageTextMesh = Child<tk2dTextMesh>(mailCard.transform, "MessageText");
		mailCard.messageBg = Child<tk2dSlicedSprite>(mailCard.transform, "MessageBg");
		mailCard.interactArrow = Child<tk2dSprite>(mailCard.transform, "InteractArrow");

		Child<BattleMessenger>(hud.transform, "BattleMessenger");
		Child<PaymentMessenger>(hud.transform, "PaymentMessenger");
		// The collect icons are cloned and sorted by their renderer.
		ResourceCollectTweener tweener = Child<ResourceCollectTweener>(hud.transform, "ResourceCollectTweener");
		tweener.SkullsIcon = Icon(tweener.transform, "SkullsIcon");
		tweener.GoldIcon = Icon(tweener.transform, "GoldIcon");
		tweener.ChickenIcon = Icon(tweener.transform, "ChickenIcon");
		tweener.JewelIcon = Icon(tweener.transform, "JewelIcon");
		tweener.XpIcon = Icon(tweener.transform, "XpIcon");
		Child<Tooltip>(gui, "Tooltip").gameObject.AddComponent<BoxCollider>();
		return loot;
	}

	/// <summary>
	/// The tutorial with its character (and bubble) and the pointing hand, both hidden until used.
	/// </summary>
	private static void BuildTutorial(Transform gui)
	{
		Tutorial tutorial = Child<Tutorial>(gui, "Tutorial");
		tutorial.GruntLeft = Child<TutorialCharacter>(tutorial.transform, "GruntLeft");
		tutorial.GruntLeft.hitBox = Button(tutorial.GruntLeft.transform, "HitBox");
		// The character is shown through methods called while it is still hidden.
		tutorial.GruntLeft.CharSprite = Child<tk2dSprite>(tutorial.GruntLeft.transform, "CharSprite");
		tutorial.GruntLeft.continueMarker = Child<tk2dSprite>(tutorial.GruntLeft.transform, "ContinueMarker");
		tutorial.GruntLeft.bubble = Child<TutorialCharacterBubble>(tutorial.GruntLeft.transform, "Bubble");
		tutorial.GruntLeft.bubble.gameObject.AddComponent<BoxCollider>();
		tutorial.GruntLeft.gameObject.SetActive(false);
		tutorial.Hand = Child<TutorialMouseHand>(tutorial.transform, "Hand");
		tutorial.Hand.gameObject.AddComponent<Follow3dObject>();
		tutorial.Hand.replacementButton = Button(tutorial.Hand.transform, "ReplacementButton");
		tutorial.Hand.gameObject.SetActive(false);
	}

	//----------------------------------------------------------------------------------------
	// Helpers
	//----------------------------------------------------------------------------------------

	/// <summary>
	/// A new object under parent, at the parent's origin.
	/// </summary>
	private static GameObject Child(Transform parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent;
		child.transform.localPosition = Vector3.zero;
		return child;
	}

	private static T Child<T>(Transform parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	/// <summary>
	/// A tk2d button with the collider the code switches on and off.
	/// </summary>
	private static tk2dUIItem Button(Transform parent, string name)
	{
		tk2dUIItem button = Child<tk2dUIItem>(parent, name);
		button.gameObject.AddComponent<BoxCollider>();
		return button;
	}

	/// <summary>
	/// A button of a window that sends its click message to the window.
	/// </summary>
	private static tk2dUIItem MessageButton(Component window, string name, string method)
	{
		tk2dUIItem button = Button(window.transform, name);
		button.sendMessageTarget = window.gameObject;
		button.SendMessageOnClickMethodName = method;
		return button;
	}

	/// <summary>
	/// A sprite child with the tag the code finds it by.
	/// </summary>
	private static tk2dSprite TaggedSprite(Transform parent, string name, string tag)
	{
		tk2dSprite sprite = Child<tk2dSprite>(parent, name);
		sprite.gameObject.tag = tag;
		return sprite;
	}

	/// <summary>
	/// A hidden sprite with its renderer.
	/// </summary>
	private static tk2dSprite Icon(Transform parent, string name)
	{
		tk2dSprite icon = Child<tk2dSprite>(parent, name);
		icon.gameObject.AddComponent<MeshRenderer>();
		icon.gameObject.SetActive(false);
		return icon;
	}

	/// <summary>
	/// A child model with an Animator, as the movers and agents drive it.
	/// </summary>
	private static GameObject AnimatedModel(GameObject owner)
	{
		GameObject model = Child(owner.transform, "Model");
		model.AddComponent<Animator>();
		return model;
	}

	/// <summary>
	/// A prefab kept out of the scene until instantiated.
	/// </summary>
	private static GameObject Prefab(string name)
	{
		GameObject prefab = new GameObject(name);
		EngineHost.MakePrefab(prefab);
		return prefab;
	}

	private static T Prefab<T>(string name) where T : Component
	{
		return Prefab(name).AddComponent<T>();
	}

	/// <summary>
	/// A window prefab: its script, the popper that opens it and its layout.
	/// </summary>
	private static T Window<T>(string name) where T : Component
	{
		T window = Prefab<T>(name);
		window.gameObject.AddComponent<WindowPopper>();
		window.gameObject.AddComponent<tk2dUILayout>();
		return window;
	}

	/// <summary>
	/// A card template inside a window: a hidden layout carrying the card script, which the window
	/// clones and shows.
	/// </summary>
	private static tk2dUILayout Card<T>(Component window, string name) where T : Component
	{
		GameObject card = Child(window.transform, name);
		tk2dUILayout layout = card.AddComponent<tk2dUILayout>();
		card.AddComponent<T>();
		card.SetActive(false);
		return layout;
	}

	/// <summary>
	/// An alliance member card with a sprite per member rank.
	/// </summary>
	private static tk2dUILayout MemberCard(Component window)
	{
		tk2dUILayout layout = Card<AllianceMemberCard>(window, "MemberCard");
		AllianceMemberCard card = layout.GetComponent<AllianceMemberCard>();
		card.RankSprites = new tk2dSprite[5];
		for (int i = 0; i < card.RankSprites.Length; i++)
		{
			card.RankSprites[i] = Child<tk2dSprite>(card.transform, "Rank" + (i + 1));
			card.RankSprites[i].gameObject.SetActive(false);
		}
		return layout;
	}
}
