/*
 * Base for screen-entry animation managers; by default it reports an animation as always playing.
 */
using UnityEngine;

public class InitialAnimationManager : MonoBehaviour
{
    public float animationTime;

    virtual public bool IsAnimationPlaying()
    {
        return true;
    }
}
