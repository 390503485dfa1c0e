using System.Collections.Generic;
using UnityEngine;
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

/// <summary>
/// Sprite that builds a four-vertex quad on this object and marks itself dirty on any setting
/// change; the mesh is rebuilt only while dirty and visible, in Update or on first render.
/// </summary>
[ExecuteInEditMode]
public class ForgeSprite : MonoBehaviour
{
	public enum AnchorType 
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Centre,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	// Camera-space size of the quad in the xy-plane (always centred at the local origin)
	public Vector2 _size = new Vector2(128, 128);
	public AnchorType _anchorType = AnchorType.Centre;

	public Vector2 _pivot = new Vector2(0, 0);

	// CCW angle of the plane to rotate about the anchor point
	public float _ccwRotation = 0;
	
	// Sprite scale that is applied after the pivot and anchor offset
	public Vector2 _spriteScale = new Vector2(1.0f, 1.0f);

	public Color _color = new Color(1, 1, 1, 1);

	public int _atlasIndex = 0;
	public int _textureIndex = 0;
	
	// Identifier for the texture, can be found in the texture database
	public string _textureName;
	public ForgeMaterialType _materialType;

	// UV coordinates for tiling
	protected Vector2 _topLeftUv = new Vector2(0f, 1f);
	protected Vector2 _bottomRightUv = new Vector2(1f, 0f);

	public bool _useTextureSize = true;

	// Force collider size same as texture size  
	public bool _forceColliderSize = false;
	// Size of collider along Z axis  
	public float _colliderDepth;
	
	public bool _horizontalFlip = false;
	public bool _verticalFlip = false;

	protected ForgeTextureInfo _textureInfo;
	protected Material _material;

	protected bool _dirty;
	protected Mesh _mesh1;
	protected Mesh _mesh2;
	protected int _currentMesh;	
	protected Vector2 _anchorOffset = new Vector2(0, 0);
	
	protected Mesh _spriteMesh;
	protected MeshFilter _mf;
	protected MeshRenderer _mr;
	protected BoxCollider _boxCollider;
	
	protected Vector3[] _meshVertices;
	protected Color[] _meshColors;
	protected Vector2[] _meshUvs;
	protected int[] _meshIndices;
	
	protected bool _isSpriteVisible = false;
	
	#region Assignment helpers
	/// <summary>
	/// Generic setter that marks the sprite dirty only when the value differs.
	/// Comparer&lt;T&gt;.Default needs T to be comparable, so Vector2 and Color have their own
	/// overloads that use equality instead.
	/// </summary>
	protected void _assignField<T>(ref T targetField, T sourceValue)
	{
		if (Comparer<T>.Default.Compare(targetField, sourceValue) != 0)
		{
			targetField = sourceValue;
			SetDirty(true);
		}
	}
	protected void _assignField(ref Vector2 targetField, Vector2 sourceValue)
	{
		if (sourceValue != targetField)
		{
			targetField = sourceValue;
			SetDirty(true);
		}
	}
	protected void _assignField(ref Color targetField, Color sourceValue)
	{
		if (sourceValue != targetField)
		{
			targetField = sourceValue;
			SetDirty(true);
		}
	}
	#endregion
	
	public Vector2 size
	{
		get { return _size; }
		set { _assignField(ref _size, value); }
	}
	
	// calculate a new offset vector for the relevant anchor point
	protected void _ComputeAnchorOffset()
	{
		// Half extents in texture units, e.g. a 128 x 64 size gives an offset of at most 64 across
		// and 32 down.
		float x_s = size.x/2;
		float y_s = size.y/2;
		_anchorOffset.Set(0,0);
		
		switch(_anchorType)
		{
			case AnchorType.TopLeft:
			case AnchorType.Top:
			case AnchorType.TopRight:
			// Top anchors move the quad down by half its height so the top edge lands on the
			// origin; bottom anchors move it up.
			_anchorOffset.y = -y_s;
			break;
			
			case AnchorType.BottomLeft:
			case AnchorType.Bottom:
			case AnchorType.BottomRight:
			_anchorOffset.y = y_s;
			break;
		}
		
		// Left anchors move the quad right so its left edge sits on the origin. Centre, Top and
		// Bottom keep x at zero.
		switch(_anchorType)
		{
			case AnchorType.TopLeft:
			case AnchorType.Left:
			case AnchorType.BottomLeft:
			_anchorOffset.x = x_s;
			break;
			
			case AnchorType.TopRight:
			case AnchorType.Right:
			case AnchorType.BottomRight:
			_anchorOffset.x = -x_s;
			break;
		}
	}
	
