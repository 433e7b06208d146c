// Stand-in for the Unity engine (UnityEngine): the host's side (the Unity player's part) and the engine core: frame loop, lifecycle calls, coroutine and Invoke scheduling, cloning. Real.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Host
	{
		// Input settings (the device's part)
		public static Vector3 mousePosition;
		public static bool mouseButton;
		public static Vector3 acceleration;
		public static DeviceOrientation deviceOrientation = DeviceOrientation.Portrait;

		// Screen settings
		public static int screenWidth = 640, screenHeight = 960;
		public static float screenDpi = 326;

		// GUI.Button / GUILayout.Button return true (GUILayout.Toggle flips) when their label equals this (then it is cleared).
		public static string pressedButton;

		// The texts GUILayout.Label drew in the last frame's OnGUI.
		public static readonly List<string> drawnLabels = new List<string>();

		static string _dataPath;

		public static string dataPath
		{
			get
			{
				if (_dataPath == null)
				{
					_dataPath = Path.Combine(AppContext.BaseDirectory, "UnityData");
				}
				Directory.CreateDirectory(_dataPath);
				return _dataPath;
			}
		}

		public static string resourcesPath
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		public static void RegisterScene(string name, Action build)
		{
			if (!EngineCore.sceneNames.Contains(name)) EngineCore.sceneNames.Add(name);
			EngineCore.scenes[name] = build;
		}

		// The assets of a bundle the core downloads, found by its file's name (shipped bundles hold their own).
		public static void RegisterAssetBundle(string name, Dictionary<string, Object> assets) { AssetBundle.registered[name] = assets; }

		// Makes go and its children a prefab asset: not in the scene (no callbacks,
		// not found by Find/FindObjectOfType, kept by LoadLevel); Instantiate(go) gives live scene objects.
		public static GameObject MakePrefab(GameObject go)
		{
			GameObject root = go.transform.root.gameObject;
			if (root.activeInHierarchy) EngineCore.Deactivate(root);
			root.isAsset = true;
			return go;
		}

		public static void Frame(float deltaTime)
		{
			if (EngineCore.inFrame) throw new InvalidOperationException("Host.Frame called inside a frame");
			EngineCore.inFrame = true;
			try
			{
				Time.Advance(deltaTime);
				Input.BeginFrame();
				EngineCore.RunAsyncLoads();
				EngineCore.RunStarts();
				float fdt = Time.fixedDeltaTime;
				if (fdt > 0f)
				{
					// Every whole fixed step up to the current time runs, with no cap, so one long
					// frame can run many FixedUpdates. Unity limits this with
					// Time.maximumDeltaTime. Example: a deltaTime of 1 with a fixedDeltaTime of
					// 0.02 runs 50 steps here.
					while (Time.fixedTimeD + fdt <= Time.timeD + 1e-6)
					{
						Time.fixedTimeD += fdt;
						float dt = Time.deltaTime;
						Time.deltaTime = fdt;
						EngineCore.RunCallback("FixedUpdate");
						Time.deltaTime = dt;
						EngineCore.RunFixedCoroutines();
					}
				}
				EngineCore.RunStarts();
				EngineCore.RunCallback("Update");
				EngineCore.RunCoroutines();
				EngineCore.RunInvokes();
				EngineCore.RunCallback("LateUpdate");
				drawnLabels.Clear();
				// OnGUI runs once per frame, without events, while Unity calls it at least twice a
				// frame (layout and repaint) and again for input events.
				EngineCore.RunCallback("OnGUI");
				EngineCore.EndOfFrame();
			}
			finally
			{
				EngineCore.inFrame = false;
			}
		}
	}

	internal sealed class InvokeEntry
	{
		public MonoBehaviour owner;
		public string method;
		public double time;
	}

	internal static class EngineCore
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		internal static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<string> sceneNames = new List<string>();
		internal static readonly List<KeyValuePair<string, AsyncOperation>> asyncLoads = new List<KeyValuePair<string, AsyncOperation>>();
		internal static string pendingLoad;
		internal static bool inFrame;
		internal static int fixedIndex;

		// ---------- reflection ----------

		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
		static readonly MethodInfo[] noMethods = new MethodInfo[0];

		// Methods of that name with 0 or 1 parameters, declared on the type or a base class below MonoBehaviour, most derived first.
		internal static MethodInfo[] Methods(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			lock (methodCache)
			{
				if (!methodCache.TryGetValue(type, out byName))
				{
					Dictionary<string, List<MethodInfo>> listsByName = new Dictionary<string, List<MethodInfo>>();
					for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
					{
						foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						{
							if (mi.IsGenericMethodDefinition || mi.GetParameters().Length > 1) continue;
							List<MethodInfo> l;
							if (!listsByName.TryGetValue(mi.Name, out l)) listsByName[mi.Name] = l = new List<MethodInfo>();
							l.Add(mi);
						}
					}
					byName = new Dictionary<string, MethodInfo[]>();
					foreach (KeyValuePair<string, List<MethodInfo>> kv in listsByName) byName[kv.Key] = kv.Value.ToArray();
					methodCache[type] = byName;
				}
			}
			MethodInfo[] r;
			return byName.TryGetValue(name, out r) ? r : noMethods;
		}

		// The method to call with value (hasValue) or with none. Lenient (messages): a one-parameter method
		// may take a null/default value; strict (callbacks, Invoke): without a value only a parameterless one.
		internal static MethodInfo FindMethod(Type type, string name, object value, bool hasValue, bool strict = false)
		{
			MethodInfo[] ms = Methods(type, name);
			if (hasValue && value != null)
			{
				foreach (MethodInfo mi in ms)
				{
					ParameterInfo[] ps = mi.GetParameters();
					if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value)) return mi;
				}
			}
			foreach (MethodInfo mi in ms) if (mi.GetParameters().Length == 0) return mi;
			if (value == null && !(strict && !hasValue))
				foreach (MethodInfo mi in ms) if (mi.GetParameters().Length == 1) return mi;
			return null;
		}

		internal static object Call(object target, MethodInfo mi, object value)
		{
			ParameterInfo[] ps = mi.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				if (value == null && ps[0].ParameterType.IsValueType) value = Activator.CreateInstance(ps[0].ParameterType);
				args = new object[] { value };
			}
			return mi.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		// Calls a lifecycle callback if the behaviour has one; exceptions are logged.
		internal static object Callback(MonoBehaviour mb, string name, object value = null)
		{
			MethodInfo mi = FindMethod(mb.GetType(), name, value, value != null, true);
			if (mi == null) return null;
			try { return Call(mb, mi, value); }
			catch (Exception e) { Debug.LogException(e, mb); return null; }
		}

		// ---------- lifecycle ----------

		internal static void Wake(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb == null || mb.destroyed) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Callback(mb, "Awake");
			}
			if (!mb.destroyed && mb._enabled && !mb.enabledCalled && mb._go.activeInHierarchy)
			{
				mb.enabledCalled = true;
				Callback(mb, "OnEnable");
			}
		}

		internal static void Activate(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
				if (!c.destroyed && go.activeInHierarchy) Wake(c);
			foreach (Transform t in go._transform._children.ToArray())
				if (!t.destroyed && t._go._activeSelf) Activate(t._go);
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.destroyed) continue;
				if (mb.enabledCalled)
				{
					mb.enabledCalled = false;
					Callback(mb, "OnDisable");
				}
				StopCoroutinesOf(mb);
			}
			foreach (Transform t in go._transform._children.ToArray())
				if (!t.destroyed && t._go._activeSelf) Deactivate(t._go);
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.destroyed || (object)mb._go == null) return;
			if (mb._enabled)
			{
				if (mb._go.activeInHierarchy) Wake(mb);
			}
			else if (mb.enabledCalled)
			{
				mb.enabledCalled = false;
				Callback(mb, "OnDisable");
			}
		}

		internal static void RunStarts()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.destroyed || mb.started || !mb.awoken || !mb._enabled || !mb._go.activeInHierarchy) continue;
				mb.started = true;
				IEnumerator routine = Callback(mb, "Start") as IEnumerator;
				if (routine != null && !mb.destroyed && mb._go.activeInHierarchy) mb.StartCoroutine(routine);
			}
		}

		internal static void RunCallback(string name)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.destroyed || !mb.started || !mb._enabled || !mb._go.activeInHierarchy) continue;
				if (Methods(mb.GetType(), name).Length == 0) continue;
				Callback(mb, name);
			}
		}

		// Sends a message with an optional argument to every behaviour of every active object.
		internal static void Broadcast(string name, object value)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.destroyed || !mb.awoken || !mb._go.activeInHierarchy) continue;
				if (Methods(mb.GetType(), name).Length == 0) continue;
				Callback(mb, name, value);
			}
		}

		internal static void EndOfFrame()
		{
			for (int guard = 0; guard < 100; guard++)
			{
				List<Object> due = new List<Object>();
				float now = Time.time;
				pendingDestroy.RemoveAll(kv =>
				{
					if (kv.Value <= now) { due.Add(kv.Key); return true; }
					return false;
				});
				if (due.Count == 0) break;
				foreach (Object o in due) DestroyNow(o);
			}
			if (pendingLoad != null)
			{
				string n = pendingLoad;
				pendingLoad = null;
				LoadLevelNow(n);
			}
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		// ---------- destroy ----------

		internal static void DestroyNow(Object o)
		{
			if (Object.IsNull(o)) return;
			GameObject go = o as GameObject;
			if ((object)go != null) { DestroyTree(go); return; }
			Component c = o as Component;
			if ((object)c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null)
				{
					if (mb.enabledCalled) { mb.enabledCalled = false; Callback(mb, "OnDisable"); }
					if (mb.awoken && !mb.destroyed) Callback(mb, "OnDestroy");
					ForgetBehaviour(mb);
				}
				c.destroyed = true;
				if ((object)c._go != null) c._go.components.Remove(c);
				return;
			}
			o.destroyed = true;
		}

		static readonly HashSet<GameObject> destroying = new HashSet<GameObject>();

		static void DestroyTree(GameObject go)
		{
			if (destroying.Contains(go)) return;
			List<GameObject> nodes = new List<GameObject>();
			Collect(go, nodes);
			foreach (GameObject n in nodes) destroying.Add(n);
			try
			{
				foreach (GameObject n in nodes)
					foreach (Component c in n.components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if ((object)mb != null && mb.enabledCalled && !mb.destroyed) { mb.enabledCalled = false; Callback(mb, "OnDisable"); }
					}
				foreach (GameObject n in nodes)
					foreach (Component c in n.components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if ((object)mb != null && mb.awoken && !mb.destroyed) Callback(mb, "OnDestroy");
					}
				foreach (GameObject n in nodes)
				{
					foreach (Component c in n.components)
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if ((object)mb != null) ForgetBehaviour(mb);
						c.destroyed = true;
					}
					n.destroyed = true;
				}
				go._transform.SetParentRaw(null);
			}
			finally
			{
				foreach (GameObject n in nodes) destroying.Remove(n);
			}
		}

		static void Collect(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform t in go._transform._children) Collect(t._go, into);
		}

		static void ForgetBehaviour(MonoBehaviour mb)
		{
			StopCoroutinesOf(mb);
			invokes.RemoveAll(i => ReferenceEquals(i.owner, mb));
		}

		// ---------- finding ----------

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) { yield return go; continue; }
				foreach (Component c in go.components.ToArray())
					if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static IEnumerable<Component> ComponentsInTree(GameObject go, Type type, bool includeInactive)
		{
			if (go.destroyed || (!includeInactive && !go.ActiveChain)) yield break;
			foreach (Component c in go.components.ToArray())
				if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			foreach (Transform t in go._transform._children.ToArray())
				foreach (Component c in ComponentsInTree(t._go, type, includeInactive)) yield return c;
		}

		// ---------- messages ----------

		internal static bool SendTo(GameObject go, string method, object value)
		{
			if (Object.IsNull(go) || !go.activeInHierarchy) return false;
			bool got = false;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.destroyed) continue;
				MethodInfo mi = FindMethod(mb.GetType(), method, value, value != null);
				if (mi == null) continue;
				got = true;
				try { Call(mb, mi, value); }
				catch (Exception e) { Debug.LogException(e, mb); }
			}
			return got;
		}

		internal static bool Broadcast(GameObject go, string method, object value, bool root)
		{
			if (Object.IsNull(go) || !go.activeInHierarchy) return false;
			bool got = SendTo(go, method, value);
			foreach (Transform t in go._transform._children.ToArray())
				got |= Broadcast(t._go, method, value, false);
			return got;
		}

		// ---------- coroutines ----------

		internal static void Step(Coroutine co)
		{
			while (true)
			{
				if (co.done) return;
				MonoBehaviour o = co.owner;
				if (o.destroyed || !o._go.activeInHierarchy) { StopCo(co); return; }
				object cur;
				try
				{
					if (!co.routine.MoveNext()) { FinishCo(co); return; }
					cur = co.routine.Current;
				}
				catch (Exception e)
				{
					Debug.LogException(e, o);
					FinishCo(co);
					return;
				}
				if (co.done) return;
				co.stepFrame = Time.frameCount;
				co.stepFixed = fixedIndex;
				co.child = null;
				co.condition = null;
				WaitForSeconds ws = cur as WaitForSeconds;
				if (ws != null) { co.wait = Coroutine.Wait.Seconds; co.until = Time.timeD + ws.seconds; return; }
				if (cur is WaitForFixedUpdate) { co.wait = Coroutine.Wait.FixedUpdate; return; }
				Coroutine child = cur as Coroutine;
				IEnumerator nested = cur as IEnumerator;
				if ((object)child == null && nested != null) child = o.StartCoroutine(nested);
				if ((object)child != null)
				{
					if (child.done) continue;
					co.wait = Coroutine.Wait.Child;
					co.child = child;
					if (child.waiters == null) child.waiters = new List<Coroutine>();
					child.waiters.Add(co);
					return;
				}
				WWW www = cur as WWW;
				if (www != null) { co.wait = Coroutine.Wait.Until; co.condition = () => www.isDone; return; }
				AsyncOperation op = cur as AsyncOperation;
				if (op != null) { co.wait = Coroutine.Wait.Until; co.condition = () => op.isDone; return; }
				co.wait = Coroutine.Wait.NextFrame;
				return;
			}
		}

		static void FinishCo(Coroutine co)
		{
			co.done = true;
			coroutines.Remove(co);
			if (co.waiters == null) return;
			foreach (Coroutine w in co.waiters.ToArray())
				if (!w.done && w.wait == Coroutine.Wait.Child && ReferenceEquals(w.child, co)) Step(w);
		}

		internal static void StopCo(Coroutine co)
		{
			co.done = true;
			coroutines.Remove(co);
		}

		internal static void StopCoroutinesOf(MonoBehaviour mb)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (ReferenceEquals(co.owner, mb)) StopCo(co);
		}

		internal static void RunCoroutines()
		{
			int frame = Time.frameCount;
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.stepFrame >= frame) continue;
				bool ready;
				switch (co.wait)
				{
					case Coroutine.Wait.NextFrame: ready = true; break;
					case Coroutine.Wait.Seconds: ready = Time.timeD >= co.until - 1e-5; break;
					case Coroutine.Wait.Until: ready = co.condition(); break;
					case Coroutine.Wait.Child: ready = co.child.done; break;
					default: ready = false; break;
				}
				if (ready) Step(co);
			}
		}

		internal static void RunFixedCoroutines()
		{
			fixedIndex++;
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && co.wait == Coroutine.Wait.FixedUpdate && co.stepFixed < fixedIndex) Step(co);
		}

		// ---------- Invoke ----------

		internal static void AddInvoke(MonoBehaviour mb, string method, float time)
		{
			invokes.Add(new InvokeEntry { owner = mb, method = method, time = Time.timeD + time });
		}

		internal static void RunInvokes()
		{
			foreach (InvokeEntry e in invokes.ToArray())
			{
				if (!invokes.Contains(e)) continue;
				if (e.owner.destroyed) { invokes.Remove(e); continue; }
				if (e.time > Time.timeD + 1e-5) continue;
				invokes.Remove(e);
				MethodInfo mi = FindMethod(e.owner.GetType(), e.method, null, false, true);
				if (mi == null)
				{
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
					continue;
				}
				try { Call(e.owner, mi, null); }
				catch (Exception ex) { Debug.LogException(ex, e.owner); }
			}
		}

		// ---------- levels ----------

		internal static void LoadLevel(string name)
		{
			if (!scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been registered (Host.RegisterScene)");
				return;
			}
			if (inFrame) pendingLoad = name;
			else LoadLevelNow(name);
		}

		internal static AsyncOperation LoadLevelAsync(string name)
		{
			if (!scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been registered (Host.RegisterScene)");
				return AsyncOperation.DoneNow();
			}
			AsyncOperation op = new AsyncOperation();
			asyncLoads.Add(new KeyValuePair<string, AsyncOperation>(name, op));
			return op;
		}

		/// <summary>
		/// Every queued async load finishes together at the start of the next frame, before Start
		/// and Update run. Unity instead loads in the background over several frames and reports
		/// progress as it goes.
		/// </summary>
		internal static void RunAsyncLoads()
		{
			if (asyncLoads.Count == 0) return;
			KeyValuePair<string, AsyncOperation>[] loads = asyncLoads.ToArray();
			asyncLoads.Clear();
			foreach (KeyValuePair<string, AsyncOperation> kv in loads)
			{
				LoadLevelNow(kv.Key);
				kv.Value.done = true;
			}
		}

		internal static void LoadLevelNow(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build)) return;
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && (object)go._transform._parent == null && !go.dontDestroy && !go.isAsset) DestroyNow(go);
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			int level = sceneNames.IndexOf(name);
			try { build(); }
			catch (Exception e) { Debug.LogException(e); }
			Broadcast("OnLevelWasLoaded", level);
		}

		// ---------- cloning (Instantiate) ----------

		internal static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if ((object)go == null && (object)comp == null)
			{
				Object a = original.CloneAsset();
				a._name = original._name + "(Clone)";
				return a;
			}
			GameObject src = go ?? comp._go;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject dst = CopyTree(src, null, map, pairs);
			dst._name = src._name + "(Clone)";
			Transform st = src._transform, dt = dst._transform;
			dt._localPosition = placed ? position : st.position;
			dt._localRotation = placed ? rotation : st.rotation;
			dt._localScale = st._localScale;
			foreach (KeyValuePair<Component, Component> p in pairs) CopyComponent(p.Key, p.Value, map);
			if (dst.activeInHierarchy) Activate(dst);
			return (object)go != null ? (Object)dst : (Object)map[comp];
		}

		static GameObject CopyTree(GameObject s, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject d = new GameObject(s._name);
			map[s] = d;
			map[s._transform] = d._transform;
			d.tag = s.tag;
			d.layer = s.layer;
			d._activeSelf = s._activeSelf;
			d._transform._localPosition = s._transform._localPosition;
			d._transform._localRotation = s._transform._localRotation;
			d._transform._localScale = s._transform._localScale;
			if ((object)parent != null) d._transform.SetParentRaw(parent);
			foreach (Component c in s.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				d.Attach(n);
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform t in s._transform._children)
				if (!t.destroyed) CopyTree(t._go, d._transform, map, pairs);
			return d;
		}

		const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static void CopyComponent(Component s, Component d, Dictionary<object, object> map)
		{
			Behaviour sb = s as Behaviour;
			if ((object)sb != null) ((Behaviour)d)._enabled = sb._enabled;
			bool engine = false;
			for (Type t = s.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool isEngine = t.Namespace == "UnityEngine";
				engine |= isEngine;
				foreach (FieldInfo f in t.GetFields(InstanceFields))
				{
					if (f.IsLiteral) continue;
					if (isEngine) f.SetValue(d, CopyEngineValue(f.GetValue(s), map));
					else if (IsSerializedField(f)) f.SetValue(d, CopySerialized(f.GetValue(s), map, 0));
				}
			}
			if (engine) d.AfterClone(s);
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			object r;
			return v != null && map.TryGetValue(v, out r) ? r : v;
		}

		static object CopyEngineValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (v is Object) return Remap(v, map);
			Array a = v as Array;
			if (a != null)
			{
				Array n = (Array)a.Clone();
				for (int i = 0; i < n.Length; i++) n.SetValue(Remap(n.GetValue(i), map), i);
				return n;
			}
			return v;
		}

