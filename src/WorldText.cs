/*
 * Floating text effect. Create and CreateAtOrigin instantiate the prefab, place a temporary anchor
 * object at the target position and call SetUp, which picks a color and binds Follow3dObject to
 * that anchor. Each frame Update raises the text, spins and arcs damage text, fades it out after
 * killTime and destroys it. The anchor is a fixed copy of the position, so the text stays where it
 * was spawned.
 */
using UnityEngine;

[RequireComponent(typeof(Follow3dObject))]
public class WorldText : MonoBehaviour
{
	public tk2dTextMesh texMesh;
	public float floatTime = 2;
	public float floatSpeed = 0.5f;
	public float fadeSpeed = 1;
	
	private Color tweenCol;
	private Vector3 textPos;
	
	public Color colorGold;
	public Color colorChicken;
	public Color colorJewels;
	public Color colorAlert;
	public Color colorGreen;
	public Color colorHpEnemy;
	public Color colorHpAlly;
	public Color colorHpHeal;
	private float rotateSpeed;
	private float killTime;
	private float gravity;
	private float fadeStartTime;

	private bool floating;
	
	/// <summary>
	/// currency codes 1 to 8 each select one configured color; any other value gives white.
	/// </summary>
	private void SetUp(GameObject parentObj, string text, int currency, int damageType=0)
	{
		switch (currency)
		{
			case 1:
				tweenCol = colorJewels;
				break;
			case 2:
				tweenCol = colorChicken;
				break;
			case 3:
				tweenCol = colorGold;
				break;
			case 4:
				tweenCol = colorAlert;
				break;
			case 5:
				tweenCol = colorGreen;
				break;
			case 6:
				tweenCol = colorHpEnemy;
				break;
			case 7:
				tweenCol = colorHpAlly;
				break;
			case 8:
				tweenCol = colorHpHeal;
				break;
			default:
				tweenCol = Color.white;
				break;
		}

		// In explore mode the text is drawn at two thirds of the prefab's scale.
		if (GameState.ActiveMode == GameState.EXPLOREMODE) GetComponent<Follow3dObject>().scaleFactor /= 1.5f;

	
		// Damage text is tripled in size, rises 4 to 7 times faster and spins at an integer rate
		// from -30 to 29 degrees per second. Example: 0.5 times 5 gives speed 2.5 and gravity
		// 0.0625.
		if(damageType > 0)
		{
			GetComponent<Follow3dObject>().scaleFactor *=3;
			floatSpeed *= Random.Range(4f,7f);
			rotateSpeed = Random.Range(-30,30);
			gravity = floatSpeed*0.025f;
		}

		GetComponent<Follow3dObject> ().Target = parentObj;
		texMesh.text = text;
		textPos = texMesh.transform.localPosition;
		// Fading starts at killTime, floatTime seconds after setup.
		killTime = Time.time+floatTime;
		texMesh.color = tweenCol;
		floating=true;
		texMesh.gameObject.SetActive(true);
	}

	void Update()
	{

		if(floating)
		{
			textPos.y += floatSpeed * Time.deltaTime;
			
			// rotateSpeed is only set for damage text, so only that text drifts sideways, spins
			// and slows by gravity once per frame, rising and then falling.
			if(rotateSpeed != 0)
			{
				textPos.x += rotateSpeed*Time.deltaTime*0.01f;
				floatSpeed -= gravity;
				texMesh.transform.Rotate( Vector3.back , rotateSpeed*Time.deltaTime );
			}
			
			if(Time.time > fadeStartTime)
			{
				// Lerp clamps t to 0..1, so alpha stays 1 until killTime and then drops by
				// fadeSpeed per second; with the defaults (2 and 1) the text is visible for 2 s
				// and gone by about 3 s.
				tweenCol.a = Mathf.Lerp(1,0, (Time.time-killTime)*fadeSpeed );
				
				if(tweenCol.a < 0.01)
				{
					Destroy(gameObject);
					// Destroy takes effect only at the end of the frame, so the flag stops any
					// further movement before then.
					floating=false;
					return;
				} 

				texMesh.color = tweenCol;
			}
			texMesh.transform.localPosition = textPos;
		}
	}
		
	public static void CreateAtOrigin(Vector3 origin, string text, int currency = 0)
	{
		GameObject tempObj = new GameObject();
		
		GameObject fxObject = (GameObject)Instantiate(PrefabLibrary.ActiveInstance.WorldText );
		fxObject.transform.parent = PrefabLibrary.ActiveInstance.FXParent;
		tempObj.transform.position = origin;

		WorldText p = fxObject.GetComponent<WorldText>();
		p.SetUp(tempObj, text, currency);
		// The anchor lasts 4 s; it only marks the spawn position.
		Destroy(tempObj,4);
	}
	
	public static void Create(GameObject parentObj, string text, int currency = 0, int damageType = 0)
	{
		GameObject fxObject = (GameObject)Instantiate(PrefabLibrary.ActiveInstance.WorldText );
		// The text goes under the target's parent, not the target itself, so it does not move with
		// the target.
		fxObject.transform.parent = parentObj.transform.parent;

		WorldText p = fxObject.GetComponent<WorldText>();

		GameObject tempObj = new GameObject("tempTextPos");
		tempObj.transform.position = parentObj.transform.position;
		tempObj.transform.parent = parentObj.transform.parent;
		// This anchor copies the target's position once and is destroyed after 2.5 s.
		Destroy(tempObj,2.5f);
		p.SetUp(tempObj, text, currency, damageType);
	}
}
