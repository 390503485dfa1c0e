/*
 * Loops an idle sprite animation until OnActivate plays a one-shot fade-out. When it ends, Update
 * hides the renderer. OnReset shows it again with idle looping; the object stays in
 * LevelFSM.resetOnRespawnList until destroyed.
 */
using UnityEngine;

public class SMLightAnim : MonoBehaviour
{	
	public string idleAnimation;
	public string fadeOutAnimation;
	
	private ForgeAnimation2d animation;
	private ForgeAnimationInfo idle;
	private ForgeAnimationInfo fadeOut;
	
	private bool fadingOut;
	
	void Start ()
	{		
		animation = GetComponent<ForgeAnimation2d>();
		idle = ForgeAnimationManager.GetAnimation(idleAnimation);
		fadeOut = ForgeAnimationManager.GetAnimation(fadeOutAnimation);
		
		fadingOut = false;
		animation.PlayAnimation(idle, true);		
		LevelFSM.resetOnRespawnList.Add(this.gameObject);
	}

	void Update ()
	{
		// Clearing fadingOut makes the hide happen once, after the fade animation stops.
		if (fadingOut && !animation.IsPlaying()) {
			renderer.enabled = false;
			fadingOut = false;
		}
	}

	void OnActivate()
	{
		animation.PlayAnimation(fadeOut, false);
		fadingOut = true;
	}
	
	void OnReset()
	{
		renderer.enabled = true;
		fadingOut = false;
		animation.PlayAnimation(idle, true);
	}
	
	void OnDestroy()
	{
		LevelFSM.resetOnRespawnList.Remove(this.gameObject);
	}

	void OnPause()
	{
		animation.IsPaused = true;
	}
	
	void OnResume()
	{
		animation.IsPaused = false;
	}
}
