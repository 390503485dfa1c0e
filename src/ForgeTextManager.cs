/*
 * Loads localized strings from an XML text asset into an id-keyed dictionary behind a lazily
 * created singleton and serves them by id. The first call to any static accessor creates the
 * instance and loads the English database. ChangeLanguage maps the requested language onto the
 * supported set, reloads from the matching resource and records that language, which
 * GetLocalizedFontPath then maps to a font folder. AddNewText and RemoveText change only the
 * in-memory map.
 */
using System.Collections.Generic;
using System;
using System.Xml;
using System.IO;
using UnityEngine;

public class ForgeTextManager
{
	protected static int kInvalidId = 0;
	
	protected ForgeTextManager()
	{
		ClearData();
	}
	
	/// <summary>
	/// Next id handed out by AddNewText; ids loaded from XML do not advance it.
	/// </summary>
	protected int _idCounter = 1;
	
	protected Dictionary<int, ForgeTextInfo> _currentTextMap;
	protected static ForgeTextManager _instance = null;
	
	
	private SystemLanguage _currentLanguage;

	
	
	protected static ForgeTextManager GetInstance()
	{
		if (_instance == null)
		{
			_instance = new ForgeTextManager();
			// The constructor has already cleared the map; LoadTextDatabase clears it again before
			// filling it.
			_instance.LoadTextDatabase("Common/Texts/text_database_english");
		}
		return _instance;
	}

	public void ClearData()
	{
		_currentTextMap = new Dictionary<int, ForgeTextInfo>();
	}
	
	public static void ChangeLanguage(SystemLanguage lang)
	{
		ForgeTextManager manager = GetInstance();
		manager._ChangeLanguage(lang);
	}

	public void _ChangeLanguage(SystemLanguage lang)
	{
		ClearData();

		// Get first language from the accepted set
		SystemLanguage filteredLanguage = FilterLanguage(lang);
		// For example, SystemLanguage.Dutch is not in the accepted set, so it becomes English and
		// the English database is loaded.
		Utils.Log("Attempt to select language = '{0}', used language = '{1}'", lang, filteredLanguage);
		// The enum name lowercased forms the resource suffix, e.g. French gives
		// "text_database_french".
		string sFilteredLanguage = filteredLanguage.ToString().ToLower();
		LoadTextDatabase("Common/Texts/text_database_" + sFilteredLanguage);
		_currentLanguage = filteredLanguage;
	}
	
	public SystemLanguage FilterLanguage(SystemLanguage lang)
	{
		switch(lang)
		{
			case SystemLanguage.English:
			case SystemLanguage.French:
			case SystemLanguage.German:
			case SystemLanguage.Italian:
			case SystemLanguage.Japanese:
			case SystemLanguage.Korean:
			case SystemLanguage.Spanish:
			case SystemLanguage.Thai:
			case SystemLanguage.Chinese:
			case SystemLanguage.Russian:
				return lang;
			default: 
				return SystemLanguage.English;
		}
	}
	
	/// <summary>
	/// Languages outside the switch fall back to the same folder as the Western European group.
	/// </summary>
	public static string GetLocalizedFontPath()
	{
		ForgeTextManager manager = GetInstance();
		switch(manager._currentLanguage)
		{
			case SystemLanguage.English:
			case SystemLanguage.French:
			case SystemLanguage.German:
			case SystemLanguage.Italian:
			case SystemLanguage.Spanish:
			{
				return "Common/Texts/Euro_ext/";
			}
			case SystemLanguage.Russian:
			{
				return "Common/Texts/Euro_cyril/";
			}
			case SystemLanguage.Thai:
			{
				return "Common/Texts/Thai/";
			}
			case SystemLanguage.Korean:
			{
				return "Common/Texts/Korean/";
			}
			case SystemLanguage.Chinese:
			{
				return "Common/Texts/Chinese/";
			}
			case SystemLanguage.Japanese:
			{
				return "Common/Texts/Japanese/";
			}
			default: break;
		}
		return "Common/Texts/Euro_ext/";
	}
	
	public static string GetTextWithoutBOM(TextAsset textAsset)
	{
		MemoryStream stream = new MemoryStream(textAsset.bytes);
		// Letting the reader detect the byte order mark strips it, so the string handed to LoadXml
		// starts at the XML itself.
		var reader = new StreamReader(stream, true);
		string result = reader.ReadToEnd();
		reader.Close();
		stream.Close();
		return result;
	}
	
	public void LoadTextDatabase(string path)
	{
		ClearData();
		
		TextAsset asset = (TextAsset)Resources.Load(path, typeof(TextAsset));
		if (asset == null)
		{
			asset = (TextAsset)Resources.Load("Common/Texts/text_database_english", typeof(TextAsset));
		}
		
		XmlDocument document = new XmlDocument();
		// With no resolver, external references in the XML are not fetched.
		document.XmlResolver = null;
		document.LoadXml(GetTextWithoutBOM(asset));
		
		// Get all text nodes
		XmlNodeList textNodes = document.DocumentElement.SelectNodes("//text");
		
		for(int i = 0; i < textNodes.Count; i++)
		{
			XmlNode textNode = textNodes[i];
			ForgeTextInfo textInfo = new ForgeTextInfo();
			
			// Each text node needs an integer "id" attribute; Dictionary.Add throws if the same id
			// appears twice.
			textInfo.id = Convert.ToInt32(textNode.Attributes["id"].InnerText);
			textInfo.text = textNode.InnerText;
						
			_currentTextMap.Add(textInfo.id, textInfo);
		}
	}
	
	public static string GetText(int id)
	{
		ForgeTextManager manager = GetInstance();
		if (manager._currentTextMap.ContainsKey(id))
		{
			return manager._currentTextMap[id].text;
		}
		// Unknown ids return null rather than throwing.
		return null;
	}

	public static void AddNewText()
	{
		ForgeTextManager manager = GetInstance();
		int nextId = manager._idCounter;
		manager._idCounter += 1;

		ForgeTextInfo info = new ForgeTextInfo(); 
			
		info.text = "--empty--";
		info.id = nextId;
		
		// Add throws if nextId is already a key in the map.
		manager._currentTextMap.Add(nextId, info);
	}
	
	public static void RemoveText(int idToRemove)
	{
		ForgeTextManager manager = GetInstance();

		if (manager._currentTextMap.ContainsKey(idToRemove))
		{
			manager._currentTextMap.Remove(idToRemove);
		}	
	}
}
