// Stand-in for the Unity engine (UnityEngine): rendering, audio, animation and particle components, assets and attributes. Plain; they hold their values, nothing is simulated or drawn.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// ---------- attributes ----------

	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string tooltip) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	// ---------- assets ----------

	public class Texture : Object
	{
		internal int _width, _height;
		public virtual int width { get { return _width; } }
		public virtual int height { get { return _height; } }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { _width = width; _height = height; }
	}

	public class Shader : Object
	{
		internal static readonly Dictionary<string, Vector4> globalVectors = new Dictionary<string, Vector4>();
		public static void SetGlobalVector(string propertyName, Vector4 vec) { globalVectors[propertyName] = vec; }
	}

	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Shader shader { get; set; }

		public Material(Shader shader) { this.shader = shader; _name = "New Material"; }

		public Material(Material source)
		{
			CopyFrom(source);
			_name = source._name;
		}

		void CopyFrom(Material source)
		{
			shader = source.shader;
			colors = new Dictionary<string, Color>(source.colors);
			textures = new Dictionary<string, Texture>(source.textures);
		}

		internal override Object CloneAsset()
		{
			Material m = (Material)base.CloneAsset();
			m.CopyFrom(this);
			return m;
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		/// <summary>
		/// The value is dropped here. Unity stores it on the material for the shader.
		/// </summary>
		public void SetFloat(string propertyName, float value) { }
		public Texture GetTexture(string propertyName) { Texture t; return textures.TryGetValue(propertyName, out t) ? t : null; }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
	}

	public class AudioClip : Object { }

	public class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	// ---------- rendering ----------

	public class Renderer : Component
	{
		internal bool _enabled = true;
		internal Material[] _materials = new Material[0];
		internal bool _instanced;

		public bool enabled { get { return _enabled; } set { _enabled = value; } }

		public Material sharedMaterial
		{
			get { return _materials.Length > 0 ? _materials[0] : null; }
			set { SetFirst(value); _instanced = false; }
		}

		public Material material
		{
			get { Instance(); return sharedMaterial; }
			set { SetFirst(value); _instanced = true; }
		}

		void SetFirst(Material m)
		{
			if (_materials.Length == 0) _materials = new Material[1];
			else _materials = (Material[])_materials.Clone();
			_materials[0] = m;
		}

		// Reading material gives this renderer its own copy once, as Unity does.
		void Instance()
		{
			if (_instanced) return;
			_instanced = true;
			Material[] ms = new Material[_materials.Length];
			for (int i = 0; i < ms.Length; i++)
			{
				if (Object.IsNull(_materials[i])) continue;
				ms[i] = new Material(_materials[i]);
				ms[i]._name = _materials[i]._name + " (Instance)";
			}
			_materials = ms;
		}

		internal override void AfterClone(Component src) { _instanced = false; }
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
	}

	public class LineRenderer : Renderer
	{
		internal Vector3[] positions = new Vector3[0];

		public void SetVertexCount(int count)
		{
			Vector3[] p = new Vector3[Math.Max(0, count)];
			Array.Copy(positions, p, Math.Min(p.Length, positions.Length));
			positions = p;
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
			positions[index] = position;
		}

		/// <summary>
		/// Both widths are ignored here. Unity sets the line's start and end width.
		/// </summary>
		public void SetWidth(float start, float end) { }
	}

	public class Light : Behaviour { }

	public class Projector : Behaviour
	{
		public Material material { get; set; }
		public int ignoreLayers { get; set; }
	}

	// ---------- particles ----------

	public class ParticleSystem : Component
	{
		public Color startColor { get; set; } = Color.white;
		public bool enableEmission { get; set; } = true;
		public float emissionRate { get; set; } = 10f;
		public float time { get; set; }

		public void Play() { Play(true); }
		/// <summary>
		/// Play, Stop and Clear do nothing here. Unity starts emission, stops it and removes live
		/// particles.
		/// </summary>
		public void Play(bool withChildren) { }
		public void Stop(bool withChildren) { }
		public void Clear() { }
		/// <summary>
		/// Only the time property moves forward here. Unity also advances the particles.
		/// </summary>
		public void Simulate(float t) { time += t; }
	}

	public class ParticleEmitter : Component
	{
		public bool emit { get; set; } = true;
		public float minEmission { get; set; } = 50f;
		public float maxEmission { get; set; } = 50f;
		public void Emit() { }
	}

	public class ParticleAnimator : Component
	{
		public bool autodestruct { get; set; }
	}

	// ---------- audio ----------

	public enum AudioRolloffMode { Linear = 1 }

	public class AudioSource : Behaviour
	{
		bool playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public AudioRolloffMode rolloffMode { get; set; }
		public float dopplerLevel { get; set; } = 1f;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public float panLevel { get; set; } = 1f;
		public float time { get; set; }

		// True after Play until Stop or Pause.
		public bool isPlaying { get { return playing; } }

		public void Play() { playing = true; }
		/// <summary>
		/// The delay is ignored, and isPlaying stays true until Stop or Pause, even past the clip's
		/// end, unlike Unity, where a non-looping clip that finishes also clears it.
		/// </summary>
		public void PlayDelayed(float delay) { playing = true; }
		public void Stop() { playing = false; time = 0f; }
		public void Pause() { playing = false; }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}

	// ---------- animation ----------

	public enum WrapMode { Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

	public class TrackedReference { }

	public sealed class AnimationState : TrackedReference
	{
		internal Animation owner;
		internal bool running;
		internal double startTime;
		internal float storedTime;
		float _speed = 1f;

		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public WrapMode wrapMode { get; set; }
		public float weight { get; set; }
		public int layer { get; set; }

		public float length { get { return Object.IsNull(clip) ? 0f : clip.length; } }

		public float speed
		{
			get { return _speed; }
			set { float t = time; _speed = value; time = t; }
		}

		public float time
		{
			get { return running ? storedTime + (float)(Time.timeD - startTime) * _speed : storedTime; }
			set { storedTime = value; startTime = Time.timeD; }
		}

		public float normalizedTime
		{
			get { float l = length; return l > 0f ? time / l : 1f; }
			set { time = value * length; }
		}

		WrapMode EffectiveWrap
		{
			get
			{
				WrapMode w = wrapMode;
				if (w == WrapMode.Default && (object)owner != null) w = owner.wrapMode;
				if (w == WrapMode.Default && !Object.IsNull(clip)) w = clip.wrapMode;
				return w;
			}
		}

		bool Finished
		{
			get
			{
				WrapMode w = EffectiveWrap;
				if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return false;
				return _speed >= 0f ? time >= length : time <= 0f;
			}
		}

		public bool enabled
		{
			get
			{
				if (running && Finished) { running = false; storedTime = 0f; }
				return running;
			}
			set
			{
				if (value == running) return;
				if (value) { running = true; startTime = Time.timeD; }
				else { storedTime = time; running = false; }
			}
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		internal Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		AnimationClip _clip;

		public WrapMode wrapMode { get; set; }

		public AnimationClip clip
		{
			get { return _clip; }
			set { _clip = value; if (!Object.IsNull(value)) State(value._name).clip = value; }
		}

		AnimationState State(string name)
		{
			AnimationState s;
			if (!states.TryGetValue(name ?? "", out s))
			{
				s = new AnimationState { owner = this, name = name ?? "" };
				if (!Object.IsNull(_clip) && _clip._name == s.name) s.clip = _clip;
				states[s.name] = s;
			}
			return s;
		}

		/// <summary>
		/// Any name creates and returns a new empty state here. Unity gives null for a name with no
		/// clip.
		/// </summary>
		public AnimationState this[string name] { get { return State(name); } }

		public bool Play(string animation)
		{
			AnimationState s = State(animation);
			foreach (AnimationState o in states.Values)
				if (!ReferenceEquals(o, s) && o.layer == s.layer) o.enabled = false;
			if (!s.enabled) { s.time = 0f; s.enabled = true; }
			s.weight = 1f;
			// This stub always returns true, even when no clip has that name. Unity returns false
			// then.
			return true;
		}

		public void CrossFade(string animation) { Play(animation); }
		/// <summary>
		/// This stub has no blending: the fade length is ignored and the switch is immediate, as
		/// with Play.
		/// </summary>
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		public void Rewind(string name) { State(name).time = 0f; }

		/// <summary>
		/// This stub does nothing here. Unity applies the current animation state to the object.
		/// </summary>
		public void Sample() { }

		public void Stop() { foreach (AnimationState s in states.Values) { s.enabled = false; s.time = 0f; } }
		public void Stop(string name) { AnimationState s = State(name); s.enabled = false; s.time = 0f; }

		public IEnumerator GetEnumerator() { return new List<AnimationState>(states.Values).GetEnumerator(); }

		internal override void AfterClone(Component src)
		{
			Animation a = (Animation)src;
			states = new Dictionary<string, AnimationState>();
			foreach (AnimationState s in a.states.Values)
			{
				AnimationState n = State(s.name);
				n.clip = s.clip;
				n.wrapMode = s.wrapMode;
				n.speed = s.speed;
				n.layer = s.layer;
				n.weight = s.weight;
			}
		}
	}
}
