/*
 * Builds a square terrain mesh displaced by diamond-square noise and draws it as an unindexed
 * triangle list. CreateVertices fills a grid of positions, derives normals from it, flattens both
 * grids into triangle lists and pairs them by index. Draw binds the vertex buffer with a layout
 * matched to the pass signature.
 */
using System.Linq;
using Jolt.Data;
using SlimDX;
using SlimDX.D3DCompiler;
using SlimDX.Direct3D11;

namespace Jolt.Demo.DistortedMemories.Models
{
    public class HillModel : ModelBase<PNVertex> 
    {
        #region Constants

        public const int GridSize = 128;

        public const float ModelWidth = 64.0f;
        public const float ModelDepth = 64.0f;
        public const float ModelHeight = 16.0f;

        #endregion

        #region Model Members

        protected override InputLayout CreateInputLayout(ShaderSignature signature)
        {
            return PNVertex.CreateInputLayout(signature);
        }

        public override PNVertex[] CreateVertices()
        {
            // One more point than cells per side, so 129 points span the 128 cells.
            var heightGrid = new VectorGrid(GridSize + 1, GridSize + 1);
            var noise = Noise.DiamondSquare(GridSize, 1f);
            // x and y run 0 to 128, so X and Y span -32 to 32. The modulo maps index 128 to 0, so
            // the last row and column reuse the first ones' heights.
            heightGrid.Transform((x, y, v) => new Vector4
                                                  {
                                                      X = ModelWidth*((1f*x/GridSize) - 0.5f), 
                                                      Y = ModelDepth*((1f*y/GridSize) - 0.5f), 
                                                      Z = ModelHeight * noise[x % GridSize, y % GridSize],
                                                      W = 1.0f
                                                  });
            var normalGrid = heightGrid.CreateNormalGrid();

            var positions = heightGrid.ConvertToTriangleList();
            var normals = normalGrid.ConvertToTriangleList();

            // Pairing by index relies on both grids flattening in the same order.
            return Enumerable
                .Range(0, positions.Length)
                .Select(i => new PNVertex {Position = positions[i], Normal = normals[i]})
                .ToArray();
        }

        public override void Draw(DeviceContext context, EffectPass pass)
        {
            context.InputAssembler.InputLayout = GetInputLayout(pass.Description.Signature);
            context.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
            context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(Buffer, VertexSize, 0));
            context.Draw(VertexCount, 0);
        }
        #endregion
    }
}
