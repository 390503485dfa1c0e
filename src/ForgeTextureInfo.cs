/*
 * Holds a texture's pixel size and two UV corners, readable through getters and written only by
 * Set, which replaces all three together.
 */
using UnityEngine;

public class ForgeTextureInfo
{
	protected Vector2 _size;
	private Vector2 _topLeftUV;
	private Vector2 _bottomRightUV;
	
	public Vector2 size
	{
		get { return _size; }
	}
	
	public Vector2 topLeftUV
	{
		get { return _topLeftUV; }
	}
	
	public Vector2 bottomRightUV
	{
		get { return _bottomRightUV; }
	}

	public void Set(Vector2 size, Vector2 topLeftUV, Vector2 bottomRightUV)
	{
		_size = size;
		_topLeftUV = topLeftUV;
		_bottomRightUV = bottomRightUV;
	}
}
