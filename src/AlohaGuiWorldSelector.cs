/*
 * Drives a rotating carousel of three worlds (ice, jungle, desert) by touch. A finger down on the
 * control starts tracking, horizontal drags feed an angle that Update eases into the inherited
 * currentAngle, and lifting the finger does one of three things: a fast swipe snaps to a
 * neighbouring world, a short touch triggers the centred world's tap action, and a slow drag
 * settles the carousel. While rotateToWorld is set, Update keeps steering toward targetWorld and
 * lets the worlds check their selection. Each frame ends by sliding the matching backgrounds
 * sideways in step with each world's angle, while sign animations and sounds mark worlds entering
 * or leaving the centre.
 */
using System;

using UnityEngine;


using Aloha.Serialize;

public class AlohaGuiWorldSelector : AlohaGuiWorld
{
    public ForgeGuiBackground iceBackground;
    public ForgeGuiBackground desertBackground;
    public ForgeGuiBackground jungleBackground;
    /// <summary>
    /// Filled in Start as ice, jungle, desert, the same order used for signAnimations,
    /// MenuFSM.initialWorldSelectionTarget and gameState.worlds indexes; PlaceBackGrounds pairs
    /// entry i with worlds[i].
    /// </summary>
    protected ForgeGuiBackground[] backgrounds = new ForgeGuiBackground[3];
    /// <summary>
    /// Sign of the world currently centred; set to null once a drag sends it off, so its exit is
    /// played only once.
    /// </summary>
    protected Animation signAnimation;
    protected Animation[] signAnimations = new Animation[3];
    private bool selected = false;
    private Vector2 beginPosition;
    private Vector2 currentPosition;
    /// <summary>
    /// Angle still to be applied: Update moves 35% of it into currentAngle each frame until what is
    /// left is within 0.01.
    /// </summary>
    public float rotationAmount;
    /// <summary>
    /// Horizontal travel since the finger went down, normalised to frame time; a release below
    /// minMovementAmount counts as a tap.
    /// </summary>
    protected float movementAmount = 0.0f;
    public float minMovementAmount = 10.0f;
    public ForgeAction iceTapAction;
    public ForgeAction jungleTapAction;
    public ForgeAction desertTapAction;

    protected Vector3 swipeStartPos;
    protected float swipeStartTime;
    /// <summary>
    /// Compared with the horizontal position change per second of real time between finger down and
    /// finger up.
    /// </summary>
    public float swipeSpeedThreshold;

    public AudioClip tapSound;
    public AudioClip lockedTapSound;
    public AudioClip slideinSound;
    public AudioClip swingSound;

    public WorldSelectionHand hand;

    public override void Start()
    {
        base.Start();

        backgrounds[0] = iceBackground;
        backgrounds[1] = jungleBackground;
        backgrounds[2] = desertBackground;

        signAnimations[0] = GameObject.Find("IceSign").GetComponent<Animation>();
        signAnimations[1] = GameObject.Find("JungleSign").GetComponent<Animation>();
        signAnimations[2] = GameObject.Find("DesertSign").GetComponent<Animation>();

        movementAmount = 0.0f;
        ClampCurrentAngle();
        ComputeWorldsRotation();
        RotateWorlds();
        // Left set so Update eases toward targetWorld from the first frame.
        rotateToWorld = true;
    }

    /// <summary>
    /// Selects worlds[targetIndex] from code: plays its sign, remembers the index in MenuFSM and
    /// lets Update rotate there.
    /// </summary>
    public void RotateToTarget(int targetIndex)
    {
        signAnimation = signAnimations[targetIndex];
        signAnimation.Play("WorldSignEnter");
        targetWorld = worlds[targetIndex];
        MenuFSM.initialWorldSelectionTarget = targetIndex;
        ClampCurrentAngle();
        ComputeWorldsRotation();
        RotateWorlds();
        rotateToWorld = true;
    }

    public override bool OnConsumeInput(AppFSM.InputEvent e)
    {
        if(e is AppFSM.TouchEvent)
        {
            AppFSM.TouchEvent te = (AppFSM.TouchEvent)e;
            // Multi-touch is consumed without moving the carousel.
            if (te.touchCountThisFrame > 1)
                return true;

            switch(te.phase)
            {
                case TouchPhase.Began: //finger down
                    // Only a touch that starts inside the control is claimed; later phases are
                    // handled only while selected is set.
                    if(IsTouchInside(te))
                    {
                        FingerDown(te);
                        return true;
                    }
                break;

                case TouchPhase.Moved:
                    if(selected)
                    {                        
                        // deltaPosition is scaled by Time.deltaTime over the touch's own deltaTime
                        // so it counts per frame; e.g. 6 px reported over 0.02 s in a 0.016 s
                        // frame adds 4.8.
                        movementAmount += UnityEngine.Mathf.Abs(te.deltaPosition.x * (Time.deltaTime/te.deltaTime));
                        // The first drag past the threshold releases the pull toward targetWorld;
                        // a Moved event is never reported as consumed.
                        if(rotateToWorld && movementAmount >= minMovementAmount)
                        {
                            startRotatingWorlds();
                        }
                        FingerMoved(te);
                    }
                break;

                case TouchPhase.Ended: //finger up
                    if(selected)
                    {
                        FingerUp(te);
                        return true;
                    }
                break;
            }
        }
        return false;
    }

