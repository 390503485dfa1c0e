/*
 * Shows a speech balloon built from two animations, one on this object and one on its BaloonBkg
 * child. The public show and hide calls set a state, choose the clips and toggle the object.
 * Update acts only in MONEY state, hiding the balloon once the non-looping money clip ends.
 * OnPause saves the state and swaps in PAUSED, which Update ignores, and OnResume restores it.
 */
using UnityEngine;

public class Baloon : MonoBehaviour {
	
	private ForgeAnimation2d baloonAnimation;
	private ForgeAnimation2d baloonBkgAnimation;
	
	private ForgeAnimationInfo esclamationAlert;
	private ForgeAnimationInfo esclamationPerfect;
	private ForgeAnimationInfo money;
 
	private ForgeAnimationInfo baloonPerfect;
	private ForgeAnimationInfo baloonBoss;
    private GameObject baloonBkg;
	
	private BaloonState state;
	private BaloonState previousState;
	
	// Use this for initialization
	void Start () {
		
		state = BaloonState.IDLE;
		
		baloonAnimation = GetComponent<ForgeAnimation2d>();
		esclamationAlert = ForgeAnimationManager.GetAnimation("esclamation_alert");
		esclamationPerfect = ForgeAnimationManager.GetAnimation("esclamation_perfect");
		money = ForgeAnimationManager.GetAnimation("money");
        baloonBkg = transform.FindChild("BaloonBkg").gameObject;
		baloonBkgAnimation = baloonBkg.GetComponent<ForgeAnimation2d>();
		baloonPerfect = ForgeAnimationManager.GetAnimation("balloon_idle");
		baloonBoss = ForgeAnimationManager.GetAnimation("balloon_ok");
		// The balloon starts hidden once all references are cached.
		gameObject.SetActive(false);
		
	}
	
	// Update is called once per frame
	void Update () {
		
		switch(state)
		{
		case BaloonState.MONEY:
			if(!baloonAnimation.IsPlaying())
			{
				gameObject.SetActive(false);
			}
			break;

		}
		

		
	}
	
	
	public void showAlert()
	{
		state = BaloonState.ALERT;
		gameObject.SetActive(true);
		
		baloonAnimation.PlayAnimation(esclamationAlert, true);
		// The background is given the idle clip and then stopped.
		baloonBkgAnimation.PlayAnimation(baloonPerfect, false);
		baloonBkgAnimation.StopAnimation();

	}
	
	public void showPerfect()
	{
		
		// Skipping PERFECT keeps the looping clips from restarting, and skipping MONEY keeps the
		// money display from being cut short.
		if(state != BaloonState.PERFECT && state != BaloonState.MONEY)
		{
			state = BaloonState.PERFECT;
			gameObject.SetActive(true);
			baloonAnimation.PlayAnimation(esclamationPerfect, true);
			baloonBkgAnimation.PlayAnimation(baloonPerfect, true);

		}
		
	}
	
	public void hidePerfect()
	{
		
		state = BaloonState.IDLE;
		baloonAnimation.StopAnimation();
		baloonBkgAnimation.StopAnimation();
		gameObject.SetActive(false);
	}
	
	public void showMoney()
	{
		// Repeat calls are ignored so the clip is not restarted before Update hides it.
		if(state != BaloonState.MONEY)
		{
			state = BaloonState.MONEY;
			
			gameObject.SetActive(true);
			baloonAnimation.PlayAnimation(money, false);
			baloonBkgAnimation.PlayAnimation(baloonBoss, false);
		}
		
	}
	
	public void hide()
	{
		// Only deactivates the object. The state is kept, so showPerfect stays blocked if it was
		// PERFECT or MONEY.
		gameObject.SetActive(false);
	}
	
	public void OnPause()
	{
		baloonAnimation.IsPaused = true;
		baloonBkgAnimation.IsPaused = true;
		// A second OnPause without OnResume stores PAUSED here, so OnResume would leave the state
		// PAUSED.
		previousState = state;
		state = BaloonState.PAUSED;
	}
	
	public void OnResume()
	{
		baloonAnimation.IsPaused = false;
		baloonBkgAnimation.IsPaused = false;
		state = previousState;
	}
}
