using UnityEngine;

/// <summary>
/// Background component that takes care of adapting proper sizes depending on the device it is run in.
/// </summary>
public class ForgeGuiBackground : MonoBehaviour {
	
	public enum GuiBackgroundAdaptType
	{
		Stretch,
		AddBorders,
	}
	
	public GuiBackgroundAdaptType adaptTypeWhenSmaller;
	public GuiBackgroundAdaptType adaptTypeWhenLarger;
	
	public float minimumCroppedWidth = 960.0f;
	public float maximumCroppedWidth = 960.0f;
	
	/// <summary>
	/// Multiplies into the existing spriteScale, so running it more than once keeps compounding the
	/// scale.
	/// </summary>
	void adaptResolution()
	{
		Vector2 scale = GetBackgroundScale();
		
		ForgeSprite sprite = gameObject.GetComponent<ForgeSprite>();
		if (sprite != null) {
			Vector2 spriteScale = sprite.spriteScale;
			spriteScale.x *= scale.x;
			spriteScale.y *= scale.y;
			sprite.spriteScale = spriteScale;
		}
	}

	/// <summary>
	/// Gets the original size that the background was designed for.
	/// This is used for correctly scaling the element.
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
	/// Returns a per-axis factor derived from how wide the reference layout becomes at the camera
	/// aspect, compared with the min and max cropped widths.
	/// </summary>
	public Vector2 GetBackgroundScale()
	{
		Vector2 originalSize = GetOriginalSize();
		
		float originalAspectRatio = originalSize.x / originalSize.y;
		float camAspect = Camera.mainCamera.aspect;
		
		float scaleX = 1.0f;
		scaleX = camAspect / originalAspectRatio;
		
		// Example: a 960x640 reference at camera aspect 16/9 gives scaleX about 1.185, so
		// croppedWith is about 1138.
		float croppedWith = originalSize.x * scaleX;
		
		Vector2 scale = new Vector2(1.0f, 1.0f);
		
		//image has now been scaled with regards to the original aspect
		//on larger screens, this scaling might actually be too large
		
		if (croppedWith > maximumCroppedWidth) {
			if (adaptTypeWhenLarger == GuiBackgroundAdaptType.Stretch) {
				scale.x = croppedWith / maximumCroppedWidth;
			}
		}
		
		// When the width is too small, x always shrinks to fit; AddBorders also shrinks y to keep
		// the image's proportions.
		if (croppedWith < minimumCroppedWidth) {
			float scaleToFit = croppedWith / minimumCroppedWidth;
			scale.x = scaleToFit;
			
			if (adaptTypeWhenSmaller == GuiBackgroundAdaptType.AddBorders) {
				scale.y = scaleToFit;
			}
		}
		
		return scale;
	}
	
	// Use this for initialization
	void Start() {
		adaptResolution();
	}

}
