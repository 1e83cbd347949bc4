// Stand-in for Unity's textures: Texture, Texture2D (real RGBA pixels, PNG/JPEG via StbImageSharp/StbImageWriteSharp), RenderTexture, Cubemap, Sprite, Graphics.Blit.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine {

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public class Texture : Object {
		public int width { get; protected set; }
		public int height { get; protected set; }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
	}

	// Pixels are RGBA bytes, rows bottom-up as in Unity (pixel 0,0 is the bottom-left corner).
	public class Texture2D : Texture {
		byte[] pixels;
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
			if (width < 0 || height < 0) throw new ArgumentException("Texture2D size must not be negative");
			Reset(width, height, format);
		}

		void Reset(int w, int h, TextureFormat f) {
			width = w; height = h; format = f;
			pixels = new byte[w * h * 4];
			if (!HasAlpha) for (int i = 3; i < pixels.Length; i += 4) pixels[i] = 255;
		}

		bool HasAlpha { get { return format != TextureFormat.RGB24; } }

		// Decodes a PNG or JPEG; the texture takes the image's size (RGBA32 for PNG, RGB24 for JPEG).
		// On bad data it becomes an 8x8 opaque red texture and false is returned.
		public bool LoadImage(byte[] data) {
			ImageResult img = null;
			try {
				if (data != null && data.Length > 0) img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			} catch (Exception) { img = null; }
			if (img == null) {
				Reset(8, 8, TextureFormat.RGBA32);
				for (int i = 0; i < pixels.Length; i += 4) { pixels[i] = 255; pixels[i + 3] = 255; }
				return false;
			}
			bool alpha = img.SourceComp == StbImageSharp.ColorComponents.RedGreenBlueAlpha || img.SourceComp == StbImageSharp.ColorComponents.GreyAlpha;
			Reset(img.Width, img.Height, alpha ? TextureFormat.RGBA32 : TextureFormat.RGB24);
			FlipRowsInto(img.Data, pixels, img.Width, img.Height);
			return true;
		}

		static void FlipRowsInto(byte[] src, byte[] dst, int w, int h) {
			int stride = w * 4;
			for (int y = 0; y < h; y++) Buffer.BlockCopy(src, y * stride, dst, (h - 1 - y) * stride, stride);
		}

		byte[] TopDown(out StbImageWriteSharp.ColorComponents comp, bool allowAlpha) {
			byte[] flipped = new byte[pixels.Length];
			FlipRowsInto(pixels, flipped, width, height);
			if (allowAlpha && HasAlpha) { comp = StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha; return flipped; }
			comp = StbImageWriteSharp.ColorComponents.RedGreenBlue;
			byte[] rgb = new byte[width * height * 3];
			for (int i = 0, j = 0; i < flipped.Length; i += 4, j += 3) { rgb[j] = flipped[i]; rgb[j + 1] = flipped[i + 1]; rgb[j + 2] = flipped[i + 2]; }
			return rgb;
		}

		public byte[] EncodeToPNG() {
			StbImageWriteSharp.ColorComponents comp;
			byte[] data = TopDown(out comp, true);
			using (MemoryStream ms = new MemoryStream()) {
				new ImageWriter().WritePng(data, width, height, comp, ms);
				return ms.ToArray();
			}
		}

		public byte[] EncodeToJPG() {
			StbImageWriteSharp.ColorComponents comp;
			byte[] data = TopDown(out comp, false);
			using (MemoryStream ms = new MemoryStream()) {
				new ImageWriter().WriteJpg(data, width, height, comp, ms, 75);
				return ms.ToArray();
			}
		}

		static byte ToByte(float v) { return (byte)Math.Round(Math.Max(0f, Math.Min(1f, v)) * 255f); }

		void Write(int i, Color c) {
			pixels[i] = ToByte(c.r); pixels[i + 1] = ToByte(c.g); pixels[i + 2] = ToByte(c.b);
			pixels[i + 3] = HasAlpha ? ToByte(c.a) : (byte)255;
		}

		public void SetPixel(int x, int y, Color color) {
			if (x < 0 || y < 0 || x >= width || y >= height) return;
			Write((y * width + x) * 4, color);
		}

		// There is no GPU copy to upload to; the pixels kept here are what every reader sees.
		public void Apply() { }

		// Copies the rect (bottom-left origin) of RenderTexture.active, or of the blank screen when
		// none is active, into this texture at destX, destY. Parts outside either side are skipped.
		public void ReadPixels(Rect source, int destX, int destY) {
			RenderTexture rt = RenderTexture.active;
			int sw = rt != null ? rt.width : Screen.width, sh = rt != null ? rt.height : Screen.height;
			byte[] src = rt != null ? rt.Pixels : null;
			int sx = (int)Math.Floor(source.x), sy = (int)Math.Floor(source.y), w = (int)source.width, h = (int)source.height;
			for (int y = 0; y < h; y++) {
				int fy = sy + y, ty = destY + y;
				if (fy < 0 || fy >= sh || ty < 0 || ty >= height) continue;
				for (int x = 0; x < w; x++) {
					int fx = sx + x, tx = destX + x;
					if (fx < 0 || fx >= sw || tx < 0 || tx >= width) continue;
					int si = (fy * sw + fx) * 4, di = (ty * width + tx) * 4;
					pixels[di] = src == null ? (byte)0 : src[si];
					pixels[di + 1] = src == null ? (byte)0 : src[si + 1];
					pixels[di + 2] = src == null ? (byte)0 : src[si + 2];
					pixels[di + 3] = !HasAlpha ? (byte)255 : src == null ? (byte)0 : src[si + 3];
				}
			}
		}
	}

	public struct RenderBuffer {
		internal RenderTexture owner;
	}

	// Holds an RGBA pixel buffer (rows bottom-up), transparent black: nothing draws into it.
	public class RenderTexture : Texture {
		public static RenderTexture active;
		public int depth;
		public int antiAliasing = 1;
		byte[] buffer;

		public RenderTexture(int width, int height, int depth) {
			if (width <= 0 || height <= 0) throw new ArgumentException("RenderTexture size must be positive");
			this.width = width; this.height = height; this.depth = depth;
			wrapMode = TextureWrapMode.Clamp;
		}

		internal byte[] Pixels { get { return buffer ?? (buffer = new byte[width * height * 4]); } }

		public RenderBuffer colorBuffer { get { return new RenderBuffer { owner = this }; } }
		public RenderBuffer depthBuffer { get { return new RenderBuffer { owner = this }; } }
	}

	public class Cubemap : Texture { }

	public class Sprite : Object {
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		// A rect outside the texture logs an error and gives null.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) {
			if (texture == null || rect.x < 0 || rect.y < 0 || rect.width <= 0 || rect.height <= 0 || rect.x + rect.width > texture.width || rect.y + rect.height > texture.height) {
				Debug.LogError("Could not create sprite: rect " + rect + " is not inside the texture");
				return null;
			}
			Sprite s = new Sprite();
			s.texture = texture; s.rect = rect;
			return s;
		}
	}

	public static class Graphics {
		// The renderer is not rebuilt: a blit draws nothing and leaves dest as it was.
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}
}
