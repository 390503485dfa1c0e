/*
 * Drives gameplay one EngineHost frame at a time and asserts on the player, a moving trigger and
 * blades. LevelKit.Play starts a level and returns the player, touches and Steps feed input, and
 * each assertion reads state only after the frames it waits for. The second test builds its whole
 * set-up in code, and the first Step after wiring is what snaps the trigger onto its first
 * locator.
 */
using UnityEngine;
using Xunit;

public class ActorTests : EngineTest
{
	// A touch on the right half of the screen, where the in-game HUD jumps.
	static void JumpTouch(TouchPhase phase)
	{
		EngineHost.AddTouch(0, phase, new Vector2(720f, 160f));
		// One Step lets the HUD act on the touch before the caller inspects the player.
		EngineHost.Step();
	}

	[Fact]
	public void G3_JumpPressJumpsASecondPressDoubleJumpsAndThePlayerLandsRunning()
	{
		AlohaPlayer player = LevelKit.Play();
		// The state object itself is kept, so the later NotSame and == checks compare instances:
		// landing must hand back this very running instance.
		ActorState running = player.GetCurrentState();
		float floorY = player.transform.position.y;
		Assert.True(player.IsGrounded());

		JumpTouch(TouchPhase.Began);
		ActorState jumping = player.GetCurrentState();
		Assert.NotSame(running, jumping);
		// Right after the press the speed must lie within 1 below maxJumpingVelocity.
		Assert.InRange(player.getVerticalSpeed(), player.maxJumpingVelocity - 1f, player.maxJumpingVelocity);
		EngineHost.Step(5);
		float held = player.getVerticalSpeed();
		// Releasing after 5 held frames must cut the speed by more than 2 at once, while the
		// player is already over 0.3 above the floor.
		JumpTouch(TouchPhase.Ended);
		Assert.True(player.getVerticalSpeed() < held - 2f);
		Assert.True(player.transform.position.y > floorY + 0.3f);

		// A second Began while airborne gives the double-jump speed and a third state, distinct
		// from both running and jumping.
		JumpTouch(TouchPhase.Began);
		Assert.InRange(player.getVerticalSpeed(), player.doubleJumpingInitialVelocity - 1f, player.doubleJumpingInitialVelocity);
		Assert.NotSame(jumping, player.GetCurrentState());
		Assert.NotSame(running, player.GetCurrentState());
		EngineHost.Step(10);
		Assert.True(player.transform.position.y > floorY + 1f);
		// Waits up to 120 frames for the running instance to return, then the height must match
		// floorY to 2 decimal places.
		LevelKit.StepUntil(() => player.GetCurrentState() == running, 120);
		Assert.Equal(floorY, player.transform.position.y, 2);
		Assert.True(player.IsGrounded());
	}

	[Fact]
	public void G4_EnteringAMovingTriggerCountsDownMovesItAlongItsLocatorsAndNotifiesItsBlades()
	{
		AlohaPlayer player = LevelKit.Play();
		float x = player.transform.position.x + 10f;

		GameObject blades = new GameObject("Blades");
		blades.transform.position = new Vector3(x + 40f, 10f, 0f);
		Collider damage = LevelKit.Box("Damage", blades.transform.position, Vector3.one, false, blades.transform).collider;
		LevelKit.Child(blades, "BladesGfx1Pivot").AddComponent<Animation>();
		LevelKit.Child(blades, "BladesGfx2Pivot").AddComponent<Animation>();
		blades.AddComponent<Blades>().initialState = BladesState.DOWN;

		Transform start = LevelKit.Child(new GameObject("Path"), "Start").transform;
		start.position = new Vector3(x + 6f, 1f, 0f);
		Transform end = LevelKit.Child(start.parent.gameObject, "End").transform;
		end.position = new Vector3(x + 6f, 4f, 0f);
		// The trigger box stands 10 ahead of the player and its locators 6 further on, so the
		// player only reaches it after the first Step has moved it onto Start.
		GameObject mover = LevelKit.Box("MovingTrigger", new Vector3(x, 0f, 0f), new Vector3(2f, 2f, 10f), true);
		LevelKit.Box("Platform", new Vector3(x, 6f, 0f), new Vector3(2f, 0.5f, 10f), false, mover.transform);
		MovingTrigger trigger = mover.AddComponent<MovingTrigger>();
		trigger.locators = new[] { start, end };
		trigger.triggers = new[] { blades };
		// The path from Start at height 1 to End at height 4 is 3 units, which takes 1 s at
		// linearSpeed 3; movingDelay is how long it waits at Start first.
		trigger.linearSpeed = 3f;
		trigger.movingDelay = 0.5f;

		EngineHost.Step();
		Assert.Equal(start.position, mover.transform.position);
		Assert.False(damage.enabled);

		// Steps at most 120 frames until the player counts one trigger platform under it.
		for (int i = 0; i < 120 && player.getNumTriggerPlatforms() == 0; i++)
			EngineHost.Step();
		Assert.Equal(1, player.getNumTriggerPlatforms());
		EngineHost.Step(20);
		// The blades' damage collider is on once they are notified, while the mover still waits at
		// Start.
		Assert.True(damage.enabled);
		Assert.Equal(start.position, mover.transform.position);

		EngineHost.Step(40);
		Assert.InRange(mover.transform.position.y, 1.5f, 3.5f);
		EngineHost.Step(60);
		Assert.Equal(end.position, mover.transform.position);
		// The player stays counted on the trigger platform for the whole ride.
		Assert.Equal(1, player.getNumTriggerPlatforms());

		// Standing blades let the blinking player through; lowered meanwhile, as a moving trigger tells them,
		// they stay harmless after.
		x = player.transform.position.x;
		// A 4-second respawn keeps the player blinking long enough for the looping blades to go
		// through a cycle.
		player.respawnTime = 4f;
		GameObject spikes = LevelKit.Box("Spikes", new Vector3(x + 10f, -0.25f, 0f), new Vector3(1f, 0.5f, 10f));
		spikes.AddComponent<Actor>().id = ActorId.DAMAGE_COLLISION;
		GameObject trap = new GameObject("Blades");
		trap.transform.position = new Vector3(x + 16f, 0.5f, 0f);
		Collider edge = LevelKit.Box("Damage", trap.transform.position, Vector3.one, false, trap.transform).With<HitRelay>().With<Actor>().collider;
		edge.GetComponent<Actor>().id = ActorId.DAMAGE_COLLISION;
		LevelKit.Child(trap, "BladesGfx1Pivot").AddComponent<Animation>();
		LevelKit.Child(trap, "BladesGfx2Pivot").AddComponent<Animation>();
		trap.AddComponent<Blades>().loop = true;
		LevelKit.StepUntil(() => player.isInDamage());
		// Removing the spikes right after the hit keeps them from hurting the player again.
		Object.Destroy(spikes);
		LevelKit.StepUntil(() => !edge.enabled);
		trap.SendMessage("TriggerNotify");
		LevelKit.StepUntil(() => !player.isRespawning());
		// One more Step after blinking ends gives the blades a frame in which they could raise
		// again before edge is checked.
		EngineHost.Step();
		Assert.False(edge.enabled);
	}
}
