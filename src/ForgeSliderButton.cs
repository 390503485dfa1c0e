/*
 * Turns a GUI element into a horizontal slider knob driven by single touches. After the base class
 * adapts position and size, the adaptResolution override fixes the range from
 * minHorizontalPosition to maxHorizontalPosition, using the adapted start x and a sliderLength
 * scaled the same way the position was. OnConsumeInput sends a touch that begins inside the
 * collider to FingerDown, later moves to FingerMoved and the end or cancel to FingerUp, with the
 * selected flag tying these together. Dragging clamps x to the range and stores the matching 0 to
 * 100 percentage. The optional press, move and release actions fire along the way.
 */
using UnityEngine;

public class ForgeSliderButton : ForgeGuiElement
{
	[HideInInspector]
	public int _normalAtlasIndex = 0;
	[HideInInspector]
	public int _normalTextureIndex = 0;
	public string normalTexture;
	
	[HideInInspector]
	public int _pressedAtlasIndex = 0;
	[HideInInspector]
	public int _pressedTextureIndex = 0;
	public string pressedTexture;
	
	public AudioClip onPressedSound;
	public AudioClip onReleasedSound;
	
	public Color normalColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	public Color pressedColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	
	protected ForgeSprite sprite;
	protected AudioSource audioSource;
	
	protected bool selected;
	
	public ForgeAction pressedAction;
	public ForgeAction movedAction;
	public ForgeAction releasedAction;
	
	public float sliderLength;
	protected float maxHorizontalPosition;
	protected float minHorizontalPosition;
	protected float _percentage = 0;
	
	/// <summary>
	/// The setter clamps to 0..100, so 130 becomes 100; it only stores the number and does not move
	/// the knob, which is SetPositionToPercentage's job.
	/// </summary>
	public float percentage
	{
		get
		{
			return _percentage;
		}
		set
		{
			_percentage = value;
			if(_percentage < 0.0f)
			{
				_percentage = 0.0f;
			}
			if(_percentage > 100.0f)
			{
				_percentage = 100.0f;
			}
		}
	}
    
    /// <summary>
	/// Transforms the position to a coordinate system as explained above.
	/// </summary>
	override protected void adaptResolution()
	{
		// The base call adapts localPosition first, so the range below starts from the already
		// scaled x.
		base.adaptResolution();
			
		////////////////////////////////////////////////////////
		
		//now we are going to compute where our slider ends,
		//if the slider should be adapted
		
		//first compute how the screen has changed from the aspect with wich we worked
		float originalAspectRatio = GetOriginalAspectRatio();
		
		// Uses the screen's pixel aspect; a 960x640 reference (1.5) on a 1136x640 screen (1.775)
		// gives scaleX of about 1.183, so a sliderLength of 2 spans about 2.37 units.
		float aspectRatio = (float)Screen.width / Screen.height;
		float scaleX = aspectRatio /  originalAspectRatio;
		
		ForgeGuiElement ourParent = null;
		ForgeGuiBackground ourBackgroundParent = null;
		
		if (gameObject.transform.parent) {
			ourParent = gameObject.transform.parent.gameObject.GetComponent<ForgeGuiElement>();
			ourBackgroundParent = gameObject.transform.parent.gameObject.GetComponent<ForgeGuiBackground>();
		}
		
		if (adaptPosition) {
			
			if (ourParent == null && ourBackgroundParent == null) {
				minHorizontalPosition = transform.localPosition.x;
				maxHorizontalPosition = transform.localPosition.x + sliderLength * scaleX;
			}
			else if(ourParent != null)
			{
				if(ourParent.adaptSize)
				{
					if(ourParent.keepAspectRatio)
					{
						// A parent keeping its aspect makes the base class scale uniformly by the
						// smaller of the x factor and 1, so the length is capped the same way.
						scaleX = scaleX <= 1.0f ? scaleX : 1.0f;
					}
					minHorizontalPosition = transform.localPosition.x;
					maxHorizontalPosition = transform.localPosition.x + sliderLength * scaleX;
				}
				else
				{
					minHorizontalPosition = transform.localPosition.x;
					maxHorizontalPosition = transform.localPosition.x + sliderLength;
				}
			}
			else if(ourBackgroundParent != null)
			{
				Vector2 bgScale = ourBackgroundParent.GetBackgroundScale();
				
				minHorizontalPosition = transform.localPosition.x;
				maxHorizontalPosition = transform.localPosition.x + sliderLength * bgScale.x;
			}
		}
		else
		{
			// Position is not adapted here, so the range keeps its authored length.
			minHorizontalPosition = transform.localPosition.x;
			maxHorizontalPosition = transform.localPosition.x + sliderLength;
		}
	}

	// Use this for initialization
	void Awake ()
	{
		// Caches the sprite and audio source before any Start runs.
		sprite = gameObject.GetComponent<ForgeSprite>();
		audioSource = gameObject.GetComponent<AudioSource>();
	}
	