    /// <summary>
    /// Switches to free dragging: drops the target pull and any pending rotation, and sends the
    /// current sign off with the swing sound.
    /// </summary>
    protected void startRotatingWorlds()
    {
        rotateToWorld = false;
        rotationAmount = 0.0f;
        if (signAnimation != null)
        {
            signAnimation.Play("WorldSignExit");
            signAnimation = null;
            if (swingSound != null)
                AlohaFSM.audioHub.Play(swingSound, true, false, 1.0f);
        }
    }

    public void FingerDown(AppFSM.TouchEvent te)
    {
        swipeStartPos = te.position;
        swipeStartTime = Time.time;
        selected = true;
        movementAmount = 0.0f;
    }

    private void FingerMoved(AppFSM.TouchEvent te)
    {
        if(selected)
        {
            // Converts pixels to world units from the orthographic height; e.g. size 5 on a 1000
            // px screen gives 0.01, so a 20 px drag at frame rate subtracts 10*20*0.01 = 2 from
            // rotationAmount.
            float worldUnitsPerPixel = (2.0f*Camera.mainCamera.orthographicSize)/Camera.mainCamera.GetScreenHeight();
            rotationAmount -= 10.0f*te.deltaPosition.x*(Time.deltaTime/te.deltaTime)*worldUnitsPerPixel;
        }
    }

    public void FingerUp(AppFSM.TouchEvent te)
    {
        Vector3 endPos = te.position;
        float endTime = Time.time;

        float travelDistance = endPos.x - swipeStartPos.x;
        float elapsedTime = endTime - swipeStartTime;
        // Positive when the finger moved right; dividing by the time since FingerDown gives the
        // swipe speed.
        float travelSpeed = travelDistance / elapsedTime;

        if (Math.Abs(travelSpeed) >= swipeSpeedThreshold)
        {
            selected = false;
            rotateToWorld = true;

            int newIndex = 0;
            // Finds the world that Closer ranks ahead of all others, starting from index 0.
            for (int i = 1; i < worlds.Length; ++i)
            {
                World nextWorld = worlds[i];
                if (nextWorld.Closer(worlds[newIndex]))
                    newIndex = i;
            }

            float worldAngle = worlds[newIndex].realAngle;
            // A left swipe (negative speed) advances one index only when the closest world's
            // realAngle is positive, wrapping past the last index to 0. A right swipe steps back
            // only when that angle is negative, wrapping below 0 to the last index. E.g. closest
            // index 2 at a positive angle with a left swipe gives 3, which wraps to 0.
            if (travelSpeed < 0.0f)
            {
                if (worldAngle > 0.0f)
                    ++newIndex;

                if (newIndex >= worlds.Length)
                    newIndex = 0;
            }
            else
            {
                if (worldAngle < 0.0f)
                    --newIndex;

                if (newIndex < 0)
                    newIndex = worlds.Length - 1;
            }

            targetWorld = worlds[newIndex];
            MenuFSM.initialWorldSelectionTarget = newIndex;

            // The outgoing sign is played off before the new one enters, so only one sign stays
            // in.
            if (signAnimation != null) {
                signAnimation.Play("WorldSignExit");
                if (swingSound != null)
                    AlohaFSM.audioHub.Play(swingSound, true, false, 1.0f);
            }
            signAnimation = signAnimations[newIndex];
            signAnimation.Play("WorldSignEnter");
            if (slideinSound != null)
                AlohaFSM.audioHub.Play(slideinSound, true, false, 1.0f);
        }
        else if (movementAmount < minMovementAmount)
        {
            // A short, slow touch acts as a tap on targetWorld without changing the rotation
            // state.
            selected = false;

            // Ice only needs to be unlocked; jungle and desert must also be purchased. A missing
            // action or a failed check plays the locked sound instead.
            if(targetWorld == iceWorld)
            {
                if(iceTapAction != null && !AlohaFSM.gameState.worlds[0].Locked)
                {
                    iceTapAction.PerformAction();
                    if (tapSound != null)
                        AlohaFSM.audioHub.Play(tapSound, true, false, 1.0f);
                }
                else
                {
                     if (lockedTapSound != null)
                        AlohaFSM.audioHub.Play(lockedTapSound, true, false, 1.0f);
                }
            }
            if(targetWorld == jungleWorld)
            {
                if(jungleTapAction != null && !AlohaFSM.gameState.worlds[1].Locked && AlohaFSM.gameState.worlds[1].Purchased)
                {
                    jungleTapAction.PerformAction();
                    if (tapSound != null)
                        AlohaFSM.audioHub.Play(tapSound, true, false, 1.0f);
                }
                else
                {
                    if (lockedTapSound != null)
                        AlohaFSM.audioHub.Play(lockedTapSound, true, false, 1.0f);
                }
            }
            if(targetWorld == desertWorld)
            {
                if(desertTapAction != null && !AlohaFSM.gameState.worlds[2].Locked && AlohaFSM.gameState.worlds[2].Purchased)
                {
                    desertTapAction.PerformAction();
                    if (tapSound != null)
                        AlohaFSM.audioHub.Play(tapSound, true, false, 1.0f);
                }
                else
                {
                    if (lockedTapSound != null)
                        AlohaFSM.audioHub.Play(lockedTapSound, true, false, 1.0f);
                }
            }

            // The tapped world's Lock child plays its animation when its cover is shown and not
            // already playing.
            targetWorld.image.transform.FindChild("Lock").GetComponent<WorldLock>().HasBeenClicked();
        }
        else {
            // Slow drag: rotateToWorld resumes the pull toward targetWorld, and the closest
            // world's index is recorded and its sign entered.
            selected = false;
            rotateToWorld = true;

            int newIndex = 0;
            for (int i = 1; i < worlds.Length; ++i)
            {
                World nextWorld = worlds[i];
                if (nextWorld.Closer(worlds[newIndex]))
                    newIndex = i;
            }

            MenuFSM.initialWorldSelectionTarget = newIndex;
            signAnimation = signAnimations[newIndex];
            signAnimation.Play("WorldSignEnter");
            if (slideinSound != null)
                AlohaFSM.audioHub.Play(slideinSound, true, false, 1.0f);
        }
    }

