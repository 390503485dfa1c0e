using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Destroys level blocks whose end marker enters this trigger.
/// </summary>
public class BlockDestroyer : MonoBehaviour {
    /************ ATTRIBUTES ************/
    List<GameObject> destroyList;

    /************ CORE METHODS ************/
    void Start () {
		this.destroyList = new List<GameObject>();
	}

    /// <summary>
    /// Since we only have one last block, there won't be any concurrency issues
    /// if we detroy on LateUpdate. For a number of blocks greater to 1, this would
    /// need to change.
    /// </summary>
    void LateUpdate() {
        // Destruction is deferred to LateUpdate so blocks are not destroyed in the middle of
        // trigger callbacks.
        if(this.destroyList.Count > 0) {
            foreach(GameObject go in this.destroyList) {
                Destroy(go);
            }
            this.destroyList.Clear();
        }
    }

    /// <summary>
    /// Handler for destroy sensors. Add the GameObject to the list of
    /// objects to be destroyed.
    /// </summary>
    void DestroyBlock(GameObject other) {
        if(other.tag == "BlockEnd") {
            // OnTriggerStay can add the same block on several frames or twice in one frame;
            // Destroy on an object already queued for destruction is harmless.
            this.destroyList.Add(other.transform.parent.gameObject);
        }
    }

    /************ INPUT ************/
    void OnTriggerEnter(Collider other) {
        this.DestroyBlock(other.gameObject);
    }

    void OnTriggerStay(Collider other) {
        this.DestroyBlock(other.gameObject);
    }
}
