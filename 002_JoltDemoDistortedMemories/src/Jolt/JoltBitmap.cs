using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using SlimDX;
using SlimDX.Direct3D11;
using SlimDX.DXGI;

namespace Jolt
{
    /// <summary>
    /// ARGB pixels, transparent black at first, drawn on pixel by pixel or with GDI+, and turned
    /// into a texture.
    /// </summary>
    public class JoltBitmap : IDisposable
    {
        private readonly Bitmap _bitmap;

        public JoltBitmap(int width, int height)
        {
            _bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
        }

        public int Width
        {
            get { return _bitmap.Width; }
        }

        public int Height
        {
            get { return _bitmap.Height; }
        }

        public Color this[int x, int y]
        {
            get { return _bitmap.GetPixel(x, y); }
            set { _bitmap.SetPixel(x, y, value); }
        }

        public Graphics CreateGraphics()
        {
            return Graphics.FromImage(_bitmap);
        }

        public Texture2D CreateTexture()
        {
            var bits = _bitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            var pixels = new byte[bits.Stride * Height];
            Marshal.Copy(bits.Scan0, pixels, 0, pixels.Length);
            _bitmap.UnlockBits(bits);

            // GDI+ keeps each pixel as the bytes B, G, R, A.
            return new Texture2D(Engine.Instance.Device, new Texture2DDescription
            {
                Width = Width,
                Height = Height,
                MipLevels = 1,
                ArraySize = 1,
                Format = Format.B8G8R8A8_UNorm,
                SampleDescription = new SampleDescription(1, 0),
                Usage = ResourceUsage.Default,
                BindFlags = BindFlags.ShaderResource,
                CpuAccessFlags = CpuAccessFlags.None,
                OptionFlags = ResourceOptionFlags.None
            }, new DataRectangle(bits.Stride, new DataStream(pixels, true, false)));
        }

        public void Dispose()
        {
            _bitmap.Dispose();
        }
    }
}