	public AnchorType anchorType
	{
		get { return _anchorType; }
		set
		{
			if(_anchorType != value)
			{
				// Net change of offset from the old anchor to the new one. Example: Centre to
				// TopLeft with size 128 gives (64, -64), which becomes (1, -1) after world
				// scaling.
				Vector2 anchorTransform = new Vector2(0,0);
				anchorTransform -= _anchorOffset; // dis-cancel old transform
				_anchorOffset.Set(0,0);
				_anchorType = value;
				_ComputeAnchorOffset();
				anchorTransform += _anchorOffset;
				
				anchorTransform.x *= kTextureToWorldScale.x;
				anchorTransform.y *= kTextureToWorldScale.y;

				// apply the accumulated anchor change to the Mesh child objects
				for (int i = 0; i < gameObject.transform.GetChildCount();i++)
				{
					Transform child = gameObject.transform.GetChild(i);
					Vector3 childPosition = child.localPosition;
					childPosition.x += anchorTransform.x * spriteScale.x;
					childPosition.y += anchorTransform.y * spriteScale.y;
					child.localPosition = childPosition;
				}
				// apply the negation of the accumulated anchor change to the Sprite object
				// this will cancel the Mesh's transform thus keeping the Mesh in place
				Vector3 spritePosition = transform.localPosition;
				spritePosition.x -= anchorTransform.x * spriteScale.x;
				spritePosition.y -= anchorTransform.y * spriteScale.y;
				transform.localPosition = spritePosition;
				SetDirty(true);
			}
		}
	}
	
	public Vector2 pivot
	{
		get { return _pivot; }
		set { _assignField(ref _pivot, value); }
	}
	
	public Vector2 spriteScale
	{
		get { return _spriteScale; }
		set { _assignField(ref _spriteScale, value); }
	}
	
	public float ccwRotation
	{
		get
		{
			return _ccwRotation;
		}
		
		set
		{
			_assignField(ref _ccwRotation, value);
		}
	}
	#region SpriteMesh Material & Texture management functions

	// set sprite texture by identifier
	public string textureName
	{
		get { return _textureName; }
		set
		{
			if (_textureName != value)
			{
				// Release existing
				_ReleaseCurrentTexture();	
			
				// Acquire new texture
				_textureName = value;
				_AcquireTexture();
			
				SetDirty(true);
			}
		}
	}
		
	/// <summary>
	/// Only the texture is released here; it is acquired again with the new material type in
	/// RebuildMaterial on the next visible rebuild.
	/// </summary>
	public ForgeMaterialType materialType
	{
		get { return _materialType; }
		set
		{
			if (_materialType != value)
			{			
				// Release current texture
				_ReleaseCurrentTexture();
			
				_materialType = value;			
				SetDirty(true);
			}
		}
	}	
	#endregion
	
	public Color color
	{
		get { return _color; }
		set { _assignField(ref _color, value); }
	}
	
	public bool useTextureSize
	{
		get { return _useTextureSize; }
		set { _assignField(ref _useTextureSize, value); }
	}
	
	public bool forceColliderSize
	{
		get { return _forceColliderSize; }
		set { _assignField(ref _forceColliderSize, value); }
	}
	
	public float colliderDepth
	{
		get { return _colliderDepth; }
		set { _assignField(ref _colliderDepth, value); }
	}
	
	public bool horizontalFlip
	{
		get { return _horizontalFlip; }
		set { _assignField(ref _horizontalFlip, value); }
	}
	
	public bool verticalFlip
	{
		get { return _verticalFlip; }
		set { _assignField(ref _verticalFlip, value); }
	}
		
	#region Functions called from update

	protected bool IsDirty()
	{
		return _dirty;
	}

	protected void SetDirty(bool dirtyValue)
	{
		_dirty = dirtyValue;
	}
	
	
	// Retrieves the MeshFilter component OR returns NULL, roughly equivalent to 'as' cast operator in C#
	protected MeshFilter _GetMeshFilter()
	{
		if (_mf == null)
			_mf = GetComponent<MeshFilter>();
		
		return _mf;
	}
	

