using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SlimDX;
using SlimDX.D3DCompiler;
using SlimDX.Direct3D11;
using Buffer = SlimDX.Direct3D11.Buffer;

namespace Jolt
{
    /// <summary>
    /// A vertex struct that a model's buffer holds.
    /// </summary>
    public interface IVertex
    {
    }

    /// <summary>
    /// What a scene needs to draw a model of any vertex type.
    /// </summary>
    public interface IModel : IDisposable
    {
        Buffer Buffer { get; }
        int VertexSize { get; }
        int VertexCount { get; }
        InputLayout GetInputLayout(ShaderSignature signature);
    }

    /// <summary>
    /// A model's vertices in one vertex buffer, with one input layout per shader signature.
    /// </summary>
    public abstract class ModelBase<TVertex> : IModel where TVertex : struct, IVertex
    {
        private readonly Dictionary<ShaderSignature, InputLayout> _inputLayouts = new Dictionary<ShaderSignature, InputLayout>();

        public Buffer Buffer { get; private set; }

        public int VertexSize
        {
            get { return Marshal.SizeOf(typeof(TVertex)); }
        }

        public int VertexCount { get; private set; }

        /// <summary>
        /// Makes the vertex buffer; a model without vertices gets none.
        /// </summary>
        public virtual ModelBase<TVertex> Init()
        {
            var vertices = CreateVertices();
            VertexCount = vertices.Length;
            if (VertexCount > 0)
            {
                using (var data = new DataStream(vertices, true, false))
                {
                    Buffer = new Buffer(Engine.Instance.Device, data, new BufferDescription
                    {
                        SizeInBytes = VertexSize * VertexCount,
                        BindFlags = BindFlags.VertexBuffer,
                        CpuAccessFlags = CpuAccessFlags.None,
                        OptionFlags = ResourceOptionFlags.None,
                        Usage = ResourceUsage.Default
                    });
                }
            }

            return this;
        }

        public abstract TVertex[] CreateVertices();

        protected abstract InputLayout CreateInputLayout(ShaderSignature signature);

        public InputLayout GetInputLayout(ShaderSignature signature)
        {
            InputLayout layout;
            if (!_inputLayouts.TryGetValue(signature, out layout))
            {
                layout = CreateInputLayout(signature);
                _inputLayouts.Add(signature, layout);
            }

            return layout;
        }

        public virtual Matrix CreateWorldMatrix(double time)
        {
            return Matrix.Identity;
        }

        public virtual void Draw(DeviceContext context, EffectPass pass)
        {
            context.InputAssembler.InputLayout = GetInputLayout(pass.Description.Signature);
            context.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
            context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(Buffer, VertexSize, 0));
            context.Draw(VertexCount, 0);
        }

        public virtual void Dispose()
        {
            foreach (var layout in _inputLayouts.Values)
            {
                layout.Dispose();
            }

            _inputLayouts.Clear();
            Buffer?.Dispose();
            Buffer = null;
        }
    }
}
