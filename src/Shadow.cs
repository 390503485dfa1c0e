/*
 * Projects a shadow sprite each frame by casting a ray straight down from its parent onto
 * WalkableLayer. The sprite moves to the hit height, tilts to the surface normal, and is hidden
 * when nothing is hit. Start picks the texture by world name.
 */
using UnityEngine;

public class Shadow : MonoBehaviour
{
	private Transform parent;
	private int layerMask;
	
	private ForgeSprite playerSprite;
	
	void Start ()
	{
		parent = transform.parent.transform;
		// A bit mask with only the WalkableLayer bit set, so the ray ignores every other layer.
		layerMask = 1 << LayerMask.NameToLayer("WalkableLayer");
		
		ForgeSprite sprite = GetComponent<ForgeSprite>();
		if (LevelFSM.currentWorld.name == "Antarctic") {
			sprite.textureName = "penguin_shadow_ant";
		} else if (LevelFSM.currentWorld.name == "Jungle") {
			sprite.textureName = "penguin_shadow";
		} else if (LevelFSM.currentWorld.name == "Desert") {
			sprite.textureName = "penguin_shadow_des";
		}
	}

	void Update()
	{
		RaycastHit hit;
		if (Physics.Raycast(parent.position, Vector3.down, out hit, float.PositiveInfinity, layerMask)) {
			Vector3 pos = transform.position;
			pos.y = hit.point.y;
			transform.position = pos;
			// With unlimited rotation allowed, RotateTowards snaps the shadow's up axis straight
			// to the surface normal.
			transform.up = Vector3.RotateTowards(transform.up, hit.normal, float.PositiveInfinity , float.PositiveInfinity);
			
			renderer.enabled = true;
		} else {
			renderer.enabled = false;
		}
	}
}