	public override void Start()
	{
		//initially, sprite is off
		//(this must be called now, after normal positioning and such has happened)
		
		base.Start();
		
		selected = false;
		
		ForgeSprite sprite = gameObject.GetComponent<ForgeSprite>();
		if (sprite != null) {
			sprite.textureName = normalTexture;
		}

		audioSource = gameObject.GetComponent<AudioSource>();
	}

	//Called whenever a pointer event comes
	public override bool OnConsumeInput(AppFSM.InputEvent e)
	{
		AppFSM.TouchEvent te = e as AppFSM.TouchEvent;
		if(te != null)
		{
			// Frames with more than one touch are ignored, so a second finger never drags the
			// knob.
			if(te.touchCountThisFrame > 1)
			{
				return false;
			}
		
			switch(te.phase)
			{
				case TouchPhase.Began:
					if(IsTouchInside(te))
					{
						FingerDown();
						return true;
					}
					break;
					
				case TouchPhase.Moved:
					// Moves are not reported as consumed, so other handlers still receive them
					// while the knob follows.
					if(selected)
					{
						FingerMoved(te);
					}
					break;
				
				// A cancel is handled like a lift, so the knob does not stay in the pressed look.
				case TouchPhase.Canceled:
				case TouchPhase.Ended:
					if(selected)
					{
						FingerUp();
						return true;
					}
					break;
			}
		}
		return false;
	}
	
	private void FingerDown()
	{
		selected = true;
		
		if(pressedAction != null)
		{
			pressedAction.PerformAction();
		}
		
		if (onPressedSound != null && audioSource != null) {
			audioSource.clip = onPressedSound;
			audioSource.Play();
		}
		
		ForgeSprite sprite = gameObject.GetComponent<ForgeSprite>();
		if (sprite != null) {
			sprite.textureName = pressedTexture;
			sprite.color = pressedColor;
		}
	}
	
	private void FingerUp()
	{
		// Visuals reset even without a press; the release action and sound only run if a press was
		// active, so a stray end event triggers neither.
		ForgeSprite sprite = gameObject.GetComponent<ForgeSprite>();
		if (sprite != null) {
			sprite.textureName = normalTexture;
			sprite.color = normalColor;
		}
		
		if(selected)
		{
			selected = false;
			
			if (releasedAction != null)	
			{
				releasedAction.PerformAction();
			}
			
            //sound
            if(onReleasedSound != null && audioSource != null) {
                audioSource.clip = onReleasedSound;
                audioSource.Play();
            }
		}
	}
	
	/// <summary>
	/// For a range of 0..2, x = -0.3 gives 0 and x = 2.5 gives 2.
	/// </summary>
	private float ClampPosition(float xPos)
	{
		if(xPos < minHorizontalPosition)
		{
			xPos = minHorizontalPosition;
		}
		
		if(xPos > maxHorizontalPosition)
		{
			xPos = maxHorizontalPosition;
		}
		
		return xPos;
	}
	
	public void SetPositionToPercentage(float perc)
	{
		Vector3 pos = transform.localPosition;
		// perc is not clamped and the stored percentage is left as is; with min 0, max 2 and perc
		// 25, x becomes 0.5.
		pos.x = minHorizontalPosition + perc * 0.01f * (maxHorizontalPosition - minHorizontalPosition);
		transform.localPosition = pos;
	}
	
	private void SetPercentageToPosition(float xPos)
	{
		// The inverse of SetPositionToPercentage, called only with a clamped x, so the result
		// stays in 0..100; x = 1.5 on 0..2 gives 75.
		_percentage = (xPos - minHorizontalPosition) * 100.0f / (maxHorizontalPosition - minHorizontalPosition);
	}
	
	private void FingerMoved(AppFSM.TouchEvent te)
	{
		if(selected)
		{		
			// Very small touch delta times are skipped because the time ratio below would blow the
			// movement up.
			if (te.deltaTime > 0.002f) {
				Vector3 pos = transform.localPosition;
				
				// World units per screen pixel for the orthographic camera; a size of 5 over 640
				// pixels gives 10 / 640 = 0.015625.
				float scale = (2f * Camera.mainCamera.orthographicSize) / (Camera.mainCamera.GetScreenHeight());
				
				// The touch delta is rescaled by frame time over touch time; with equal times a
				// 32-pixel drag moves x by 0.5 units at the scale above.
				pos.x += scale * (te.deltaPosition.x * (Time.deltaTime/te.deltaTime));
				
				pos.x = ClampPosition(pos.x);
				// The percentage comes from the clamped x before it is written back, so
				// movedAction sees the new value.
				SetPercentageToPosition(pos.x);
				
				transform.localPosition = pos;
				Utils.Log("[slider got input] {0} [delta app/touch] {1}/{2} [local x] {3}", te, Time.deltaTime, te.deltaTime, pos.x);
				
				if(movedAction != null)
				{
					movedAction.PerformAction();
				}
			} else {
				Utils.Log("[slider got input with delta time too low]");
			}
		}
	}
	
	void Update ()
	{
		
	}
}
