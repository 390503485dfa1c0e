using UnityEngine;

/// <summary>
/// Actor driven by ActorStates: engine events and messages go to the current state, and a state
/// returned by it is switched to at once.
/// </summary>
public class ActorFSM : Actor
{
	protected ActorState currentState;
	private ActorState previousState;

	public ActorState GetCurrentState()
	{
		return currentState;
	}

	public ActorState GetPreviousState()
	{
		return previousState;
	}

	protected void initialTransition(ActorState state)
	{
		currentState = state;
		currentState.onEntry();
	}

	/// <summary>
	/// Both are set first: the states' onExit compares GetCurrentState() with the state being
	/// entered, and their onEntry reads GetPreviousState().
	/// </summary>
	protected void stateTransition(ActorState state)
	{
		ActorState oldState = currentState;
		previousState = oldState;
		currentState = state;
		oldState.onExit();
		state.onEntry();
	}

	private void changeState(ActorState state)
	{
		if (state != null) {
			stateTransition(state);
		}
	}

	void Update()
	{
		if (currentState != null) {
			changeState(currentState.onUpdate());
		}
	}

	void OnControllerColliderHit(ControllerColliderHit hit)
	{
		if (currentState != null) {
			changeState(currentState.onCollision(hit));
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (currentState != null) {
			changeState(currentState.onTriggerEnter(other));
		}
	}

	void OnTriggerStay(Collider other)
	{
		if (currentState != null) {
			changeState(currentState.onTriggerStay(other));
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (currentState != null) {
			changeState(currentState.onTriggerExit(other));
		}
	}

	void OnBecameInvisible()
	{
		if (currentState != null) {
			changeState(currentState.onBecameInvisible());
		}
	}

	void OnPause()
	{
		if (currentState != null) {
			changeState(currentState.onPause());
		}
	}

	void OnResume()
	{
		if (currentState != null) {
			changeState(currentState.onResume());
		}
	}

	public void OnJumpButtonPressed()
	{
		if (currentState != null) {
			changeState(currentState.onJumpButtonPressed());
		}
	}

	public void OnJumpButtonReleased()
	{
		if (currentState != null) {
			changeState(currentState.onJumpButtonReleased());
		}
	}
}
