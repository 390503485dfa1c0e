using UnityEngine;

/// <summary>
/// On the damaging child collider of an enemy or trap, beside its Actor (id DAMAGE_COLLISION): the
/// player tells that child how it touched it, and the handlers are on the parent. Running into it
/// stuns the player, a blinking player passes through, an invincible one knocks the parent away.
/// </summary>
public class HitRelay : MonoBehaviour
{
	void OnPlayerHit()
	{
		transform.parent.SendMessage("OnPlayerStunned", SendMessageOptions.DontRequireReceiver);
	}

	void OnRespawnedHit()
	{
		transform.parent.SendMessage("OnRespawnedHit", SendMessageOptions.DontRequireReceiver);
	}

	void OnInvincibleHit()
	{
		transform.parent.SendMessage("OnBarrierHit", SendMessageOptions.DontRequireReceiver);
	}
}
