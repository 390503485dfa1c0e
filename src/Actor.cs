using UnityEngine;

/// <summary>
/// Base of every gameplay object the player can touch; the player reads its id to know what it
/// touched.
/// </summary>
public class Actor : MonoBehaviour
{
	public ActorId id;
}
