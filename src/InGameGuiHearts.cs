/*
 * Shows the player's hearts as three on/off heart images. This component is the first image, and
 * heart2 and heart3 are the others. On the first Update after Start, SetHeartCounterImmediately
 * matches the images to LevelFSM.player's heart count without animation. UpdateHeartCounter
 * applies a change to displayedCounter, clamps it and animates each heart whose state flips.
 */
using UnityEngine;

public class InGameGuiHearts : ForgeOnOffGuiImage {

    public GameObject heart2;
    public GameObject heart3;

    protected ForgeOnOffGuiImage[] heartsOnOff;
    protected ForgeAnimation2d[] heartsAnim;

    protected int displayedCounter;
    private bool firstUpdate;

    /// <summary>
    /// Built lazily so that SetHeartCounterImmediately works even when it is called before Start;
    /// index 0 is this component and its own animation.
    /// </summary>
    private void initArray()
    {
        if (heartsOnOff == null)
        {
            heartsOnOff = new ForgeOnOffGuiImage[3];
            heartsOnOff[0] = this;
            heartsOnOff[1] = heart2.GetComponent<ForgeOnOffGuiImage>();
            heartsOnOff[2] = heart3.GetComponent<ForgeOnOffGuiImage>();
        }

        if (heartsAnim == null)
        {
            heartsAnim = new ForgeAnimation2d[3];
            heartsAnim[0] = this.GetComponent<ForgeAnimation2d>();
            heartsAnim[1] = heart2.GetComponent<ForgeAnimation2d>();
            heartsAnim[2] = heart3.GetComponent<ForgeAnimation2d>();
        }

    }

    void Update()
    {
        if (firstUpdate)
        {
            SetHeartCounterImmediately();
            firstUpdate = false;
        }
    }

    /// <summary>
    /// Only animations that are playing are paused, and OnResume unpauses the same set.
    /// </summary>
    void OnPause()
    {
        foreach (ForgeAnimation2d anim in heartsAnim)
        {
            if (anim.IsPlaying())
            {
                anim.IsPaused = true;
            }
        }
    }

    void OnResume()
    {
        foreach (ForgeAnimation2d anim in heartsAnim)
        {
            if (anim.IsPlaying())
            {
                anim.IsPaused = false;
            }
        }
    }

    public override void Start()
    {
        base.Start();
        initArray();
        firstUpdate = true;
    }

    public void SetHeartCounterImmediately()
    {
        initArray();
        int playerHearts = LevelFSM.player.GetHeartCount();
        displayedCounter = playerHearts;
        // Hearts with an index below the count are on and the rest are off. For example, 2 hearts
        // gives indices 0 and 1 on and 2 off. Only images whose state differs are switched.
        for (int i = 0; i < heartsOnOff.Length; i++)
        {
            ForgeOnOffGuiImage guiImage = heartsOnOff[i];
            if (guiImage.IsSwitchedOn() && i >= playerHearts)
            {
                guiImage.SwitchOff();
            }
            else if (!guiImage.IsSwitchedOn() && i < playerHearts)
            {
                guiImage.SwitchOn();
            }
        }
    }

    /// <summary>
    /// heartsToAdd may be negative. The counter works from displayedCounter, not the player's live
    /// count, and is clamped to 0..maxNumHearts. For example, 1 displayed plus -3 gives 0, so heart
    /// 0 switches off with the empty animation.
    /// </summary>
    public void UpdateHeartCounter(int heartsToAdd)
    {
        int correctedHeartCounter = displayedCounter + heartsToAdd;
        if (correctedHeartCounter > LevelFSM.player.maxNumHearts)
        {
            correctedHeartCounter = LevelFSM.player.maxNumHearts;
        }
        else if (correctedHeartCounter < 0)
        {
            correctedHeartCounter = 0;
        }

        if (correctedHeartCounter != displayedCounter)
        {
            // Always walks three hearts and does not call initArray, so Start or
            // SetHeartCounterImmediately must have built the arrays first.
            for (int i = 0; i < 3; i++)
            {
                ForgeOnOffGuiImage guiImage = heartsOnOff[i];
                ForgeAnimation2d animation = heartsAnim[i];
                if (guiImage.IsSwitchedOn() && i >= correctedHeartCounter)
                {
                    guiImage.SwitchOff();
                    animation.PlayAnimation("fullheart_to_emptyheart", false);
                }
                else if (!guiImage.IsSwitchedOn() && i < correctedHeartCounter)
                {
                    guiImage.SwitchOn();
                    animation.PlayAnimation("emptyheart_to_fullheart", false);
                }
            }
        }

        displayedCounter = correctedHeartCounter;
    }
}
