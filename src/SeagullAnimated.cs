/*
 * Circles like Seagull and fakes wing flaps by ping-ponging the Container's z scale around zero.
 */
using UnityEngine;

public class SeagullAnimated : MonoBehaviour {
	public GameObject Container;

	private Vector3 rotator;
	private float flapStartTime;
	private Vector3 flapTransfom;
	public float circleSpeed = 1f;
	private float flapDuration = 0.15f;
	private float flapAltitude = 10f;

	void Awake()
	{
		// Flap range is twice the initial z scale, so the wing swings between minus and plus that
		// scale.
		flapAltitude = Container.transform.localScale.z * 2f;
		// Z is overwritten every Update, so only x and y keep their initial values.
		flapTransfom = new Vector3(Container.transform.localScale.x, Container.transform.localScale.y, Container.transform.localScale.y);
	}

	void OnEnable()
	{ 
		// Randomized on each enable so birds flap at different speeds and phases.
		flapDuration = Random.Range(0.1f, 0.5f);
		flapStartTime = Random.Range(0.1f, 2.5f);
	}

	void Update () 
	{
		gameObject.transform.Rotate(Vector3.back, circleSpeed * Time.deltaTime);
		flapTransfom.z = Mathf.PingPong((Time.time - flapStartTime) / flapDuration, flapAltitude) - (flapAltitude*0.5f);
		Container.transform.localScale = flapTransfom;
	}
}
