/*
 * Loops the animation named in animationName from Start, and pauses or resumes it on OnPause and
 * OnResume.
 */
using UnityEngine;

public class CrowdEnemy : MonoBehaviour {
	public string animationName;
	private ForgeAnimation2d animation;
	private ForgeAnimationInfo info;

	void Start () {
		animation = GetComponent<ForgeAnimation2d>();
		info = ForgeAnimationManager.GetAnimation(animationName);
		animation.PlayAnimation(info, true);
	}

	void OnPause() {
		animation.IsPaused = true;
	}
	
	void OnResume() {
		animation.IsPaused = false;
	}
}
