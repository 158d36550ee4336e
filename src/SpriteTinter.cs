/*
 * Holds a sprite reference in tintSprite; Awake is empty, so nothing is tinted here.
 */
using UnityEngine;

public class SpriteTinter : MonoBehaviour {
	
	public tk2dBaseSprite tintSprite;
	
	void Awake () {
		
		
	}
	
	
}
