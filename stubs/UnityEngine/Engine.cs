// Stand-in for the game engine's player loop: it keeps the scene's objects, sends the messages
// (Awake, OnEnable, Start, Update, ...) by name, runs coroutines, copies and destroys objects and
// loads scenes. Written from what the scripts of src/ need. Not the engine's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
		internal static int building;              // while a scene or prefab is built, Awake waits
		internal static readonly List<GameObject> builtObjects = new List<GameObject>();
		internal static bool inFixedStep, endOfFrame;
		internal static float fixedAccumulator;
		/// <summary>Hooks the other parts of the stand-in add: run after each fixed step's FixedUpdate.</summary>
		internal static event Action<float> PhysicsStep;
		internal static event Action Reset;
		/// <summary>Hooks run once a frame before Update (animation, sound).</summary>
		internal static event Action FrameStep;

		internal static void Clear()
		{
			Objects.Clear(); coroutines.Clear(); pendingDestroy.Clear(); builtObjects.Clear();
			building = 0; fixedAccumulator = 0; inFixedStep = false;
			Reset?.Invoke();
		}

		internal static void Register(GameObject go)
		{
			Objects.Add(go);
			if (building > 0) builtObjects.Add(go);
		}

		internal static IEnumerable<GameObject> Subtree(GameObject go)
		{
			yield return go;
			foreach (Transform c in go.transform.children.ToList())
				foreach (GameObject g in Subtree(c.gameObject)) yield return g;
		}

		internal static IEnumerable<Object> FindAll(Type type, bool activeOnly)
		{
			foreach (GameObject go in Objects.ToList())
			{
				if (go.destroyed || activeOnly && !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.Live.ToList())
					if (type.IsInstanceOfType(c)) yield return c;
			}
		}

		// ----- messages -----

		static MethodInfo[] Methods(Type type, string name)
		{
			if (!methods.TryGetValue((type, name), out MethodInfo[] found))
			{
				var list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())));
				methods[(type, name)] = found = list.ToArray();
			}
			return found;
		}

		internal static bool Has(MonoBehaviour mb, string name) => Methods(mb.GetType(), name).Length > 0;

		/// <summary>Calls the method by name, with the value when it takes one; an IEnumerator result runs as a coroutine.</summary>
		internal static object Invoke(MonoBehaviour mb, string name, object value, bool hasValue, bool runRoutine = true)
		{
			MethodInfo[] found = Methods(mb.GetType(), name);
			if (found.Length == 0) return null;
			MethodInfo m = hasValue
				? found.FirstOrDefault(x => x.GetParameters().Length == 1 && (value == null ? !x.GetParameters()[0].ParameterType.IsValueType : x.GetParameters()[0].ParameterType.IsInstanceOfType(value))) ?? found.FirstOrDefault(x => x.GetParameters().Length == 0)
				: found.FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m == null) { Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name); return null; }
			object result;
			try { result = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { value } : null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
			if (runRoutine && result is IEnumerator routine && m.ReturnType == typeof(IEnumerator)) return StartCoroutine(mb, routine, name);
			return result;
		}

		internal static void Call(MonoBehaviour mb, string name) => Invoke(mb, name, null, false);

		/// <summary>SendMessage: every behaviour of the object that has the method gets it.</summary>
		internal static bool Send(GameObject go, string name, object value, bool hasValue, bool enabledOnly)
		{
			bool any = false;
			foreach (MonoBehaviour mb in go.Live.OfType<MonoBehaviour>().ToList())
			{
				if (mb.destroyed || enabledOnly && !mb.enabled || !Has(mb, name)) continue;
				any = true;
				Invoke(mb, name, value, hasValue);
			}
			return any;
		}

		/// <summary>Sends an engine message (collision, trigger, ...) to the enabled behaviours of an active object.</summary>
		internal static void Message(GameObject go, string name, object value)
		{
			if (go && go.activeInHierarchy) Send(go, name, value, true, true);
		}

		static IEnumerable<MonoBehaviour> Behaviours() =>
			Objects.ToList().Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.Live.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();

		/// <summary>A message to every enabled behaviour of every active object (OnApplicationPause, OnApplicationQuit...).</summary>
		internal static void Broadcast(string name, object value, bool hasValue)
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (!mb.destroyed && mb.gameObject.activeInHierarchy && Has(mb, name)) Invoke(mb, name, value, hasValue);
		}

		// ----- life cycle -----

		internal static void Added(Component c)
		{
			if (c is MonoBehaviour mb && building == 0 && !c.gameObject.asset && c.gameObject.activeInHierarchy) Awaken(mb);
		}

		static void Awaken(MonoBehaviour mb)
		{
			if (mb.destroyed) return;
			if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
			if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			if (go.asset || building > 0) return;
			foreach (MonoBehaviour mb in go.Live.OfType<MonoBehaviour>().ToList())
			{
				if (nowActive) Awaken(mb);
				else
				{
					if (mb.enabled && mb.awoken) Call(mb, "OnDisable");
					StopCoroutines(mb, c => true);
				}
			}
			// A child left inactive itself was not active before and is not now.
			foreach (Transform child in go.transform.children.ToList())
				if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, nowActive);
		}

		/// <summary>After a scene or prefab has been built, its objects wake up together.</summary>
		internal static void FinishBuild()
		{
			var built = builtObjects.ToList();
			builtObjects.Clear();
			foreach (GameObject go in built)
				if (!go.destroyed && !go.asset && go.activeInHierarchy)
					foreach (MonoBehaviour mb in go.Live.OfType<MonoBehaviour>().ToList())
						if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
			// Every Awake of the built objects runs before any of their OnEnable calls. Unity
			// calls each script's OnEnable right after that script's own Awake, before the next
			// script wakes.
			foreach (GameObject go in built)
				if (!go.destroyed && !go.asset && go.activeInHierarchy)
					foreach (MonoBehaviour mb in go.Live.OfType<MonoBehaviour>().ToList())
						if (mb.enabled && !mb.destroyed) Call(mb, "OnEnable");
		}

		internal static void MakeAsset(GameObject root)
		{
			foreach (GameObject g in Subtree(root)) { g.asset = true; Objects.Remove(g); builtObjects.Remove(g); }
		}

		// ----- copies -----

		internal static Object Copy(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return CopyPlain(original);
			var map = new Dictionary<Object, Object>();
			building++;
			GameObject copy;
			try
			{
				copy = CopyTree(source, map);
				foreach (var pair in map.ToList()) if (pair.Value is Component c) Remap(c, map);
				if (parent != null) copy.transform.SetParent(parent, false);
				if (parent == null && source.transform.parentValue != null) { copy.transform.localPosition = source.transform.position; copy.transform.localRotation = source.transform.rotation; copy.transform.localScale = source.transform.lossyScale; }
				if (position.HasValue) copy.transform.position = position.Value;
				if (rotation.HasValue) copy.transform.rotation = rotation.Value;
				copy.name = source.name + "(Clone)";
			}
			finally { building--; }
			if (building == 0) FinishBuild();
			return original is GameObject ? copy : map[original];
		}

		static Object CopyPlain(Object original)
		{
			var m = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
			m.NewId();
			return m;
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
			go.activeSelfValue = source.activeSelfValue;
			map[source] = go;
			Transform st = source.transform, t = go.transform;
			if (st is RectTransform srt)
			{
				go.components.Remove(t);
				var rt = (RectTransform)CloneComponent(srt);
				go.transformValue = rt; go.components.Insert(0, rt); rt.gameObjectValue = go; t = rt;
			}
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			map[st] = t;
			foreach (Component c in source.Live.Where(c => !(c is Transform)))
			{
				Component cc = CloneComponent(c);
				go.Attach(cc);
				map[c] = cc;
			}
			foreach (Transform child in st.children.ToList())
			{
				GameObject cg = CopyTree(child.gameObject, map);
				cg.transform.parentValue = t; t.children.Add(cg.transform);
			}
			return go;
		}

		static Component CloneComponent(Component c)
		{
			Component copy;
			if (c is MonoBehaviour)
			{
				copy = (Component)Activator.CreateInstance(c.GetType(), true);
				// The copy takes only public and SerializeField fields, and takes them by
				// reference. An array or list in the copy is the original's own object unless
				// Remap replaces it, and a public field marked NonSerialized is copied as well.
				// Unity gives the copy its own arrays, lists and serializable class objects, and
				// leaves NonSerialized fields as a new instance has them.
				foreach (FieldInfo f in Fields(c.GetType()))
					if (f.IsPublic || f.IsDefined(typeof(SerializeField))) f.SetValue(copy, f.GetValue(c));
				((Behaviour)copy).enabledValue = ((Behaviour)c).enabledValue;
			}
			else
			{
				copy = (Component)CopyPlain(c);
				if (copy is Transform tr) { tr.children = new List<Transform>(); tr.parentValue = null; }
				copy.Cloned();
			}
			copy.destroyed = false;
			return copy;
		}

		static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsLiteral) yield return f;
		}

		/// <summary>References inside the copy to objects of the original point into the copy.</summary>
		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			if (c is Transform) return;
			foreach (FieldInfo f in Fields(c.GetType()))
			{
				object v = f.GetValue(c);
				if (v is Object o && map.TryGetValue(o, out Object to)) f.SetValue(c, to);
				else if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
				{
					var na = (Array)a.Clone();
					for (int i = 0; i < na.Length; i++) if (na.GetValue(i) is Object e && map.TryGetValue(e, out Object te)) na.SetValue(te, i);
					f.SetValue(c, na);
				}
				else if (v is IList list && v.GetType().IsGenericType && typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0]) && c is MonoBehaviour)
				{
					var nl = (IList)Activator.CreateInstance(v.GetType());
					foreach (object e in list) nl.Add(e is Object eo && map.TryGetValue(eo, out Object te) ? te : e);
					f.SetValue(c, nl);
				}
			}
		}

		/// <summary>The inspector's fields as a scene file holds them: strings empty, arrays and lists empty, serializable classes made.</summary>
		internal static void Serialized(Component c)
		{
			foreach (FieldInfo f in Fields(c.GetType()))
			{
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(c) != null) continue;
				Type t = f.FieldType;
				if (t == typeof(string)) f.SetValue(c, "");
				else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
				else if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
					f.SetValue(c, Activator.CreateInstance(t));
			}
		}

		// ----- destroy -----

		internal static void Destroy(Object obj, float t)
		{
			if (obj is null) return;
			pendingDestroy.Add((obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is null || obj.destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) ActivationChanged(go, false);
				foreach (GameObject g in Subtree(go).Reverse().ToList())
				{
					foreach (MonoBehaviour mb in g.Live.OfType<MonoBehaviour>().ToList())
					{
						if (mb.awoken && !g.asset) Call(mb, "OnDestroy");
						StopCoroutines(mb, c => true);
						mb.destroyed = true;
					}
					foreach (Component c in g.components) c.destroyed = true;
					g.destroyed = true;
					Objects.Remove(g);
				}
				go.transform.parentValue?.children.Remove(go.transform);
			}
			else if (obj is Component c)
			{
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				if (c is MonoBehaviour mb)
				{
					if (mb.enabled && mb.awoken && c.gameObject.activeInHierarchy) Call(mb, "OnDisable");
					if (mb.awoken) Call(mb, "OnDestroy");
					StopCoroutines(mb, x => true);
				}
				c.destroyed = true;
			}
			else obj.destroyed = true;
		}

		internal static void FlushDestroyed()
		{
			var due = pendingDestroy.Where(p => p.at <= Time.time + 1e-6f).ToList();
			foreach (var p in due) pendingDestroy.Remove(p);
			foreach (var p in due) DestroyNow(p.obj);
		}

		// ----- coroutines -----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method = null)
		{
			if (routine == null) return null;
			var c = new Coroutine { Owner = owner, Root = routine, Method = method };
			c.Stack.Push(routine);
			if (!owner.gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!"); return c; }
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines.Where(c => c.Owner == owner && which(c)).ToList()) { c.Done = true; coroutines.Remove(c); }
		}

		/// <summary>Runs the coroutine to its next wait.</summary>
		static void Advance(Coroutine c)
		{
			while (!c.Done)
			{
				if (c.Owner.destroyed || !c.Owner.gameObject || !c.Owner.gameObject.activeInHierarchy) { Finish(c); return; }
				IEnumerator top = c.Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(c); return; }
				if (c.Done) return;
				if (!more) { c.Stack.Pop(); if (c.Stack.Count == 0) { Finish(c); return; } continue; }
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.Stack.Push(nested); continue; }
				c.Waiting = y;
				c.WaitFrame = Time.frameCount;
				if (y is WaitForSeconds w) c.WaitUntil = Time.time + w.seconds;
				else if (y is WaitForSecondsRealtime r) c.WaitUntil = Time.realtimeSinceStartup + r.seconds;
				return;
			}
		}

		static void Finish(Coroutine c) { c.Done = true; coroutines.Remove(c); }

		static bool Ready(Coroutine c)
		{
			switch (c.Waiting)
			{
				case WaitForSeconds _: return Time.time >= c.WaitUntil - 1e-5f;
				case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= c.WaitUntil - 1e-5f;
				case WaitForEndOfFrame _: return endOfFrame;
				case Coroutine other: return other.Done;
				case CustomYieldInstruction custom: return !custom.keepWaiting;
				case AsyncOperation op: return op.isDone;
				default: return c.WaitFrame < Time.frameCount;
			}
		}

		static void RunCoroutines(Func<Coroutine, bool> phase)
		{
			foreach (Coroutine c in coroutines.ToList())
				if (!c.Done && phase(c) && Ready(c)) Advance(c);
		}

		// ----- the frame -----

		internal static void Frame()
		{
			// Start before the first update of each behaviour.
			foreach (MonoBehaviour mb in Behaviours())
				if (!mb.started && !mb.destroyed && mb.gameObject.activeInHierarchy) { mb.started = true; Call(mb, "Start"); }

			if (Time.timeScale > 0)
			{
				fixedAccumulator += Time.deltaTime;
				// Fixed steps repeat until the accumulated time is used up, with no cap; Unity
				// limits how many fixed steps one frame may run by its maximum allowed timestep,
				// so after a long frame this stub calls FixedUpdate and the physics hooks more
				// often than Unity would.
				while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
				{
					fixedAccumulator -= Time.fixedDeltaTime;
					inFixedStep = true;
					foreach (MonoBehaviour mb in Behaviours()) if (mb.started && !mb.destroyed && mb.gameObject.activeInHierarchy && mb.enabled) Call(mb, "FixedUpdate");
					PhysicsStep?.Invoke(Time.fixedDeltaTime);
					inFixedStep = false;
				}
			}

			// These hooks advance animation and sound before any Update of the frame, while Unity
			// advances its animation after Update and before LateUpdate.
			FrameStep?.Invoke();
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.destroyed || !mb.gameObject.activeInHierarchy || !mb.enabled) continue;
				if (!mb.started) { mb.started = true; Call(mb, "Start"); }
				else Call(mb, "Update");
			}
			RunCoroutines(c => !(c.Waiting is WaitForEndOfFrame));
			foreach (MonoBehaviour mb in Behaviours()) if (mb.started && !mb.destroyed && mb.gameObject.activeInHierarchy && mb.enabled) Call(mb, "LateUpdate");
			// Each behaviour's OnGUI runs once a frame here. Unity calls OnGUI several times a
			// frame, once for each GUI event such as layout, repaint and input.
			GUI.Frame(Behaviours().Where(b => b.started && Has(b, "OnGUI")).ToList());
			endOfFrame = true;
			RunCoroutines(c => c.Waiting is WaitForEndOfFrame);
			endOfFrame = false;
			FlushDestroyed();
		}
	}
}
