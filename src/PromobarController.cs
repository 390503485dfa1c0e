/*
 * Slides the bar along local x toward 0 when closed or openX when open. Each frame it covers
 * movementSpeed of the remaining gap, so it eases in and depends on frame rate; from 0 toward 100
 * at 0.5 it goes 50, 75, 87.5.
 */
using UnityEngine;

public class PromobarController : MonoBehaviour
{
	private float targetX;
	public float movementSpeed;
	public float openX;
	
	private bool open;
	
	void Start () 
	{
		targetX = 0.0f;
		// Start overwrites any inspector value for movementSpeed.
		movementSpeed = 0.5f;
		open = false;
	}

	public bool IsOpen() 
	{
		return open;
	}
	
	public void Open()
	{
		open = true;
		targetX = openX;
	}
	
	public void Close()
	{
		open = false;
		targetX = 0.0f;
	}
	
	void Update () 
	{
		Vector3 pos = transform.localPosition;
		pos.x += movementSpeed * (targetX - pos.x);
		transform.localPosition = pos;
	}
}
