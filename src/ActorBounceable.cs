using UnityEngine;

/// <summary>
/// Enemy that the invincible player knocks away; it flies off as the player does when the crowd
/// catches it.
/// </summary>
public class ActorBounceable : Actor
{
	private const float BOUNCING_SPEED = 20.0f;
	private const float BOUNCING_ANGULAR_VELOCITY = -720.0f;
	private const float BOUNCING_TIME = 0.5f;
	private const float GRAVITY = -33.0f;

	private Vector3 bouncingDirection;
	private float bouncingTimer;
	private float fallingSpeed;

	/// <summary>
	/// The player always comes from the left, so the enemy flies up and to the right.
	/// </summary>
	protected void InitBounceDirection()
	{
		bouncingDirection = new Vector3(1.0f, 1.0f, 0.0f);
		bouncingDirection.Normalize();
		bouncingTimer = 0.0f;
		fallingSpeed = 0.0f;
	}

	protected void BouncingUpdate()
	{
		bouncingTimer += Time.deltaTime;
		transform.Rotate(new Vector3(0.0f, 0.0f, BOUNCING_ANGULAR_VELOCITY * Time.deltaTime), Space.World);
		if (bouncingTimer <= BOUNCING_TIME) {
			float atenuatedSpeed = Mathf.Lerp(BOUNCING_SPEED, 0, bouncingTimer / BOUNCING_TIME);
			transform.Translate(bouncingDirection * atenuatedSpeed * Time.deltaTime, Space.World);
		}
		else {
			fallingSpeed += GRAVITY * Time.deltaTime;
			transform.Translate(new Vector3(0.0f, fallingSpeed * Time.deltaTime, 0.0f), Space.World);
		}
	}
}
