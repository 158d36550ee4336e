/*
 * Animates a surf sprite. Its color ping-pongs between colorStart and colorEnd while it slides
 * sideways (MiniWaves), pulses in scale (Moving) or stays put.
 */
using UnityEngine;




public class Surf : MonoBehaviour
{
public	Color colorStart = Color.red;
public	Color colorEnd = Color.green;

	public tk2dSprite surfSprite; 
public	bool MiniWaves;
public	bool Moving = true;
	
	float WaveSpeed = 1.0f;
	float offset;
public	float duration = 5.0f;
public	float travelDistance = 10.0f;


	Vector3 baseScale;
	Vector3 currentScale;
	Vector3 startPosition;
	Vector3 currentPosition;

	void Awake(){
		currentScale = new Vector3(1,1,1);
		baseScale = surfSprite.scale;
		// WaveSpeed between 0.5 and 1.5 and a random phase on each enable keep neighbouring surf
		// sprites out of step.
		WaveSpeed = 0.5f + Random.value;
		
		startPosition = surfSprite.transform.position;
		currentPosition = startPosition;
	}

	void OnEnable(){
		offset = Random.value * duration;
	}


	void Update ()
	{
		
		// ping runs 0 to 1 and back over 2 × duration / WaveSpeed seconds.
		float ping = Mathf.PingPong( Time.time*WaveSpeed + offset, duration) / duration;

		surfSprite.color = Color.Lerp( colorStart,colorEnd,  ping);
		if(MiniWaves){


			
			// Slides from startPosition up to 2 × duration × travelDistance (100 units with the
			// defaults), then snaps back.
			float ping2 = Mathf.Repeat(Time.time*WaveSpeed +offset, duration*2)*travelDistance;
			
			currentPosition.x = startPosition.x+ping2;
			surfSprite.transform.position = currentPosition;
			
		} else if (Moving){

			
			// Scale shrinks from 1.5 to 0.5 of the base each cycle, then jumps back; halfway
			// through a cycle it is 1.0.
			float ping2 = 1.5f-Mathf.Repeat((Time.time*WaveSpeed+offset)/duration/2.0f, 1.0f);

			currentScale.x = baseScale.x * ping2;
			currentScale.y = baseScale.y * ping2;
			surfSprite.scale = currentScale;
		} else {



		}

	}
}
