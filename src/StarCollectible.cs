/*
 * A star pickup that, once triggered, pops its bubble and flies toward the in-game GUI's star
 * target. On arrival it hides itself and tells the GUI to update points and mark its star. Start
 * gives it an id from the shared LevelFSM.starCounter and shows a faded star if the level already
 * records that id as found. Pause and resume store and restore the movement state.
 */
using UnityEngine;
using StarCollectibleState = AnimatedCollectibleState;

public class StarCollectible : Actor {

	void Start ()
	{
       // Outside a LevelState the star deactivates itself before taking an id, so it does not
       // advance the counter here.
       if (!(LevelFSM.currentLevel is LevelState))
        {
            this.gameObject.SetActive(false);
            return;
        }
        state = StarCollectibleState.IDLE;
        speed = AppSettings.STAR_SPEED;

        bubble = transform.FindChild("StarBubble");
        bubbleAnimation = bubble.GetComponent<ForgeAnimation2d>();

        star = transform.FindChild("StarSprite");
        starAnimation = star.GetComponent<ForgeAnimation2d>();

        starIdle = ForgeAnimationManager.GetAnimation("collectible_star");
        foundStarIdle = ForgeAnimationManager.GetAnimation("collectible_star_alpha");
        bubbleIdle = ForgeAnimationManager.GetAnimation("collectible_bubble_idle");
        bubblePop = ForgeAnimationManager.GetAnimation("collectible_bubble_pop2");
        bubbleAnimation.PlayAnimation(bubbleIdle, true);

        // Ids follow the order in which stars run Start: each star takes the counter's current
        // value and then advances it.
        starId = LevelFSM.starCounter;
        LevelFSM.starCounter++;
        
        isFound = ((LevelState)LevelFSM.currentLevel).IsStarFound(starId);
        if (isFound)
        {
            starAnimation.PlayAnimation(foundStarIdle, true);
        }
        else
        {
            starAnimation.PlayAnimation(starIdle, true);
        }
	}
	
	void Update() {
	
		if (state == StarCollectibleState.MOVING) {
			if (bubble.renderer.enabled && !bubbleAnimation.IsPlaying()) {
				bubble.renderer.enabled = false;
			}
			
			// The target is re-read every frame so the star follows it if it moves, and z is kept
			// so the flight stays in the star's own plane.
			target = LevelFSM.ingameGuiState.getStarTarget().position;
			target.z = transform.position.z;
			
			direction = target - transform.position;
			// Movement continues while the distance exceeds one unit; at speed 10 and a 0.02 s
			// frame the star moves 0.2 units.
			if (direction.sqrMagnitude > 1.0f) {
				direction.Normalize();			
				displacement = direction * speed * Time.deltaTime;
				
				transform.Translate(displacement, Space.World);				
			}
			else {
                state = StarCollectibleState.DISABLED;
                star.renderer.enabled = false;
				bubble.renderer.enabled = false;
				
				LevelFSM.ingameGuiState.updatePoints();
				LevelFSM.ingameGuiState.updateStars(starId);
			}
		}
	}
	
	public int getStarId()
	{
		return starId;
	}
	
	public void trigger() {
		AlohaFSM.audioHub.Play(ClipId.STAR_COLLECTIBLE);
		// Disabling the collider first stops a second trigger while the star is in flight.
		collider.enabled = false;
		state = StarCollectibleState.MOVING;
		bubbleAnimation.PlayAnimation(bubblePop, false);
	}

	private void OnPause() {
		previousState = state;
		state = StarCollectibleState.PAUSED;
		
		starAnimation.IsPaused = true;
		bubbleAnimation.IsPaused = true;
	}
	
	private void OnResume() {
		state = previousState;
		starAnimation.IsPaused = false;
		bubbleAnimation.IsPaused = false;
	}
	
	private float speed;
	private Vector3 direction;
	private Vector3 displacement;
	
	private StarCollectibleState state;
	private StarCollectibleState previousState;
	
	private ForgeAnimation2d starAnimation;
	private ForgeAnimation2d bubbleAnimation;
	
	private ForgeAnimationInfo starIdle;
	private ForgeAnimationInfo bubbleIdle;
	private ForgeAnimationInfo bubblePop;
	private ForgeAnimationInfo foundStarIdle;
	
	private Vector3 target;
	private Transform star;
	private Transform bubble;
	
	private int starId;
	private bool isFound;
}
