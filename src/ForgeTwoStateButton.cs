/*
 * Turns single-finger touch events into a press-and-release button. It swaps a ForgeSprite's
 * texture name and color between a normal look and a pressed look, and fires optional actions and
 * sounds. OnConsumeInput sends each touch phase to FingerDown, FingerEnter, FingerExit or
 * FingerUp. The selected flag marks a press that began inside the button, and fingerIn tracks
 * whether the finger is over it right now. With autoRelease off, a release inside keeps the
 * pressed look and sets holdInput, which claims later single-finger touches until ForceRelease
 * runs; OnDisable also calls ForceRelease.
 */
using UnityEngine;

///<summary>
/// Forge button class with two states. Switch back and forth to test actions.
///<summary>
public class ForgeTwoStateButton : ForgeGuiElement
{
    public Color normalColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public Color pressedColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    /// <summary>
    /// When false, lifting the finger inside the button keeps the pressed texture and color and
    /// locks input until ForceRelease is called.
    /// </summary>
    public bool autoRelease = true;

    [HideInInspector] public int _normalAtlasIndex = 0;
    [HideInInspector] public int _normalTextureIndex = 0;

    public string normalTexture = null;

    [HideInInspector] public int _pressedAtlasIndex = 0;
    [HideInInspector] public int _pressedTextureIndex = 0;

    public string pressedTexture = null;

    public AudioClip onPressedSound = null;
    public AudioClip onReleasedSound = null;

    /// <summary>
    /// Set only by FingerUp when autoRelease is false and the touch ends inside; while true,
    /// OnConsumeInput claims each single-finger touch without acting on it.
    /// </summary>
    private bool holdInput = false;

    protected ForgeSprite sprite;
    protected AudioSource audioSource;
    /// <summary>
    /// selected is true from a Began inside the button until Ended or Canceled; fingerIn flips as
    /// the finger crosses the button's edge during that press.
    /// </summary>
    protected bool selected;
    protected bool fingerIn;

    public ForgeAction pressedAction = null;
    public ForgeAction exitAction = null;
    public ForgeAction releasedAction = null;

    private void Awake()
    {
        sprite = this.gameObject.GetComponent<ForgeSprite>();
        audioSource = this.gameObject.GetComponent<AudioSource>();
    }

    // Use this for initialization
    public override void Start()
    {
        base.Start();

        selected = false;
        holdInput = false;

        //Initialize to normal texture
        ForgeSprite textureComponent = this.gameObject.GetComponent<ForgeSprite>();
        if (textureComponent)
        {
            textureComponent.textureName = normalTexture;
        }

        audioSource = this.gameObject.GetComponent<AudioSource>();
    }

    public override bool OnConsumeInput(AppFSM.InputEvent e)
    {
        if (e is AppFSM.TouchEvent)
        {
            AppFSM.TouchEvent te = (AppFSM.TouchEvent)e;
            // Multi-touch frames are checked before holdInput and left unclaimed, so they pass
            // through even while the button is locked.
            if (te.touchCountThisFrame > 1)
            {
                return false;
            }

            if (holdInput)
            {
                return true;
            }

            switch (te.phase)
            {
                case TouchPhase.Began:
                    // A press that starts outside is not claimed and never sets selected, so that
                    // finger's later Moved and Ended events are ignored too.
                    if (IsTouchInside(te))
                    {
                        fingerIn = true;
                        FingerDown(te);
                        return true;
                    }

                    break;
                case TouchPhase.Moved:
                    // Moving across the edge only toggles between the normal and pressed look; the
                    // press itself is not released.
                    if (selected)
                    {
                        if (!IsTouchInside(te) && fingerIn == true)
                        {
                            fingerIn = false;
                            FingerExit();
                        }
                        else if (IsTouchInside(te) && fingerIn == false)
                        {
                            fingerIn = true;
                            FingerEnter();
                        }

                        return true;
                    }

                    break;
                // Canceled is handled like Ended, so an interrupted touch runs FingerUp, and
                // IsTouchInside on its last position decides whether releasedAction fires.
                case TouchPhase.Canceled:
                case TouchPhase.Ended:
                    if (selected)
                    {
                        fingerIn = false;
                        FingerUp(te);
                        return true;
                    }

                    break;
            }
        }

        return false;
    }

    /// <summary>
    /// Clears the input lock and restores the normal look; selected and fingerIn are left as they
    /// are.
    /// </summary>
    public void ForceRelease()
    {
        holdInput = false;

        //Initialize to normal texture
        ForgeSprite textureComponent = this.gameObject.GetComponent<ForgeSprite>();
        if (textureComponent)
        {
            textureComponent.textureName = normalTexture;
            textureComponent.color = normalColor;
        }
    }

    /// <summary>
    /// The order is: mark selected, run pressedAction, play the sound, then switch to the pressed
    /// texture and color.
    /// </summary>
    protected virtual void FingerDown(AppFSM.TouchEvent te)
    {
        //Modify state
        selected = true;

        //Send action, if any
        if (pressedAction != null)
        {
            pressedAction.PerformAction();
        }

        //Audio handling
        if (this.onPressedSound != null)
        {
            AlohaFSM.audioHub.Play(this.onPressedSound, true, false, 1.0f);
        }

        //Change texture
        ForgeSprite textureComponent = this.gameObject.GetComponent<ForgeSprite>();
        if (textureComponent)
        {
            textureComponent.textureName = pressedTexture;
            textureComponent.color = pressedColor;
        }
    }

    protected virtual void FingerUp(AppFSM.TouchEvent te)
    {
        selected = false;

        bool unlockRelease = true;
        // The action and sound run only when the finger lifts inside; a release outside just
        // restores the normal look.
        if (IsTouchInside(te))
        {
            // Example: with autoRelease false and the finger lifted inside, releasedAction still
            // runs, but the texture stays pressed and holdInput locks input.
            if (autoRelease == false)
            {
                unlockRelease = false;
                holdInput = true;
            }

            //Action handling
            if (releasedAction != null)
            {
                releasedAction.PerformAction();
            }

            //Audio handling
            if (this.onReleasedSound != null)
            {
                AlohaFSM.audioHub.Play(this.onReleasedSound, true, false, 1.0f);
            }
        }

        if (unlockRelease)
        {
            ForgeSprite textureComponent = this.gameObject.GetComponent<ForgeSprite>();
            if (textureComponent)
            {
                textureComponent.textureName = normalTexture;
                textureComponent.color = normalColor;
            }
        }
    }

    /// <summary>
    /// FingerExit is called only from the Moved case with selected true, so exitAction runs each
    /// time the finger leaves the button during one press.
    /// </summary>
    private void FingerExit()
    {
        //Send action, if any
        if (selected)
        {
            if (exitAction != null)
            {
                exitAction.PerformAction();
            }
        }

        //Change texture
        ForgeSprite textureComponent = this.gameObject.GetComponent<ForgeSprite>();
        if (textureComponent)
        {
            textureComponent.textureName = normalTexture;
            textureComponent.color = normalColor;
        }
    }

    private void FingerEnter()
    {
        //Change texture
        ForgeSprite textureComponent = this.gameObject.GetComponent<ForgeSprite>();
        if (textureComponent)
        {
            textureComponent.textureName = pressedTexture;
            textureComponent.color = pressedColor;
        }
    }

    /// <summary>
    /// Clearing the press state and the lock means a re-enabled button starts unpressed and accepts
    /// input.
    /// </summary>
    void OnDisable()
    {
        selected = false;
        fingerIn = false;
        ForceRelease();
    }

    void Update()
    {
    }
}
