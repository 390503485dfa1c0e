/*
 * Spins a thrown vase bullet and gives it a looping idle sound. While the base bullet state is ON,
 * it rotates about z at angularSpeed degrees per second and plays the idle clip every
 * SOUND_STEP_TIME seconds, at a volume that fades with horizontal distance from the player, as the
 * monkey's throw sound does.
 */
using UnityEngine;

public class MonkeyBullet : Bullet
{
	private ForgeAnimation2d animation;
	public float angularSpeed = 50;
	
	private ForgeAnimationInfo idle;
	private float soundStepTimer;
	
	void Start () 
	{
		base.Start();
		
		animation = GetComponent<ForgeAnimation2d>();
		
		idle = ForgeAnimationManager.GetAnimation("monkey_vase");
		
		animation.PlayAnimation(idle, true);
		
		// Starting at the full step makes the first ON frame play the sound at once.
		soundStepTimer = SOUND_STEP_TIME;
	}
	
	private const float SOUND_STEP_TIME = 1.0f;
	
	// Update is called once per frame
	void Update () 
	{
		base.Update();
		
		if (this.state == BulletState.ON)
		{
			// Rotate takes degrees, so 50 turns the vase 50 degrees each second.
			transform.Rotate(0, 0, Time.deltaTime * angularSpeed);
			this.soundStepTimer += Time.deltaTime;
			
			// After firing, the timer resets to 0, giving one sound per second.
			if (this.soundStepTimer >= SOUND_STEP_TIME)
			{
				this.soundStepTimer = 0;
				
				float distance = (Mathf.Abs(LevelFSM.player.transform.position.x - transform.position.x) - AppSettings.SOUND_FADE_MIN_DISTANCE) / AppSettings.SOUND_FADE_DELTA_DISTANCE;
				
				// Play sound sonido
				AlohaFSM.audioHub.Play(ClipId.MONKEY_BULLET_IDLE, true, false, Mathf.Lerp(1, 0, distance));
			}
		}
	}
	
	void OnPlayerHit ()
	{
		base.OnPlayerHit();
	}
	
}
