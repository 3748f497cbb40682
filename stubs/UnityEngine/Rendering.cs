// Stand-in for the engine's rendering, particle and asset types (not the real engine): plain state, nothing is drawn.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Rendering settings are kept as plain fields. Only the camera computes anything: it maps
	/// between world points and screen pixels through its viewport rect and field of view.
	/// </summary>
	public enum CameraClearFlags { Skybox = 1, Depth = 3 }
	public enum LightType { Point = 2 }

	public static class Screen
	{
		/// <summary>
		/// Fixed at 640 by 480, where Unity reports the real window size.
		/// </summary>
		public static int width => 640;
		public static int height => 480;
	}

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	// there is no movie file: it is ready at once and has ended as soon as it plays
	public class MovieTexture : Texture
	{
		public AudioClip audioClip { get; } = new AudioClip();
		public bool isReadyToPlay => true;
		public bool isPlaying => false;
		public void Play() { }
		public void Pause() { }
		public void Stop() { }
	}

	public sealed class TextAsset : Object
	{
		internal TextAsset(string name, byte[] bytes) { this.name = name; this.bytes = bytes; }

		public byte[] bytes { get; }
		public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
	}

	public class Mesh : Object { }

	public class Shader : Object
	{
		/// <summary>
		/// Always a new shader with that name, while Unity returns null for a shader it cannot
		/// find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
		public static void SetGlobalTexture(string propertyName, Texture tex) { }
	}

	// every property exists; the values set are kept
	public class Material : Object
	{
		Dictionary<string, object> mProps = new Dictionary<string, object>();

		internal Material() { }
		public Material(Material source) { name = source.name; shader = source.shader; mProps = new Dictionary<string, object>(source.mProps); }

		public Shader shader { get; set; }
		public Texture mainTexture => GetTexture("_MainTex");
		public Color color { get { return mProps.TryGetValue("_Color", out object c) ? (Color)c : Color.white; } set { mProps["_Color"] = value; } }
		public bool HasProperty(string propertyName) => true;
		public Texture GetTexture(string propertyName) => mProps.TryGetValue(propertyName, out object t) ? t as Texture : null;
		public void SetTexture(string propertyName, Texture texture) { mProps[propertyName] = texture; }
		public void SetColor(string propertyName, Color color) { mProps[propertyName] = color; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { mProps[propertyName + "_Offset"] = offset; }
	}

	public class Renderer : Component
	{
		Material[] mMaterials = { new Material() };

		public bool enabled = true, castShadows, receiveShadows;
		/// <summary>
		/// Returns the shared first material itself, unlike Unity, which gives the renderer its own
		/// copy on first access.
		/// </summary>
		public Material material => mMaterials?.Length > 0 ? mMaterials[0] : null;
		public Material[] materials { get { return mMaterials; } set { mMaterials = value; } }
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public bool updateWhenOffscreen;
	}

	public class TrailRenderer : Renderer
	{
		public float startWidth, endWidth;
	}

	public class LineRenderer : Renderer
	{
		public void SetVertexCount(int count) { }
		public void SetPosition(int index, Vector3 position) { }
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public float minEmission, maxEmission;
		public void ClearParticles() { }
	}

	public class Light : Behaviour
	{
		public LightType type;
	}

	public class GUILayer : Behaviour { }
	public class GUIElement : Behaviour { }
	public class GUITexture : GUIElement { }

	public static class RenderSettings
	{
		public static Color ambientLight, fogColor;
		public static bool fog;
		public static float fogDensity;
		public static Material skybox;
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	// a perspective camera looking along its transform's forward (z); screen pixels from the bottom left
	public class Camera : Behaviour
	{
		public Color backgroundColor;
		public CameraClearFlags clearFlags;
		public int cullingMask = -1;
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture;

		// the first enabled camera of an active scene object tagged "MainCamera"
		public static Camera mainCamera
		{
			get
			{
				foreach (Camera c in FindObjectsOfTypeAll(typeof(Camera)))
					if (c.enabled && c.gameObject.active && !c.gameObject.mAsset && c.gameObject.tag == "MainCamera")
						return c;
				return null;
			}
		}

		// the viewport rect clipped to the screen, in pixels
		Rect Pixels
		{
			get
			{
				float x = Mathf.Clamp01(rect.x), y = Mathf.Clamp01(rect.y);
				return new Rect(x * Screen.width, y * Screen.height, (Mathf.Clamp01(rect.x + rect.width) - x) * Screen.width, (Mathf.Clamp01(rect.y + rect.height) - y) * Screen.height);
			}
		}

		public void Render() { }
		public float pixelWidth => Pixels.width;
		public float pixelHeight => Pixels.height;

		// half the view's width and height at one unit in front of the camera
		Vector2 Tan
		{
			get
			{
				Rect r = Pixels;
				float t = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				return new Vector2(t * r.width / r.height, t);
			}
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Rect r = Pixels;
			Vector2 t = Tan;
			return new Vector3(r.x + (c.x / (c.z * t.x) + 1f) * 0.5f * r.width, r.y + (c.y / (c.z * t.y) + 1f) * 0.5f * r.height, c.z);
		}

		// the point of the view at depth z (along the view axis) under screen point p
		Vector3 View(Vector3 p, float z)
		{
			Rect r = Pixels;
			Vector2 t = Tan;
			return new Vector3(((p.x - r.x) / r.width * 2f - 1f) * t.x * z, ((p.y - r.y) / r.height * 2f - 1f) * t.y * z, z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + transform.rotation * View(position, position.z);
		public Ray ScreenPointToRay(Vector3 position) => new Ray(transform.position + transform.rotation * View(position, nearClipPlane), transform.rotation * View(position, 1f));
	}
}
