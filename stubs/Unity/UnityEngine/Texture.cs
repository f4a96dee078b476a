// Stand-in for UnityEngine: Texture, Texture2D and RenderTexture, which keep their size and pixels and draw nothing.

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		RGBA4444 = 13,
		BGRA32 = 14
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		int pixelWidth;
		int pixelHeight;

		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.format = format;
			Resize(width, height);
		}

		public override int width
		{
			get { return pixelWidth; }
			set { }
		}

		public override int height
		{
			get { return pixelHeight; }
			set { }
		}

		void Resize(int newWidth, int newHeight)
		{
			pixelWidth = newWidth;
			pixelHeight = newHeight;
			pixels = new Color[newWidth * newHeight];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < pixelWidth && y < pixelHeight)
			{
				pixels[y * pixelWidth + x] = color;
			}
		}

		/// <summary>
		/// Does nothing in this stub, while Unity uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply()
		{
		}

		/// <summary>
		/// Only the size is read from the PNG or JPEG header, and the pixel array is reset to
		/// default colours, while Unity decodes the whole image into the texture's pixels.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			int imageWidth, imageHeight;
			if (!ImageSize(data, out imageWidth, out imageHeight))
			{
				return false;
			}
			Resize(imageWidth, imageHeight);
			return true;
		}

		internal static bool ImageSize(byte[] data, out int imageWidth, out int imageHeight)
		{
			imageWidth = 0;
			imageHeight = 0;
			if (data == null)
			{
				return false;
			}
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				imageWidth = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				imageHeight = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				return imageWidth > 0 && imageHeight > 0;
			}
			if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < data.Length && data[i] == 0xFF)
				{
					int marker = data[i + 1];
					int length = (data[i + 2] << 8) | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						imageHeight = (data[i + 5] << 8) | data[i + 6];
						imageWidth = (data[i + 7] << 8) | data[i + 8];
						return imageWidth > 0 && imageHeight > 0;
					}
					i += 2 + length;
				}
			}
			return false;
		}
	}

	public class RenderTexture : Texture
	{
		public int depth { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0)
		{
			return new RenderTexture(width, height, depthBuffer);
		}
	}
}
