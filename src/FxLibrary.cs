/*
 * Holds effect prefabs assigned in the Inspector and exposes the scene's single instance through
 * the static ActiveInstance, which FxHelper reads to pick prefabs. It is null until Start runs.
 */
using UnityEngine;

public class FxLibrary : MonoBehaviour 
{
	public GameObject FxBuildingDestroySmall;
	public GameObject FxBuildingDestroyMedium;
	public GameObject FxBuildingDestroyBig;
	public GameObject RoasterFlame;
	public GameObject RoasterFlameWorldmap;
	public GameObject BuildingHit;
	public GameObject AgentHit;
	public GameObject VoodooProjectile;
	public GameObject VoodooExplosionFx;
	public GameObject healerProjectile;
	public GameObject healerExplosionFx;
	public GameObject BuildingPlaceFx2;
	public GameObject BuildingPlaceFx4;
	public GameObject BuildingPlaceFx6;
	public GameObject CannonBallFakeFX;
	public GameObject CannonBallFakeObstaclesFX;
	public GameObject CollectGoldFX;
	public GameObject CollectChickenFX;
	public GameObject CollectJewelsFX;
	public GameObject FxPistolShot;


	private static FxLibrary activeInstance = null;
	public static FxLibrary ActiveInstance {
		get { return activeInstance; } 
	}

	void Start() {
		// A second instance logs an error but still replaces the first.
		if (activeInstance != null) {
			Debug.LogError("There can only be ONE! (FxLibrary)");
		}
		activeInstance = this;
	}
}
