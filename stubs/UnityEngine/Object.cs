// Stand-in for the Unity engine: the base of every engine object (null when destroyed, Instantiate, Destroy).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objName = "";

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return objName; }
		internal virtual void SetName(string n) { objName = n; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return this == (o as Object); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static Object Instantiate(Object original) { return Runtime.Clone(original, null, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Runtime.Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Runtime.Clone(original, null, Quaternion.identity); }
		/// <summary>
		/// MemberwiseClone makes a shallow copy, so a cloned Mesh shares its vertex, uv, triangle
		/// and color arrays with the original until one of them is given new arrays. A clone from
		/// Unity has its own data.
		/// </summary>
		internal Object CloneAsset() { Object o = (Object)MemberwiseClone(); o.destroyed = false; return o; }

		public static void Destroy(Object obj) { Runtime.Destroy(obj); }
		public static void DestroyImmediate(Object obj) { Runtime.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).gameObject : null);
			if (go != null)
				go.keepOnLoad = true;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			if (type.IsAssignableFrom(typeof(GameObject)))
				foreach (GameObject go in Runtime.objects)
					if (!go.destroyed && go.activeInHierarchy)
						found.Add(go);
			foreach (KeyValuePair<Type, List<Component>> same in Runtime.byType)
				if (type.IsAssignableFrom(same.Key))
					foreach (Component c in same.Value)
						if (!c.destroyed && c.go.activeInHierarchy)
							found.Add(c);
			Object[] typed = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(typed);
			return typed;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
	}
}