    private float GetReferenceCameraHeight()
    {
        // Walks up from the parent to the first ForgeGuiRoot and doubles its reference size into a
        // full height; if none is found it returns 0, which puts every background at x = 0.
        GameObject current = transform.parent.gameObject;
        while (current != null)
        {
            ForgeGuiRoot fgr = current.GetComponent<ForgeGuiRoot>();
            if (fgr != null)
                return fgr.referenceCameraSize * 2.0f;
            Transform parent = current.transform.parent;
            current = parent != null ? parent.gameObject : null;
        }
        return 0.0f;
    }

    private void PlaceBackGrounds()
    {
        float referenceCameraHeight = GetReferenceCameraHeight();
        float cameraAspect = Camera.mainCamera.aspect;
        float referenceCameraWidth = referenceCameraHeight * cameraAspect;
        for (int i = 0; i < backgrounds.Length; ++i)
        {
            World world = worlds[i];
            ForgeGuiBackground background = backgrounds[i];
            Vector3 position = background.transform.localPosition;

            // One worldOffsetAngle of rotation shifts a background by one reference width; e.g.
            // realAngle = -worldOffsetAngle gives factor 1 and x = width.
            float offsetFactor = -world.realAngle / worldOffsetAngle;
            position.x = offsetFactor * referenceCameraWidth;

	    // A background within one unit of centre gets z -0.2 and the others get -0.1, so the
	    // centred one sorts apart from the rest.
	    if (Mathf.Abs (position.x) < 1)
		    position.z = -0.2f;
	    else
		    position.z = -0.1f;

            background.transform.localPosition = position;
        }
    }

    /// <summary>
    /// Restarts the hand and every world's animation using the hand's duration and its negated
    /// initial timeout; Update calls this every frame while a finger is down.
    /// </summary>
    public void resetAnimations()
    {
        hand.Reset();
        foreach (World w in worlds)
        {
            w.resetAnimation(hand.GetAnimationDurationInSeconds(), -hand.initialTimeout);
        }
    }

    private void Update()
    {
        if (selected)
            resetAnimations();

        // Re-pinned each frame so the easing chases the target's current angle rather than a stale
        // remainder.
        if (rotateToWorld)
            rotationAmount = -targetWorld.realAngle;

        if (Mathf.Abs(rotationAmount) > 0.01f)
        {
            // Exponential easing: e.g. 10 leaves 6.5, then 4.225, each frame moving the difference
            // into currentAngle.
            float increment = 0.35f * rotationAmount;
            rotationAmount -= increment;
            currentAngle += increment;
        }

        ClampCurrentAngle();
        ComputeWorldsRotation();
        RotateWorlds();

        // Selection is checked only while settling toward a target; jungle and desert also need
        // the shop's JungleAndDesert flag and an unlocked world.
        if (rotateToWorld)
        {
            iceWorld.CheckSelection();

            if (AlohaFSM.gameState.shop.JungleAndDesert)
            {
                if (!AlohaFSM.gameState.worlds[1].Locked)
                    jungleWorld.CheckSelection();
                if (!AlohaFSM.gameState.worlds[2].Locked)
                    desertWorld.CheckSelection();
            }
        }
        // Runs after rotation so the backgrounds use this frame's angles.
        PlaceBackGrounds();
    }
}
