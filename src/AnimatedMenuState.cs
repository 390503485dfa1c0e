/*
 * Menu GUI scene state that holds back input while an intro animation in the scene plays. OnInit
 * looks for an InitialAnimationManager under the scene root and, if it is playing, copies its
 * time, turns input off and enters the animated phase. OnUpdate counts that time down each frame
 * and turns input back on at zero.
 */
using UnityEngine;
using AppFSM;

public class AnimatedMenuState : GuiSceneState
{
    private enum AnimationPhase
    {
        NO_ANIM,
        INITIAL_ANIM
    }

    private AnimatedMenuState.AnimationPhase animPhase;

    private float animationTime;

    public AnimatedMenuState(string stateName, GuiSceneWrapper wrapper = null)
        : base(stateName, wrapper)
    {
    }

    public override void OnEntry()
    {
        base.OnEntry();
        // Resets to no animation and turns input on, so entering the state stops any countdown
        // already running.
        this.animPhase = AnimatedMenuState.AnimationPhase.NO_ANIM;
        this.sceneWrapper.AcceptInput(true);
    }

    public override void OnInit()
    {
        base.OnInit();
        InitialAnimationManager animationManager = this.sceneWrapper.GetSceneRoot().GetComponentInChildren<InitialAnimationManager>();
        if (animationManager != null && animationManager.IsAnimationPlaying())
        {
            // Copied as the seconds to wait; 2.0 at 60 fps lasts about 120 updates.
            this.animationTime = animationManager.animationTime;
            this.sceneWrapper.AcceptInput(false);
            this.animPhase = AnimatedMenuState.AnimationPhase.INITIAL_ANIM;
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        switch (this.animPhase)
        {
            case AnimatedMenuState.AnimationPhase.NO_ANIM:
                break;
            case AnimatedMenuState.AnimationPhase.INITIAL_ANIM:
                this.animationTime -= Time.deltaTime;
                // Uses <= because the last frame's delta usually overshoots below zero.
                if (this.animationTime <= 0f)
                {
                    this.sceneWrapper.AcceptInput(true);
                    this.animPhase = AnimatedMenuState.AnimationPhase.NO_ANIM;
                }
                break;
        }
    }

    public override void OnExit()
    {
        base.OnExit();
    }
}
