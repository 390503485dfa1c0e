/*
 * Checks that a Shadow settles on the walkable floor beneath its moving parent and hides when no
 * such floor lies below it.
 */
using UnityEngine;
using Xunit;

public class PhysicsTests : EngineTest
{
	[Fact]
	public void ShadowSettlesOnTheWalkableFloorBelowItsParent()
	{
		LevelFSM.currentWorld = new WorldState { name = "Jungle" };
		GameObject floor = new GameObject("Floor");
		// Only the floor is on the walkable layer. The cloud sits between the penguin and the
		// floor on the default layer, so its top at y 2.5 must not catch the shadow.
		floor.layer = LayerMask.NameToLayer("WalkableLayer");
		floor.transform.position = new Vector3(0, -1, 0);
		floor.AddComponent<BoxCollider>().size = new Vector3(20, 2, 10);
		GameObject cloud = new GameObject("Cloud");
		cloud.transform.position = new Vector3(0, 2, 0);
		cloud.AddComponent<BoxCollider>().size = new Vector3(4, 1, 10);
		GameObject penguin = new GameObject("Penguin");
		penguin.transform.position = new Vector3(1, 5, 0);
		GameObject shadow = new GameObject("Shadow");
		shadow.transform.parent = penguin.transform;
		shadow.transform.localPosition = Vector3.zero;
		shadow.AddComponent<ForgeSprite>();
		shadow.AddComponent<Shadow>();
		EngineHost.Step(2);

		// The floor is centred at y -1 with height 2, so its top is at y 0.
		Assert.Equal(0f, shadow.transform.position.y, 3);
		Assert.True(shadow.renderer.enabled);
		penguin.transform.position = new Vector3(30, 5, 0);
		EngineHost.Step();
		// The floor spans x -10 to 10, so at x 30 nothing walkable lies below the penguin and the
		// renderer turns off.
		Assert.False(shadow.renderer.enabled);
	}
}
