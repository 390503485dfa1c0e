/*
 * Loads the XML text database for sourceLanguage from Resources and collects each distinct
 * character found in its text elements. It then logs the characters, sorted, as one string along
 * with its length. This runs once from Start.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.IO;

public class _TextFilter : MonoBehaviour {

    public SystemLanguage sourceLanguage;

    List<char> charList;
	// Use this for initialization
	void Start () {
        charList = new List<char>();
        LoadTextDb();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void LoadTextDb()
    {
        // Example: English gives Common/Texts/text_database_english.
        string resourcePath = string.Format("Common/Texts/text_database_{0}", sourceLanguage.ToString().ToLower());

        Debug.Log("Try to load: [" + resourcePath + "]");

        TextAsset textAsset = (TextAsset)Resources.Load(resourcePath, typeof(TextAsset));

        if (textAsset == null)
        {
            Debug.LogError("File Missing: " + resourcePath);
            return;
        }

        XmlDocument doc = new XmlDocument();
        // With no resolver, external DTDs and entities are not fetched while parsing.
        doc.XmlResolver = null;

        string content = _TextFilter.GetTextAsset(textAsset);

        doc.LoadXml(content);

        // "//text" matches text elements at any depth, not only direct children of the root.
        XmlNodeList textNodes = doc.DocumentElement.SelectNodes("//text");

        //Recupenado valores dos nodos
        for (int i = 0; i < textNodes.Count; i++)
        {
            XmlNode textNode = textNodes[i];
            string textContent = textNode.InnerText;
            Debug.Log("Id = " + i + ", content = [" + textContent + "]");

            for (int j = 0; j < textContent.Length; j++)
            {
                // Only '\n' is skipped; spaces, tabs and '\r' are kept as characters.
                if (textContent[j].Equals('\n'))
                {
                    continue;
                }

                if (!charList.Contains(textContent[j]))
                {
                    charList.Add(textContent[j]);
                }
            }
        }

        //Store it in the output
        charList.Sort();

        // By this point charList is sorted in ascending UTF-16 code order, so the result lists
        // characters in code order with no duplicates.
        string result = string.Empty;
        for (int i = 0; i < charList.Count; i++)
        {
            Debug.Log("Found: " + charList[i] + ", unicode = " + (int)charList[i]);
            result += charList[i];
        }

        Debug.Log("RESULT LENGTH = {" + result.Length + "}");
        Debug.Log("RESULT STRING = [" + result + "]");
    }

    /// <summary>
    /// Retrieve the actial content of a TextAsset disregarding UTF-8 BOM
    /// </summary>
    public static string GetTextAsset(TextAsset textAsset)
    {
        MemoryStream stream = new MemoryStream(textAsset.bytes);
        // With byte-order-mark detection on, a leading BOM picks the encoding and is left out of
        // the text; without one, UTF-8 is used.
        StreamReader reader = new StreamReader(stream, true);

        string output = reader.ReadToEnd();

        Debug.Log("Loaded: [" + output + "]");

        reader.Close();
        stream.Close();
        return output;
    }
}
