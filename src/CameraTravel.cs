/*
 * Flies the camera along an eased Bezier curve to travelPosition and back, with DistanceCamera
 * disabled for the whole trip. StartTravel records the current position and sets up the outbound
 * leg; Update advances factor by deltaTime*speed, and when it reaches 1 either sets up the return
 * leg or, on the return leg, stops and re-enables DistanceCamera.
 */
using UnityEngine;

public class CameraTravel : MonoBehaviour {

	public float speed = 1f;
	
	public Vector3 travelPosition;
	public Vector3 controlPoint;
	
	private Vector3 currentControlPoint;

	private Vector3 originalPosition = Vector3.zero;
	private Vector3 nextposition = Vector3.zero;
	private Vector3 previousPosition = Vector3.zero;
	
	private float factor;
	
	private bool isTraveling;
	private bool isGoingBack;

	void Start () {
		
	}

	void Update () {
		
		if (isTraveling){
			if(isGoingBack) {
				// The return leg passes the endpoints in reverse order with 1 - factor, walking
				// the curve from the opposite end.
				transform.position = GeneralHelper.DoBezierWithEasing(this.nextposition, this.currentControlPoint, previousPosition, 1f - factor);
			}
			else{
				transform.position = GeneralHelper.DoBezierWithEasing(this.previousPosition, this.currentControlPoint, nextposition, factor);
			}	

			factor += Time.deltaTime * speed;
			factor = Mathf.Clamp(factor, 0f, 1f);

			// The exact comparison works because Clamp pins factor to exactly 1.
			if(factor == 1f){
					
				if(isGoingBack){
					this.isTraveling = false;
					
					transform.GetComponent<DistanceCamera>().enabled = true;
				}
				
				else{
					this.isGoingBack = true;
					
					this.nextposition = this.originalPosition;
					this.previousPosition = MirrorPosition(this.travelPosition);
					
					// The return control point is controlPoint minus travelPosition with the
					// original height kept; e.g. travelPosition (10,5,0) and controlPoint (5,8,5)
					// give (-5,8,5).
					this.currentControlPoint = -this.travelPosition + this.controlPoint;
					this.currentControlPoint.y = this.controlPoint.y;
					
					transform.position = previousPosition;
					this.factor = 0f;
				}
			}
		}
	}
	
	/// <summary>
	/// Calling this mid-trip restarts from wherever the camera is now, overwriting
	/// originalPosition.
	/// </summary>
	public void StartTravel(){
		this.factor = 0;
		this.isGoingBack = false;
		this.isTraveling = true;
		
		this.originalPosition = transform.position;
		this.previousPosition = originalPosition;
		this.nextposition = this.travelPosition;
		this.currentControlPoint = this.controlPoint;
		
		transform.GetComponent<DistanceCamera>().enabled = false;
	}
	
	private Vector3 MirrorPosition(Vector3 position){
		
		Vector3 newPos = position;
		newPos.x *= -1;
		newPos.z *= -1;
		return newPos;
	}
}
