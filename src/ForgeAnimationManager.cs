/*
 * Keeps one lazily created, process-wide table of animations parsed from XML text assets under
 * Resources. ReloadData clears everything, then reads a manifest and passes each listed library
 * path to LoadLibrary. Libraries are reference-counted by path. All their animations share one
 * dictionary keyed by name, and each entry points back to its library. UnloadLibrary can therefore
 * drop exactly that library's animations when its count reaches zero. GetAnimation resolves a name
 * to the parsed frames that ForgeAnimation2d plays.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;


public class ForgeAnimationManager
{
	protected class LibraryEntry
	{
		public string name;
		public string path;
		/// <summary>
		/// Counts LoadLibrary calls not yet matched by UnloadLibrary.
		/// </summary>
		public int refCount;
	}

	protected class AnimationEntry
	{
		public ForgeAnimationInfo animationInfo;
		/// <summary>
		/// Used for unloading by library and for the duplicate-name error message.
		/// </summary>
		public LibraryEntry library;

		public AnimationEntry()
		{
			animationInfo = new ForgeAnimationInfo();
		}
	}

	protected Dictionary<string, AnimationEntry> _animations;
	protected Dictionary<string, LibraryEntry> _library;

	protected static ForgeAnimationManager _instance = null;

	protected ForgeAnimationManager()
	{
		_library = new Dictionary<string, LibraryEntry>();
		_animations = new Dictionary<string, AnimationEntry>();
	}

	protected static ForgeAnimationManager GetInstance()
	{
		if(_instance == null)
		{
			_instance = new ForgeAnimationManager();
		}
		return _instance;
	}

	public static void ReloadData()
	{
		ForgeAnimationManager instance = GetInstance();

		// All libraries and reference counts are discarded; reloaded libraries start again at a
		// count of 1.
		instance._library = new Dictionary<string, LibraryEntry>();
		instance._animations = new Dictionary<string, AnimationEntry>();

		string manifestPath = "Common/Animations/animationManager";
		TextAsset animManifestAsset = (TextAsset)Resources.Load(manifestPath, typeof(TextAsset));
		XmlDocument xmlDoc = new XmlDocument();
		// With no resolver, external DTDs and entities are not fetched.
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(animManifestAsset.text);
		
		// "//library" matches library elements at any depth of the manifest.
		XmlNodeList libraries = xmlDoc.DocumentElement.SelectNodes("//library");
		for (int i = 0; i < libraries.Count; ++i)
		{
			XmlNode library = libraries[i];
			string libraryPath = library.Attributes["path"].InnerText;
			
			LoadLibrary(libraryPath);
		}
	}
	
	public static void LoadLibrary(string libraryPath)
	{
		ForgeAnimationManager instance = GetInstance();

		LibraryEntry entry = null;

		// Check if this library exists in our dictionary
		if (instance._library.ContainsKey(libraryPath))
		{
			// A repeat load only raises the count; the asset is not parsed again.
			entry = instance._library[libraryPath];
			// It exists, so just increment ref-count
			entry.refCount++;
			return;
		}

		Utils.Log("Loading animation library \"{0}\"", libraryPath);

		// Create a new LibraryEntry
		TextAsset libraryAsset = (TextAsset)Resources.Load(libraryPath, typeof(TextAsset));
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		doc.LoadXml(libraryAsset.text);
		
		XmlNode libraryNode = doc.SelectSingleNode("/animationlibrary");
		
		entry = new LibraryEntry();
		entry.name = libraryNode.Attributes["name"].InnerText;
		entry.path = libraryPath;
		entry.refCount = 1;
		
		// The library is registered before its animations are parsed.
		instance._library.Add(libraryPath, entry);

		XmlNodeList animations = libraryNode.SelectNodes("animation");
		for (int i = 0; i < animations.Count; ++i)
		{
			XmlNode animationNode = animations[i];
			
			AnimationEntry animEntry = new AnimationEntry();
			animEntry.library = entry;
			
			float animDuration = 0;
			
			XmlNodeList frames = animationNode.SelectNodes("frame");
			animEntry.animationInfo.frames = new ForgeAnimationFrame[frames.Count];
			for (int j = 0; j < frames.Count; ++j)
			{
				XmlNode frameNode = frames[j];
				
				ForgeAnimationFrame newFrame = new ForgeAnimationFrame();
				
				newFrame.texture = frameNode.Attributes["texture"].InnerText;
				
				// The attribute holds milliseconds: 100 becomes 0.1 seconds. Convert.ToSingle
				// parses using the current culture's number format.
				float frameDuration = 0.001f * Convert.ToSingle(frameNode.Attributes["duration"].InnerText);
				animDuration += frameDuration;
				// Example: frame durations of 100 and 50 give endTimes 0.1 and 0.15, and a
				// duration of 0.15.
				newFrame.endTime = animDuration;
				
				newFrame.pivot.x = Convert.ToSingle(frameNode.Attributes["pivotX"].InnerText);
				newFrame.pivot.y = Convert.ToSingle(frameNode.Attributes["pivotY"].InnerText);
				
				newFrame.ccwRotation = Convert.ToSingle(frameNode.Attributes["rotation"].InnerText);
				
				newFrame.scale.x = Convert.ToSingle(frameNode.Attributes["scaleX"].InnerText);
				newFrame.scale.y = Convert.ToSingle(frameNode.Attributes["scaleY"].InnerText);

				XmlAttribute alphaAttr = frameNode.Attributes["colorA"];
				// Color is read only when colorA is present, and then R, G and B are required;
				// otherwise the frame keeps white.
				if(alphaAttr != null)
				{
					Color color = new Color();
					color.a = Convert.ToSingle(alphaAttr.InnerText);
					color.r = Convert.ToSingle(frameNode.Attributes["colorR"].InnerText);
					color.g = Convert.ToSingle(frameNode.Attributes["colorG"].InnerText);
					color.b = Convert.ToSingle(frameNode.Attributes["colorB"].InnerText);
					newFrame.color = color;
				}
				
				XmlAttribute colorModeAttr = frameNode.Attributes["colorMode"];
				// Any other value, or no attribute, leaves the enum's default material type.
				if(colorModeAttr != null)
				{
					if(colorModeAttr.InnerText == "multiply")
					{
						newFrame.materialType = ForgeMaterialType.SPRITE_MULTIPLY;
					}
					else if(colorModeAttr.InnerText == "add")
					{
						newFrame.materialType = ForgeMaterialType.SPRITE_COLOR_BLEND;
					}
				}
				
				animEntry.animationInfo.frames[j] = newFrame;
			}
			
			animEntry.animationInfo.duration = animDuration;
			
			string name = animationNode.Attributes["name"].InnerText;
			// On a duplicate name the error is logged, and Dictionary.Add then throws, which ends
			// parsing of this library.
			if(instance._animations.ContainsKey(name))
			{
				Utils.LogError("There are two animations loaded with the same name.\nThe animation is named '{0}' and is found in libraries '{1}' and '{2}'.", 
				               name, instance._animations[name].library.name, entry.name);
			}
			instance._animations.Add(name, animEntry);
		}
	}
	
	public static void UnloadLibrary(string libraryPath)
	{
		ForgeAnimationManager instance = GetInstance();

		if (!instance._library.ContainsKey(libraryPath))
		{
			Utils.LogError("Library not found");
		}
		
		LibraryEntry entry = instance._library[libraryPath];
		
		entry.refCount--;
		// Animations are removed only when the last reference goes.
		if (entry.refCount <= 0)
		{
			// Get rid of entries
			List<string> keysToRemove = new List<string>();
			// Keys are collected first because a Dictionary cannot be modified while it is being
			// enumerated.
			foreach(var kv in instance._animations)
			{
				if(kv.Value.library == entry)
				{
					keysToRemove.Add(kv.Key);
				}
			}
			foreach(string key in keysToRemove)
			{
				instance._animations.Remove(key);
			}
			
			// Finally, remove library 
			instance._library.Remove(libraryPath);
			Utils.Log("Removing animation library \"{0}\" as ref count is zero.", libraryPath);
		}
	}

	public static ForgeAnimationInfo GetAnimation(string animationName)
	{
		ForgeAnimationManager instance = GetInstance();

		// An unknown name is logged and yields null.
		if(instance._animations.ContainsKey(animationName))
		{
			return instance._animations[ animationName ].animationInfo;
		}

		Utils.LogError("Animation not found! Animation name is \"{0}\"", animationName);
		return null;
	}
}
