// Stand-in for Unity's rendering types: cameras (with real projection math), canvases, materials,
// renderers, sprites, textures, particles and fonts. Nothing is drawn; each keeps what is set on it.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
	public enum TextureDimension { Tex2D = 2 }
}

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera }

	public enum TransparencySortMode { Orthographic = 2 }

	public enum TextureFormat { RGB24 = 3 }

	public enum RenderTextureFormat { ARGB32 }

	public enum TextureWrapMode { Clamp = 1 }

	public enum FilterMode { Bilinear = 1 }

	public enum TextAnchor { MiddleLeft = 3, MiddleCenter = 4 }

	public enum VerticalWrapMode { Overflow = 1 }

	public class Camera : Behaviour
	{
		// Objects carry no tags here, so the first enabled camera is the main one.
		public static Camera main
		{
			get
			{
				Camera[] cameras = allCameras;
				return cameras.Length > 0 ? cameras[0] : null;
			}
		}

		// Set only while a camera renders, which never happens here.
		public static Camera current
		{
			get { return null; }
		}

		public static Camera[] allCameras
		{
			get { return Array.FindAll(FindObjectsOfType<Camera>(), c => c.enabled); }
		}

		public static int allCamerasCount
		{
			get { return allCameras.Length; }
		}

		public RenderTexture targetTexture { get; set; }

		public bool orthographic { get; set; }

		public float orthographicSize { get; set; } = 5f;

		public float fieldOfView { get; set; } = 60f;

		public float nearClipPlane { get; set; } = 0.3f;

		public float farClipPlane { get; set; } = 1000f;

		public TransparencySortMode transparencySortMode { get; set; }

		int pixelWidth
		{
			get { return targetTexture != null ? targetTexture.width : Screen.width; }
		}

		int pixelHeight
		{
			get { return targetTexture != null ? targetTexture.height : Screen.height; }
		}

		// Half the view's height and width at one unit in front of the camera.
		Vector2 HalfExtent()
		{
			float h = orthographic ? orthographicSize : MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * pixelWidth / pixelHeight, h);
		}

		// Camera space looks down -z, as in the engine.
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Vector3 o = transform.InverseTransformPoint(Vector3.zero);
				Vector3 flip = new Vector3(1f, 1f, -1f);
				return new Matrix4x4(
					Vector3.Scale(transform.InverseTransformPoint(Vector3.right) - o, flip),
					Vector3.Scale(transform.InverseTransformPoint(Vector3.up) - o, flip),
					Vector3.Scale(transform.InverseTransformPoint(Vector3.forward) - o, flip),
					Vector3.Scale(o, flip));
			}
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = transform.InverseTransformPoint(position);
			Vector2 half = HalfExtent();
			float depth = orthographic ? 1f : local.z;
			float x = (local.x / (depth * half.x) + 1f) * 0.5f * pixelWidth;
			float y = (local.y / (depth * half.y) + 1f) * 0.5f * pixelHeight;
			return new Vector3(x, y, local.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector2 half = HalfExtent();
			float x = (position.x / pixelWidth * 2f - 1f) * half.x;
			float y = (position.y / pixelHeight * 2f - 1f) * half.y;
			if (orthographic)
				return new Ray(transform.TransformPoint(new Vector3(x, y, nearClipPlane)), transform.forward);
			Vector3 direction = transform.rotation * new Vector3(x, y, 1f);
			return new Ray(transform.TransformPoint(new Vector3(x, y, 1f) * nearClipPlane), direction);
		}
	}

	public class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }

		public Camera worldCamera { get; set; }

		public int sortingOrder { get; set; }

		public bool overrideSorting { get; set; }

		public float planeDistance { get; set; } = 100f;

		public float scaleFactor { get; set; } = 1f;

		// The outermost canvas above (or this one).
		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				for (Transform t = transform.parent; t != null; t = t.parent)
				{
					Canvas canvas = t.GetComponent<Canvas>();
					if (canvas != null)
						root = canvas;
				}
				return root;
			}
		}
	}

	public class CanvasGroup : Behaviour { }

	public class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

		// Each property name gets its own id, the same on every call.
		public static int PropertyToID(string name)
		{
			int id;
			if (!ids.TryGetValue(name, out id))
			{
				// Ids count up from 1 in the order names are first asked for, so the numbers
				// differ from those Unity assigns.
				id = ids.Count + 1;
				ids[name] = id;
			}
			return id;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<int, object> properties = new Dictionary<int, object>();

		public Material(Material source)
		{
			shader = source.shader;
			properties = new Dictionary<int, object>(source.properties);
		}

		public Shader shader { get; set; }

		public int renderQueue { get; set; } = -1;

		public Texture mainTexture
		{
			get { return Get<Texture>(Shader.PropertyToID("_MainTex")); }
			set { properties[Shader.PropertyToID("_MainTex")] = value; }
		}

		/// <summary>
		/// True only for properties set on this material, whereas Unity answers from the properties
		/// its shader declares.
		/// </summary>
		public bool HasProperty(string name) { return properties.ContainsKey(Shader.PropertyToID(name)); }
		public void SetFloat(string name, float value) { properties[Shader.PropertyToID(name)] = value; }
		public void SetFloat(int nameID, float value) { properties[nameID] = value; }
		public void SetColor(string name, Color value) { properties[Shader.PropertyToID(name)] = value; }
		public Color GetColor(string name) { return Get<Color>(Shader.PropertyToID(name)); }
		public void SetTexture(string name, Texture value) { properties[Shader.PropertyToID(name)] = value; }
		public void SetTextureOffset(string name, Vector2 value) { properties[Shader.PropertyToID(name + "_ST")] = value; }

		T Get<T>(int id)
		{
			object value;
			return properties.TryGetValue(id, out value) && value is T ? (T)value : default(T);
		}
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;

		/// <summary>
		/// A plain stored value, while Unity's getter gives the renderer its own copy of the shared
		/// material on first access.
		/// </summary>
		public Material material { get; set; }

		/// <summary>
		/// Kept apart from material, while in Unity material is the first element of materials.
		/// </summary>
		public Material[] materials { get; set; } = new Material[0];

		public int sortingOrder { get; set; }
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public bool updateWhenOffscreen { get; set; }
	}

	public class Texture : Object
	{
		public int width { get; set; }

		public int height { get; set; }

		public TextureWrapMode wrapMode { get; set; }

		public FilterMode filterMode { get; set; }

		public Rendering.TextureDimension dimension { get; set; } = Rendering.TextureDimension.Tex2D;
	}

	public class RenderTexture : Texture
	{
		/// <summary>
		/// The depth argument is dropped, while Unity keeps it as the texture's depth-buffer bits.
		/// </summary>
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Depth and format are both dropped, while Unity keeps them on the texture.
		/// </summary>
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
		}

		public bool enableRandomWrite { get; set; }

		public int antiAliasing { get; set; } = 1;

		public bool useMipMap { get; set; }
	}

	public class Sprite : Object
	{
		public Rect rect { get; private set; }

		public Vector4 border { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			// Only the rect is kept: texture and pivot are ignored and border stays zero, while
			// Unity's sprite keeps its texture and pivot.
			return new Sprite { rect = rect };
		}
	}

	public class Font : Object { }

	// Particles are not simulated: a played system is alive for the engine's default duration of five
	// seconds on the engine clock, or while paused, until stopped.
	public class ParticleSystem : Component
	{
		const float duration = 5f;
		float playedAt = -1f;
		bool paused;

		public void Play()
		{
			playedAt = Time.time;
			paused = false;
		}

		public void Pause() { paused = playedAt >= 0f; }

		public void Stop()
		{
			playedAt = -1f;
			paused = false;
		}

		public bool IsAlive()
		{
			return playedAt >= 0f && (paused || Time.time - playedAt < duration);
		}
	}
}
