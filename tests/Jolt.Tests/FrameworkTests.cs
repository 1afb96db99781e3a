/*
 * Checks parts of the rendering framework against a real Direct3D 11 device: sphere and
 * basic-shape geometry, hexagon tiles placed from a map image, JoltBitmap pixels reaching a
 * texture, the blink texture's fade, the Disposer, and a model with no vertices. Each test's
 * constructor replaces the shared static Engine.Instance with a device on the first adapter. The
 * assembly-wide attribute turns off parallel test runs, so no two tests use that static at once.
 * ReadPixels turns the textures these tests make back into a colour grid for comparison.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Jolt;
using Jolt.Demo.DistortedMemories.Models;
using SlimDX;
using SlimDX.Direct3D11;
using SlimDX.DXGI;
using Xunit;
using Device = SlimDX.Direct3D11.Device;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jolt.Tests
{
    public class FrameworkTests
    {
        public FrameworkTests()
        {
            Engine.Instance = new Engine { Device = new Device(new Factory().GetAdapter(0), DeviceCreationFlags.None, FeatureLevel.Level_11_0) };
        }

        /// <summary>The pixels of a texture made by JoltBitmap, as ARGB colours.</summary>
        private static Color[,] ReadPixels(Texture2D texture)
        {
            var data = texture.Data;
            var bytes = new byte[data.Data.Length];
            // Reading starts at the beginning of the stream, whatever its current position.
            data.Data.Position = 0;
            data.Data.Read(bytes, 0, bytes.Length);
            var width = texture.Description.Width;
            var pixels = new Color[width, texture.Description.Height];
            for (var y = 0; y < pixels.GetLength(1); y++)
            {
                for (var x = 0; x < width; x++)
                {
                    // Rows sit Pitch bytes apart and each pixel takes 4 bytes in blue, green, red,
                    // alpha order; with a pitch of 32, pixel (2, 1) starts at byte 40.
                    var i = y * data.Pitch + 4 * x;
                    pixels[x, y] = Color.FromArgb(bytes[i + 3], bytes[i + 2], bytes[i + 1], bytes[i]);
                }
            }

            return pixels;
        }

        [Fact]
        public void BackgroundSphereListsPairUpOnRadius100()
        {
            var vertices = new BackgroundModel().CreateVertices();

            // Expects 6144 vertices, 32 × 32 × 6, each on a sphere of radius 100 about the origin
            // to two decimals, with texture coordinates in 0 to 1.
            Assert.Equal(32 * 32 * 6, vertices.Length);
            foreach (var v in vertices)
            {
                var position = v.Position.XYZ();
                Assert.Equal(100, Vector3.Distance(position, Vector3.Zero), 2);
                Assert.InRange(v.TexCoord.X, 0, 1);
                Assert.InRange(v.TexCoord.Y, 0, 1);
                // Away from the poles the normal at the same index lies along the radius.
                if (Math.Abs(position.Z) < 99.9)
                {
                    // For a unit normal, dividing the dot product by the radius gives the cosine
                    // of its angle to the radius. Above 0.95 means within about 18 degrees,
                    // pointing either way.
                    Assert.True(Math.Abs(Vector3.Dot(v.Normal.XYZ(), position)) / 100 > 0.95);
                }
            }
        }

        [Fact]
        public void HexagonTilesOnlyWhereTheMapIsRed()
        {
            // The map resource is overwritten with a test image, and its original bytes are
            // written back in finally even if the test fails.
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Images", "hexmap.png");
            var placeholder = File.ReadAllBytes(path);
            try
            {
                using (var map = new Bitmap(64, 64))
                {
                    // Only (3, 4) and (10, 20) have a nonzero red channel, the latter just 1; (11,
                    // 20) is blue and every other pixel stays transparent black.
                    map.SetPixel(3, 4, Color.Red);
                    map.SetPixel(10, 20, Color.FromArgb(1, 0, 0));
                    map.SetPixel(11, 20, Color.Blue);
                    map.Save(path);
                }

                using (var model = (HexagonModel)new HexagonModel().Init())
                {
                    // Every one of the 4096 map cells gets a position, but only the two red pixels
                    // get geometry: two six-sided prisms' worth of vertices.
                    Assert.Equal(64 * 64, model.HexPositions.Count);
                    Assert.Equal(2 * Prism.CreatePositions(6).Length, model.VertexCount);
                }
            }
            finally
            {
                File.WriteAllBytes(path, placeholder);
            }
        }

        [Fact]
        public void CubeAndPrismFacesAreOutermostAlongTheirNormals()
        {
            // For each vertex, no position may reach further along that vertex's normal than the
            // vertex itself, to four decimals. So every face lies on the outside of its shape.
            void AssertOutermost(Vector3[] positions, Vector3[] normals)
            {
                Assert.Equal(positions.Length, normals.Length);
                for (var i = 0; i < positions.Length; i++)
                    Assert.Equal(positions.Max(p => Vector3.Dot(p, normals[i])), Vector3.Dot(positions[i], normals[i]), 4);
            }

            AssertOutermost(BasicShapes.CreateCubePositions().Select(v => v.XYZ()).ToArray(),
                BasicShapes.CreateCubeNormals().Select(v => v.XYZ()).ToArray());
            AssertOutermost(Prism.CreatePositions(6), Prism.CreateNormals(6));
        }

        [Fact]
        public void JoltBitmapPixelsReachTheTexture()
        {
            // An 8 × 4 bitmap gets one pixel set through the indexer and a 2 × 1 white rectangle
            // drawn through Graphics at x 4 to 5 on row 0. Both must show in the indexer and in
            // the texture, while the untouched (0, 0) stays 0, transparent black.
            using (var bitmap = new JoltBitmap(8, 4))
            {
                bitmap[1, 2] = Color.FromArgb(255, 10, 20, 30);
                using (var g = bitmap.CreateGraphics())
                {
                    g.FillRectangle(Brushes.White, 4, 0, 2, 1);
                }

                Assert.Equal(Color.White.ToArgb(), bitmap[5, 0].ToArgb());
                var pixels = ReadPixels(bitmap.CreateTexture());
                Assert.Equal(Color.FromArgb(255, 10, 20, 30), pixels[1, 2]);
                Assert.Equal(Color.White.ToArgb(), pixels[4, 0].ToArgb());
                Assert.Equal(Color.White.ToArgb(), pixels[5, 0].ToArgb());
                Assert.Equal(0, pixels[0, 0].ToArgb());
            }
        }

        [Fact]
        public void BlinkFadesGreyAndKeepsRedBricks()
        {
            using (var model = new BlinkModel())
            {
                // The first update paints white rows in column 0 and bricks of (255, 64, 8, 8);
                // their places are recorded.
                model.Update(1);
                var first = ReadPixels(model.CreateTexture());
                var white = Enumerable.Range(0, 64).Where(y => first[0, y].ToArgb() == Color.White.ToArgb()).ToArray();
                var red = Color.FromArgb(255, 64, 8, 8).ToArgb();
                var bricks = (from x in Enumerable.Range(0, 64) from y in Enumerable.Range(0, 64) where first[x, y].ToArgb() == red select new Point(x, y)).ToArray();
                Assert.NotEmpty(white);
                Assert.NotEmpty(bricks);

                model.Update(1);
                var second = ReadPixels(model.CreateTexture());
                // One more update takes each white pixel from 255 to 253 on all four channels.
                Assert.All(white, y => Assert.Equal(Color.FromArgb(253, 253, 253, 253), second[0, y]));

                // After these further updates, only the recorded bricks are still red and every
                // other pixel has alpha 0.
                for (var i = 0; i < 130; i++)
                {
                    model.Update(1);
                }

                var last = ReadPixels(model.CreateTexture());
                Assert.All(bricks, p => Assert.Equal(red, last[p.X, p.Y].ToArgb()));
                Assert.All(last.Cast<Color>(), c => Assert.True(c.A == 0 || c.ToArgb() == red));
            }
        }

        /// <summary>
        /// Counts its Dispose calls so a test can see how often Disposer called it.
        /// </summary>
        private class Counted : IDisposable
        {
            public int Disposals;

            public void Dispose()
            {
                Disposals++;
            }
        }

        [Fact]
        public void DisposeAllDisposesOnceAndEmpties()
        {
            var disposer = new Disposer();
            var first = new Counted();
            // Add hands back the object it was given. After DisposeAll, a second DisposeAll
            // disposes only what was added since, and each object only once.
            Assert.Same(first, disposer.Add(first));
            disposer.DisposeAll();
            var second = disposer.Add(new Counted());
            disposer.DisposeAll();

            Assert.Equal(1, first.Disposals);
            Assert.Equal(1, second.Disposals);
        }

        [Fact]
        public void ModelWithoutVerticesGetsNoBuffer()
        {
            // CubeFieldModel is expected to give no vertices at Init, leaving Buffer null and
            // VertexCount 0; the model is then disposed without a buffer.
            var model = new CubeFieldModel().Init();

            Assert.Null(model.Buffer);
            Assert.Equal(0, model.VertexCount);
            model.Dispose();
        }
    }
}
