/*
 * Animates a collected resource: spawns a copy of the matching currency icon near the collection
 * point, tweens it toward the screen's top-left corner for a few loops, then destroys it. The
 * currency constants here are also the ids FxHelper switches on. ActiveInstance is set in Start.
 */
using UnityEngine;
using Holoville.HOTween;

public class ResourceCollectTweener : MonoBehaviour {

	/// <summary>
	/// Currency ids shared with FxHelper.CreateCollectFx.
	/// </summary>
	public const int JEWELS = 1;
	public const int CHICKEN = 2;
	public const int GOLD = 3;
	public const int XP = 4;
	public const int SKULLS = 5;

	public tk2dSprite SkullsIcon;
	public tk2dSprite GoldIcon;
	public tk2dSprite ChickenIcon;
	public tk2dSprite JewelIcon;
	public tk2dSprite XpIcon;
	public tk2dCameraAnchor anchor;

	private Vector3 endPos;
	private Vector3 endPosGold;
	private Vector3 endPosChicken;
	private Vector3 endPosJewels;
	private Vector3 endPosXp;
	private Vector3 positioner = new Vector3();
	
	void Start()
	{
		activeInstance = this;

		endPosXp =  new Vector3(-178.6f, 45.41f, 0);
		endPosGold =  new Vector3(-178.82f, 44.99f, 0);
		endPosChicken =  new Vector3(-178.82f, 44.87f, 0);
		endPosJewels =  new Vector3(-178.82f, 44.74f, 0);
	}
	
	// New multi instance code	
	private static ResourceCollectTweener activeInstance = null;
	public static ResourceCollectTweener ActiveInstance
	{
		get { return activeInstance; }
	}

	public void CollectResource(int currencyId, int amount, Vector3 origin)
	{
		// Zero or negative amounts spawn nothing.
		if (amount < 1)
		{
			return;
		}

		tk2dSprite icon = null;

	 
		switch(currencyId)
		{
			case JEWELS:
				icon = (tk2dSprite)GameObject.Instantiate(this.JewelIcon);
				endPos = endPosJewels;
				break;
			case CHICKEN:
				icon = (tk2dSprite)GameObject.Instantiate(this.ChickenIcon);
				endPos = endPosChicken;
				// Chicken also plays the roaster flame effect at the origin.
				FxHelper.CollectChickenFx(origin);
				break;
			case GOLD:
				icon = (tk2dSprite)GameObject.Instantiate(this.GoldIcon);	
				endPos = endPosGold;		
				break;	
			case XP:
				icon = (tk2dSprite)GameObject.Instantiate(this.XpIcon);
				endPos =  endPosXp;
				break;
			// Ids without a case, such as SKULLS, fall back to the jewel icon.
			default:
				icon = (tk2dSprite)GameObject.Instantiate(this.JewelIcon);
				endPos = endPosGold;
				break;
		}

		// Starts one unit above the origin.
		icon.transform.localPosition = getPositioner(origin, 0, 1, 0);

		icon.renderer.sortingLayerName = "Particles";

		icon.transform.forward = Camera.main.transform.forward; // IMPORTANT!! Reset rotation, because when we remove 1st person mode it might be messed up
		// Icons are drawn larger in explore mode, 7 instead of 3.
		if (GameState.ActiveMode == GameState.EXPLOREMODE)
		{
			icon.scale = new Vector3 (7, 7, 7);
		}
		else
		{
			icon.scale = new Vector3 (3, 3, 3);
		}

		icon.gameObject.SetActive(true);

		// The target is the viewport's top-left corner 35 units in front of the camera, computed
		// at call time so camera movement is respected.
		endPos = Camera.main.ViewportToWorldPoint(new Vector3(0f, 1f, 35f));					

		// The integer Random.Range excludes its max, so 3 to 6 loops, capped by amount: amount 2
		// gives 2 loops.
		int loops = Mathf.Min(amount, Random.Range(3, 7));
		float duration = 0.3f;

		HOTween.To(icon.transform, duration,
					new TweenParms().Prop("localPosition", endPos, false)
				 					.Ease(EaseType.EaseInSine)
				 					.Loops(loops));
 

		// Lifetime equals total tween time, e.g. 4 loops last 1.2 s.
		GameObject.Destroy(icon.gameObject, duration * loops);
	}
	
	private Vector3 getPositioner (Vector3 template, float xOffset = 0, float yOffset = 0, float zOffset = 0)
	{
		// Reuses one field to avoid allocation; Vector3 is a struct, so callers get a copy.
		positioner.x = template.x + xOffset;
		positioner.y = template.y + yOffset;
		positioner.z = template.z + zOffset;

		return positioner;
	}

}
