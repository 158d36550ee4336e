/*
 * Scene-wide registry of Inspector-assigned prefabs, parent transforms, anchors and UI colors,
 * reached through the static ActiveInstance set in Start. FxHelper uses its FXParent as the
 * container for spawned effects, so this must start before any effect is created; until then
 * ActiveInstance is null.
 */
using UnityEngine;

public class PrefabLibrary : MonoBehaviour 
{
	/// <summary>
	/// Scene containers are set in the Inspector so spawned objects can be grouped under a known
	/// parent by category.
	/// </summary>
	public GameObject LevelRoot;

	public Transform AgentsParent;
	public Transform BuildingsParent;
	public Transform GuiParent;
	/// <summary>
	/// FxHelper parents every effect here, and FxHelper.ClearAll destroys all children of this
	/// transform, so anything else placed here is removed too.
	/// </summary>
	public Transform FXParent;
	public Transform WeaponsParent;

	public Transform CameraLowerLeftAnchor;
	

	//other Prefabs
	public GameObject HealthBarPrefab;
	public GameObject CannonImpactFx1;
	public GameObject ExplosionFx1;
	public GameObject SmokeFx1;
	public GameObject SmokePuffFx1;
	public GameObject VoodooExplosionFX;
	public GameObject projectileMortar1;
	public GameObject projectileArcher1;
	public GameObject projectileSwivel;
	public GameObject mortarSplash;
	public GameObject voodooProjectile;
	public GameObject RangeIndicator;

	public Transform ShipAttackPosition;
	public Transform ShipBuildPosition;

	public GameObject ObstacleDestructPrefab;

	public ScreenMuter screenMuter;


	public GameObject ContextBuilding;
	public GameObject ContextTimer;
	public GameObject InteractionHint;
	public GameObject WorldText;

	// Window prefabs
	[Header("Window Prefabs")]
	public GameObject AllianceWindowPrefab;
	/// <summary>
	/// The Header attributes only group these fields in the Inspector and do not change behavior.
	/// </summary>
	public GameObject InfoWindowPrefab;
	public GameObject ConfirmWindowPrefab;
	public GameObject AllianceDetailWindowPrefab;
	public GameObject AllianceRealDetailWindowPrefab;
	public GameObject InfoWindowShipPrefab;
	public GameObject InfoAgentWindowPrefab;
	public GameObject ForceConfirmWindowPrefab;
	public GameObject AbortConfirmWindowPrefab;
	public GameObject UpgradeWindowPrefab;
	public GameObject UpgradeAgentsWindowPrefab;
	public GameObject UpgradeUnlockWindowPrefab;
	public GameObject AchievementsWindowPrefab;
	public GameObject HireWindowPrefab ;
	public GameObject HireWorkerWindowPrefab;
	public GameObject BuyResourceWindowPrefab;
	public GameObject LeaderboardWindowPrefab;
	public GameObject BattleLogWindowPrefab;
	public GameObject BattleMenuPrefab;
	public GameObject BattleResultWindowPrefab;
	public GameObject OpionsWindowPrefab;
	public GameObject BattleLogDetailsWindowPrefab;
	public GameObject PortalWindowPrefab;
	public GameObject AGBWindowPrefab;
	public GameObject NewsWindowPrefab;
	public GameObject NameChangePrefab;
	
	// various
	[Header("Various")]
	public GameObject IslandOwnerMarker;
	/// <summary>
	/// World map and detail windows are plain prefab references with no logic in this class.
	/// </summary>
	public GameObject IslandInfoWindow;
	public GameObject ObstacleWindow;
	public GameObject PlayerDetailWindowPrefab;
	public GameObject MessageDetailWindowPrefab;

	public GameObject VillagerPrefab;

	public GameObject WorkerPrefab;


 	//RESOURCE SETTINGS
 	public tk2dSprite upgradeSpriteJewels;
 	public tk2dSprite upgradeSpriteResource;

	//COLORS
	[Header("Colors")]
	public Color ColorTextLight;
 	/// <summary>
 	/// Colors are set in the Inspector; code elsewhere reads them through ActiveInstance rather
 	/// than hard-coding values.
 	/// </summary>
 	public Color ColorTextDark;
	public Color ColorTextRed;
	public Color ColorTextGreen;
	public Color ColorTextJewels;
	public Color ColorPerimeterGraphics;
	public Color ColorTextOrange;
	public Color ColorTextChocolate;
	
	/// <summary>
	/// Allies and enemies get separate health bar and zombie colors so sides stay distinguishable.
	/// </summary>
	public Color ColorHealthbarAllies;
	public Color ColorHealthbarEnemies;

	public Color ColorZombieAllies;
	public Color ColorZombieEnemies;

	public Color ColorBgShielded;

	public GameObject UnknownBuildingPrefab;

	// worldmap stuff
	[System.NonSerialized]
	public float[][] ShipSettingLevel = new float[][]  {
				new float[]{0.3f,4,-1.3f,1.3f, 0.37f},
				new float[]{0.3f,4,-1.3f,1.3f, 0.37f},
				new float[]{0.4f,6,-1.7f, 1.7f, 0.49f},
				new float[]{0.4f,6,-1.7f, 1.7f, 0.49f},
				new float[]{0.4f,6,-1.7f, 1.7f, 0.49f},
				new float[]{0.5f,6.9f,-2f, 2f, 0},
				new float[]{0.5f,6.9f,-2f, 2f, 0},
				new float[]{0.5f,6.9f,-2f, 2f, 0},
				new float[]{0.5f,6.9f,-2f, 2f, 0},
				new float[]{0.5f,7.7f,-2.5f, 2.5f, 0.12f},
				new float[]{0.5f,7.7f,-2.5f, 2.5f, 0.12f},
				new float[]{0.5f,7.7f,-2.5f, 2.5f, 0.12f},
				new float[]{0.5f,7.7f,-2.5f, 2.5f, 0.12f},
				new float[]{0.5f,7.7f,-2.5f, 2.5f, 0.12f},
				new float[]{0.5f,7.7f,-2.5f, 2.5f, 0.12f},
				new float[]{0.5f,7.7f,-2.5f, 2.5f, 0.12f},
				new float[]{0.5f,7.7f,-2.5f, 2.5f, 0.12f}
			};
	
  	// New multi instance code	
	private static PrefabLibrary activeInstance = null;
 	/// <summary>
 	/// Static access lets any script reach the library without a scene reference, but only after
 	/// Start has run.
 	/// </summary>
 	public static PrefabLibrary ActiveInstance
 	{
 		get { return activeInstance; }
 	}

	void Start()
	{
 		// A duplicate logs an error yet still takes over, so the last instance to start wins.
 		if (activeInstance != null) {
 			Debug.LogError("There can only be ONE! (PrefabLibrary)");
 		}
 		activeInstance = this;
	}
}
