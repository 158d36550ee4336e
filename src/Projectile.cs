/*
 * Lobs a projectile along an arc to the point where its target stood at launch, then sends
 * MessageDamage to that target and destroys itself. Unlike Bullet, the end point is fixed at
 * launch. The projectile is still discarded without damage if the target object disappears
 * mid-flight. Replay mode is not checked here.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
	bool isLaunched;
	float factor;
	Transform target;

	Vector3 startPosition = Vector3.zero;
	Vector3 endPosition = Vector3.zero;
	Vector3 controlPoint = Vector3.zero;
	
	public float speed = 1.5f;
	float damage = 5;

	public float Speed
	{
		get
		{
			return speed;
		}
		set
		{
			speed = value;
		}
	}
	
	public float Damage
	{
		get
		{
			return damage;
		}
		set
		{
			damage = value;
		}
	}
	
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		if(isLaunched)
		{
			if(target == null)
			{
				Destroy(this.gameObject);
				return;
			}

			transform.position = GeneralHelper.DoBezier(startPosition, controlPoint, endPosition, factor);
			
			factor += Time.deltaTime * speed;
			
			factor = Mathf.Clamp01(factor);
			
			if(factor >= 1f)
			{
				target.gameObject.SendMessage("MessageDamage", damage, SendMessageOptions.DontRequireReceiver);
				
				Destroy(this.gameObject);
			}
		}
	}

	public void Launch (Vector3 start, Transform trg)
	{
		if(trg == null)
		{
			Destroy(this.gameObject);
			return;
		}

		this.startPosition = start;
		this.target = trg;
		
		this.endPosition = target.position;
		
		// The midpoint of the start and the target, raised to the arc height defined on Mortar.
		controlPoint = (target.position + start) / 2.0f;
		controlPoint.y = Mortar.DefaultControlPointHeight;
		
		factor = 0;
		
		isLaunched = true;
	}
}
