/*
 * Holds an inspector value, cameraX; Start and Update do nothing.
 */
using UnityEngine;

public class CameraIntro : MonoBehaviour
{
	public float cameraX;

	void Start()
	{
	}

	void Update()
	{

	}
}
