/*
 * Spawns short-lived visual effects by instantiating prefabs held on the FxLibrary singleton,
 * offsetting them from a world position and parenting them under PrefabLibrary's FX container.
 * Most public methods pick a prefab from their inputs (currency id, damage sign, building size,
 * game mode) and hand it to the private Create, which also schedules its destruction. Some also
 * shake the camera through SendMessage or play a sound through SoundHelper. FxLibrary and
 * PrefabLibrary must both have run Start first, since their ActiveInstance is null until then.
 */
using UnityEngine;
using System;
#pragma warning disable 618

public class FxHelper : MonoBehaviour 
{
	public static void CreateCollectFx(Vector3 origin, int currencyID) 
	{
		GameObject FxObject = null;
		// Only the JEWELS, CHICKEN and GOLD ids of ResourceCollectTweener select a prefab here;
		// other ids such as XP or SKULLS match no case.
		switch (currencyID)
		{
			case (int)ResourceCollectTweener.JEWELS:
				FxObject = FxLibrary.ActiveInstance.CollectJewelsFX;
				break;
			case (int)ResourceCollectTweener.CHICKEN:
				FxObject = FxLibrary.ActiveInstance.CollectChickenFX;
				break;
			case (int)ResourceCollectTweener.GOLD:
				FxObject = FxLibrary.ActiveInstance.CollectGoldFX;
				break;
		}
		Create (FxObject, 2, origin, 0, 0, 0);
	}


	public static void CreateVoodooExplosion(Vector3 origin) 
	{
		GameObject FxObject = FxLibrary.ActiveInstance.VoodooExplosionFx;
		Create (FxObject, 1.1f, origin, 0, 0, 0);
		SoundHelper.playProjectileImpactSound(origin, 0);
	}


	public static void CreateDamageFx(float damage, GameObject gameObject, bool isBuilding, bool isDefensive) 
	{
		// show damage counter 
		int dmgCounterColor;
		string add; 
		// Negative damage is shown as healing with a plus sign and color index 8, e.g. -25 becomes
		// "+25"; other values keep their number and use 6.
		if (damage < 0) 
		{
			dmgCounterColor = 8;
			add = "+" + (-damage);
		}
		else 
		{
			dmgCounterColor = 6;
			add = "" + damage;
		}
		GameObject prefab;
		if (isBuilding) 
		{
			prefab = FxLibrary.ActiveInstance.BuildingHit;
		}
		else 
		{
			// Attacking agents taking real damage switch to color 7; healing keeps 8 because
			// damage > 0 fails.
			if (!isDefensive && damage > 0) 
			{
				dmgCounterColor = 7;
			}
			prefab = FxLibrary.ActiveInstance.AgentHit;
		}

		// Uses the target's localPosition, lifted 0.4 units, and the hit effect lives one second.
		Create (prefab, 1, gameObject.transform.localPosition, 0, 0.4f, 0);
		
		WorldText.Create(gameObject, add, dmgCounterColor, 1);
	}


	public static void BuildingDestructionFx(Vector3 origin, int size) 
	{
		GameObject prefab;
		// Footprint size picks the variant: below 3 is small, above 4 is big, so 3 and 4 are
		// medium.
		if (size < 3)
		{
			prefab = FxLibrary.ActiveInstance.FxBuildingDestroySmall;
		}
		else if (size > 4)
		{
			prefab = FxLibrary.ActiveInstance.FxBuildingDestroyBig;
		}
		else 
		{
			prefab = FxLibrary.ActiveInstance.FxBuildingDestroyMedium;
		}
		Create (prefab, 2.5f, origin, 0, 2, 0);
		// Camera.main needs a component with a ShakeMedium method to receive this message.
		Camera.main.SendMessage("ShakeMedium");
		SoundHelper.play3DSound(string.Empty, origin, "building_collapse", null, false, 1f);
	}


	public static void BuildingPlaceFx(Vector3 origin, int size) 
	{
		GameObject prefab;
		// Same size bands as destruction: 1-2 use Fx2, 3-4 use Fx4, 5 and up use Fx6.
		if (size < 3)
		{
			prefab = FxLibrary.ActiveInstance.BuildingPlaceFx2;
		}
		else if (size > 4)
		{
			prefab = FxLibrary.ActiveInstance.BuildingPlaceFx6;
		}
		else 
		{
			prefab = FxLibrary.ActiveInstance.BuildingPlaceFx4;
		}
		Create (prefab, 2, origin, 0, 0.6f, 0);
		Camera.main.SendMessage("ShakeSmall");
	}

	public static void PlayPistolShotFx(Vector3 origin) 
	{
		GameObject FxObject = FxLibrary.ActiveInstance.FxPistolShot;
		// Random jitter of up to 0.3 on x and z and 0.3 to 0.6 above origin keeps repeated shots
		// from stacking on one spot.
		Create (FxObject, 1, origin, UnityEngine.Random.Range(-0.3f, 0.3f), UnityEngine.Random.Range(0.3f, 0.6f), UnityEngine.Random.Range(-0.3f,0.3f));
	}


	public static void PlayDeathFx(Vector3 origin, int agentType)
	{
		// Only agent type 5 has a death effect; any other type does nothing.
		switch (agentType)
		{
			case 5:
				PlayZombieChickenFx(origin);
				break;	
		}
	}
	public static void PlayZombieChickenFx(Vector3 origin)
	{
		GameObject prefab = FxLibrary.ActiveInstance.FxBuildingDestroySmall;
		Create (prefab, 2, origin, 0, 1, 0);
	}

	public static void CollectChickenFx (Vector3 origin)
	{
		GameObject prefab;
		float yOffset = 1.7f;

		// The world map uses its own flame prefab and raises it to 2.5 instead of 1.7.
		if(GameState.ActiveMode == GameState.EXPLOREMODE)
		{
			prefab = FxLibrary.ActiveInstance.RoasterFlameWorldmap;
			yOffset = 2.5f;
		}
		else
		{
			prefab = FxLibrary.ActiveInstance.RoasterFlame;
		}
		
		Create(prefab, 1, origin, 0, yOffset, 0);
	}

	public static void ClearAll()
	{
		// Destroy is deferred to the end of the frame, so destroying children while iterating the
		// parent's transform is fine.
		foreach (Transform g in PrefabLibrary.ActiveInstance.FXParent) 
		{
			GameObject.Destroy(g.gameObject);
		}
	}

	private static void Create(GameObject prefab, float destructionDelay, Vector3 origin, float xOffset, float yOffset, float zOffset) 
	{
		GameObject fxObject = (GameObject)GameObject.Instantiate(prefab);
		fxObject.transform.position = new Vector3(origin.x + xOffset, origin.y + yOffset, origin.z + zOffset);
		fxObject.transform.parent = PrefabLibrary.ActiveInstance.FXParent;
		// A delay of zero or less schedules no removal, leaving the effect until ClearAll destroys
		// it.
		if (destructionDelay > 0) 
		{
			GameObject.Destroy(fxObject, destructionDelay);
		}
	}
}
