using UnityEngine;

public class RangeDamage : MonoBehaviour
{
	
	public float RadiusMultiplier = 30; //Everwhichmuchtimesbigger
	public float Duration = 3; //Animlength

	bool isShipCannon = false;

	float currentDuration;
	float damageAmount = 50;
	bool isDefensive = true;
	
	Vector3 originalScale, targetScale, currentScale;

	public void SetUp(float damageAmount)
	{
		this.damageAmount = damageAmount;
	}

	// Use this for initialization
	void Start()	//Get the starting size and target size
	{
		// targetScale is 30x the starting scale by default.
		this.originalScale = transform.localScale;
		this.currentScale = this.originalScale;
		this.targetScale = RadiusMultiplier * this.originalScale;
	}
	
	// Update is called once per frame
	void Update()
	{
		// The object is destroyed once 20% of Duration has passed; with Duration 3 that is 0.6 s.
		float factor = currentDuration/Duration;
		if(factor >= 0.2)
		{
			Destroy(this.gameObject);
		}
		else
		{
			// Lerping from the current value with a growing t gives an eased growth that never
			// reaches targetScale before destruction.
			this.currentScale = Vector3.Lerp(this.currentScale, targetScale, this.currentDuration/Duration);
			this.currentDuration += Time.deltaTime;
			transform.localScale = this.currentScale;
		}
	}
	
	/// <summary>
	/// Every collider the expanding trigger touches is damaged; agents on the defensive side are
	/// skipped because isDefensive is always true here.
	/// </summary>
	void OnTriggerEnter(Collider hitTarget)
	{
		// no damage sent in replay mode
		if( GameState.ActiveMode == GameState.REPLAYMODE)
						return;

		if(hitTarget.gameObject.tag == "Agent")
		{
			GroundAgent hitAgent = hitTarget.gameObject.GetComponent<GroundAgent>();
			if(hitAgent != null)
			{
				// damage is not applied to agents of the same kind, usually (ship cannons are exceptions)
				if(hitAgent.AgentState.IsDefensive != this.isDefensive || this.isShipCannon)
				{
					hitTarget.gameObject.SendMessage("MessageDamage", damageAmount, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		else
		{
			// Anything not tagged Agent is damaged unconditionally.
			hitTarget.gameObject.SendMessage("MessageDamage", damageAmount, SendMessageOptions.DontRequireReceiver);
		}
	}
}
