/*
 * Special move trigger that reads its jump height once in Start, from the local z position of
 * heightPoint.
 */
using UnityEngine;

public class AthleteSMT : SpecialMoveTrigger {
	
	public Transform heightPoint;
	
	private float jumpHeight;
	private float jumpRange;
	
	public AthleteSMT ()
	{}
	
	public float getJumpHeight ()
	{
		return jumpHeight;
	}
	
	private void Start ()
	{
		base.Start();
		
		jumpHeight = heightPoint.localPosition.z;
	}
	
	private void Update () {
		
	}
	
}
