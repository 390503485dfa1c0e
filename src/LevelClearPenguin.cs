/*
 * Animates the level-clear penguin. On its first Update it picks the run and clear animations and
 * the stop position from the last used penguin and a random clear variant. It then slides right at
 * slideSpeed until the stop x, where it plays the clear animation once. For Annie's second variant
 * it also reveals and animates a flower child.
 */
using System;
using UnityEngine;

public class LevelClearPenguin : MonoBehaviour
{
    private string runImage;
    private ForgeAnimationInfo runAnimation;
    private ForgeAnimationInfo clearAnimation;
    /// <summary>
    /// Either 1 or 2, chosen once in Start; it selects which clear animation and which runLimit
    /// field apply.
    /// </summary>
    private int clearType;
    private float runLimit;
    public float runLimitAnnie1;
    public float runLimitAnnie2;
    public float runLimitAthlete1;
    public float runLimitAthlete2;
    public float runLimitBoss1;
    public float runLimitBoss2;
    public float runLimitFool1;
    public float runLimitFool2;
    private bool running;
    private bool shouldInit;
    private GameObject flower;
    public float slideSpeed;

    // Use this for initialization
    void Start()
    {
        flower = transform.gameObject.transform.FindChild("Flower").gameObject;
        running = true;
        runLimit = 0.0f;
        // Integer Range excludes the maximum, giving 0 to 8: values 0-4 (five of nine) pick
        // variant 1 and values 5-8 pick variant 2.
        int rand = UnityEngine.Random.Range(0, 9);
        if(rand <5)
        {
            clearType = 1;
        }
        else
        {
            clearType = 2;
        }
        
        // The animation choice waits for the first Update; shouldInit makes it happen only once.
        shouldInit = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (shouldInit)
        {
            switch(MenuFSM.lastUsedPenguinId)
            {
                case PenguinId.ANNIE:
                  runAnimation = ForgeAnimationManager.GetAnimation("annie_run3");
                    if (clearType == 1)
                    {
                        clearAnimation = ForgeAnimationManager.GetAnimation("annie_clear1");
                        runLimit = runLimitAnnie1;
                    }
                    else
                    {
                        clearAnimation = ForgeAnimationManager.GetAnimation("annie_2");
                        runLimit = runLimitAnnie2;
                    }
                        break;
                case PenguinId.ATHLETE:
                   runAnimation = ForgeAnimationManager.GetAnimation("athlete_run3");
                    if (clearType == 1)
                    {
                        clearAnimation = ForgeAnimationManager.GetAnimation("athlete_clear1");
                        runLimit = runLimitAthlete1;
                    }
                    else
                    {
                        clearAnimation = ForgeAnimationManager.GetAnimation("athlete_2");
                        runLimit = runLimitAthlete2;
                    }
                        break;
                case PenguinId.BOSS:
                    runAnimation = ForgeAnimationManager.GetAnimation("boss_run3");
                    if (clearType == 1)
                    {
                        clearAnimation = ForgeAnimationManager.GetAnimation("boss_clear1");
                        runLimit = runLimitBoss1;
                    }
                    else
                    {
                        clearAnimation = ForgeAnimationManager.GetAnimation("boss_2");
                        runLimit = runLimitBoss2;
                    }
                        break;
                case PenguinId.BONEHEAD:
                    runAnimation = ForgeAnimationManager.GetAnimation("fool_run3");
                    if (clearType == 1)
                    {
                        clearAnimation = ForgeAnimationManager.GetAnimation("fool_clear1");
                        runLimit = runLimitFool1;
                    }
                    else
                    {
                        clearAnimation = ForgeAnimationManager.GetAnimation("fool_2");
                        runLimit = runLimitFool2;
                    }
                        break;
            }
            // The run animation loops until the stop position is reached.
            transform.GetComponent<ForgeAnimation2d>().PlayAnimation(runAnimation, true);
            shouldInit = false;
        }
        if(running)
        {
            Vector3 position = transform.localPosition;
            // Moves in local x; e.g. slideSpeed 3 at 60 fps advances 0.05 per frame.
            position.x += slideSpeed* Time.deltaTime;
            // Any overshoot is clamped to runLimit, running stops for good, and the clear
            // animation plays once without looping.
            if(position.x > runLimit)
            {
                position.x = runLimit;
                running = false;
                transform.GetComponent<ForgeAnimation2d>().PlayAnimation(clearAnimation, false);
                if ((clearType == 2)&& (MenuFSM.lastUsedPenguinId == PenguinId.ANNIE))
                {
                    flower.renderer.enabled = true;
                    flower.GetComponent<ForgeAnimation2d>().PlayAnimation("annie_fiore_clear", false);
                }
            }
            transform.localPosition = position;

        }
        else
        {
            
        }
    }
}
