/*
 * Moves a projectile along its local negative x axis at bulletSpeed on every unpaused frame. When
 * it hits the player it switches off, deactivates itself and sends OnPlayerStunnedByBullet to the
 * object given by SetCaster, so SetCaster must run before any player hit.
 */
using UnityEngine;

public class Bullet : Actor
{
	public float bulletSpeed;

	protected BulletState state;
	protected BulletState previousState;

	private GameObject myCaster;

	private Transform myTransform;
	private CapsuleCollider myCollider;

	public void SetCaster(GameObject caster)
	{
		myCaster = caster;
	}

	protected void Start()
	{
		state = BulletState.ON;

		myTransform = GetComponent<Transform>();
		myCollider = GetComponent<CapsuleCollider>();
	}

	protected void Update()
	{
		if (state == BulletState.ON)
			myTransform.Translate(-Time.deltaTime * bulletSpeed, 0, 0);
	}

	protected void OnPlayerHit()
	{
		ChangeState(BulletState.OFF);

		myCollider.enabled = false;

		gameObject.SetActive(false);

		myCaster.SendMessage("OnPlayerStunnedByBullet");
	}

	protected void OnRespawnedHit()
	{
		myCollider.enabled = false;
	}

	protected void OnBarrierHit()
	{
	}

	private void OnInvincibleHit()
	{
		OnRespawnedHit();
	}

	protected void OnPause()
	{
		ChangeState(BulletState.PAUSED);
	}

	protected void OnResume()
	{
		ChangeState(previousState);
	}

	/// <summary>
	/// Keeps the state being left so that OnResume can return to whatever was active before
	/// OnPause.
	/// </summary>
	private void ChangeState(BulletState s)
	{
		previousState = state;
		state = s;
	}
}
