using UnityEngine;

/// <summary>
/// Level piece joined to neighbours horizontally through its start and end locators.
/// </summary>
public class Block : MonoBehaviour {
    /// <summary>
    /// How hard is this level? 0 for easy, higher values for more challenging stuff.
    /// </summary>
    public int difficulty;
    /// <summary>
    /// One for each side of the level... So far, Blocks only support level connection
    /// on the horizontal axis, but that may change in the future.
    /// </summary>
    public Transform startLocator;
	public Transform endLocator;
	public Transform spawnPoint;

	void Start () {
	}
	
	void Update () {
	}
}
