// Stand-in for the game engine's rendering data (Renderer, Material, Texture, Texture2D, Font).
// Nothing is drawn: these keep the values the scripts of src/ set and read. Texture2D.LoadImage
// decodes PNG and JPEG bytes for real (StbImageSharp). Not the engine's code.
using System;
using StbImageSharp;

namespace UnityEngine
{
	public enum TextureFormat { RGB24, RGBA32, ARGB32 }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Renderer : Component
	{
		Material own;
		public bool enabled = true;
		/// <summary>This renderer's own material; made on first use.</summary>
		public Material material { get => own ??= new Material(); set => own = value; }
		internal override void Cloned() { if (own != null) own = new Material(own); }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		internal Material() { name = "Default-Material"; }
		public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; }
	}

	public class Texture : Object
	{
		internal int w, h;
		public int width => w;
		public int height => h;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
	}

	public class Texture2D : Texture
	{
		/// <summary>RGBA, 4 bytes a pixel, the top row first.</summary>
		internal byte[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			name = "";
			w = width; h = height;
			pixels = new byte[width * height * 4];
		}

		/// <summary>Pixel (x, y) with y counted from the bottom row.</summary>
		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= w || y >= h) return;
			Color32 c = color;
			int i = ((h - 1 - y) * w + x) * 4;
			pixels[i] = c.r; pixels[i + 1] = c.g; pixels[i + 2] = c.b; pixels[i + 3] = c.a;
		}

		public void Apply() { }

		/// <summary>Decodes PNG or JPEG bytes into this texture, which takes the image's size; false on other bytes.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null) throw new ArgumentNullException(nameof(data));
			bool png = data.Length > 8 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
			bool jpeg = data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8 && data[2] == 0xFF;
			if (!png && !jpeg) return false;
			ImageResult image;
			try { image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { return false; }
			if (image == null || image.Data == null) return false;
			w = image.Width; h = image.Height;
			pixels = image.Data;
			return true;
		}
	}

	public class Font : Object { }
}
