/*
 * Special move trigger whose Start caches the obstacle's Collider, so that disableCollider can
 * switch it off later.
 */
using UnityEngine;

public class AnnieSMT : SpecialMoveTrigger {
	
	public Transform obstacle;
	private Collider obstacleCollider;
	
	public AnnieSMT ()
	{}
	
	private void Start ()
	{
		base.Start();
		obstacleCollider = obstacle.GetComponent<Collider>();
	}
	
	private void Update () {
	
	}
	
	public void disableCollider ()
	{
		obstacleCollider.enabled = false;
	}
	
}
