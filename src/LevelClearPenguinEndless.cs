/*
 * Plays the endless-mode ending for the last used penguin. On the first Update it loads three
 * animations, then drops the object at a fixed speed until it reaches a limit derived from the
 * game camera. It then plays the second part once and, when that finishes, loops the stunning idle
 * animation. The falling and stunning flags make each phase run once, in that order.
 */
using UnityEngine;

public class LevelClearPenguinEndless : MonoBehaviour
{
    private string fallImage;
    private ForgeAnimationInfo fallAnimation;
    private ForgeAnimationInfo stunningIdleAnimation;
    private ForgeAnimationInfo stunningEndAnimation;
    private float fallLimit;
    private float fallSpeed;
    private bool falling;
    private float stunningTimer;
    private bool stunning;
    private bool shouldInit;
    private ForgeAnimation2d forgeAnim;

    // Use this for initialization
    void Start()
    {
        forgeAnim = GetComponent<ForgeAnimation2d>();

        falling = true;
        stunning = false;
        shouldInit = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (shouldInit)
        {
            switch (MenuFSM.lastUsedPenguinId)
            {
                case PenguinId.ANNIE:
                    fallAnimation = ForgeAnimationManager.GetAnimation("annie_endless_part1");
                    stunningIdleAnimation = ForgeAnimationManager.GetAnimation("annie_endless_part2");
                    stunningEndAnimation = ForgeAnimationManager.GetAnimation("annie_stunning_idle");
                    break;
                case PenguinId.ATHLETE:
                    fallAnimation = ForgeAnimationManager.GetAnimation("athlete_endless_part1");
                    stunningIdleAnimation = ForgeAnimationManager.GetAnimation("athlete_endless_part2");
                    stunningEndAnimation = ForgeAnimationManager.GetAnimation("athlete_stunning_idle");
                    break;
                case PenguinId.BOSS:
                    fallAnimation = ForgeAnimationManager.GetAnimation("boss_endless_part1");
                    stunningIdleAnimation = ForgeAnimationManager.GetAnimation("boss_endless_part2");
                    stunningEndAnimation = ForgeAnimationManager.GetAnimation("boss_stunning_idle");
                    break;
                case PenguinId.BONEHEAD:
                    fallAnimation = ForgeAnimationManager.GetAnimation("fool_endless_part1");
                    stunningIdleAnimation = ForgeAnimationManager.GetAnimation("fool_endless_part2");
                    stunningEndAnimation = ForgeAnimationManager.GetAnimation("fool_stunning_idle");
                    break;
            }
            // The limit sits a quarter of the camera's orthographic size below zero, e.g. size 8
            // gives -2; the speed is a constant 11.55 units per second downward.
            fallLimit = -AlohaFSM.gameCamera.camera.orthographicSize*0.25f;
            fallSpeed = -11.55f;

            forgeAnim.PlayAnimation(fallAnimation, false);
            shouldInit = false;
        }
        if (falling)
        {
            Vector3 position = transform.localPosition;
            position.y += fallSpeed * Time.deltaTime;
            // Crossing the limit clamps y, ends the fall and starts the second part as a one-shot.
            if (position.y < fallLimit)
            {
                position.y = fallLimit;
                falling = false;
                stunning = true;
                forgeAnim.PlayAnimation(stunningIdleAnimation, false);
            }
            transform.localPosition = position;

        }
        if(stunning)
        {
            // Waits for the one-shot part to finish before starting the looping idle; clearing
            // stunning stops this check from replaying it.
            if(!forgeAnim.IsPlaying())
            {
                forgeAnim.PlayAnimation(stunningEndAnimation, true);
                stunning = false;
            }
        }
    }
}
