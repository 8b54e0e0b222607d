// Stand-in for UnityEngine's Texture, Texture2D, TextureFormat and TextureWrapMode (the engine is not rebuilt): a pixel buffer that reads image sizes and writes real PNGs; nothing is drawn.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D() : this(2, 2)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false)
        {
        }

        /// <summary>
        /// Both textureFormat and mipChain are ignored: every texture keeps full Color values with
        /// alpha and encodes as RGBA. In Unity, an RGB24 texture reads back alpha as 1 and has no
        /// alpha channel in its PNG.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
        }

        private void Resize(int w, int h)
        {
            width = Math.Max(w, 1);
            height = Math.Max(h, 1);
            pixels = new Color[width * height];
        }

        private int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                return Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1);
            }
            return ((y % height + height) % height) * width + (x % width + width) % width;
        }

        public Color GetPixel(int x, int y) => pixels[Index(x, y)];

        public Color[] GetPixels() => (Color[])pixels.Clone();

        public void SetPixel(int x, int y, Color color)
        {
            pixels[Index(x, y)] = color;
        }

        /// <summary>
        /// A shorter array overwrites only the first pixels and leaves the rest as they were. Unity
        /// reports an error for an array with fewer than width times height colours.
        /// </summary>
        public void SetPixels(Color[] colors)
        {
            Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        }

        public void Apply()
        {
        }

        /// <summary>
        /// The pixels stay as they were. Unity copies the given rectangle of the active render
        /// target into the texture at destX, destY, but nothing is rendered here.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
        }

        /// <summary>
        /// Only the width and height are read, from a PNG or JPEG header, and every pixel is left
        /// blank. Any other non-empty data gives a 2 by 2 texture and true, whereas Unity decodes
        /// the pixels and returns false for data it cannot decode.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            int w = 2, h = 2;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P')
            {
                w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            else if (data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 8 < data.Length && data[i] == 0xFF; i += 2 + ((data[i + 2] << 8) | data[i + 3]))
                {
                    byte m = data[i + 1];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        h = (data[i + 5] << 8) | data[i + 6];
                        w = (data[i + 7] << 8) | data[i + 8];
                        break;
                    }
                }
            }
            Resize(w, h);
            return true;
        }

        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[width * 4 + 1];
                for (int y = height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < width; x++)
                    {
                        Color c = pixels[y * width + x];
                        row[x * 4 + 1] = ToByte(c.r);
                        row[x * 4 + 2] = ToByte(c.g);
                        row[x * 4 + 3] = ToByte(c.b);
                        row[x * 4 + 4] = ToByte(c.a);
                    }
                    z.Write(row);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            byte[] header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // A real JPEG encoder is not worth it here: the bytes are a PNG of the same pixels.
        public byte[] EncodeToJPG(int quality) => EncodeToPNG();

        private static byte ToByte(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255);

        private static void WriteInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            WriteInt(chunk, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            data.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < data.Length + 8; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            WriteInt(chunk, data.Length + 8, (int)~crc);
            s.Write(chunk);
        }
    }
}
