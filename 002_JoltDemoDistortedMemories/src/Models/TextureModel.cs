/*
 * Puts one texture on a flat quad, either loaded from a file or drawn from text in white on a
 * transparent bitmap. A constructor makes the texture, and Init then makes its shader view before
 * running the base class's Init. CreateVertices sizes the quad from the texture's description.
 * TextureSRV stays null until Init has run. Dispose releases the base resources first, then the
 * view, then the texture.
 */
using System.Drawing;
using SlimDX;
using SlimDX.D3DCompiler;
using SlimDX.Direct3D11;
using SlimDX.DXGI;

namespace Jolt.Demo.DistortedMemories.Models
{
    /// <summary>
    /// A texture on a quad centred on the origin, two units wide and as tall as the texture's
    /// aspect gives on a 16:9 screen.
    /// </summary>
    public class TextureModel : ModelBase<PTVertex>
    {
        private Texture2D _texture;

        public TextureModel(string fileName)
        {
            _texture = Resources.OpenTexture(fileName);
        }

        /// <summary>
        /// The text, centred, white on transparent, in a texture of the given size.
        /// </summary>
        public TextureModel(int width, int height, string text)
        {
            using (var bitmap = new JoltBitmap(width, height))
            {
                using (var g = bitmap.CreateGraphics())
                using (var font = new Font("Arial", 32))
                using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                {
                    g.DrawString(text, font, Brushes.White, new RectangleF(0, 0, width, height), format);
                }

                _texture = bitmap.CreateTexture();
            }
        }

        public ShaderResourceView TextureSRV { get; private set; }

        public override ModelBase<PTVertex> Init()
        {
            TextureSRV = new ShaderResourceView(Engine.Instance.Device, _texture);
            return base.Init();
        }

        public override PTVertex[] CreateVertices()
        {
            // Texture V runs downward, so the bottom corners (at -top) take V = 1 and the top ones
            // take V = 0.
            var description = _texture.Description;
            // Half the quad's height: 16/9 times height over width, computed in floats because 16f
            // comes first. For example, a 1920x1080 texture gives 16/9 * 1080 / 1920 = 1, so the
            // quad fills a 16:9 view from -1 to 1. A square texture gives about 1.78.
            var top = 16f / 9 * description.Height / description.Width;

            // Counterclockwise, as the scenes cull clockwise faces.
            return new[]
            {
                new PTVertex { Position = new Vector4(-1, -top, 0, 1), TexCoord = new Vector4(0, 1, 0, 0) },
                new PTVertex { Position = new Vector4(1, -top, 0, 1), TexCoord = new Vector4(1, 1, 0, 0) },
                new PTVertex { Position = new Vector4(-1, top, 0, 1), TexCoord = new Vector4(0, 0, 0, 0) },
                new PTVertex { Position = new Vector4(-1, top, 0, 1), TexCoord = new Vector4(0, 0, 0, 0) },
                new PTVertex { Position = new Vector4(1, -top, 0, 1), TexCoord = new Vector4(1, 1, 0, 0) },
                new PTVertex { Position = new Vector4(1, top, 0, 1), TexCoord = new Vector4(1, 0, 0, 0) },
            };
        }

        protected override InputLayout CreateInputLayout(ShaderSignature signature)
        {
            return new InputLayout(Engine.Instance.Device, signature, new[]
            {
                new InputElement("POSITION", 0, Format.R32G32B32A32_Float, 0, 0),
                new InputElement("TEXCOORD", 0, Format.R32G32B32A32_Float, 16, 0),
            });
        }

        public override void Dispose()
        {
            base.Dispose();
            // The null check covers a model disposed without Init ever having made the view.
            TextureSRV?.Dispose();
            _texture.Dispose();
        }
    }
}
