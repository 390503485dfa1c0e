/*
 * Component holding only a public camera vertical offset for other code to read.
 */
using UnityEngine;

public class LightBeamGameOver : MonoBehaviour {
	
	public float cameraVerticalOffset;
}
