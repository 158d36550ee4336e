using UnityEngine;

public class ParticleUISorting : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
		particleSystem.renderer.sortingLayerName = "UI";
	}

}
