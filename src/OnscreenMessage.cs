/*
 * A single onscreen text line that can fade. setMessage resets it to invisible and sets its text,
 * color and kill time, with an optional smaller scale. The alpha property is what the tweens
 * animate.
 */
using UnityEngine;
using Holoville.HOTween;
public class OnscreenMessage : MonoBehaviour {

    public tk2dTextMesh texMesh;
    public float KillTime;

    private Vector3 cachePos;
    private float fadeVelocity = 0.01f;
	private string text = "We have a new Message! With a long text to show two lines!"; 

    void OnEnable()
    {
    }

	public void setMessage(string message, float killTime, Color col, bool isDebugMsg = false)
	{
		alpha = 0;
		text = message;
		KillTime = killTime;
		texMesh.color = col;
		texMesh.text = message;
		if(isDebugMsg) {
			texMesh.scale = new Vector3(0.6f,0.6f,0.6f);
		}
	}

    public float alpha
    {
        get { return texMesh.color.a; }
        set
        {
            // Each decreasing step moves the object up by fadeVelocity in world units, so a
            // fade-out drifts upward while a fade-in stays in place.
            if (value < texMesh.color.a)
            {
                cachePos = gameObject.transform.position;
                cachePos.y += fadeVelocity;
                gameObject.transform.position = cachePos;
            }
            texMesh.color = new Color(texMesh.color.r, texMesh.color.g, texMesh.color.b, value);
        }
    }

	/// <summary>
	/// Height used for stacking in OnscreenMessages: the estimated bounds height of the current
	/// text divided by 1.9.
	/// </summary>
	public float getHeight() {
		return texMesh.GetEstimatedMeshBoundsForString(text).size.y/1.9f;
	}
}
