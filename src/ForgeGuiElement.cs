using UnityEngine;

/// <summary>
/// Clas for a GUI sprite.
/// Also takes care of correctly scaling the element to fit different resolutions.
/// </summary>
public class ForgeGuiElement : MonoBehaviour
{
	protected ForgeSprite guiElementSprite = null;
	
    /// <summary>
    /// Whether this element should be adapted based on aspect ratio of the current physical screen, relative to the
    /// reference aspect ration of the screen the GUI was designed for.
    ///
    /// Example: GUI was designed for an iPhone3 with 480x320. Ref. aspect ratio is 1.5. Physical screen is an iPhone5
    /// with 1136x640. Aspect ratio is 1.775, so +18.33%. All GUI elements im being adapted as specified, to take the
    /// wider screen into account:
    ///     - if only adapt position is true, X-position will be increased by 18.33%
    ///     - if only adapt size is true, X-size will be increased by 18.33%
    ///     - if both are true, both position and sise will be increased by 18.33%
    ///     - if both are false, the object will stay where it is and is not resized at all
    /// </summary>
    public bool adaptPosition = true;
    public bool adaptSize = true;
    /// <summary>
    /// When the sprite is resized, the smaller of the x and y factors is used on both axes; since
    /// the y factor is always 1, the element never grows.
    /// </summary>
    public bool keepAspectRatio = true;

	/// <summary>
	/// Gets or sets the anchor type for this GUI element.
	/// The AnchorType tells us where the pivot point of the element is located.
	/// This is just a GUI-friendly wrapper for the ForgeSprite's AnchorType property.
	/// </summary>
	/// <value>
	/// The anchor type.
	/// </value>
	public ForgeSprite.AnchorType anchorType
	{
		get
		{
			if(guiElementSprite == null)
			{
				guiElementSprite = GetComponent<ForgeSprite>();
				if(guiElementSprite == null)
				{
					return ForgeSprite.AnchorType.Centre;
				}
			}
			return guiElementSprite.anchorType;
		}
		set
		{
			if(guiElementSprite == null)
			{
				guiElementSprite = GetComponent<ForgeSprite>();
			}
			if(guiElementSprite != null)
			{
				guiElementSprite.anchorType = value;
			}
		}
	}
	

	/// <summary>
	/// Gets the original aspect ratio for this GUI element.
	/// </summary>
	/// <returns>
	/// The aspect ratio.
	/// </returns>
	protected float GetOriginalAspectRatio()
	{
		Transform parent = transform.parent;
		while (parent != null) {
			ForgeGuiRoot guiRoot = parent.GetComponent<ForgeGuiRoot>();
			if (guiRoot != null) {
				return guiRoot.referenceWidth / guiRoot.referenceHeight;
			}
			parent = parent.parent;
		}
		
		return 1.0f;
	}

	/// <summary>
	/// Gets the size of the original area that this GUI element was designed for.
	/// </summary>
	/// <returns>
	/// The original size.
	/// </returns>
	protected Vector2 GetOriginalSize()
	{
		Transform parent = transform.parent;
		while (parent != null) {
			ForgeGuiRoot guiRoot = parent.GetComponent<ForgeGuiRoot>();
			if (guiRoot != null) {
				return new Vector2(guiRoot.referenceWidth, guiRoot.referenceHeight);
			}
			parent = parent.parent;
		}
		
		return new Vector2();
	}
	
	/// <summary>
	/// Transforms the position to a coordinate system as explained above.
	/// </summary>
	protected virtual void adaptResolution()
	{
		//first compute how the screen has changed from thje aspect with wich we worked
		float originalAspectRatio = GetOriginalAspectRatio();
		float camAspect = Camera.mainCamera.aspect;

		float scaleX = 1.0f;
		float scaleY = 1.0f;
		scaleX = camAspect / originalAspectRatio;

		float sx = scaleX;
		float sy = scaleY;
		
		ForgeGuiElement ourParent = null;
		ForgeGuiBackground ourBackgroundParent = null;
		
		if (gameObject.transform.parent) {
			ourParent = gameObject.transform.parent.gameObject.GetComponent<ForgeGuiElement>();
			ourBackgroundParent = gameObject.transform.parent.gameObject.GetComponent<ForgeGuiBackground>();
		}
		
		if (adaptPosition) {
			Vector3 position = transform.localPosition;
			
			// A top-level element only moves in x, because the aspect change is horizontal only.
			if (ourParent == null && ourBackgroundParent == null) {
				position.x *= sx;
			}
			else if(ourParent != null)
			{
				// Children follow the parent's size adaptation so that they stay in place on the
				// resized parent; if the parent is not resized, they keep their position.
				if(ourParent.adaptSize)
				{

					if(ourParent.keepAspectRatio)
					{
						float uniformScale = sx <= sy ? sx : sy;
						sx = uniformScale;
						sy = uniformScale;
					}
					
					position.x *= sx;
					position.y *= sy;
				}
			}
			else if(ourBackgroundParent != null)
			{
				Vector2 bgScale = ourBackgroundParent.GetBackgroundScale();
				
				position.x *= bgScale.x;
				position.y *= bgScale.y;
			}

			transform.localPosition = position;
		}
		
		//now we're adapting the actual size, if required to
		if (adaptSize) {
			ForgeSprite sprite = gameObject.GetComponent<ForgeSprite>();
			if (sprite != null) {
				if(keepAspectRatio)
				{
					float uniformScale = scaleX <= scaleY ? scaleX : scaleY;
					scaleX = uniformScale;
					scaleY = uniformScale;
				}
				
				Vector2 spriteScale = sprite.spriteScale;
				spriteScale.x *= scaleX;
				spriteScale.y *= scaleY;
				sprite.spriteScale = spriteScale;

				// adjust this element's pivot point
				Vector2 pivot = sprite.pivot;
				// The pivot is in sprite units, so it is scaled together with the sprite so that
				// the anchor keeps its relative place.
				pivot.x *= scaleX;
				pivot.y *= scaleY;
				sprite.pivot = pivot;
			}
		}
	}
    
	// Use this for initialization
	public virtual void Start ()
	{
		adaptResolution();
	}
    
// Called whenever a pointer event comes
    public virtual bool OnConsumeInput(AppFSM.InputEvent e)
    {
        return false;
    }
    
    protected virtual bool IsTouchInside(AppFSM.TouchEvent te)
    {
        // Requires a BoxCollider on the element; without one this call throws.
        BoxCollider boxCollider = gameObject.GetComponent<BoxCollider>();
        Ray ray = Camera.mainCamera.ScreenPointToRay(new Vector3(te.position.x, te.position.y, 0));

        return boxCollider.bounds.IntersectRay(ray);
    }
}
