// Stand-in for the Unity engine: rendering and sound keep plain state only (textures, sprites and clips
// are blank placeholders); GUI keeps the labels drawn in OnGUI as the screen's text.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureWrapMode { Repeat, Clamp }
	public enum FilterMode { Point, Bilinear, Trilinear }

	public class Texture : Object
	{
		public int width = 1;
		public int height = 1;
		public TextureWrapMode wrapMode;
		public FilterMode filterMode;
	}

	public class Texture2D : Texture
	{
		Color[] _pixels;

		public Texture2D() : this(1, 1) { }
		public Texture2D(int w, int h) { width = w; height = h; _pixels = new Color[w * h]; }

		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) _pixels[y * width + x] = c; }
		/// <summary>
		/// Out-of-range coordinates are always clamped here, whatever wrapMode says; Unity repeats
		/// them when the wrap mode is Repeat.
		/// </summary>
		public Color GetPixel(int x, int y) { return _pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
		/// <summary>
		/// Does nothing here; Unity uploads the set pixels to the GPU.
		/// </summary>
		public void Apply() { }
	}

	public class RenderTexture : Texture { }

	public class Sprite : Object
	{
		public Texture2D texture = new Texture2D();
		public Rect rect = new Rect(0, 0, 1, 1);
		public float pixelsPerUnit = 100f;
		public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);

		/// <summary>
		/// Ignores the pivot and leaves bounds at their unit default; Unity sets the pivot and
		/// computes bounds from the rect.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			Sprite s = new Sprite();
			s.texture = texture;
			s.rect = rect;
			return s;
		}
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always returns a new shader named as asked; Unity returns null when no shader has that
		/// name.
		/// </summary>
		public static Shader Find(string name) { Shader s = new Shader(); s.name = name; return s; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> _props = new Dictionary<string, object>();

		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;

		public Material() { }
		public Material(Shader s) { shader = s; }
		public Material(Material source)
		{
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
			foreach (KeyValuePair<string, object> p in source._props) _props[p.Key] = p.Value;
			_name = source._name;
		}

		public void SetFloat(string n, float v) { _props[n] = v; }
		public float GetFloat(string n) { object v; return _props.TryGetValue(n, out v) && v is float ? (float)v : 0f; }
		public void SetInt(string n, int v) { _props[n] = (float)v; }
		public void SetColor(string n, Color v) { _props[n] = v; if (n == "_Color") color = v; }
		public Color GetColor(string n) { object v; return _props.TryGetValue(n, out v) && v is Color ? (Color)v : (n == "_Color" ? color : Color.clear); }
		public void SetTexture(string n, Texture v) { _props[n] = v; if (n == "_MainTex") mainTexture = v; }
		public Texture GetTexture(string n) { object v; return _props.TryGetValue(n, out v) ? v as Texture : null; }
		public void SetVector(string n, Vector4 v) { _props[n] = v; }
		/// <summary>
		/// Always true here; Unity answers from the material's shader.
		/// </summary>
		public bool HasProperty(string n) { return true; }
	}

	public class Renderer : Component
	{
		Material _material;
		Material[] _materials;
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";

		/// <summary>As in Unity, the first read makes this renderer's own copy of the shared material.</summary>
		public Material material
		{
			get
			{
				if (_material == null) _material = new Material();
				else if (!_ownMaterial) { _material = new Material(_material); }
				_ownMaterial = true;
				return _material;
			}
			set { _material = value; _ownMaterial = true; }
		}
		bool _ownMaterial;

		public Material sharedMaterial { get { return _material; } set { _material = value; _ownMaterial = false; } }
		public Material[] materials { get { return _materials ?? (_materials = new[] { material }); } set { _materials = value; } }
		/// <summary>
		/// Same array as materials, so the first read copies the shared material; Unity's
		/// sharedMaterials never copies.
		/// </summary>
		public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		/// <summary>
		/// Only enabled and active here; Unity's isVisible asks whether any camera sees the
		/// renderer.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;
		public bool flipY;
	}

	public class MeshRenderer : Renderer { }

	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public RectOffset padding = new RectOffset();
		public int fontSize;
		public TextAnchor alignment;
		public bool wordWrap;
		public string name = "";

		public GUIStyle() { }
		/// <summary>
		/// Copies neither wordWrap nor name and shares the normal and padding objects with other;
		/// Unity's copy constructor copies every setting.
		/// </summary>
		public GUIStyle(GUIStyle other) { normal = other.normal; padding = other.padding; fontSize = other.fontSize; alignment = other.alignment; }

		public static implicit operator GUIStyle(string str) { return new GUIStyle { name = str }; }
		public static GUIStyle none { get { return new GUIStyle(); } }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIContent
	{
		public string text = "";
		public Texture image;
		public string tooltip = "";

		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }

		public static GUIContent none { get { return new GUIContent(); } }
	}

	public class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle();
		public GUIStyle button = new GUIStyle();
		public GUIStyle box = new GUIStyle();
	}

	/// <summary>Immediate-mode GUI: what OnGUI draws this frame is kept as the screen's text. A button
	/// reports a click when the start or a test clicked the button with that caption; a click is taken
	/// by the first button drawn with it only.</summary>
	public static partial class GUI
	{
		static List<string> _texts = new List<string>();
		static List<string> _lastTexts = new List<string>();
		static readonly HashSet<string> _clicks = new HashSet<string>();
		static readonly HashSet<string> _clicksThisFrame = new HashSet<string>();

		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;
		public static Color contentColor = Color.white;
		public static int depth;
		public static bool enabled = true;
		public static GUISkin skin = new GUISkin();

		/// <summary>The texts OnGUI drew in the last whole frame.</summary>
		public static IList<string> screenTexts { get { return _lastTexts.AsReadOnly(); } }

		internal static void BeginFrame()
		{
			_texts = new List<string>();
			_clicksThisFrame.Clear();
			foreach (string c in _clicks) _clicksThisFrame.Add(c);
			_clicks.Clear();
		}

		internal static void ResetGUI()
		{
			_texts = new List<string>(); _lastTexts = new List<string>();
			_clicks.Clear(); _clicksThisFrame.Clear();
			color = Color.white; depth = 0; enabled = true;
		}

		/// <summary>Called by the engine after OnGUI, so screenTexts holds this frame's labels.</summary>
		internal static void Publish() { _lastTexts = new List<string>(_texts); }

		internal static void Click(string caption) { _clicks.Add(caption); }

		static void Add(string s) { if (!string.IsNullOrEmpty(s)) _texts.Add(s); }

		public static void Label(Rect r, string text) { Add(text); }
		public static void Label(Rect r, string text, GUIStyle style) { Add(text); }
		public static void Label(Rect r, GUIContent content) { Add(content.text); }
		public static void Label(Rect r, GUIContent content, GUIStyle style) { Add(content.text); }
		public static void Box(Rect r, string text) { Add(text); }
		public static void Box(Rect r, string text, GUIStyle style) { Add(text); }
		public static void Box(Rect r, GUIContent content, GUIStyle style) { Add(content.text); }
		public static bool Button(Rect r, string text) { Add(text); return _clicksThisFrame.Remove(text); }
		public static bool Button(Rect r, string text, GUIStyle style) { return Button(r, text); }
		public static bool Button(Rect r, GUIContent content, GUIStyle style) { return Button(r, content.text); }
		public static void DrawTexture(Rect r, Texture t) { }
	}

	public static partial class Engine
	{
		/// <summary>Clicks an OnGUI button by its caption on the next frame.</summary>
		public static void ClickGUI(string caption) { GUI.Click(caption); }
	}
}
