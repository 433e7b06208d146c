// Stand-in for the Unity engine (UnityEngine): the object model (Object, GameObject, Component, Behaviour), fake null, Destroy, Instantiate, Find. Real.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int nextInstanceId;
		internal int instanceId = ++nextInstanceId;
		internal bool destroyed;
		internal string _name = "";

		public string name
		{
			get { Component c = this as Component; return c != null && (object)c._go != null ? c._go._name : _name; }
			set { Component c = this as Component; if (c != null && (object)c._go != null) c._go._name = value; else _name = value; }
		}

		internal static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}

		public override int GetHashCode() { return instanceId; }

		public override string ToString() { return (IsNull(this) ? "null" : name) + " (" + GetType().FullName + ")"; }

		// Lifecycle of objects

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			EngineCore.pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, t)));
		}

		public static void DestroyImmediate(Object obj) { EngineCore.DestroyNow(obj); }

		/// <summary>
		/// The allowDestroyingAssets flag is ignored and the call goes exactly as the one-argument
		/// overload does; Unity refuses to destroy an asset unless this flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { EngineCore.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target)._go;
			if (IsNull(go)) return;
			go.transform.root.gameObject.dontDestroy = true;
		}

		public static Object Instantiate(Object original) { return EngineCore.Clone(original, false, Vector3.zero, Quaternion.identity); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return EngineCore.Clone(original, true, position, rotation); }

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in EngineCore.FindObjects(type)) return o;
			return null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return new List<Object>(EngineCore.FindObjects(type)).ToArray();
		}

		internal virtual Object CloneAsset()
		{
			Object o = (Object)MemberwiseClone();
			o.instanceId = ++nextInstanceId;
			o.destroyed = false;
			return o;
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform _transform;
		internal bool _activeSelf = true;
		internal bool isAsset;
		internal bool dontDestroy;
		string _tag = "Untagged";
		int _layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			_name = name;
			_transform = new Transform();
			Attach(_transform);
			EngineCore.objects.Add(this);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is stored as the tag here, and null becomes "Untagged"; Unity rejects a tag
		/// that is not defined in its tag list with an error.
		/// </summary>
		public string tag { get { return _tag; } set { _tag = value ?? "Untagged"; } }
		/// <summary>
		/// Any int is stored as the layer here; Unity only accepts layers in the range 0 to 31 and
		/// logs an error for others.
		/// </summary>
		public int layer { get { return _layer; } set { _layer = value; } }

		public bool activeSelf { get { return _activeSelf; } }

		// Active chain of the object itself and its parents, ignoring whether it is a prefab asset.
		internal bool ActiveChain
		{
			get
			{
				for (Transform t = _transform; (object)t != null; t = t._parent)
					if (!t._go._activeSelf) return false;
				return true;
			}
		}

		internal bool IsAssetTree { get { return _transform.root._go.isAsset; } }

		public bool activeInHierarchy { get { return !destroyed && ActiveChain && !IsAssetTree; } }

		public void SetActive(bool value)
		{
			if (_activeSelf == value || destroyed) return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			bool now = activeInHierarchy;
			if (!was && now) EngineCore.Activate(this);
			else if (was && !now) EngineCore.Deactivate(this);
		}

		internal void Attach(Component c)
		{
			c._go = this;
			components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null) EngineCore.behaviours.Add(mb);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent: " + componentType + " is not a component type that can be added");
				return null;
			}
			if (componentType == typeof(Transform)) return _transform;
			// Only m_Type0 of each RequireComponent attribute is read here; Unity also adds the
			// components named by the attribute's second and third constructor arguments.
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (require.m_Type0 != null && GetComponent(require.m_Type0) == null) AddComponent(require.m_Type0);
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			if (activeInHierarchy) EngineCore.Wake(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }

		public Component GetComponentInChildren(Type type)
		{
			foreach (Component c in EngineCore.ComponentsInTree(this, type, false)) return c;
			return null;
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			foreach (Component c in EngineCore.ComponentsInTree(this, typeof(T), includeInactive)) list.Add((T)(object)c);
			return list.ToArray();
		}

		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Light light { get { return GetComponent<Light>(); } }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool got = EngineCore.SendTo(this, methodName, value);
			if (!got && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool got = false;
			for (Transform t = _transform; !IsNull(t); t = t._parent) got |= EngineCore.SendTo(t._go, methodName, value);
			if (!got && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool got = EngineCore.Broadcast(this, methodName, parameter, true);
			if (!got && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool fromRoot = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in EngineCore.objects)
			{
				if (go.destroyed || go._name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
				Transform t = go._transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--)
				{
					t = t._parent;
					ok = (object)t != null && t._go._name == parts[i];
				}
				if (ok && fromRoot && (object)t._parent != null) ok = false;
				if (ok) return go;
			}
			return null;
		}

		/// <summary>
		/// A tag that no active object carries gives an empty array here, whether or not the tag is
		/// defined; Unity throws for a tag that is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in EngineCore.objects)
				if (!go.destroyed && go._tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}

		/// <summary>
		/// As with FindGameObjectsWithTag, an undefined tag simply gives null here, where Unity
		/// throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in EngineCore.objects)
				if (!go.destroyed && go._tag == tag && go.activeInHierarchy) return go;
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject _go;

		public GameObject gameObject { get { return _go; } }
		public Transform transform { get { return (object)_go == null ? null : _go._transform; } }

		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		public T GetComponent<T>() { return _go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return _go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return _go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _go.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { _go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { _go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { _go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { _go.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { _go.SendMessageUpwards(methodName, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { _go.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName) { _go.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { _go.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { _go.BroadcastMessage(methodName, parameter, options); }

		// Called on the clone of a built-in component after its fields were copied from src.
		internal virtual void AfterClone(Component src) { }
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if ((object)mb != null) EngineCore.EnabledChanged(mb);
			}
		}
	}
}
