using UnityEngine;

// Use this for quick guizmo spawning in editor
// DO NOT USE IN BUILD
public class WireCubeGizmo : MonoBehaviour {
    public Color color;
    public Vector3 size;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Draws only in the editor scene view. The cube is centred on position in world units and
    /// ignores rotation and scale.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = color;

        Gizmos.DrawWireCube(transform.position, size);
    }
}