	protected MeshFilter _CreateMeshFilter()
	{
		MeshFilter mesh_filter = GetComponent<MeshFilter>();
		
		if (mesh_filter == null)
			mesh_filter = gameObject.AddComponent<MeshFilter>();
		
		return mesh_filter;
	}

	protected MeshRenderer _GetMeshRenderer()
	{
		if (_mr == null)
			_mr = GetComponent<MeshRenderer>();
		
		return _mr;
	}
	
	protected MeshRenderer _CreateMeshRenderer()
	{
		MeshRenderer mesh_renderer = GetComponent<MeshRenderer>();
		
		if (mesh_renderer == null)
			mesh_renderer = gameObject.AddComponent<MeshRenderer>();
	
		return mesh_renderer;
	}

	// Constant scaling factor of all vertices
	public static float uniformScale = 0.015625f;

	// Constant scaling vector  
	protected static Vector3 kTextureToWorldScale = new Vector3(uniformScale, uniformScale, uniformScale);

	// Rebuilds mesh according to internal params
	protected void RebuildMesh(Mesh mesh)
	{
		mesh.Clear();

		// With useTextureSize on, the stored size is overwritten by the texture size on each
		// rebuild, so a size assigned earlier does not last.
		if (_useTextureSize && _HasAcquiredTexture())
		{
			_size = _textureInfo.size;
		}
		_ComputeAnchorOffset();

		// Width/height are calculated taking into account texture size only		
		float halfWidth = _size.x / 2f * _spriteScale.x;
		float halfHeight = _size.y / 2f * _spriteScale.y;
		
		// Pivot point
		float pivotX = _pivot.x;
		float pivotY = _pivot.y;

		// Anchor position
		float anchorX = _anchorOffset.x * _spriteScale.x;
		float anchorY = _anchorOffset.y * _spriteScale.y;

		// Set vertice offsets

		// Precalc transform values
		Quaternion quat = new Quaternion();
		// Only the corners are rotated about the quad centre. The pivot and anchor offset are
		// added afterwards and are not rotated.
		quat.eulerAngles = new Vector3(0, 0, _ccwRotation);
		// Corners are in the order top-left, top-right, bottom-right, bottom-left, matching the
		// indices 0,1,2 and 2,3,0.
		Vector3 vTopLeft = new Vector3(-halfWidth, halfHeight, 0);
		Vector3 vTopRight = new Vector3(halfWidth, halfHeight, 0);
		Vector3 vBottomLeft = new Vector3(-halfWidth, -halfHeight, 0);
		Vector3 vBottomRight = new Vector3(halfWidth, -halfHeight, 0);
		Vector3 vpa = new Vector3(pivotX + anchorX, pivotY + anchorY, 0);

		// Compute transformed vertices
		vTopLeft = quat * vTopLeft + vpa;
		vTopRight = quat * vTopRight + vpa;
		vBottomRight = quat * vBottomRight + vpa;
		vBottomLeft = quat * vBottomLeft + vpa;

		// Scale
		vTopLeft.Scale(kTextureToWorldScale);
		vTopRight.Scale(kTextureToWorldScale);
		vBottomRight.Scale(kTextureToWorldScale);
		vBottomLeft.Scale(kTextureToWorldScale);
		
		// update vertice positions
		_meshVertices[0] = vTopLeft;
		_meshVertices[1] = vTopRight;
		_meshVertices[2] = vBottomRight;
		_meshVertices[3] = vBottomLeft;

		// update vertex colours
		_meshColors[0] = _meshColors[1] = _meshColors[2] = _meshColors[3] = _color;
		
		// update vertex coords
		if (_HasAcquiredTexture())
		{
			float bottom = _textureInfo.bottomRightUV.y;
			float left = _textureInfo.topLeftUV.x;
			float top = _textureInfo.topLeftUV.y;
			float right = _textureInfo.bottomRightUV.x;
		
			// ForgeTextureManager stores the bottom-left UV as topLeftUV and the top-right UV as
			// bottomRightUV, so 'bottom' holds the top V and vertex 0, the top-left corner, maps
			// as in the untextured fallback below.
			_meshUvs[0] = new Vector2(left, bottom);
			_meshUvs[1] = new Vector2(right, bottom);
			_meshUvs[2] = new Vector2(right, top);
			_meshUvs[3] = new Vector2(left, top);
		}
		else
		{
			_meshUvs[0] = new Vector2(0f, 1f);
			_meshUvs[1] = new Vector2(1f, 1f);
			_meshUvs[2] = new Vector2(1f, 0f);
			_meshUvs[3] = new Vector2(0f, 0f);
		}
		
		if (horizontalFlip)
		{
			// Horizontal flip swaps U between left and right neighbours, 0 with 1 and 2 with 3.
			// Vertical flip swaps 0 with 3 and 1 with 2. Both flags together rotate the UVs by 180
			// degrees.
			Vector2 temp = _meshUvs[0];
			_meshUvs[0] = _meshUvs[1];
			_meshUvs[1] = temp;
			
			temp = _meshUvs[2];
			_meshUvs[2] = _meshUvs[3];
			_meshUvs[3] = temp;
		}
		
		if (verticalFlip)
		{
			Vector2 temp = _meshUvs[0];
			_meshUvs[0] = _meshUvs[3];
			_meshUvs[3] = temp;
			
			temp = _meshUvs[1];
			_meshUvs[1] = _meshUvs[2];
			_meshUvs[2] = temp;
		}
		
		// Finally update mesh
		mesh.vertices = _meshVertices;
		mesh.colors = _meshColors;
		mesh.uv = _meshUvs;
		
		mesh.triangles = _meshIndices;
		
		mesh.RecalculateBounds();
		
		if (forceColliderSize)
		{
			if (_boxCollider == null)
			{
				// Cache the box collider component
				_boxCollider = gameObject.GetComponent<BoxCollider>();
			}
			if (_boxCollider != null)
			{
				Vector3 colliderOffset = new Vector3(pivotX + anchorX, pivotY + anchorY, 0);
				colliderOffset.Scale(kTextureToWorldScale);
				Vector3 colliderSize = new Vector3(mesh.bounds.size.x, mesh.bounds.size.y, colliderDepth);
				_boxCollider.size = colliderSize;
				_boxCollider.center = colliderOffset;
				// A forced collider is always made a trigger.
				_boxCollider.isTrigger = true;
			}
		}
		
		SetSharedMesh();
	}
	
