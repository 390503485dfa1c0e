/*
 * Shows one of two textures on the object's ForgeSprite as an on-off switch, starting in the off
 * state once the base class has adapted position and size in Start. SwitchOn and SwitchOff record
 * the state, swap the sprite's texture name and force the sprite to refresh. IsSwitchedOn reports
 * only the recorded flag, not what the sprite currently shows.
 */
using UnityEngine;

/// <summary>
/// Class for an on-off switch represented by an image.
/// </summary>
public class ForgeOnOffGuiImage : ForgeGuiElement
{
	[HideInInspector]
	public int _offAtlasIndex = 0;
	[HideInInspector]
	public int _offTextureIndex = 0;
	public string offTexture;
	
	[HideInInspector]
	public int _onAtlasIndex = 0;
	[HideInInspector]
	public int _onTextureIndex = 0;
	public string onTexture;
	
	protected bool _isSwitchedOn;
	
	// Use this for initialization
	public override void Start ()
	{
		// Base Start adapts position and size before the switch is reset to off.
		base.Start();
		
		_isSwitchedOn = false;
		
		ForgeSprite sprite = gameObject.GetComponent<ForgeSprite>();
		if (sprite != null) {
			sprite.textureName = offTexture;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public void SwitchOn()
	{
		_isSwitchedOn = true;
		
		ForgeSprite sprite = gameObject.GetComponent<ForgeSprite>();
		if (sprite != null) {
			sprite.textureName = onTexture;
			sprite.ForcedUpdate();
		}
	}
	
	public void SwitchOff()
	{
		_isSwitchedOn = false;
		
		ForgeSprite sprite = gameObject.GetComponent<ForgeSprite>();
		if (sprite != null) {
			sprite.textureName = offTexture;
			sprite.ForcedUpdate();
		}
	}
	
	public bool IsSwitchedOn()
	{
		return _isSwitchedOn;
	}
}
