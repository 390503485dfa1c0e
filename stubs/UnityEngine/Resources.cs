// Stand-in for the Unity engine: Resources (files under Resources/ beside the program; JSON prefabs) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; internal set; }
		public byte[] bytes { get; internal set; }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> placed = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static Dictionary<string, List<string>> index;
		static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();

		internal static void Reset()
		{
			placed.Clear();
			loaded.Clear();
			index = null;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type type)
		{
			Object o;
			if (placed.TryGetValue(path, out o))
				return Fit(o, type);
			foreach (string file in Files(path))
			{
				if (!loaded.TryGetValue(file, out o))
				{
					o = LoadFile(file);
					loaded[file] = o;
				}
				o = Fit(o, type);
				if (o != null)
					return o;
			}
			return null;
		}

		/// <summary>
		/// Frees nothing and is finished at once, where Unity unloads the assets no longer
		/// referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }

		static Object Fit(Object o, Type type)
		{
			if (o == null || type.IsInstanceOfType(o))
				return o;
			if (o is GameObject && typeof(Component).IsAssignableFrom(type))
				return ((GameObject)o).GetComponent(type);
			return null;
		}

		// Unity's asset paths ignore case; the index maps "<path>" in lower case to its files.
		static List<string> Files(string path)
		{
			if (index == null)
			{
				index = new Dictionary<string, List<string>>();
				string root = Path.Combine(AppContext.BaseDirectory, "Resources");
				if (Directory.Exists(root))
				{
					foreach (string f in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
					{
						string rel = Path.GetRelativePath(root, f).Replace('\\', '/');
						string key = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length).ToLowerInvariant();
						List<string> list;
						if (!index.TryGetValue(key, out list))
							index[key] = list = new List<string>();
						list.Add(f);
					}
					foreach (List<string> list in index.Values)
						list.Sort(StringComparer.Ordinal);
				}
			}
			List<string> files;
			return index.TryGetValue(path.Replace('\\', '/').Trim('/').ToLowerInvariant(), out files) ? files : new List<string>();
		}

		static Object LoadFile(string file)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".xml":
					byte[] data = File.ReadAllBytes(file);
					return new TextAsset { name = name, bytes = data, text = new StreamReader(new MemoryStream(data), Encoding.UTF8, true).ReadToEnd() };
				case ".json":
					return LoadPrefab(file);
				// The clip and texture made here keep only their name and hold no audio or pixel
				// data, unlike those Unity loads.
				case ".wav":
					return new AudioClip { name = name };
				case ".png":
					return new Texture2D { name = name };
			}
			// Any other extension, .txt and .bytes included, gives null, where Unity loads such
			// files as a TextAsset.
			return null;
		}

		// ---- prefabs ----

		sealed class Pending
		{
			public object target;
			public JsonElement fields;
		}

		static GameObject LoadPrefab(string file)
		{
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
			{
				List<Pending> pending = new List<Pending>();
				bool was = Runtime.buildingAsset;
				Runtime.buildingAsset = true;
				try
				{
					GameObject root = BuildObject(doc.RootElement, null, pending);
					if (string.IsNullOrEmpty(root.name))
						root.name = Path.GetFileNameWithoutExtension(file);
					foreach (Pending p in pending)
						SetFields(p.target, p.fields, root);
					return root;
				}
				finally
				{
					Runtime.buildingAsset = was;
				}
			}
		}

		static GameObject BuildObject(JsonElement e, Transform parent, List<Pending> pending)
		{
			JsonElement v;
			GameObject go = new GameObject(e.TryGetProperty("name", out v) ? v.GetString() : "");
			if (e.TryGetProperty("tag", out v)) go.tag = v.GetString();
			if (parent != null) go.tr.SetParentLocal(parent);
			if (e.TryGetProperty("position", out v)) go.tr.localPosition = (Vector3)Convert(v, typeof(Vector3), null);
			if (e.TryGetProperty("components", out v))
			{
				foreach (JsonElement c in v.EnumerateArray())
				{
					string typeName = c.GetProperty("type").GetString();
					Type t = FindType(typeName);
					if (t == null)
						throw new InvalidDataException("Prefab component type '" + typeName + "' not found");
					Component comp = t == typeof(Transform) ? go.tr : Runtime.AddComponent(go, t);
					JsonElement f;
					if (c.TryGetProperty("fields", out f))
						pending.Add(new Pending { target = comp, fields = f });
				}
			}
			if (e.TryGetProperty("children", out v))
				foreach (JsonElement c in v.EnumerateArray())
					BuildObject(c, go.tr, pending);
			return go;
		}

		static Type FindType(string name)
		{
			Type t;
			if (typesByName.TryGetValue(name, out t))
				return t;
			t = typeof(Object).Assembly.GetType("UnityEngine." + name);
			if (t == null)
			{
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					t = a.GetType(name);
					if (t != null)
						break;
				}
			}
			typesByName[name] = t;
			return t;
		}

		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		static void SetFields(object target, JsonElement fields, GameObject root)
		{
			Type type = target.GetType();
			foreach (JsonProperty p in fields.EnumerateObject())
			{
				bool set = false;
				for (Type t = type; t != null && !set; t = t.BaseType)
				{
					bool engine = t.Namespace == "UnityEngine";
					FieldInfo f = t.GetField(p.Name, Members | BindingFlags.DeclaredOnly);
					if (f != null && !f.IsInitOnly && (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
					{
						f.SetValue(target, Convert(p.Value, f.FieldType, root));
						set = true;
						break;
					}
					PropertyInfo pr = t.GetProperty(p.Name, Members | BindingFlags.DeclaredOnly);
					MethodInfo setter = pr == null ? null : pr.GetSetMethod(true);
					if (setter != null && (engine || setter.IsPublic))
					{
						pr.SetValue(target, Convert(p.Value, pr.PropertyType, root));
						set = true;
					}
				}
				if (!set)
					throw new InvalidDataException("Prefab field '" + p.Name + "' not found on " + type.Name);
			}
		}

		static float F(JsonElement a, int i) { return a.GetArrayLength() > i ? a[i].GetSingle() : 0f; }

		static object Convert(JsonElement v, Type type, GameObject root)
		{
			if (v.ValueKind == JsonValueKind.Null)
				return null;
			if (type == typeof(string))
				return v.GetString();
			if (type == typeof(bool))
				return v.GetBoolean();
			if (type.IsEnum)
				return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt64());
			if (type.IsPrimitive)
				return System.Convert.ChangeType(v.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
			if (type == typeof(Vector3))
				return new Vector3(F(v, 0), F(v, 1), F(v, 2));
			if (type.IsArray)
			{
				Type et = type.GetElementType();
				Array a = Array.CreateInstance(et, v.GetArrayLength());
				int i = 0;
				foreach (JsonElement e in v.EnumerateArray())
					a.SetValue(Convert(e, et, root), i++);
				return a;
			}
			JsonElement r;
			if (typeof(Object).IsAssignableFrom(type) && v.TryGetProperty("path", out r))
			{
				string path = r.GetString();
				Transform t = path == "" ? root.tr : root.tr.Find(path);
				if (t == null)
					throw new InvalidDataException("Prefab path '" + path + "' not found under " + root.name);
				return type == typeof(GameObject) || type == typeof(Object) ? t.go : (object)t.go.GetComponent(type);
			}
			object o = Activator.CreateInstance(type, true);
			SetFields(o, v, root);
			return o;
		}
	}
}
