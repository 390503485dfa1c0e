/*
 * A hazard that joins the respawn reset list when it has a collider. After a respawned-player hit
 * it stops colliding until the player has finished respawning.
 */
using UnityEngine;

public class StaticBlades : Actor {
	
	void Start ()
	{
        if(collider != null)
        {
		    LevelFSM.resetOnRespawnList.Add(gameObject);
            isRespawning = false;
        }
	}
	
    private void OnPlayerHit()
    {
    }

    private void Update()
    {
        // Re-enables the collider on the first frame LevelFSM.player no longer reports respawning.
        if(isRespawning && collider != null && !LevelFSM.player.isRespawning())
        {
            isRespawning = false;
            collider.enabled = true;
        }
    }

    private void OnRespawnedHit()
    {
        if(collider != null)
        {
            isRespawning = true;
            collider.enabled = false;
        }
    }

    private void OnReset()
    {
        if(collider != null)
        {
            isRespawning = false;
            collider.enabled = true;
        }
    }
	
	private void OnDestroy() {
        if(collider != null)
        {
		    LevelFSM.resetOnRespawnList.Remove(gameObject);
        }
	}

    bool isRespawning;
}
