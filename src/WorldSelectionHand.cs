/*
 * Plays the hand sequence on a loop. After a wait it shows the sprite and plays hand1, then hand2
 * several times, then hand3, and then hides and waits again. Reset sets the wait and clears the
 * loop count, and Update advances one step each time the current animation ends.
 */
using UnityEngine;

/// <summary>
/// When the WorldSelectionScene is very close to loading, start playing the 
/// sequence of animations of the hand grabbing the Najo explorer.
/// </summary>
public class WorldSelectionHand : MonoBehaviour {
    public float initialTimeout = 3.0f;
    public int numLoops = 3;

    private float timeout;
    private HandState state;
    private int loopCount = 0;
    private ForgeAnimation2d anim;
    private ForgeAnimationInfo hand1;
    private ForgeAnimationInfo hand2;
    private ForgeAnimationInfo hand3;

    enum HandState
    {
        WAIT, ANIM1, ANIM2, ANIM3
    }

    public void Reset()
    {
        // The first sequence starts initialTimeout plus two seconds after Reset.
        timeout = initialTimeout + 2.0f;
        state = HandState.WAIT;
        renderer.enabled = false;
        loopCount = 0;
    }

	// Use this for initialization
	void Start () {
        anim = GetComponent<ForgeAnimation2d>();
        hand1 = ForgeAnimationManager.GetAnimation("worlds_menu_hand1");
        hand2 = ForgeAnimationManager.GetAnimation("worlds_menu_hand2");
        hand3 = ForgeAnimationManager.GetAnimation("worlds_menu_hand3");

        if (hand1 == null || hand2 == null || hand3 == null)
        {
            Utils.LogError("Animation not loaded!");
        }

        Reset();
	}

    public float GetAnimationDurationInSeconds()
    {
        hand1 = ForgeAnimationManager.GetAnimation("worlds_menu_hand1");
        hand2 = ForgeAnimationManager.GetAnimation("worlds_menu_hand2");
        hand3 = ForgeAnimationManager.GetAnimation("worlds_menu_hand3");
        
        if (hand1 == null || hand2 == null || hand3 == null)
        {
            Utils.LogError("Animation not loaded!");
        }

        // The sum of one hand1, numLoops hand2 and one hand3, plus two seconds, without
        // initialTimeout. Durations of 1, 0.5 and 1 with three loops give 1 + 1.5 + 1 + 2 = 5.5.
        return hand1.duration+numLoops*hand2.duration + hand3.duration + 2.0f;
    }
	
	// Update is called once per frame
	void Update () {
	    switch (state)
        {
            case HandState.WAIT:
                timeout -= Time.deltaTime;
                if (timeout <= 0.0f)
                {
                    renderer.enabled = true;
                    anim.PlayAnimation("worlds_menu_hand1", false);
                    state = HandState.ANIM1;
                }
                break;
            case HandState.ANIM1:
                if (!anim.IsPlaying())
                {
                    anim.PlayAnimation("worlds_menu_hand2", false);
                    state = HandState.ANIM2;
                }
                break;
            case HandState.ANIM2:
                if (!anim.IsPlaying())
                {
                    // hand2 plays numLoops times in all, the first play coming from ANIM1. With 3
                    // loops, loopCount goes 0, 1, 2 and hand3 starts at 2; a numLoops of 0 or 1
                    // still plays hand2 once.
                    if (loopCount < numLoops-1)
                    {
                        anim.PlayAnimation("worlds_menu_hand2", false);
                        loopCount++;
                    }
                    else
                    {
                        anim.PlayAnimation("worlds_menu_hand3", false);
                        state = HandState.ANIM3;
                    }
                }
                break;
            case HandState.ANIM3:
                if (!anim.IsPlaying())
                {
                    state = HandState.WAIT;
                    renderer.enabled = false;
                    // Reset restarts the wait, so the sequence repeats for as long as this
                    // component updates.
                    Reset();
                }
                break;
        }
	}
}
