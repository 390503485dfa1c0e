using UnityEngine;
using Xunit;

public class PhysicsTests : EngineTest
{
	[Fact]
	public void BlockDestroyerDestroysTheBlockWhoseEndEntersIt()
	{
		GameObject destroyer = new GameObject("BlockDestroyer");
		destroyer.AddComponent<BoxCollider>().isTrigger = true;
		destroyer.AddComponent<Rigidbody>().isKinematic = true;
		destroyer.AddComponent<BlockDestroyer>();
		GameObject block = new GameObject("Block");
		block.AddComponent<Block>();
		GameObject end = new GameObject("BlockEnd");
		end.tag = "BlockEnd";
		end.transform.parent = block.transform;
		end.transform.localPosition = new Vector3(4, 0, 0);
		end.AddComponent<BoxCollider>();
		block.transform.position = new Vector3(3, 0, 0);
		EngineHost.Step(3);
		Assert.True(block != null);

		block.transform.position = new Vector3(-4, 0, 0);
		EngineHost.Step(2);
		Assert.True(block == null);
	}

	[Fact]
	public void ShadowSettlesOnTheWalkableFloorBelowItsParent()
	{
		LevelFSM.currentWorld = new WorldState { name = "Jungle" };
		GameObject floor = new GameObject("Floor");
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

		Assert.Equal(0f, shadow.transform.position.y, 3);
		Assert.True(shadow.renderer.enabled);
		penguin.transform.position = new Vector3(30, 5, 0);
		EngineHost.Step();
		Assert.False(shadow.renderer.enabled);
	}

	[Fact]
	public void ThePlayerFallsOntoTheFloorRunsOnItAndAWallStopsIt()
	{
		LevelKit.Session();
		LevelKit.Box("Floor", new Vector3(10f, -0.5f, 0f), new Vector3(40f, 1f, 10f));
		LevelKit.Box("Wall", new Vector3(12f, 2f, 0f), new Vector3(1f, 4f, 10f));
		AlohaPlayer player = LevelKit.Player(new Vector3(0f, 3f, 0f));
		EngineHost.Step(40);
		Assert.True(player.IsControllerGrounded());
		Assert.Equal(0.6f, player.transform.position.y, 3);
		float x = player.transform.position.x;
		EngineHost.Step(10);
		Assert.True(player.transform.position.x > x + 0.5f);
		Assert.True(player.IsGrounded());

		float furthest = 0f;
		for (int i = 0; i < 240; i++) {
			EngineHost.Step();
			furthest = Mathf.Max(furthest, player.transform.position.x);
		}
		Assert.Equal(11.5f - 0.4f, furthest, 3);
	}
}
