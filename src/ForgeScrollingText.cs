/*
 * Moves the object's local Y by scrollSpeed units per second and jumps back to startPositionY once
 * it passes endPositionY, giving an endless scroll in either direction.
 */
using UnityEngine;

public class ForgeScrollingText : MonoBehaviour {
	
	public float startPositionY = -1.0f;
	public float endPositionY = 1.0f;
	public float scrollSpeed = 0.05f;

	// Use this for initialization
	void Start () {
		resetPosition();
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 v = transform.localPosition;
		v.y += Time.deltaTime * scrollSpeed;
		transform.localPosition = v;
		
		// With a negative speed the text moves downward, so the end is crossed from above.
		if(scrollSpeed > 0) {
			if(v.y > endPositionY) {
				resetPosition();
			}
		}
		else {
			if(v.y < endPositionY) {
				resetPosition();
			}
		}
	}
	
	protected void resetPosition()
	{
		Vector3 v = transform.localPosition;
		v.y = startPositionY;
		transform.localPosition = v;
	}
}
