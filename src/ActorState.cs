using UnityEngine;

/// <summary>
/// State of an ActorFSM. Each event handler returns the state to go to, or null to stay.
/// </summary>
public class ActorState
{
	public virtual void onEntry()
	{
	}

	public virtual void onExit()
	{
	}

	public virtual ActorState onUpdate()
	{
		return null;
	}

	public virtual ActorState onCollision(ControllerColliderHit hit)
	{
		return null;
	}

	public virtual ActorState onTriggerEnter(Collider other)
	{
		return null;
	}

	public virtual ActorState onTriggerStay(Collider other)
	{
		return null;
	}

	public virtual ActorState onTriggerExit(Collider other)
	{
		return null;
	}

	public virtual ActorState onBecameInvisible()
	{
		return null;
	}

	public virtual ActorState onPause()
	{
		return null;
	}

	public virtual ActorState onResume()
	{
		return null;
	}

	public virtual ActorState onJumpButtonPressed()
	{
		return null;
	}

	public virtual ActorState onJumpButtonReleased()
	{
		return null;
	}
}
