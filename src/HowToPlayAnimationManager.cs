/*
 * Plays the back-button animation of the how-to-play screen on start when the MenuFSM flag asks
 * for it, and reports that flag as the playing state.
 */
using UnityEngine;

public class HowToPlayAnimationManager : InitialAnimationManager
{
	// Use this for initialization
	public void Start ()
    {
        if (MenuFSM.animateHowToPlayBackButton)
        {
            GameObject backButton = GameObject.Find("/HowToPlayRoot1/Background/BackButton");
            if (backButton != null)
            {
                Animation animation = backButton.animation;
                if (animation != null)
                {
                    animation.Play();
                }
            }
        }
	}

    override public bool IsAnimationPlaying()
    {
        // Reports the flag rather than the Animation's state, so it stays true until MenuFSM
        // clears it.
        return MenuFSM.animateHowToPlayBackButton;
    }
}
