/*
 * Bursts a column into loose fragments and later puts it back together. Start picks a dust prefab
 * for the current world, records each fragment's position and rotation, and registers the object
 * in LevelFSM.resetOnRespawnList. explode spawns the dust, plays a sound and hands the fragments
 * to physics with random pushes. Update deactivates fragments once no camera renders them, OnReset
 * restores the recorded poses, and OnDestroy removes the registration.
 */
using UnityEngine;

/**
 * Column class.
 * 
 * Used to make the fragments of a column burst.
 */
public class Column : Actor
{
	public Transform[] fragments;
	public Vector3 from;
	public Vector3 to;
	public float minMagnitude;
	public float maxMagnitude;
	public float fragmentsGravity;
	
	private bool isExploding;

	private GameObject dustEmitterPrefab;
	private Transform dustEmitterPlaceholder;

	private ClipId clipId;
	
	Vector3[] fragmentsInitialPosition;
	Quaternion[] fragmentsInitialRotation;

	private void Start()
	{
		// Unit-length end directions leave the push strength to the random magnitude range, apart
		// from the shortening that interpolation causes.
		from = Vector3.Normalize(from);
		to = Vector3.Normalize(to);

		isExploding = false;

		if(LevelFSM.currentWorld.name == "Antarctic")
		{
			dustEmitterPrefab = (GameObject)Resources.Load("Worlds/Antarctic/Particles/explosion_special_matto art");
		}
		else if(LevelFSM.currentWorld.name == "Jungle")
		{
			dustEmitterPrefab = (GameObject)Resources.Load ("Worlds/Jungle/Particles/explosion_special_matto");
		}
		else if(LevelFSM.currentWorld.name == "Desert")
		{
			dustEmitterPrefab = (GameObject)Resources.Load ("Worlds/Desert/particles/explosion_special_matto des");
		}
		
		dustEmitterPlaceholder = transform.parent.FindChild("actionPlatform/dustEmitterPlaceholder");

		// Poses are captured at Start, so the fragments must already be assembled then; OnReset
		// returns them to exactly these values.
		fragmentsInitialPosition = new Vector3[fragments.Length];
		fragmentsInitialRotation = new Quaternion[fragments.Length];
		for (int i=0; i<fragments.Length; i++)
		{
			fragmentsInitialPosition[i] = fragments[i].position;
			fragmentsInitialRotation[i] = fragments[i].rotation;
		}

		if (LevelFSM.currentWorld.name == "Antarctic")
		{
			clipId = ClipId.STONE_COLUMN;
		}
		else
		{
			clipId = ClipId.STONE_COLUMN;
		}

		LevelFSM.resetOnRespawnList.Add(gameObject);
	}
	
	private void Update()
	{
		if(isExploding)
		{
			foreach(Transform t in fragments)
			{
				// isVisible is false when no camera renders the fragment, so fragments that leave
				// the view are switched off until OnReset reactivates them.
				if(t.renderer.isVisible == false)
				{
					t.gameObject.SetActive(false);
				}
			}
		}
	}

	public void explode()
	{
		GameObject dust = (GameObject) Instantiate (dustEmitterPrefab, dustEmitterPlaceholder.position, Quaternion.identity);

		dust.transform.parent = dustEmitterPlaceholder;

		collider.enabled = false;

		isExploding = true;

		AlohaFSM.audioHub.Play(clipId, true, false, 1f);

		// Physics.gravity is scene-wide, so this value applies to every rigidbody, not only the
		// fragments.
		Physics.gravity = new Vector3(0.0f, fragmentsGravity, 0.0f);

		foreach (Transform t in fragments)
		{
			Rigidbody r = t.GetComponent<Rigidbody>();
			r.isKinematic = false;
			
			// The interpolated vector is not renormalised. Halfway between (1,0,0) and (0,1,0) it
			// is (0.5,0.5,0), about 0.71 long, so middle directions get weaker pushes.
			Vector3 direction = Vector3.Lerp (from, to, Random.Range(0.0f, 1.0f));

			r.AddForceAtPosition(direction * Random.Range (minMagnitude, maxMagnitude), r.centerOfMass);
		}
	}
	
	private void OnReset()
	{
		collider.enabled = true;

		isExploding = false;
		
		for (int i=0; i<fragments.Length; i++)
		{
			Rigidbody r = fragments[i].GetComponent<Rigidbody>();
			r.isKinematic = true;
			
			fragments[i].position = fragmentsInitialPosition[i];
			fragments[i].rotation = fragmentsInitialRotation[i];
			
			fragments[i].gameObject.SetActive(true);
		}
	}

	private void OnDestroy()
	{
		LevelFSM.resetOnRespawnList.Remove(gameObject);
	}
}
