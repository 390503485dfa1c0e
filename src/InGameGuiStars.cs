/*
 * Drives three on/off star images, with this component as the first and star2 and star3 as the
 * others. On the first Update after Start, every star is switched off. UpdateStarCounter then
 * plays the fill animation on one star at a time, chosen by index.
 */
using UnityEngine;

public class InGameGuiStars : ForgeOnOffGuiImage {

    public GameObject star2;
    public GameObject star3;

    protected ForgeOnOffGuiImage[] starsOnOff;
    protected ForgeAnimation2d[] starsAnim;

    protected int displayedCounter;
    private bool firstUpdate;

    private void initArray()
    {
        if (starsOnOff == null)
        {
            starsOnOff = new ForgeOnOffGuiImage[3];
            starsOnOff[0] = this;
            starsOnOff[1] = star2.GetComponent<ForgeOnOffGuiImage>();
            starsOnOff[2] = star3.GetComponent<ForgeOnOffGuiImage>();
        }

        if (starsAnim == null)
        {
            starsAnim = new ForgeAnimation2d[3];
            starsAnim[0] = this.GetComponent<ForgeAnimation2d>();
            starsAnim[1] = star2.GetComponent<ForgeAnimation2d>();
            starsAnim[2] = star3.GetComponent<ForgeAnimation2d>();
        }
    }


    void OnPause()
    {
        foreach (ForgeAnimation2d anim in starsAnim)
        {
            if (anim.IsPlaying())
            {
                anim.IsPaused = true;
            }
        }
    }

    void OnResume()
    {
        foreach (ForgeAnimation2d anim in starsAnim)
        {
            if (anim.IsPlaying())
            {
                anim.IsPaused = false;
            }
        }
    }

   
    void Start()
    {
        base.Start();
        initArray();
        firstUpdate = true;
    }

    void Update()
    {
        if (firstUpdate)
        {
            SetStarCounterImmediately();
            firstUpdate = false;
        }
    }

    public void SetStarCounterImmediately()
    {
        initArray();

        for (int i = 0; i < starsOnOff.Length; i++)
        {
            // Clears all stars whatever the level's progress is; nothing here switches a star back
            // on.
            starsOnOff[i].SwitchOff();
        }
 
    }

    /// <summary>
    /// id must be 0 to 2, and the arrays must already be built. Only the animation plays; the
    /// on/off image state is not changed.
    /// </summary>
    public void UpdateStarCounter(int id)
    {
        starsAnim[id].PlayAnimation("emptystar_to_fullstar_all", false);
    } 
}
