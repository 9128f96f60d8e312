// Stand-in for the Unity engine's rendering, animation and collider components, written from the app's
// callers. Nothing is drawn: these are plain data holders.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3 }
	public enum RenderTextureFormat { Default = 7 }
	public enum TextAnchor { LowerRight }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		public static Shader Find(string name)
		{
			Shader s;
			// Any name yields a shader, made and cached on first use, unlike Unity, which gives
			// null for a shader it cannot find.
			if (!s_shaders.TryGetValue(name, out s)) s_shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		Dictionary<string, object> m_props = new Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; name = (object)shader == null ? "" : shader.name; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_props = new Dictionary<string, object>(source.m_props);
		}
		internal override Object CloneAsset() { return new Material(this); }

		public Shader shader { get; set; }
		public Color color { get { object c; return m_props.TryGetValue("_Color", out c) ? (Color)c : Color.white; } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetTexture(string propertyName, Texture texture) { m_props[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { object t; return m_props.TryGetValue(propertyName, out t) ? t as Texture : null; }
		public void SetFloat(string propertyName, float value) { m_props[propertyName] = value; }
		public void SetColor(string propertyName, Color color) { m_props[propertyName] = color; }
		public void SetVector(string propertyName, Vector4 vector) { m_props[propertyName] = vector; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_props[propertyName + "_Offset"] = offset; }
		public void SetTextureScale(string propertyName, Vector2 scale) { m_props[propertyName + "_Scale"] = scale; }
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] m_pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public Color[] GetPixels()
		{
			if (m_pixels == null) m_pixels = new Color[width * height];
			return (Color[])m_pixels.Clone();
		}
		public void SetPixels(Color[] colors) { m_pixels = (Color[])colors.Clone(); }
		public void Apply() { }
		/// <summary>
		/// Copies nothing in this stub, unlike Unity, which reads the active render target into the
		/// texture, so GetPixels keeps giving the earlier or zeroed pixels.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
		}
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public bool Create() { return true; }
	}

	public static class Graphics
	{
		/// <summary>
		/// Draws nothing, so dest is left as it was, unlike Unity, which renders source into it
		/// through the material.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; }
		public int[] triangles { get; set; }
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public class Renderer : Component
	{
		Material m_material;
		bool m_shared;

		public bool enabled { get; set; }
		public Renderer() { enabled = true; }

		// Like the engine, the first read on a copy made by Instantiate gives the renderer its own material.
		public Material material
		{
			get
			{
				if ((object)m_material == null) m_material = new Material(Shader.Find("Diffuse"));
				else if (m_shared) m_material = new Material(m_material);
				m_shared = false;
				return m_material;
			}
			set { m_material = value; m_shared = false; }
		}
		public Material[] materials
		{
			get { return new Material[] { material }; }
		}
		/// <summary>
		/// Built from the transform's position and lossyScale rather than from the mesh, unlike
		/// Unity, which gives the world-space box of the rendered geometry.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		internal override void OnCloned() { m_shared = (object)m_material != null; }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		Vector3[] m_positions = new Vector3[2];
		public bool useWorldSpace { get; set; }
		public void SetVertexCount(int count) { System.Array.Resize(ref m_positions, count); }
		public void SetPosition(int index, Vector3 position) { m_positions[index] = position; }
		/// <summary>
		/// This and SetWidth ignore their arguments here, unlike Unity, where they set the line's
		/// colours and widths.
		/// </summary>
		public void SetColors(Color start, Color end) { }
		public void SetWidth(float start, float end) { }
	}

	public class Camera : Behaviour
	{
		public Camera()
		{
			orthographicSize = 5f;
			fieldOfView = 60f;
			nearClipPlane = 0.3f;
			farClipPlane = 1000f;
			cullingMask = -1;
		}

		public static Camera main
		{
			get
			{
				foreach (GameObject g in EngineHost.s_objects)
				{
					if (g.m_destroyed || g.tag != "MainCamera" || !g.activeInHierarchy) continue;
					Camera c = g.GetComponent<Camera>();
					if ((object)c != null && c.enabled) return c;
				}
				return null;
			}
		}

		public RenderTexture targetTexture { get; set; }
		public float orthographicSize { get; set; }
		public bool orthographic { get; set; }
		public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
		public float nearClipPlane { get; set; }
		public float farClipPlane { get; set; }
		public float fieldOfView { get; set; }
		public int cullingMask { get; set; }
		public float pixelWidth { get { return (object)targetTexture != null ? targetTexture.width : Screen.width; } }
		public float pixelHeight { get { return (object)targetTexture != null ? targetTexture.height : Screen.height; } }
		public void Render() { }

		// Orthographic-style mapping around the camera position (rotation ignored).
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = orthographicSize * 2f, w = h * pixelWidth / pixelHeight;
			Vector3 c = transform.position;
			return new Vector3(c.x + (position.x - 0.5f) * w, c.y + (position.y - 0.5f) * h, c.z + position.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			float h = orthographicSize * 2f, w = h * pixelWidth / pixelHeight;
			Vector3 c = transform.position;
			return new Vector3((position.x - c.x) / w + 0.5f, (position.y - c.y) / h + 0.5f, position.z - c.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
		}
	}

	public class Light : Behaviour
	{
		public float intensity { get; set; }
	}

	public class AnimationState
	{
		public float speed { get; set; }
	}

	public class Animation : Behaviour, IEnumerable
	{
		internal readonly List<AnimationState> m_states = new List<AnimationState>();
		public bool Play() { return true; }
		public void Stop() { }
		public void Rewind() { }
		public IEnumerator GetEnumerator() { return m_states.GetEnumerator(); }
	}

	public class GUIText : Behaviour
	{
		Material m_material;
		public string text { get; set; }
		public TextAnchor anchor { get; set; }
		public int fontSize { get; set; }
		public Material material
		{
			get { return m_material ?? (m_material = new Material(Shader.Find("GUI/Text Shader"))); }
		}
	}

	public class Collider : Component
	{
		public Collider() { enabled = true; }
		public bool enabled { get; set; }
	}

	public class BoxCollider : Collider
	{
	}
}
