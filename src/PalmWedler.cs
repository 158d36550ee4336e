/*
 * Sways a sprite around its z axis, ping-ponging the angle between plus and minus half of
 * rotStrength.
 */
using UnityEngine;

public class PalmWedler : MonoBehaviour {

	//Public Properties
	public tk2dSprite CharSprite;

	//Private Properties
	
	Vector3 spriteAngles;
	float offset;
	public float breatheFreq = .1f;
	public float rotStrength = 10f;

	void Awake() 
	{
		spriteAngles = CharSprite.transform.eulerAngles;
		// A random phase keeps several instances from swaying in sync.
		offset = Random.Range(0f, 10f);
	}
	

	void Update () 
	{
		// PingPong gives 0 to 1, shifted to -0.5 to 0.5, so rotStrength 10 swings from -5 to 5
		// degrees.
		float breath = Mathf.PingPong((Time.time + offset) * breatheFreq, 1f) - 0.5f;

		spriteAngles.z = breath * rotStrength;
		CharSprite.transform.eulerAngles = spriteAngles;
	}
}
