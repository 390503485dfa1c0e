// Stand-in for the Unity engine: PlayerPrefs, kept in the file "PlayerPrefs.txt" of the working folder.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Only float and string values are kept here, written as tab-separated lines to a text file,
	/// unlike Unity, which also stores ints and keeps prefs in the platform's own store, such as
	/// the Windows registry.
	/// </summary>
	public static class PlayerPrefs
	{
		internal const string FileName = "PlayerPrefs.txt";
		static Dictionary<string, object> values;

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
					Load();
				return values;
			}
		}

		internal static void Load()
		{
			values = new Dictionary<string, object>();
			if (!File.Exists(FileName))
				return;
			foreach (string line in File.ReadAllLines(FileName, Encoding.UTF8))
			{
				string[] p = line.Split('\t');
				if (p.Length != 3)
					continue;
				if (p[1] == "f")
					values[p[0]] = float.Parse(p[2], CultureInfo.InvariantCulture);
				else
					values[p[0]] = p[2];
			}
		}

		internal static void Clear()
		{
			values = new Dictionary<string, object>();
			if (File.Exists(FileName))
				File.Delete(FileName);
		}

		public static void Save()
		{
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Values)
			{
				string kind = kv.Value is float ? "f" : "s";
				string val = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				b.Append(kv.Key).Append('\t').Append(kind).Append('\t').Append(val).Append('\n');
			}
			File.WriteAllText(FileName, b.ToString(), Encoding.UTF8);
		}

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetString(string key, string value) { Values[key] = value; }
	}
}