	public void ReleaseMaterialAndTexture()
	{
		_ReleaseCurrentTexture();
		
		// Rebuild mesh
		SetDirty(true);
	}

	protected void RebuildMaterial()
	{
		// Acquires again after a release, for example a materialType change. A null texture name
		// means an untextured sprite.
		if (!_HasAcquiredTexture() && textureName != null)
		{
			_AcquireTexture();
		}
	}
	
	// Replaces mesh with new one to force redraw; don't have any better idea
	protected void SetSharedMesh()
	{
		// The two meshes take turns: the one just built is assigned, and the other one becomes the
		// target of the next rebuild.
		MeshFilter meshFilter = _GetMeshFilter();
		
		if (_currentMesh == 1)
		{
			meshFilter.sharedMesh = _mesh1;
			_currentMesh = 2;
			_spriteMesh = _mesh2;
		}
		else
		{
			meshFilter.sharedMesh = _mesh2;
			_currentMesh = 1;
			_spriteMesh = _mesh1;
		}
	}
	#endregion
	
	#region Unity callbacks
	void Start()
	{
		// Buffers for a single quad: four vertices and two triangles.
		_meshVertices = new Vector3[]
		{
			Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero
		};
	
		_meshColors = new Color[]
		{
			Color.clear, Color.clear, Color.clear, Color.clear 
		};
		
		_meshUvs = new Vector2[]
		{
			Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero
		};
		
		_meshIndices = new int[]
		{
			0,1,2,2,3,0
		};
		
		_boxCollider = GetComponent<BoxCollider>();
		_ComputeAnchorOffset();
		
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		if (meshFilter == null)
		{
			meshFilter = _CreateMeshFilter();
		}
		_mf = meshFilter;
		
		MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
		if (meshRenderer == null)
		{
			meshRenderer = _CreateMeshRenderer();
		}
		_mr = meshRenderer;
	
		meshRenderer.castShadows = false;
		meshRenderer.receiveShadows = false;
		
		RebuildMaterial();
		
		// Keeps meshes that already exist. OnDestroy frees both only while _spriteMesh is
		// non-null.
		if (_mesh1 == null)
		{
			_mesh1 = new Mesh();
			_mesh2 = new Mesh();
			
			_currentMesh = 1;
			_spriteMesh = _mesh1;
		}
		
		RebuildMesh(_spriteMesh);
		// Start rebuilds whether or not the sprite is visible, then clears the dirty flag.
		SetDirty(false);

		_isSpriteVisible = false;
	}
	
