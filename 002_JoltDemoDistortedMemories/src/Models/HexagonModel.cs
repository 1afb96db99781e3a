/*
 * Builds a hexagonal grid of six-sided prisms, keeping only the cells whose pixel is lit in a 64
 * by 64 mask image. It also paints a 64 by 64 bitmap with a red band whose position Update sets,
 * and CreateTexture uploads that bitmap. Init loads the mask before base initialisation, and
 * CreateVertices lays out 4096 cell centres in HexPositions and emits prism vertices for masked
 * cells.
 */
using System.Linq;

namespace Jolt.Demo.DistortedMemories.Models
{
    public class HexagonModel : ModelBase<PNTVertex>
    {
        JoltBitmap _bitmap;
        public System.Collections.Generic.List<SlimDX.Vector3> HexPositions;
        public SlimDX.Vector3[] CirclePositions = new SlimDX.Vector3[6];
        bool[,] _hexmap;

        public HexagonModel()
            : base()
        {
            _bitmap = new JoltBitmap(64, 64);
            _hexmap = new bool[64, 64];
            HexPositions = new System.Collections.Generic.List<SlimDX.Vector3>();
        }

        public override ModelBase<PNTVertex> Init()
        {
            using (var stream = Resources.OpenStream(@"Resources\Images\hexmap.png"))
            using (var hexmap = System.Drawing.Image.FromStream(stream, false, false))
            using (var hexmap2 = new System.Drawing.Bitmap(64, 64, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            using (var g2 = System.Drawing.Graphics.FromImage(hexmap2))
            {
                // Drawing into a fresh 32-bit ARGB bitmap gives a known pixel format whatever the
                // PNG uses. Only the top-left 64 by 64 pixels are kept.
                g2.DrawImageUnscaled(hexmap, 0, 0);
                for (int y = 0; y < 64; y++)
                {
                    for (int x = 0; x < 64; x++)
                    {
                        // A cell counts as present when its red channel is non-zero.
                        _hexmap[x, y] = hexmap2.GetPixel(x, y).R != 0;
                    }
                }
            }

            // CreateVertices reads _hexmap, so the mask is filled before handing over to
            // base.Init().
            return base.Init();
        }

        public override void Dispose()
        {
            base.Dispose();
            _bitmap.Dispose();
        }

        public void Update(float frow, float x0)
        {
            // Brightness per column falls off linearly with distance from x0 on a 0 to 1 scale.
            // With x0 = 0.5, column 0 gives 1 - 0.5 = 0.5 (red 127) and column 32 gives about 0.99
            // (red 252).
            var values = Enumerable.Range(0, 64)
                .Select(i => System.Math.Abs((float)i / 63 - x0))
                .Select(x => System.Math.Max(0, x))
                .Select(x => System.Math.Min(1, x))
                .Select(x => 1 - x)
                .ToArray();

            using (var g = _bitmap.CreateGraphics())
            {
                for (int y = 0; y < 64; y++)
                {
                    var red = (int)System.Math.Floor(255 * values[y]);
                    using (var pen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(red, 0, 0)))
                    {
                        // The loop variable is a column index, and each column is filled top to
                        // bottom with its red value at full alpha.
                        g.DrawLine(pen, y, 0, y, 64);
                    }
                }
            }
        }

        public SlimDX.Direct3D11.Texture2D CreateTexture()
        {
            return _bitmap.CreateTexture();
        }

        public override PNTVertex[] CreateVertices()
        {
            int size = 64;
            var map = Noise.DiamondSquare(size, 1);

            float scale = 2;
            for (int j = 0; j < size; ++j)
            {
                // Odd rows shift right by half a hexagon width, sqrt(3)/2, and rows sit 0.75
                // apart, both before scaling by 2.
                bool stgr = j % 2 == 0;
                float dx = 0.5f * (float)System.Math.Sqrt(3);
                float dy = 0.75f;
                float ox = stgr ? 0 : dx;
                int oy = 0;

                for (int i = 0; i < size; ++i)
                {
                    var height = map[i, j];

                    // Centres are offset so the grid sits around the origin. Cell (0, 0) lands at
                    // about (-110.9, -96).
                    var p = new SlimDX.Vector3
                    {
                        X = scale * ((2 * i - size) * dx + ox),
                        Y = scale * ((2 * j - size) * dy + oy),
                        Z = 0,
                    };

                    HexPositions.Add(p);
                }
            }

            // Positions were appended row by row, so index i maps back to column i % 64 and row i
            // / 64. This assumes HexPositions was empty before this call.
            return HexPositions
                .Select((p, i) => new { P = p, X = i % size, Y = i / size })
                .SelectMany((pp, index) =>
                {
                    var p0 = pp.P;
                    var x = pp.X;
                    var y = pp.Y;

                    // Unmasked cells contribute no vertices.
                    if (!_hexmap[x, y])
                        return new PNTVertex[]{};

                    var positions = Prism.CreatePositions(6);
                    var normals = Prism.CreateNormals(6);

                    // Prism offsets are scaled by 2 only in X and Y, and normals get W = 0 as
                    // directions. TexCoord carries the cell column, the row, Z and Y.
                    return Enumerable
                        .Range(0, positions.Length)
                        .Select(i => new PNTVertex
                        {
                            Position = new SlimDX.Vector4
                            {
                                X = p0.X + scale * positions[i].X,
                                Y = p0.Y + scale * positions[i].Y,
                                Z = p0.Z + positions[i].Z,
                                W = 1,
                            },
                            Normal = new SlimDX.Vector4(normals[i], 0),
                            TexCoord = new SlimDX.Vector4(x, y, p0.Z, p0.Y),
                        });
                })
                .ToArray();
        }

        protected override SlimDX.Direct3D11.InputLayout CreateInputLayout(SlimDX.D3DCompiler.ShaderSignature signature)
        {
            return PNTVertex.CreateInputLayout(signature);
        }
    }
}
