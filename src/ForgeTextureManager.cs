/*
 * Maps texture names to UV rectangles inside atlas images and hands out shared materials per
 * atlas, loading each atlas image only while it is in use. A lazily created single instance reads
 * a root XML descriptor that lists atlas descriptors, and each of those registers its textures
 * with pixel sizes and UVs. AcquireTexture loads the atlas image and builds two materials on the
 * first request and counts requests per atlas. ReleaseTexture counts down and drops them at zero,
 * so every acquire needs a matching release by the same name. The name kNoName yields a fixed
 * placeholder and is never counted.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

public class ForgeTextureManager
{
	protected static ForgeTextureManager _instance = null;
	
	/// <summary>
	/// Keyed by texture name; names share one namespace across all atlases.
	/// </summary>
	protected Dictionary<string, TextureInfoEntry> textureInfoMap;
	protected Dictionary<string, AtlasEntry> atlasMap;
	
	protected ForgeTextureInfo noTextureInfo;
	protected Material noMaterial;
	
	/// <summary>
	/// Sentinel texture name meaning no texture; on release a null name is treated the same.
	/// </summary>
	protected static string kNoName = "-- none --";
	
	protected class TextureInfoEntry
	{
		public ForgeTextureInfo textureInfo;
		public AtlasEntry atlas;
		
		public TextureInfoEntry()
		{
			textureInfo = new ForgeTextureInfo();
		}
	}
	
	/// <summary>
	/// refCount is acquires minus releases of any texture in this atlas; the texture and materials
	/// are set by the first acquire and cleared when the count returns to zero.
	/// </summary>
	protected class AtlasEntry
	{
		public string name;
		public string path;
		public Vector2 size;
		public Texture texture;
		public Material multiplyMaterial;
		public Material blendMaterial;
		public int refCount;
		
		public AtlasEntry()
		{
			texture = null;
			multiplyMaterial = null;
			blendMaterial = null;
			refCount = 0;
		}
	}
	
	public ForgeTextureManager ()
	{
		textureInfoMap = new Dictionary <string, TextureInfoEntry> ();
		atlasMap = new Dictionary <string, AtlasEntry> ();
	}
	
	public static ForgeTextureManager GetInstance()
	{
		if (_instance == null) {
			_instance = new ForgeTextureManager();
			// Data loads on first access, so any static call can trigger reading every descriptor.
			_instance.ReloadData();						
		}
		
		return _instance;
	}
	
	public void ReloadData()
	{
		// Fresh maps drop every previously registered atlas and texture together with their
		// reference counts.
		textureInfoMap = new Dictionary <string, TextureInfoEntry> ();
		atlasMap = new Dictionary <string, AtlasEntry> ();
		
		noTextureInfo = new ForgeTextureInfo();
		// The placeholder covers the full 0..1 UV range with a nominal 128x128 pixel size and a
		// material with no texture.
		noTextureInfo.Set(new Vector2(128.0f, 128.0f), new Vector2(0.0f, 0.0f), new Vector2(1.0f, 1.0f));
		var noShader = Shader.Find ("Mobile/Particles/Alpha Blended");
		noMaterial = new Material(noShader);
		
		string descriptorsPath = "Common/Textures/textureManager";
		TextAsset descriptorAsset = (TextAsset)Resources.Load(descriptorsPath, typeof(TextAsset));
		XmlDocument descriptorDocument = new XmlDocument();
		descriptorDocument.LoadXml(descriptorAsset.text);
		
		// Each atlas element's path attribute gives the Resources path of one atlas descriptor.
		XmlNodeList atlasNodeList = descriptorDocument.DocumentElement.SelectNodes("//atlas");
		
		for(int i = 0; i < atlasNodeList.Count; i++)
		{
			XmlNode atlasNode = atlasNodeList[i];
			
			string atlasPath = atlasNode.Attributes["path"].InnerText;
			
			LoadAtlas (atlasPath);
			
		}
	}
	
	protected void RebuildAtlasNameList()
	{
	}
	
	protected void LoadAtlas(string descriptorPath)
	{
		TextAsset descriptorAsset = (TextAsset)Resources.Load(descriptorPath, typeof(TextAsset));
		XmlDocument descriptorDocument = new XmlDocument();
		descriptorDocument.LoadXml(descriptorAsset.text);
		
		// The descriptor's root must be an atlas element with name, sizeX and sizeY; a missing
		// attribute makes the InnerText access throw.
		XmlNode atlasNode = descriptorDocument.DocumentElement.SelectSingleNode("/atlas");
		
		string atlasName = atlasNode.Attributes["name"].InnerText;
		
		AtlasEntry atlasEntry = null;
		
		if (atlasMap.ContainsKey (atlasName)) {
			Utils.LogError("There is already a loaded atlas with the same name!\nName is {0}", atlasName);
		}
		
		atlasEntry = new AtlasEntry ();
		atlasMap.Add (atlasName, atlasEntry);
		
		Vector2 atlasSize;
		
		atlasSize = new Vector2 ();
		atlasSize.x = Convert.ToSingle (atlasNode.Attributes["sizeX"].InnerText);
		atlasSize.y = Convert.ToSingle (atlasNode.Attributes["sizeY"].InnerText);
		
		atlasEntry.name = atlasName;
		// The descriptor path also serves as the path of the atlas image, which AcquireTexture
		// loads by type.
		atlasEntry.path = descriptorPath;
		atlasEntry.size = atlasSize;
		atlasEntry.texture = null;
		atlasEntry.multiplyMaterial = null;
		atlasEntry.blendMaterial = null;
		atlasEntry.refCount = 0;
		
		XmlNodeList textureNodeList = descriptorDocument.DocumentElement.SelectNodes("//texture");
		
		for(int i = 0; i < textureNodeList.Count; i++)
		{
			XmlNode textureNode = textureNodeList[i];
			
			string textureName = textureNode.Attributes["name"].InnerText;
			
			Vector2 texturePixelSize;
			Vector2 texturePixelPos;
			
			texturePixelSize = new Vector2 ();
			texturePixelSize.x = Convert.ToSingle (textureNode.Attributes["sizeX"].InnerText);
			texturePixelSize.y = Convert.ToSingle (textureNode.Attributes["sizeY"].InnerText);
			
			texturePixelPos = new Vector2 ();
			texturePixelPos.x = Convert.ToSingle (textureNode.Attributes["posX"].InnerText);
			texturePixelPos.y = Convert.ToSingle (textureNode.Attributes["posY"].InnerText);
			
			// One atlas pixel in UV units, such as 1/1024 for a 1024-wide atlas.
			Vector2 pixelSizeInUV = new Vector2(1.0f / atlasSize.x, 1.0f / atlasSize.y);
			
			// Insets by half a pixel on each side; for posX 0 and sizeX 64 on a 1024-wide atlas, u
			// runs from 0.5/1024 to 63.5/1024.
			Vector2 uvBottomLeft = new Vector2((texturePixelPos.x + 0.5f) * pixelSizeInUV.x,
				(texturePixelPos.y + 0.5f) * pixelSizeInUV.y);
			
			Vector2 uvTopRight = new Vector2(uvBottomLeft.x + (texturePixelSize.x - 1.0f) * pixelSizeInUV.x,
				uvBottomLeft.y + (texturePixelSize.y - 1.0f) * pixelSizeInUV.y);
			
			// the conversion above gives us the UV upside down			
			float bottomV = uvBottomLeft.y;
			// The flip treats posY as measured from the top edge; for posY 0 and sizeY 32 in a
			// 512-tall atlas, V ends up running from 1 - 31.5/512 to 1 - 0.5/512.
			uvBottomLeft.y = 1.0f - uvTopRight.y; 
			uvTopRight.y = 1.0f - bottomV;
			
			TextureInfoEntry textureInfoEntry = null;
			
			// A repeated name is reported together with both atlas names.
			if (textureInfoMap.ContainsKey (textureName)) {
				TextureInfoEntry tie = textureInfoMap[textureName];
				Utils.LogError("I found two textures with the same name! This is baaaaaaad!\nName is {0}\nOne is in atlas '{1}' and the other is in atlas '{2}'",
						textureName, atlasName, tie.atlas.name);
			}
			
			textureInfoEntry = new TextureInfoEntry();
			textureInfoMap.Add(textureName, textureInfoEntry);
			
			textureInfoEntry.atlas = atlasEntry;
			textureInfoEntry.textureInfo.Set(texturePixelSize, uvBottomLeft, uvTopRight);		
			
		}
	}
	
	public static bool AcquireTexture(string textureName, ForgeMaterialType materialType, out ForgeTextureInfo outInfo, out Material outMaterial)
	{
		ForgeTextureManager instance = GetInstance();
		
		// The placeholder is rebuilt if missing and is not reference counted, so releasing it does
		// nothing.
		if (textureName == kNoName) {
			if((instance.noTextureInfo == null) || (instance.noMaterial == null))
			{
				instance.noTextureInfo = new ForgeTextureInfo();
				instance.noTextureInfo.Set(new Vector2(128.0f, 128.0f), new Vector2(0.0f, 0.0f), new Vector2(1.0f, 1.0f));
				var noShader = Shader.Find ("Mobile/Particles/Alpha Blended");
				instance.noMaterial = new Material(noShader);
				
			}
			
			outInfo = instance.noTextureInfo;
			outMaterial = instance.noMaterial;
			
			return true;
		}
		
		// Unknown names return false with both outputs null, and nothing is counted.
		if (instance.textureInfoMap.ContainsKey (textureName) == false) {
			outInfo = null;
			outMaterial = null;
			return false;
		}
		
		TextureInfoEntry tie = instance.textureInfoMap[textureName];
		outInfo = tie.textureInfo;
		
		AtlasEntry atlas = tie.atlas;
		// The first user of this atlas loads its image and builds both materials sharing it; a
		// null texture with a nonzero count is logged as inconsistent.
		if (atlas.texture == null) {
			if(atlas.refCount != 0)
			{
				Utils.LogError("Texture is null, but ref count is not 0");
			}
			atlas.texture = (Texture)Resources.Load(atlas.path, typeof(Texture));
			var alphaBlendedShader = Shader.Find ("Mobile/Particles/Alpha Blended");
			atlas.multiplyMaterial = new Material(alphaBlendedShader);
			atlas.multiplyMaterial.mainTexture = atlas.texture;
			var spriteColorBlendShader = Shader.Find ("Forge/SpriteColorBlend");
			atlas.blendMaterial = new Material(spriteColorBlendShader);
			atlas.blendMaterial.mainTexture = atlas.texture;
			
		}
		
		// Colour blend gets the blend material; multiply and every other type get the
		// alpha-blended one.
		switch (materialType)
		{
		case ForgeMaterialType.SPRITE_COLOR_BLEND:
			outMaterial = atlas.blendMaterial;
			break;
		case ForgeMaterialType.SPRITE_MULTIPLY:
		default:
			outMaterial = atlas.multiplyMaterial;
			break;
		}
		
		// Counted per atlas, not per texture, so any acquired texture from the atlas keeps the
		// image loaded.
		atlas.refCount++;
		
		return true;
	}
	
	public static void ReleaseTexture(string textureName)
	{
		ForgeTextureManager instance = GetInstance();
		
		// Null is treated as the placeholder name, which is never counted.
		if (textureName == null) {
			textureName = kNoName;
		}
		
		if (textureName == kNoName) {
			return;
		}
		
		// Unknown names are logged and ignored.
		if (instance.textureInfoMap.ContainsKey (textureName) == false) {
			Utils.LogError("Texture not found! Requested texture is {0}", textureName);
			return;
		}
		
		TextureInfoEntry tie = instance.textureInfoMap[textureName];
		AtlasEntry atlas = tie.atlas;
		
		atlas.refCount--;
		
		// At zero the materials are destroyed and the texture reference dropped, so the next
		// acquire reloads them; clamping stops extra releases from driving the count negative.
		if (atlas.refCount <= 0) {
			atlas.refCount = 0;
			GameObject.Destroy(atlas.multiplyMaterial);
			GameObject.Destroy(atlas.blendMaterial);
			atlas.texture = null;
			atlas.multiplyMaterial = null;
			atlas.blendMaterial = null;
			
			
		}
	}
	
	
}
