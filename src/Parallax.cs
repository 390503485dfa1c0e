/*
 * Shifts a background layer's Instances child against camera movement for parallax, and deals
 * intro blocks in shuffled rounds.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class Parallax : MonoBehaviour {
	// Variables

	public bool isGameLayer;

	public float parallaxFactor;
	
	public ParallaxStep start;

	public GameObject[] introBlocks;

	[HideInInspector]
	public Transform instances;
	
	List<GameObject> randomIntroBlocks;
	GameObject lastIntroBlock;
	int randomBlockCount;
	
	// Procedural Methods
	
	public string GetFullName() {
		return transform.parent.name+"."+transform.name;
	}

	// Handle Input Methods

	public GameObject GetRandomIntroBlock() {
		GameObject introBlock = null;
		int elem;

		// Select a new random block from the list
		if (randomBlockCount > 1) {
			elem = Random.Range(0, randomBlockCount);
			introBlock = randomIntroBlocks[elem];
			randomIntroBlocks.RemoveAt(elem);
		}
		else if (randomBlockCount == 1) {
			introBlock = randomIntroBlocks[0];
			randomIntroBlocks.RemoveAt(0);
			lastIntroBlock = introBlock;
		}
		else {
			randomBlockCount = introBlocks.Length;
			elem = Random.Range(0, randomBlockCount);

			if (randomBlockCount == 1) {
				lastIntroBlock = null;
			}

			// The first draw of a new round avoids the block that ended the previous one, unless
			// there is only one block.
			while (lastIntroBlock != null) {
				elem = Random.Range(0, randomBlockCount);
				if (introBlocks[elem] != lastIntroBlock) {
					lastIntroBlock = null;
				}
			}

			randomIntroBlocks.AddRange(introBlocks);
			introBlock = randomIntroBlocks[elem];
			randomIntroBlocks.RemoveAt(elem);
		}

		randomBlockCount--;

		return introBlock;
	}
	
	// MonoBehaviour Methods
	
	void Start () {
		instances = transform.FindChild("Instances");
		randomIntroBlocks = new List<GameObject>();
		lastIntroBlock = null;
		randomBlockCount = 0;
	}

	void Update () {
	}
	
	void LateUpdate () {
		if (!isGameLayer) {
			Vector3 factors = Vector3.one;
			// Factor 0 moves the layer fully with the camera and 1 leaves it still: with 0.25, a
			// camera step of (4, 2, 1) moves it by (3, 1.5, 1). Translate uses the layer's own
			// axes.
			factors.x = 1-parallaxFactor;
			factors.y = 1-parallaxFactor;
			
			Vector3 cameraMovement = LevelFSM.gameCameraMovement;
			cameraMovement.Scale(factors);
			
			instances.Translate(cameraMovement);
		}
	}
}
