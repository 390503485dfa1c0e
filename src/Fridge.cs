/*
 * Drops an object under gravity through a CharacterController until its first collision. On that
 * hit it plays a sound, shakes the camera, shows the dust object and plays a bounce animation,
 * then it stays still. OnPause and OnResume freeze the state and restore it.
 */
using UnityEngine;

public class Fridge : MonoBehaviour {

	public Transform fridgeLocator;

	enum FridgeState{FALLING, PAUSED, STAYING};

	private FridgeState state;
    private FridgeState previousState;
	private CharacterController controller;
	private GameObject dust;
	private float fallingSpeed;
	private Vector3 displacement;

    void Start () 
	{
		state = FridgeState.FALLING;
		fallingSpeed = 0f;

		AlohaFSM.audioHub.Play(ClipId.FRIDGE_FALLING, true, false, 1.0f);

		controller = GetComponent<CharacterController>();
		// A scene object named "dust" must exist; it stays hidden until impact.
		dust = GameObject.Find("dust");
		dust.SetActive(false);
	}
	
	void Update () 
	{
		switch(state)
		{
			case FridgeState.FALLING:
			{
				// Speed builds up each frame by GRAVITY times deltaTime; the sign of GRAVITY sets
				// the direction. Only y of displacement is ever set.
				fallingSpeed += AppSettings.GRAVITY * Time.deltaTime;
				displacement.y = fallingSpeed * Time.deltaTime;
				controller.Move(displacement);
				break;
			}
			case FridgeState.STAYING:
			{
				//Take nothing to do
				break;
			}
		case FridgeState.PAUSED:
			{
			//Do nothing
				break;
			}

		}
	}

	void OnControllerColliderHit (ControllerColliderHit hit)
	{
		AlohaFSM.audioHub.Play(ClipId.FRIDGE_TOUCHING, true, false, 1.0f);
		// After STAYING, Move is no longer called, so the hit effects are not repeated by further
		// movement.
		state = FridgeState.STAYING;
		this.collider.enabled = false;

		AlohaFSM.gameCamera.shake(ShakeInfoId.FRIDGE);

		dust.SetActive(true);
		transform.FindChild("Frigo").animation.Play("fridgeBounce");
	}

    void OnPause()
    {
        // The guard stops a second pause from storing PAUSED as previousState, which would leave
        // the object paused after a resume.
        if (state != FridgeState.PAUSED)
        {
            previousState = state;
            state = FridgeState.PAUSED;
        }
    }

    void OnResume()
    {
        if (state == FridgeState.PAUSED)
        {
            state = previousState;
        }
    }
}