#pragma warning disable SYSLIB0050 // [NonSerialized]/[Serializable] are read as Unity reads them, not for formatters
		static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			return IsSerializableType(f.FieldType, true);
		}

		static bool IsListType(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		static bool IsSerializableType(Type t, bool allowCollection)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray)
				return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
			if (IsListType(t))
				return allowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType || t.IsPointer) return false;
			if (t.Namespace == "UnityEngine") return true;
			if (t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System."))) return false;
			return (t.Attributes & TypeAttributes.Serializable) != 0;
		}
#pragma warning restore SYSLIB0050

		static object CopySerialized(object v, Dictionary<object, object> map, int depth)
		{
			// A null field stays null in the copy, while Unity's serializer gives a field of a
			// serializable class a new instance.
			if (v == null) return null;
			if (v is Object) return Remap(v, map);
			Type t = v.GetType();
			if (t.IsArray)
			{
				Array a = (Array)v;
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopySerialized(a.GetValue(i), map, depth + 1), i);
				return n;
			}
			if (IsListType(t))
			{
				IList src = (IList)v;
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in src) n.Add(CopySerialized(e, map, depth + 1));
				return n;
			}
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.Namespace == "UnityEngine") return v;
			if (depth > 7) return null;
			object copy;
			try { copy = Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(t); }
			for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(InstanceFields))
					if (!f.IsLiteral && IsSerializedField(f)) f.SetValue(copy, CopySerialized(f.GetValue(v), map, depth + 1));
			return copy;
		}
	}
}
