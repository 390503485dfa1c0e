/*
 * Holds a rope's tuning values and restores the rope on respawn. It registers in
 * LevelFSM.resetOnRespawnList for its lifetime. OnReset restarts ROPE_IDLE and re-enables bone
 * colliders, and the pause handlers set every animation state's speed.
 */
using UnityEngine;

public class RopeData : MonoBehaviour
{
	public float minVelocity;
	public float maxVelocity;
	public float minTime;
	public float maxTime;
	
	public float jumpFactor;
	public Transform endLocator;
	public Transform firstBone;
	
	void Start()
	{
		LevelFSM.resetOnRespawnList.Add(this.gameObject);
	}
	
	void OnDestroy()
	{
		LevelFSM.resetOnRespawnList.Remove(this.gameObject);
	}
	
	void OnReset()
	{
		animation.Stop();
		animation.Play("ROPE_IDLE");
		Transform ropeTransform = firstBone;
		// Walks down the first-child chain from firstBone. Every RopeBone needs a child, and the
		// chain ends at the first descendant not tagged RopeBone.
		while (ropeTransform.tag == "RopeBone") {
			ropeTransform.collider.enabled = true;
			ropeTransform = ropeTransform.GetChild(0);
		}		
	}
	
		void OnPause()
	{
		foreach (AnimationState itAnimState in animation) {
			itAnimState.speed = 0.0f;
		}
	}
	
	void OnResume()
	{
		foreach (AnimationState itAnimState in animation) {
			itAnimState.speed = 1.0f;
		}
	}
}
