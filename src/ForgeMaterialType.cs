/// <summary>
/// Two material kinds; SPRITE_MULTIPLY is 0 and thus the default value.
/// </summary>
public enum ForgeMaterialType
{
	SPRITE_MULTIPLY,
	SPRITE_COLOR_BLEND,
}
