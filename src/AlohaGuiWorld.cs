/*
 * Spins three world images around a wheel of which only an arc is shown. Each frame, Update
 * advances currentAngle by rotationSpeed and wraps it. It then derives each world's on-screen
 * angle and writes that angle to the world's rotator transform. A world that leaves one edge of
 * the visible arc is parked at 180 degrees while it crosses the hidden arc, then reappears at the
 * opposite edge. Start must run before Update so the arc limits exist, and a resolution change can
 * shrink the wheel radius and image pivots.
 */
using UnityEngine;

public class AlohaGuiWorld : ForgeGuiElement {

	/**
	 * this represents a world and has references for the different game objects
	 * also has an extra flag to rotate back to the selected world
	 */	 
	[System.Serializable]
	public class World {

		public GameObject	rotator;
		public GameObject	image;
		
		public float		realAngle;
		public float		virtualAngle;
		
		/// <summary>
		/// Fetched from image on the first CheckSelection and cached after that.
		/// </summary>
		protected ForgeOnOffGuiImage onOffController = null;
		protected float animationTimeout;
		protected float timeoutStart = 3.0f;
		protected float timeoutEnd = -3.0f;
		
		public static World Closer(World left, World right)
		{
			// Ties return right, so in the nested call in rotateToWorld desert wins over jungle
			// and the inner winner wins over ice.
			if (Mathf.Abs(left.realAngle) < Mathf.Abs(right.realAngle)) {
				return left;
			}
			else {
				return right;
			}
		}
		
		public bool Closer(World other)
		{
			if (Mathf.Abs(this.realAngle) < Mathf.Abs(other.realAngle)) {
				return true;
			}
			else {
				return false;
			}
		}
		
		/// <summary>
		/// Starts a 2-second off period; after it the image blinks until the timer passes endTime,
		/// then the cycle restarts from startTime.
		/// </summary>
		public void resetAnimation(float startTime, float endTime)
		{
			timeoutStart = startTime;
			timeoutEnd = endTime;
			animationTimeout = 2.0f;
		}
		
		public void CheckSelection()
		{
			if (onOffController == null) {
				onOffController = image.GetComponent<ForgeOnOffGuiImage>();
			}
			// The image blinks only within 5 degrees of the centre of the visible arc. While the
			// timer is above zero the image stays off. From zero down to timeoutEnd it is on when
			// the fractional part is at most 0.5: -0.3 is on, -0.7 is off. With the defaults 3 and
			// -3 this gives 3 s off, then 3 s of blinking.
			if (realAngle > -5.0f && realAngle < 5.0f)  {
				animationTimeout -= Time.deltaTime;
				if (animationTimeout <= 0.0f)  {
					if (animationTimeout < timeoutEnd){
						animationTimeout = timeoutStart;
						onOffController.SwitchOff();
						return;
					}
				} else {
					onOffController.SwitchOff();
					return;
				}
				
				if (Mathf.Abs(animationTimeout % 1.0f) <= 0.5f) {
					onOffController.SwitchOn();
				} else {
					onOffController.SwitchOff();
				}
			} else {
				onOffController.SwitchOff();
			}
		}
	}

	public World	iceWorld		= new World();
	public World	desertWorld		= new World();
	public World	jungleWorld		= new World();
	
	public float	worldRadius;
	
	protected World	targetWorld;
	
	protected World[] worlds = new World[3];
	
	public float 	worldOffsetAngle;
	
	protected float totalRotation;
	
	protected float invisibleAngle;
	
	public float 	visibleAngle = 180.0f;
	
	public float 	minAngle;
	public float 	maxAngle;
	
	public float 	currentAngle;
	
	public float	rotationSpeed;
	
	public bool		_rotateToWorld;

	public bool rotateToWorld { get { return _rotateToWorld; } set {
		if (_rotateToWorld != value) {
			
			_rotateToWorld = value;
			
			if (_rotateToWorld) {
				// set new close world
				targetWorld = World.Closer(iceWorld, World.Closer(jungleWorld, desertWorld));
			} else {
				targetWorld = null;
			}
		}
	} }
	
	protected void RecomputeInternalValues()
	{
		// With offset 120 and visible 180 this gives a total of 360, a hidden arc of 180, and
		// limits of -90 and 90.
		totalRotation = worlds.Length * worldOffsetAngle;
		invisibleAngle = totalRotation - visibleAngle;
		minAngle = -visibleAngle / 2.0f;
		maxAngle = - minAngle;
	}

