/*
 * Drives an archer's Animator: SetDirection writes LookX/LookZ at once, while PlayShootAnimation
 * and StopAttack only set a flag that Update copies into the "fight" bool every frame.
 */
using UnityEngine;

public class Archer : MonoBehaviour {

	private Animator animator;
	private bool isShooting;
	
	public void SetDirection(Vector3 direction) {
		animator.SetFloat("LookX", direction.x);
		animator.SetFloat("LookZ", direction.z);
	}
	
	public void PlayShootAnimation(bool value) {

		isShooting = value;
	}
	
	void Start() {
		
		animator = GetComponent<Animator>();

		SpriteRenderer randomizeColor = GetComponent<SpriteRenderer>();
		randomizeColor.enabled = true;
	}
	
	void Update() {
		// Set the animation to resemble the AIs velocity vector
		animator.SetBool("fight", isShooting);
	}
	
	public void StopAttack() {
		isShooting = false;
		
		
	}
	
}
