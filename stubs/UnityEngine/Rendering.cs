// Stand-in for the Unity engine (UnityEngine): renderers, materials, textures, sprites, fonts, TextMesh, ParticleSystem; they only hold values. Renders/plays nothing.
using System;

namespace UnityEngine {
	public class Renderer : Component {
		Material mat;
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		// Like Unity, the first read gives this renderer its own copy (a copied object gets its own too).
		public Material material {
			get {
				if (mat == null || mat.owner != this)
					mat = new Material { owner = this, color = mat == null ? Color.white : mat.color, mainTexture = mat?.mainTexture };
				return mat;
			}
			set { mat = value; }
		}
		// World box of what is drawn: for a TextMesh, or the plugins' EasyFontTextMesh (its Text and Size), it follows the text; otherwise a unit square.
		public Bounds bounds {
			get {
				Vector3 size = new Vector3(1, 1, 0);
				TextMesh t = GetComponent<TextMesh>();
				if (t != null)
					size = TextMesh.Measure(t.text, (t.fontSize > 0 ? t.fontSize : 13) / 10f * t.characterSize);
				else
					foreach (Component c in GetComponents<Component>())
						if (c.GetType().Name == "EasyFontTextMesh")
							size = TextMesh.Measure((string)Member(c, "Text"), Convert.ToSingle(Member(c, "Size")) / 10f);
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
			}
		}

		static object Member(Component c, string name) { return c.GetType().GetField(name)?.GetValue(c) ?? c.GetType().GetProperty(name)?.GetValue(c); }
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer {
		public Color color { get; set; } = Color.white;
		public Sprite sprite { get; set; }
	}

	public class Material : Object {
		internal Renderer owner;
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
	}

	public class Texture : Object { }

	public class Texture2D : Texture {
		public Texture2D() { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) { }
		// Any non-empty data is accepted.
		public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
	}

	public class Sprite : Object { }

	public class Font : Object {
		public delegate void FontTextureRebuildCallback();
		public FontTextureRebuildCallback textureRebuildCallback { get; set; } = delegate { };
	}

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component {
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public int fontSize { get; set; }
		public float characterSize { get; set; } = 1;
		public FontStyle fontStyle { get; set; }
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }
		public Font font { get; set; } = new Font();

		// Unscaled size of a text whose glyphs are glyphHeight high and half as wide (TextMesh: fontSize/10, 13 when 0, times characterSize).
		internal static Vector3 Measure(string text, float glyphHeight) {
			if (string.IsNullOrEmpty(text))
				return Vector3.zero;
			string[] lines = text.Split('\n');
			int longest = 0;
			foreach (string l in lines)
				longest = Math.Max(longest, l.TrimEnd('\r').Length);
			return new Vector3(longest * glyphHeight * 0.5f, lines.Length * glyphHeight, 0);
		}
	}

	public class ParticleSystem : Component {
		public float duration { get; set; } = 5;
	}
}
