// Stand-in for the Unity engine: the frame loop, lifecycle messages, coroutines, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Runtime
	{
		internal sealed class Message
		{
			public MethodInfo method;
			public int argc;
			public Type argType;
		}

		internal sealed class Messages
		{
			public Message Awake, Start, Update, LateUpdate, OnEnable, OnDisable, OnDestroy, OnPreCull;
		}

		internal static bool buildingAsset;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Component> tickers = new List<Component>();
		internal static readonly List<Camera> cameras = new List<Camera>();
		internal static readonly Dictionary<Type, List<Component>> byType = new Dictionary<Type, List<Component>>();
		static bool pruneNeeded;
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<KeyValuePair<string, AsyncOperation>> pendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<Type, Messages> messagesByType = new Dictionary<Type, Messages>();
		static readonly Dictionary<(Type, string, bool), Message> lookups = new Dictionary<(Type, string, bool), Message>();
		internal static int frame;

		const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		// The method of that name declared by the most derived class; prefers the overload taking one argument when there is one.
		internal static Message Lookup(Type type, string name, bool withArg)
		{
			var key = (type, name, withArg);
			Message found;
			if (lookups.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo best = null;
				foreach (MethodInfo m in t.GetMethods(Declared))
				{
					if (m.Name != name || m.IsGenericMethod)
						continue;
					int n = m.GetParameters().Length;
					if (n > 1)
						continue;
					if (best == null || (n == 1) == withArg)
						best = m;
				}
				if (best != null)
				{
					ParameterInfo[] ps = best.GetParameters();
					found = new Message { method = best, argc = ps.Length, argType = ps.Length == 1 ? ps[0].ParameterType : null };
					break;
				}
			}
			lookups[key] = found;
			return found;
		}

		static Messages MessagesOf(Type t)
		{
			Messages m;
			if (!messagesByType.TryGetValue(t, out m))
			{
				m = new Messages
				{
					Awake = Lookup(t, "Awake", false), Start = Lookup(t, "Start", false), Update = Lookup(t, "Update", false),
					LateUpdate = Lookup(t, "LateUpdate", false), OnEnable = Lookup(t, "OnEnable", false), OnDisable = Lookup(t, "OnDisable", false),
					OnDestroy = Lookup(t, "OnDestroy", false), OnPreCull = Lookup(t, "OnPreCull", false)
				};
				messagesByType[t] = m;
			}
			return m;
		}

		// Like Unity, an exception in a message is logged and the frame goes on.
		internal static void Call(MonoBehaviour target, Message m, object arg = null)
		{
			if (m == null)
				return;
			object[] args = null;
			if (m.argc == 1)
				args = new object[] { arg ?? (m.argType.IsValueType ? Activator.CreateInstance(m.argType) : null) };
			try
			{
				m.method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
			}
		}

		internal static void Send(GameObject go, string name, object value, SendMessageOptions options, bool broadcast)
		{
			List<GameObject> targets = new List<GameObject>();
			if (go.activeInHierarchy && broadcast)
				Collect(go, targets, true);
			else if (go.activeInHierarchy)
				targets.Add(go);
			bool received = false;
			foreach (GameObject t in targets)
			{
				foreach (Component c in t.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.destroyed)
						continue;
					Message m = Lookup(mb.GetType(), name, value != null);
					if (m == null)
						continue;
					received = true;
					Call(mb, m, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError((broadcast ? "BroadcastMessage " : "SendMessage ") + name + " has no receiver!");
		}

		static void Collect(GameObject go, List<GameObject> list, bool activeOnly)
		{
			list.Add(go);
			foreach (Transform c in go.tr.children)
				if (!activeOnly || c.go.active)
					Collect(c.go, list, activeOnly);
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (r.type != null && go.GetComponent(r.type) == null)
					AddComponent(go, r.type);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = go;
			go.components.Add(c);
			if (!go.isAsset)
			{
				Register(c);
				if (go.activeInHierarchy)
					Wake(c);
			}
			return c;
		}

		static void Register(Component c)
		{
			List<Component> same;
			if (!byType.TryGetValue(c.GetType(), out same))
				byType[c.GetType()] = same = new List<Component>();
			same.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				mb.messages = MessagesOf(mb.GetType());
				behaviours.Add(mb);
			}
			if (c is Camera)
				cameras.Add((Camera)c);
			if (c is Animation || c is AudioSource)
				tickers.Add(c);
		}

		internal static void Unregister(Component c)
		{
			List<Component> same;
			if (byType.TryGetValue(c.GetType(), out same))
				same.Remove(c);
			if (c is MonoBehaviour)
				behaviours.Remove((MonoBehaviour)c);
			tickers.Remove(c);
			if (c is Camera)
				cameras.Remove((Camera)c);
		}

		static void Wake(Component c)
		{
			if (c.awoken || c.destroyed)
				return;
			c.awoken = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null)
			{
				c.EngineAwake();
				return;
			}
			Call(mb, mb.messages.Awake);
			if (mb.enabled && !mb.destroyed)
				Call(mb, mb.messages.OnEnable);
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			List<GameObject> list = new List<GameObject>();
			Collect(go, list, true);
			foreach (GameObject g in list)
			{
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (nowActive && !c.awoken)
						Wake(c);
					else if (mb != null && mb.awoken && mb.enabled)
						Call(mb, nowActive ? mb.messages.OnEnable : mb.messages.OnDisable);
				}
			}
		}

		internal static void Destroy(Object obj)
		{
			if (obj != null && !destroyQueue.Contains(obj))
				destroyQueue.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			// Destroying a Transform falls through every branch below and does nothing, where
			// Unity logs an error.
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			pruneNeeded = true;
			if (go != null)
			{
				List<GameObject> list = new List<GameObject>();
				Collect(go, list, false);
				foreach (GameObject g in list)
				{
					bool active = g.activeInHierarchy;
					foreach (Component c in g.components.ToArray())
						Unwake(c, active);
				}
				if (go.tr.parentTr != null)
					go.tr.parentTr.children.Remove(go.tr);
				foreach (GameObject g in list)
				{
					g.destroyed = true;
					foreach (Component c in g.components)
						c.destroyed = true;
				}
			}
			else if (comp != null && !(comp is Transform))
			{
				Unwake(comp, comp.go.activeInHierarchy);
				comp.go.components.Remove(comp);
				comp.destroyed = true;
			}
			else if (comp == null)
				obj.destroyed = true;
		}

		static void Unwake(Component c, bool active)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || !mb.awoken || mb.destroyed)
				return;
			if (active && mb.enabled)
				Call(mb, mb.messages.OnDisable);
			Call(mb, mb.messages.OnDestroy);
		}

		static void Prune()
		{
			if (!pruneNeeded)
				return;
			pruneNeeded = false;
			foreach (List<Component> same in byType.Values)
				same.RemoveAll(o => o.destroyed);
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(o => o.destroyed);
			tickers.RemoveAll(o => o.destroyed);
			cameras.RemoveAll(o => o.destroyed);
		}

		internal static void StepCoroutine(Coroutine c)
		{
			c.steppedFrame = frame;
			c.waitFor = null;
			while (c.stack.Count > 0)
			{
				IEnumerator e = c.stack.Peek();
				bool more;
				try
				{
					more = e.MoveNext();
				}
				catch (Exception ex)
				{
					Debug.LogError(ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace);
					c.done = true;
					return;
				}
				if (!more)
				{
					c.stack.Pop();
					continue;
				}
				if (e.Current is IEnumerator)
				{
					c.stack.Push((IEnumerator)e.Current);
					continue;
				}
				c.waitFor = e.Current;
				return;
			}
			c.done = true;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done || c.steppedFrame == frame)
					continue;
				if (c.owner.destroyed || !c.owner.go.activeInHierarchy)
				{
					c.done = true;
					continue;
				}
				// In this loop only an unfinished AsyncOperation holds a coroutine back; any other
				// yielded value lets it run again on the next frame.
				AsyncOperation op = c.waitFor as AsyncOperation;
				if (op != null && !op.isDone)
					continue;
				StepCoroutine(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static AsyncOperation LoadLevelAsync(string name, bool additive)
		{
			if (!scenes.ContainsKey(name))
			{
				Debug.LogError("Scene '" + name + "' is missing from the build (no builder registered)");
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			op.additive = additive;
			pendingLoads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
			return op;
		}

		static void RunPendingLoads()
		{
			var loads = pendingLoads.ToArray();
			pendingLoads.Clear();
			foreach (var load in loads)
			{
				if (!load.Value.additive)
				{
					foreach (GameObject go in objects.ToArray())
						if (!go.destroyed && go.tr.parentTr == null && !go.keepOnLoad)
							DestroyNow(go);
					Prune();
				}
				// A scene is built by the Action registered under its name rather than read from a
				// scene file. The load finishes at the start of the frame after the request.
				scenes[load.Key]();
				load.Value.isDone = true;
				load.Value.progress = 1f;
			}
		}

		internal static void Frame()
		{
			Input.BeginFrame();
			RunPendingLoads();
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (!mb.started && mb.awoken && !mb.destroyed && mb.enabled && mb.go.activeInHierarchy)
				{
					mb.started = true;
					Call(mb, mb.messages.Start);
				}
			}
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && mb.messages.Update != null && !mb.destroyed && mb.enabled && mb.go.activeInHierarchy)
					Call(mb, mb.messages.Update);
			RunCoroutines();
			foreach (Component c in tickers.ToArray())
				if (!c.destroyed && c.go.activeInHierarchy)
					c.Tick();
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && mb.messages.LateUpdate != null && !mb.destroyed && mb.enabled && mb.go.activeInHierarchy)
					Call(mb, mb.messages.LateUpdate);
			// Physics steps once per frame, after LateUpdate. FixedUpdate is never sent, where
			// Unity runs it and physics on a fixed timestep before Update.
			Physics.Step();
			// Of the camera messages Unity sends while rendering, only OnPreCull is sent here.
			foreach (Camera cam in cameras.ToArray())
			{
				if (cam.destroyed || !cam.enabled || !cam.go.activeInHierarchy)
					continue;
				foreach (Component c in cam.go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.awoken && mb.enabled && !mb.destroyed)
						Call(mb, mb.messages.OnPreCull);
				}
			}
			while (destroyQueue.Count > 0)
			{
				Object[] batch = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in batch)
					DestroyNow(o);
			}
			Prune();
			frame++;
			Input.EndFrame();
		}

		internal static void SendToAll(string name, object arg)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.destroyed || !mb.awoken)
					continue;
				Call(mb, Lookup(mb.GetType(), name, arg != null), arg);
			}
		}

		internal static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			objects.Clear();
			behaviours.Clear();
			tickers.Clear();
			cameras.Clear();
			byType.Clear();
			coroutines.Clear();
			scenes.Clear();
			pendingLoads.Clear();
			destroyQueue.Clear();
			frame = 0;
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).go : null);
			if (src == null)
			{
				Object copy = original.CloneAsset();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> pairs = new List<Component>();
			bool wasBuilding = buildingAsset;
			buildingAsset = false;
			GameObject root = CopyTree(src, null, map, pairs);
			buildingAsset = wasBuilding;
			root.name = src.name + "(Clone)";
			if (position.HasValue)
			{
				root.tr.localPosition = position.Value;
				root.tr.localRotation = rotation;
			}
			else
			{
				root.tr.localPosition = src.tr.position;
				root.tr.localRotation = src.tr.rotation;
			}
			for (int i = 0; i < pairs.Count; i += 2)
				CopyFields(pairs[i], pairs[i + 1], map);
			for (int i = 1; i < pairs.Count; i += 2)
				Register(pairs[i]);
			for (int i = 1; i < pairs.Count; i += 2)
				if (pairs[i].go.activeInHierarchy)
					Wake(pairs[i]);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> pairs)
		{
			GameObject d = new GameObject(src.name);
			d.tag = src.tag;
			d.layer = src.layer;
			d.active = src.active;
			map[src] = d;
			map[src.tr] = d.tr;
			d.tr.localPosition = src.tr.localPosition;
			d.tr.localRotation = src.tr.localRotation;
			d.tr.localScale = src.tr.localScale;
			if (parent != null)
			{
				d.tr.parentTr = parent;
				parent.children.Add(d.tr);
			}
			foreach (Component c in src.components)
			{
				if (c is Transform)
					continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = d;
				d.components.Add(n);
				map[c] = n;
				pairs.Add(c);
				pairs.Add(n);
			}
			foreach (Transform child in src.tr.children)
				CopyTree(child.go, d.tr, map, pairs);
			return d;
		}

		static bool IsEngine(Type t) { return t.Namespace == "UnityEngine"; }

		static readonly object Skip = new object();

		internal static bool IsSerializedField(FieldInfo f, bool engine)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
				return false;
			return engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		internal static bool IsSerializableClass(Type t)
		{
			return !t.IsPrimitive && !t.IsEnum && t != typeof(string) && (t.Namespace == null || !t.Namespace.StartsWith("System"))
				&& !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				bool engine = IsEngine(t);
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (!IsSerializedField(f, engine))
						continue;
					object v = CopyValue(f.GetValue(src), f.FieldType, map, 0);
					if (v != Skip)
						f.SetValue(dst, v);
				}
			}
		}

		static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, int depth)
		{
			if (typeof(Object).IsAssignableFrom(declared))
			{
				Object o = v as Object;
				Object mapped;
				return !ReferenceEquals(o, null) && map.TryGetValue(o, out mapped) ? mapped : v;
			}
			if (declared.IsPrimitive || declared.IsEnum || declared == typeof(string) || (declared.IsValueType && IsEngine(declared)))
				return v;
			// Past this depth the field keeps whatever the new instance's constructor gave it.
			// Unity's serializer stops at a depth of 10.
			if (depth > 7)
				return Skip;
			if (declared.IsArray)
			{
				Type et = declared.GetElementType();
				if (v == null)
					return null;
				Array a = (Array)v, b = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e = CopyValue(a.GetValue(i), et, map, depth + 1);
					if (e == Skip)
						return Skip;
					b.SetValue(e, i);
				}
				return b;
			}
			if (declared.IsGenericType && declared.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = declared.GetGenericArguments()[0];
				if (v == null)
					return null;
				IList a = (IList)v, b = (IList)Activator.CreateInstance(declared);
				foreach (object e in a)
				{
					object c = CopyValue(e, et, map, depth + 1);
					if (c == Skip)
						return Skip;
					b.Add(c);
				}
				return b;
			}
			if (!IsSerializableClass(declared))
				return Skip;
			// A null serializable object stays null in the copy. Unity's serializer gives the
			// clone a new instance instead.
			if (v == null)
				return null;
			object copy = declared.IsValueType ? v : Activator.CreateInstance(declared, true);
			for (Type t = declared; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (!IsSerializedField(f, false))
						continue;
					object fv = CopyValue(f.GetValue(v), f.FieldType, map, depth + 1);
					if (fv != Skip)
						f.SetValue(copy, fv);
				}
			}
			return copy;
		}
	}
}
