// Stand-in for Unity's UnityEngine.Texture, Texture2D and Sprite: pixels are held in memory
// (row 0 at the bottom, as in Unity) so the game can read, draw and save images; EncodeToPNG
// writes a real 8-bit RGBA PNG.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width => 0;
        public virtual int height => 0;
    }

    public class Texture2D : Texture
    {
        readonly int _width, _height;
        readonly TextureFormat _format;
        Color32[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height, format, mipChain, false) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear)
        {
            _width = width;
            _height = height;
            _format = format;
            _pixels = new Color32[width * height];
        }

        public override int width => _width;
        public override int height => _height;

        /// <summary>Coordinates outside the texture are clamped to its edge.</summary>
        public Color GetPixel(int x, int y) =>
            _pixels[Math.Clamp(y, 0, _height - 1) * _width + Math.Clamp(x, 0, _width - 1)];

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) => GetPixels(x, y, blockWidth, blockHeight, 0);

        /// <summary>
        /// This stub has no mip levels, so miplevel is ignored and level 0 is always read; Unity
        /// reads the named mip level.
        /// </summary>
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    result[j * blockWidth + i] = _pixels[(y + j) * _width + x + i];
            return result;
        }

        /// <summary>Pixels outside the texture are ignored.</summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < _width && y < _height) _pixels[y * _width + x] = Store(color);
        }

        public void SetPixels(Color[] colors) => SetPixels(0, 0, _width, _height, colors);

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("SetPixels: too few colours for the block");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    _pixels[(y + j) * _width + x + i] = Store(colors[j * blockWidth + i]);
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length < _pixels.Length) throw new ArgumentException("SetPixels32: too few colours for the texture");
            for (int i = 0; i < _pixels.Length; i++) _pixels[i] = Store(colors[i]);
        }

        /// <summary>Nothing to upload: pixels are used as they are.</summary>
        public void Apply() { }

        /// <summary>
        /// This stub always writes RGBA, whatever the format. Unity writes a PNG without an alpha
        /// channel for an RGB24 texture.
        /// </summary>
        public byte[] EncodeToPNG() => Png.Encode(_width, _height, _pixels);

        internal void Fill(Color32 color) => Array.Fill(_pixels, color);

        Color32 Store(Color32 c)
        {
            if (_format == TextureFormat.RGB24) c.a = 255;
            return c;
        }

        void CheckBlock(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > _width || y + h > _height)
                throw new ArgumentException($"Texture rectangle is out of bounds ({x},{y} {w}x{h} in {_width}x{_height})");
        }

        internal override Object CloneAsset()
        {
            var copy = (Texture2D)base.CloneAsset();
            copy._pixels = (Color32[])_pixels.Clone();
            return copy;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;

        /// <summary>
        /// This stub ignores the pivot; Unity keeps it as the sprite's pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect };
    }

    /// <summary>Writes pixels as an 8-bit RGBA PNG, top row first.</summary>
    internal static class Png
    {
        static readonly uint[] s_crcTable = MakeCrcTable();

        public static byte[] Encode(int width, int height, Color32[] pixels)
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    var p = pixels[y * width + x];
                    raw.WriteByte(p.r); raw.WriteByte(p.g); raw.WriteByte(p.b); raw.WriteByte(p.a);
                }
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);

            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A });
            var header = new byte[13];
            WriteUInt(header, 0, (uint)width);
            WriteUInt(header, 4, (uint)height);
            header[8] = 8;   // bit depth
            header[9] = 6;   // colour type: RGBA
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var buf = new byte[data.Length + 12];
            WriteUInt(buf, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) buf[4 + i] = (byte)type[i];
            data.CopyTo(buf, 8);
            WriteUInt(buf, 8 + data.Length, Crc(buf, 4, data.Length + 4));
            s.Write(buf);
        }

        static void WriteUInt(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static uint Crc(byte[] b, int start, int count)
        {
            uint c = 0xFFFFFFFF;
            for (int i = start; i < start + count; i++) c = s_crcTable[(c ^ b[i]) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFF;
        }

        static uint[] MakeCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }
    }
}
