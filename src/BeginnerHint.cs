/*
 * Shows a localized hint on enable, but only while the player's level is below levelThreshold and,
 * when onlyInBuildmode is set, only in build mode.
 */
using UnityEngine;

public class BeginnerHint : MonoBehaviour
{
	tk2dTextMesh tex;

	public int LocalizationDbId = 1;
	public int levelThreshold = 4;
	public bool onlyInBuildmode = true;
	
	// Use this for initialization
	void Awake()
	{
		gameObject.tag = "BeginnerHint";
		tex = gameObject.GetComponent<tk2dTextMesh>();
	
	}
	
	void OnEnable()
	{
		var visible = true;
		if (onlyInBuildmode && GameState.ActiveMode != GameState.BUILDMODE) visible = false;
		
		if (tex != null) tex.text = LocalizationDB.GetStringForID(LocalizationDbId);
		// With the default threshold of 4, level 3 shows the hint and level 4 hides it.
		if (tex != null) tex.gameObject.SetActive(GameState.PlayerState.Level < levelThreshold && visible);
		
	}
}
