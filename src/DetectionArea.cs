using UnityEngine;

/// <summary>
/// Trigger child of an enemy: the enemy is activated when the player comes in range and
/// deactivated when the player leaves it.
/// </summary>
public class DetectionArea : MonoBehaviour
{
	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player") {
			transform.parent.SendMessage("activate", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player") {
			transform.parent.SendMessage("deactivate", SendMessageOptions.DontRequireReceiver);
		}
	}
}
