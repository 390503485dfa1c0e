// Stand-in for the Unity engine: GameObject (tree node with components, tag, layer and active flag).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool active = true;
		internal bool isAsset;
		internal bool keepOnLoad;
		string goName;
		string goTag = "Untagged";

		public GameObject(string name)
		{
			goName = name;
			isAsset = Runtime.buildingAsset;
			tr = new Transform();
			tr.go = this;
			components.Add(tr);
			if (!isAsset)
				Runtime.objects.Add(this);
		}

		internal override string GetName() { return goName; }
		internal override void SetName(string n) { goName = n; }

		public Transform transform { get { return tr; } }
		/// <summary>
		/// Accepts any string, unlike Unity, which throws when the tag is not defined in the
		/// project.
		/// </summary>
		public string tag { get { return goTag; } set { goTag = value; } }
		public int layer { get; set; }
		public bool CompareTag(string t) { return goTag == t; }

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = tr; t != null; t = t.parentTr)
					if (!t.go.active)
						return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (active == value)
				return;
			bool was = activeInHierarchy;
			active = value;
			bool now = activeInHierarchy;
			if (!isAsset && was != now)
				Runtime.ActivationChanged(this, now);
		}

		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public T AddComponent<T>() where T : Component { return (T)Runtime.AddComponent(this, typeof(T)); }

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T)
					return (T)(object)c;
			return default(T);
		}

		internal Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				if (c.GetType().Name == type || c.GetType().FullName == type)
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
				if (c is T)
					list.Add((T)(object)c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			List<T> list = new List<T>();
			CollectInChildren(this, list);
			return list.ToArray();
		}

		static void CollectInChildren<T>(GameObject go, List<T> list)
		{
			if (!go.activeInHierarchy)
				return;
			foreach (Component c in go.components)
				if (c is T)
					list.Add((T)(object)c);
			foreach (Transform child in go.tr.children)
				CollectInChildren(child.go, list);
		}

		public void SendMessage(string methodName) { Runtime.Send(this, methodName, null, SendMessageOptions.RequireReceiver, false); }
		public void SendMessage(string methodName, SendMessageOptions options) { Runtime.Send(this, methodName, null, options, false); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Runtime.Send(this, methodName, value, options, false); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { Runtime.Send(this, methodName, null, options, true); }

		public static GameObject Find(string name)
		{
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in Runtime.objects)
					if (!go.destroyed && go.goName == name && go.activeInHierarchy)
						return go;
				return null;
			}
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in Runtime.objects)
			{
				if (go.destroyed || go.goName != parts[0] || (rooted && go.tr.parentTr != null) || !go.activeInHierarchy)
					continue;
				Transform t = go.tr;
				for (int i = 1; i < parts.Length && t != null; i++)
					t = t.FindChildNamed(parts[i], true);
				if (t != null)
					return t.go;
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Runtime.objects)
				if (!go.destroyed && go.goTag == tag && go.activeInHierarchy)
					return go;
			return null;
		}
	}
}
