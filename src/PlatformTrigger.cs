/*
 * Makes the parent's box collider one-way. The parent turns solid only when a probe point near the
 * player's feet is inside this trigger and the player isn't moving up. It turns off again when the
 * player leaves the trigger.
 */
using UnityEngine;

public class PlatformTrigger : MonoBehaviour
{
	private BoxCollider myCollider;
	private BoxCollider parentCollider;
	private CharacterController playerCc;
	
	private Vector3 playerPos;
	private float playerStepOffset;
	
	private bool isMovingPlatform;
	
	void Start ()
	{
		myCollider = GetComponent<BoxCollider>();
		parentCollider = transform.parent.GetComponent<BoxCollider>();
		
		playerCc = LevelFSM.player.GetComponent<CharacterController>();
		playerPos = Vector3.zero;
		
		// Half the step offset lifts the probe point just above the bottom of the player's bounds.
		playerStepOffset = playerCc.stepOffset * 0.5f;
		
		isMovingPlatform = transform.parent.GetComponent<MovingPlatform>() != null;
	}

	void Update ()
	{

	}

	void EnableParentCollision(Collider other)
	{
		if (other.tag == "Player") {
			if (!parentCollider.enabled) {
				// The probe point is the horizontal centre of the player's bounds at foot level.
				playerPos.x = (other.bounds.min.x + other.bounds.max.x) * 0.5f;
				playerPos.y = other.bounds.min.y + playerStepOffset;
				playerPos.z = other.bounds.center.z;
				
				if (myCollider.bounds.Contains(playerPos)) {
					if (playerCc.velocity.y <= 0.0f) {
						parentCollider.enabled = true;					
					}
				}
			}
		}
	}
	
	void DisableParentCollision(Collider other)
	{
		if (other.tag == "Player") {
			// On a moving platform, the parent stays solid while the player's bounds still overlap
			// the trigger.
			if (!isMovingPlatform || !myCollider.bounds.Intersects(playerCc.bounds))	
				parentCollider.enabled = false;
		}
	}

	void OnTriggerEnter(Collider other) 
	{
		EnableParentCollision(other);
	}

	void OnTriggerStay(Collider other)
	{
		EnableParentCollision(other);		
	}
	
	void OnTriggerExit(Collider other)
	{
		DisableParentCollision(other);		
	}
}
