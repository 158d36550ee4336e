/*
 * Puts the particle renderer on a sorting layer once at start; flags are checked in order ground,
 * building, UI, the first true one wins, and none set means Particles.
 */
using UnityEngine;

public class ParticleSorting : MonoBehaviour {
	public bool sortOnGround;
	public bool sortBuilding;
	public bool sortUI;
	
	void Start () 
	{		
		if(sortOnGround)
			particleSystem.renderer.sortingLayerName = "particle_ground";
		else if(sortBuilding)
			particleSystem.renderer.sortingLayerName = "particle_building";
		else if(sortUI)
			particleSystem.renderer.sortingLayerName = "UI";
		else
			particleSystem.renderer.sortingLayerName = "Particles";
			
	}
}
