/*
 * Stays in the reset-on-respawn list from Start until destroyed; each reset re-enables its
 * collider, and the editor draws it as a gray scaled box.
 */
using UnityEngine;

public class DeathCollision : Actor {
	public Transform respawnPoint;

	void Start () {
		LevelFSM.resetOnRespawnList.Add(gameObject);
	}

	void OnReset() {
		collider.enabled = true;
	}
	
	void OnDestroy()
	{
		LevelFSM.resetOnRespawnList.Remove(gameObject);
	}
		
	void OnDrawGizmos() {
		BoxCollider bc = GetComponent<BoxCollider>();
		Gizmos.color = Color.gray;
		Vector3 size = bc.size;
		size.Scale(transform.localScale);
		Gizmos.DrawWireCube(transform.TransformPoint(bc.center), size);
	}
}