	// update ourselves from OnWillRenderObject()
	// this update function should only be called from non Unity-managed code
	// i.e. from external systems which manage the spritemesh.
	public void ForcedUpdate()
	{		
		// Update mesh on demand
		if (IsDirty())
		{
			// While invisible, the dirty flag stays set, so changes are applied on the next
			// OnWillRenderObject.
			if(!_isSpriteVisible)
			{
				return;
			}

			RebuildMaterial();
			
			if (_mesh1 == null)
			{
				// Mesh is being used
				_mesh1 = new Mesh();
				_mesh2 = new Mesh();
				
				_currentMesh = 1;
				_spriteMesh = _mesh1;
			}

			RebuildMesh(_spriteMesh);
			SetDirty(false);
		}
	}
	
	void Update()
	{
		ForcedUpdate();
	}
	
	void OnDestroy()
	{
		// Release texture
		if (_HasAcquiredTexture())
		{
			_ReleaseCurrentTexture();
		}

		if(_spriteMesh != null)
		{
			if (Application.isPlaying)
			{
				Object.Destroy(_mesh1);
				Object.Destroy(_mesh2);
			}
			else
			{
				Object.DestroyImmediate(_mesh1);
				Object.DestroyImmediate(_mesh2);
			}
			_spriteMesh = null;
		}
	}

	void OnWillRenderObject() 
	{
		// update ourselves from OnWillRenderObject()
		// this is required as the SpriteMesh is manually controlled by ForgeRenderer.
		// when unity stops rendering a spritemesh the ForgeSprite continues updating.
		if (!_isSpriteVisible)
		{
			_isSpriteVisible = true;
			ForcedUpdate();
		}
	}
	
	void OnBecameInvisible()
	{
		_isSpriteVisible = false;
	}

	#endregion
		
	#region Utility functions
	
	// if acquried a texture and matierla (set to mesh renderer)
	protected bool _HasAcquiredTexture()
	{
		// All three must be set. A null name with a leftover texture or material counts as not
		// acquired.
		return (textureName != null && _textureInfo != null && _material != null);
	}
	
	// Acquires texture to the sprite
	protected void _AcquireTexture()
	{
		if (_HasAcquiredTexture())
		{
			// Only logs the error and goes on; the new acquisition overwrites the old texture and
			// material without releasing them.
			Utils.LogError("Cannot acquire texture, another texture is currently acquired. It should be released first.");
		}
		
		if (textureName == null)
		{
			// null is valid and used to define sprites which don't use a texture
			// i.e position markers.
			return;
		}
		
		// A false return leaves the sprite untextured. The fields may have been set by the out
		// parameters anyway.
		if (ForgeTextureManager.AcquireTexture(textureName, materialType, out _textureInfo, out _material))
		{
			if (_textureInfo == null || _material == null)
			{
				Utils.LogError("AcquireTexture returned inconsistent data");
			}
			else
			{
				// Assign texture
				MeshRenderer meshRenderer = _GetMeshRenderer();
				if (meshRenderer != null)
				{
					meshRenderer.sharedMaterial = _material;
				}
				else
				{
					Utils.LogError("MeshRenderer not found!");
				}
			}
		}
	}
	
	protected void _ReleaseCurrentTexture()
	{
		if (_HasAcquiredTexture())
		{			
			_textureInfo = null;
			_material = null;
		
			MeshRenderer meshRenderer = _GetMeshRenderer();
			if (meshRenderer != null)
			{
				meshRenderer.sharedMaterial = null;
			}
			else
			{
				Utils.LogError("MeshRenderer not found!");
			}
			// The release uses textureName, so the name setter must release before it changes
			// _textureName.
			ForgeTextureManager.ReleaseTexture(textureName);
		}
	}
	#endregion
	
	// Returns the constant uniform scale value
	public float GetUniformScale()
	{
		return uniformScale;
	}
}
