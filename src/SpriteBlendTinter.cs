/*
 * On wake, tints the sprite a random blend of col1 and col2 and, if flipHrz is set, mirrors it
 * horizontally half the time.
 */
using UnityEngine;

public class SpriteBlendTinter : MonoBehaviour
{

	public Color col1 = Color.white;
	public Color col2 = Color.white;

	public bool flipHrz = true;
	void Awake ()
	{
		tk2dSprite tkSpirte = gameObject.GetComponent<tk2dSprite>();
		
		if(tkSpirte != null)
		{
			tkSpirte.color = Color.Lerp(col1, col2, Random.Range(0.0f, 1.0f));


			if(flipHrz && Random.Range(0.0f, 1.0f) > 0.5f)
			{	
				Vector3 newScale =tkSpirte.scale;
				newScale.x = -newScale.x;
				tkSpirte.scale = newScale;
				
			}
		}
	}
}
