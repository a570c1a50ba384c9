// Stand-in for the Unity engine's camera, renderers, sprites, materials, textures, particles, audio and animator, kept as plain data (engine not available here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>Orthographic top-down camera: looks down -Y, screen x = world x, screen y = world z, screen height = 2*orthographicSize world units.</summary>
	public class Camera : Behaviour
	{
		/// <summary>
		/// Holds camera, renderer, material, texture, sprite, particle, audio and animator state as
		/// plain fields that the game sets and reads back; real work is limited to the camera's
		/// screen-to-world mapping, the per-renderer material copy, bounds sums and reading image
		/// size headers.
		/// </summary>
		public bool orthographic = true;
		public float orthographicSize = 5;
		public static Camera main => Engine.objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
		public float aspect => (float)pixelWidth / pixelHeight;
		float Unit => 2 * orthographicSize / pixelHeight;
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			var c = transform.position;
			return new Vector3(c.x + (p.x - pixelWidth / 2f) * Unit, c.y - p.z, c.z + (p.y - pixelHeight / 2f) * Unit);
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			var c = transform.position;
			return new Vector3((w.x - c.x) / Unit + pixelWidth / 2f, (w.z - c.z) / Unit + pixelHeight / 2f, c.y - w.y);
		}
		public Ray ScreenPointToRay(Vector3 p) { var w = ScreenToWorldPoint(new Vector3(p.x, p.y, 0)); return new Ray(w, Vector3.down); }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder, sortingLayerID;
		public Material[] sharedMaterials = { new Material((Shader)null) };
		[NonSerialized] bool ownMaterial;
		// As in Unity, .material gives this renderer its own copy of the shared material on first use.
		public Material material
		{
			get
			{
				if (!ownMaterial && sharedMaterials.Length > 0 && sharedMaterials[0] != null) { sharedMaterials = (Material[])sharedMaterials.Clone(); sharedMaterials[0] = new Material(sharedMaterials[0]); }
				ownMaterial = true;
				return sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
			}
			set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; ownMaterial = true; }
		}
		public Material sharedMaterial { get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null; set => sharedMaterials = new[] { value }; }
		public Material[] materials { get => sharedMaterials; set => sharedMaterials = value; }
		public virtual Bounds bounds => new Bounds(transform.position, transform.lossyScale);
		/// <summary>
		/// Here this is only enabled and active in hierarchy, whereas Unity reports whether any
		/// camera actually sees the renderer.
		/// </summary>
		public bool isVisible => enabled && gameObject.activeInHierarchy;
	}
	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX, flipY;
		public override Bounds bounds => sprite == null ? new Bounds(transform.position, Vector3.zero) : new Bounds(transform.position, Vector3.Scale(sprite.bounds.size, transform.lossyScale));
	}

	/// <summary>
	/// Any name gives a new shader in this stub, unlike Unity, which returns null when no shader of
	/// that name exists.
	/// </summary>
	public class Shader : Object { public static Shader Find(string name) => new Shader { name = name }; }

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset, mainTextureScale = Vector2.one;
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Material(Shader shader) { this.shader = shader; }
		/// <summary>
		/// The copy leaves mainTextureOffset and mainTextureScale at their defaults, unlike Unity,
		/// which copies every property of the source material.
		/// </summary>
		public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; name = source.name; props = new Dictionary<string, object>(source.props); }
		public void SetTextureOffset(string prop, Vector2 offset) { if (prop == "_MainTex") mainTextureOffset = offset; props[prop + "_ST"] = offset; }
		public Vector2 GetTextureOffset(string prop) => prop == "_MainTex" ? mainTextureOffset : props.TryGetValue(prop + "_ST", out var v) ? (Vector2)v : Vector2.zero;
		public void SetColor(string prop, Color c) { if (prop == "_Color") color = c; props[prop] = c; }
		public Color GetColor(string prop) => prop == "_Color" ? color : props.TryGetValue(prop, out var v) ? (Color)v : Color.clear;
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	/// <summary>Keeps the bytes it was loaded from; LoadImage reads the PNG/JPEG size header; EncodeToJPG/PNG return the loaded bytes.</summary>
	public class Texture2D : Texture
	{
		byte[] data;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public bool LoadImage(byte[] bytes)
		{
			if (bytes == null || bytes.Length == 0) return false;
			data = (byte[])bytes.Clone();
			if (bytes.Length > 24 && bytes[0] == 0x89 && bytes[1] == 'P') { width = BE(bytes, 16); height = BE(bytes, 20); }
			else if (bytes.Length > 4 && bytes[0] == 0xFF && bytes[1] == 0xD8)
				for (int i = 2; i + 9 < bytes.Length;)
				{
					if (bytes[i] != 0xFF) break;
					int m = bytes[i + 1], len = bytes[i + 2] << 8 | bytes[i + 3];
					if (m >= 0xC0 && m <= 0xC3) { height = bytes[i + 5] << 8 | bytes[i + 6]; width = bytes[i + 7] << 8 | bytes[i + 8]; break; }
					i += 2 + len;
				}
			// Any non-empty byte array counts as loaded here, even when no size header is
			// recognised, whereas Unity returns false for data it cannot decode.
			return true;
		}
		static int BE(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
		public byte[] EncodeToJPG(int quality = 75) => data == null ? new byte[0] : (byte[])data.Clone();
		public byte[] EncodeToPNG() => EncodeToJPG();
		public void Apply() { }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100;
		public Bounds bounds => new Bounds(new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit, 0), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f));
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) =>
			new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = "" };
	}

	public class ParticleSystem : Component
	{
		bool playing;
		public int maxParticles = 1000;
		public MainModule main => new MainModule(this);
		public EmissionModule emission => new EmissionModule(this);
		public TrailModule trails => new TrailModule(this);
		internal MinMaxGradient startColor = new MinMaxGradient(Color.white), trailColor = new MinMaxGradient(Color.white);
		internal Burst[] bursts = new Burst[0];
		internal bool emissionEnabled = true;
		internal float duration = 5;
		public bool isPlaying => playing;
		public void Play() => Play(true);
		public void Play(bool withChildren) { playing = true; if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) p.playing = true; }
		public void Stop() => Stop(true);
		public void Stop(bool withChildren) { playing = false; if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) p.playing = false; }
		public void Pause() => playing = false;

		public struct MainModule
		{
			readonly ParticleSystem ps;
			internal MainModule(ParticleSystem ps) { this.ps = ps; }
			public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value; }
			public float duration { get => ps.duration; set => ps.duration = value; }
			public int maxParticles { get => ps.maxParticles; set => ps.maxParticles = value; }
		}
		public struct EmissionModule
		{
			readonly ParticleSystem ps;
			internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
			public bool enabled { get => ps.emissionEnabled; set => ps.emissionEnabled = value; }
			public int burstCount => ps.bursts.Length;
			public void SetBursts(Burst[] bursts) => ps.bursts = (Burst[])bursts.Clone();
			public void SetBursts(Burst[] bursts, int size) => ps.bursts = bursts.Take(size).ToArray();
			public int GetBursts(Burst[] bursts) { Array.Copy(ps.bursts, bursts, Math.Min(bursts.Length, ps.bursts.Length)); return ps.bursts.Length; }
		}
		public struct TrailModule
		{
			readonly ParticleSystem ps;
			internal TrailModule(ParticleSystem ps) { this.ps = ps; }
			public MinMaxGradient colorOverLifetime { get => ps.trailColor; set => ps.trailColor = value; }
		}
		public struct Burst
		{
			public float time;
			public short minCount, maxCount;
			public Burst(float time, short count) { this.time = time; minCount = maxCount = count; }
			public Burst(float time, short minCount, short maxCount) { this.time = time; this.minCount = minCount; this.maxCount = maxCount; }
		}
		public struct MinMaxGradient
		{
			public Color color, colorMin, colorMax;
			public MinMaxGradient(Color color) { this.color = colorMin = colorMax = color; }
			public MinMaxGradient(Color min, Color max) { color = max; colorMin = min; colorMax = max; }
			public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient(c);
		}
	}

	public class AudioClip : Object
	{
		public float length = 1;
	}

	/// <summary>Plays nothing; records what it was asked to play (PlayCount, LastPlayed).</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool mute, loop, playOnAwake = true;
		bool playing;
		public int PlayCount;
		public AudioClip LastPlayed;
		public bool isPlaying => playing;
		public void Play() { playing = true; PlayCount++; LastPlayed = clip; }
		public void Play(ulong delay) => Play();
		public void PlayOneShot(AudioClip c) { PlayCount++; LastPlayed = c; }
		public void PlayOneShot(AudioClip c, float volumeScale) => PlayOneShot(c);
		public void Stop() => playing = false;
		public void Pause() => playing = false;
	}

	/// <summary>Keeps the parameter values set on it.</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public float speed = 1;
		public void SetInteger(string name, int value) => parameters[name] = value;
		public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
	}
}