	// Use this for initialization
	public virtual void Start () {
		RecomputeInternalValues();
		
		// worlds already has length 3 from its initializer, so RecomputeInternalValues gets the
		// right count even though the array is filled afterwards.
		worlds[0] = iceWorld; worlds[1] = jungleWorld; worlds[2] = desertWorld;
	}
	
	protected void ComputeWorldsRotation() {
		for (int i = 0; i < worlds.Length; i++) {
			World world = worlds[i];
			// Virtual angles keep the fixed spacing, and the real angle maps them onto the visible
			// arc. Using 120/180: current -60 puts world 2 at -300, which is 210 past -90. That is
			// 30 beyond the hidden arc, giving a real angle of 60, near the right edge.
			world.virtualAngle = this.currentAngle - i * worldOffsetAngle;
			
			if (world.virtualAngle < minAngle) {
				float difference = minAngle - world.virtualAngle;
				if (difference < invisibleAngle) {
					// 180 parks the world opposite the centre of the visible arc while it crosses
					// the hidden part.
					world.realAngle = 180.0f;
				} else {
					float visibleOffset = difference - invisibleAngle;
					while (visibleOffset > totalRotation) {
						visibleOffset -= totalRotation;
					}
					world.realAngle = maxAngle - visibleOffset;
				}
			} else if (world.virtualAngle > maxAngle) {
				float difference = world.virtualAngle - maxAngle;
				if (difference < invisibleAngle) {
					world.realAngle = 180.0f;
				} else {
					float visibleOffset = difference - invisibleAngle;
					world.realAngle = minAngle + visibleOffset;
				}
			} else {
				world.realAngle = world.virtualAngle;
			}
		}
	}
	
	protected void RotateWorlds() {
		for (int i = 0; i < worlds.Length; i++) {
			World world = worlds[i];
			if (world.rotator != null) {
				Vector3 localPosition = world.rotator.transform.localPosition;
				// The rotator sits one radius below its parent origin and turns about z by the
				// real angle; the image is placed one radius above in its own local space.
				localPosition.y = -worldRadius;
				world.rotator.transform.localPosition = localPosition;
				
				Quaternion localRotation = world.rotator.transform.localRotation;
				Vector3 eulerAngles = new Vector3(0.0f, 0.0f, world.realAngle);
				localRotation.eulerAngles = eulerAngles;
				world.rotator.transform.localRotation = localRotation;
			}
			if (world.image != null) {
				Vector3 localPosition = world.image.transform.localPosition;
				localPosition.y = worldRadius;
				world.image.transform.localPosition = localPosition;
			}
		}
	}
	
	protected void ClampCurrentAngle() {
		// Keeps currentAngle within plus or minus totalRotation; worldOffsetAngle must be above
		// zero, or these loops do not end.
		while (currentAngle > totalRotation) {
			currentAngle -= totalRotation;
		}
		while (currentAngle < -totalRotation) {
			currentAngle += totalRotation;
		}
	}

	void Update() {
		this.currentAngle += Time.deltaTime * rotationSpeed;
		
		ClampCurrentAngle();
		ComputeWorldsRotation();
		RotateWorlds();
	}
	
	/**
	 * if to wide modify the size of the wheel
	 * if to high modify the pivot to the visible bottom
	 */
	
	protected override void adaptResolution () {
		base.adaptResolution();
		
		// aspect ratio the assets were created for
		float aspectRatio = GetOriginalAspectRatio();
		
		// aspect ratio the actual screen has
		float screenAspectRation = Camera.mainCamera.aspect;

		// Only ever shrinks. Assets made for 1.5 shown on a 1.333 screen scale radius and pivot y
		// by about 0.89. Wider screens give 1, and nothing changes.
		float difference = Mathf.Min(1f, screenAspectRation/aspectRatio);
		
		if (adaptSize) {
			// we have to change the size of the wheel
			worldRadius *= difference;
			
			adaptWorldPivot(iceWorld, difference);
			adaptWorldPivot(jungleWorld, difference);
			adaptWorldPivot(desertWorld, difference);
		}
		
	}
	
	protected void adaptWorldPivot(World world, float scale) {
		ForgeSprite sprite = world.image.GetComponent<ForgeSprite>();
		
		Vector2 pivot = sprite.pivot;
		
		pivot.y *= scale;
		
		sprite.pivot = pivot;
	}

}
