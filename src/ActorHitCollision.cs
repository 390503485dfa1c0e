using UnityEngine;

/// <summary>
/// Stompable part of an enemy (id HIT_COLLISION), a child of it. The player bounces off it at
/// jumpOnHit, and the stomp is passed to the enemy.
/// </summary>
public class ActorHitCollision : Actor
{
	public float jumpOnHit;

	void OnPlayerHit()
	{
		transform.parent.SendMessage("OnPlayerHit", SendMessageOptions.DontRequireReceiver);
	}
}
