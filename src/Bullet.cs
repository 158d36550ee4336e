/*
 * Flies a bullet in a straight line from a launch point to a target transform, following the
 * target's current position each frame. On arrival it sends MessageDamage to the target (outside
 * replay mode) and destroys itself. SetUp stores the damage and Launch starts the flight; before
 * Launch, Update does nothing.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
	float factor;
	Vector3 startPosition = Vector3.zero;
	bool isLaunched;

	Transform target;
	float damageAmount = 0;
	
	public float Speed = 5.5f;
	
	public void SetUp(float damageAmount)
	{
		this.damageAmount= damageAmount;
	}

	// Update is called once per frame
	void Update () 
	{
		if(!isLaunched)
			return;
		
		if(target == null)
		{
			Destroy(this.gameObject);
			return;
		}
		
		transform.position = Vector3.Lerp(startPosition, target.position, factor);
		
		// Flight time does not depend on distance: at Speed 5.5 the bullet arrives in about 1/5.5
		// ≈ 0.18 s.
		factor += Time.deltaTime * Speed;
		
		factor = Mathf.Clamp01(factor);
		
		if(factor >= 1f)
		{
			// no damage sent in replay mode
			if( GameState.ActiveMode != GameState.REPLAYMODE)
				target.gameObject.SendMessage("MessageDamage", damageAmount, SendMessageOptions.DontRequireReceiver);
			
			Destroy(this.gameObject);
		}
	}

	public void Launch (Vector3 start, Transform target)
	{
		if (target == null)
		{
			Destroy(this.gameObject);
			return;
		}
		
		this.startPosition = start;
		this.target = target;
		
		factor = 0;
		
		isLaunched = true;
	}
}
