// A stand-in for SlimDX written for this project: the math is real, Direct3D a plain stand-in.
// Objects keep what they were made with; draws, dispatches, clears and pass applies do nothing.
using System;
using System.Collections.Generic;
using System.IO;
using SlimDX.D3DCompiler;
using SlimDX.DXGI;

namespace SlimDX.Direct3D11
{
    public class Device : ComObject
    {
        public Device(Adapter adapter, DeviceCreationFlags flags, params FeatureLevel[] featureLevels)
        {
            CreationFlags = flags;
            // Takes the first level asked for without checking it and ignores the adapter.
            // Direct3D 11 tries the listed levels in order, uses the first one supported, and
            // fails when none is.
            FeatureLevel = featureLevels.Length > 0 ? featureLevels[0] : GetSupportedFeatureLevel(adapter);
        }

        public DeviceCreationFlags CreationFlags { get; }
        public FeatureLevel FeatureLevel { get; }
        public DeviceContext ImmediateContext { get; } = new DeviceContext();

        /// <summary>
        /// Level_11_0, unless the environment variable SLIMDX_STANDIN_FEATURE_LEVEL names another
        /// level (e.g. Level_10_0).
        /// </summary>
        public static FeatureLevel GetSupportedFeatureLevel()
        {
            var name = Environment.GetEnvironmentVariable("SLIMDX_STANDIN_FEATURE_LEVEL");
            return Enum.TryParse(name, out FeatureLevel level) && Enum.IsDefined(typeof(FeatureLevel), level) ? level : FeatureLevel.Level_11_0;
        }

        /// <summary>
        /// The adapter is ignored.
        /// </summary>
        public static FeatureLevel GetSupportedFeatureLevel(Adapter adapter) => GetSupportedFeatureLevel();

        /// <summary>
        /// As one Direct3D 11 adapter answers: one quality level for 1, 2, 4 and 8 samples, none
        /// for any other count.
        /// </summary>
        public int CheckMultisampleQualityLevels(Format format, int sampleCount) => Array.IndexOf(new[] { 1, 2, 4, 8 }, sampleCount) >= 0 ? 1 : 0;
    }

    public class DeviceContext : ComObject
    {
        internal DeviceContext()
        {
        }

        public InputAssemblerWrapper InputAssembler { get; } = new InputAssemblerWrapper();
        public OutputMergerWrapper OutputMerger { get; } = new OutputMergerWrapper();
        public RasterizerWrapper Rasterizer { get; } = new RasterizerWrapper();
        public ComputeShaderWrapper ComputeShader { get; } = new ComputeShaderWrapper();

        public void Draw(int vertexCount, int startVertexLocation)
        {
        }

        public void DrawInstanced(int vertexCountPerInstance, int instanceCount, int startVertexLocation, int startInstanceLocation)
        {
        }

        public void Dispatch(int threadGroupCountX, int threadGroupCountY, int threadGroupCountZ)
        {
        }

        public void ClearDepthStencilView(DepthStencilView view, DepthStencilClearFlags flags, float depth, byte stencil)
        {
        }

        public void ClearRenderTargetView(RenderTargetView view, Color4 color)
        {
        }
    }

    public class InputAssemblerWrapper : ComObject
    {
        internal InputAssemblerWrapper()
        {
        }

        public InputLayout InputLayout { get; set; }
        public PrimitiveTopology PrimitiveTopology { get; set; }

        /// <summary>
        /// Drops the binding, where the device would keep it for later draws. Unlike InputLayout
        /// and PrimitiveTopology, nothing of it can be read back.
        /// </summary>
        public void SetVertexBuffers(int slot, VertexBufferBinding vertexBufferBinding)
        {
        }
    }

    public class OutputMergerWrapper : ComObject
    {
        internal OutputMergerWrapper()
        {
        }

        public DepthStencilState DepthStencilState { get; set; }

        /// <summary>
        /// Both overloads drop the targets, where SlimDX binds them to the device.
        /// </summary>
        public void SetTargets(DepthStencilView depthStencilView, RenderTargetView renderTargetView)
        {
        }

        public void SetTargets(RenderTargetView renderTargetView)
        {
        }
    }

    public class RasterizerWrapper : ComObject
    {
        internal RasterizerWrapper()
        {
        }

        public RasterizerState State { get; set; }

        /// <summary>
        /// Viewports are dropped, where SlimDX sets them on the rasterizer.
        /// </summary>
        public void SetViewports(params Viewport[] viewports)
        {
        }
    }

    public class ComputeShaderWrapper : ComObject
    {
        internal ComputeShaderWrapper()
        {
        }

        public void SetUnorderedAccessView(UnorderedAccessView unorderedAccessView, int slot)
        {
        }
    }

    /// <summary>
    /// No HLSL is read, so an effect has every technique, pass and variable asked for. The same
    /// technique index gives back the same technique.
    /// </summary>
    public class Effect : ComObject
    {
        private readonly Dictionary<int, EffectTechnique> _techniques = new Dictionary<int, EffectTechnique>();

        /// <summary>
        /// Device and bytecode are ignored; nothing in the compiled effect is read.
        /// </summary>
        public Effect(Device device, ShaderBytecode data)
        {
        }

        public EffectTechnique GetTechniqueByIndex(int index) => Cache.Get(_techniques, index, () => new EffectTechnique());

        /// <summary>
        /// Every name gives a new variable, even one the effect does not declare, where SlimDX
        /// gives a variable whose IsValid is false.
        /// </summary>
        public EffectVariable GetVariableByName(string name) => new EffectVariable();
    }

    /// <summary>
    /// The same pass index or name gives back the same pass.
    /// </summary>
    public class EffectTechnique : ComObject
    {
        private readonly Dictionary<int, EffectPass> _passesByIndex = new Dictionary<int, EffectPass>();
        private readonly Dictionary<string, EffectPass> _passesByName = new Dictionary<string, EffectPass>();

        internal EffectTechnique()
        {
        }

        public EffectPass GetPassByIndex(int index) => Cache.Get(_passesByIndex, index, () => new EffectPass());

        public EffectPass GetPassByName(string name) => Cache.Get(_passesByName, name, () => new EffectPass());
    }

    /// <summary>
    /// Each pass has one signature for its whole life.
    /// </summary>
    public class EffectPass : ComObject
    {
        internal EffectPass()
        {
            Description = new EffectPassDescription(new ShaderSignature());
        }

        public EffectPassDescription Description { get; }

        public void Apply(DeviceContext context)
        {
        }
    }

    public struct EffectPassDescription
    {
        internal EffectPassDescription(ShaderSignature signature)
        {
            Signature = signature;
        }

        public ShaderSignature Signature { get; }
    }

    public class EffectVariable : ComObject
    {
        internal EffectVariable()
        {
        }

        /// <summary>
        /// Each call makes a new object, and none of them keeps what is set on it.
        /// </summary>
        public EffectMatrixVariable AsMatrix() => new EffectMatrixVariable();

        public EffectVectorVariable AsVector() => new EffectVectorVariable();

        public EffectScalarVariable AsScalar() => new EffectScalarVariable();

        public EffectResourceVariable AsResource() => new EffectResourceVariable();
    }

    public class EffectMatrixVariable : EffectVariable
    {
        internal EffectMatrixVariable()
        {
        }

        /// <summary>
        /// The value is dropped, as with every Set below, where SlimDX writes it into the effect's
        /// variables.
        /// </summary>
        public void SetMatrixTranspose(Matrix matrix)
        {
        }
    }

    public class EffectVectorVariable : EffectVariable
    {
        internal EffectVectorVariable()
        {
        }

        public void Set(Vector2 value)
        {
        }

        public void Set(Vector4[] values)
        {
        }

        public void Set(Color4[] values)
        {
        }
    }

    public class EffectScalarVariable : EffectVariable
    {
        internal EffectScalarVariable()
        {
        }

        public void Set(float value)
        {
        }

        public void Set(uint value)
        {
        }
    }

    public class EffectResourceVariable : EffectVariable
    {
        internal EffectResourceVariable()
        {
        }

        public void SetResource(ShaderResourceView view)
        {
        }
    }

    public abstract class Resource : ComObject
    {
        internal Resource()
        {
        }

        /// <summary>
        /// The back buffer: a texture the size of the swap chain's mode.
        /// </summary>
        public static T FromSwapChain<T>(SwapChain swapChain, int index) where T : Resource
        {
            var description = swapChain.Description;
            // Makes a new texture with no data on each call and ignores index, where SlimDX gives
            // back the swap chain's own buffer.
            return (T)(Resource)new Texture2D(swapChain.Device, new Texture2DDescription
            {
                Width = description.ModeDescription.Width,
                Height = description.ModeDescription.Height,
                MipLevels = 1,
                ArraySize = 1,
                Format = description.ModeDescription.Format,
                SampleDescription = description.SampleDescription,
                Usage = ResourceUsage.Default,
                BindFlags = BindFlags.RenderTarget
            });
        }

        /// <summary>
        /// A resource keeps its own copy of its initial data, readable from the start.
        /// </summary>
        internal static DataStream Copy(DataStream data) => data == null ? null : new DataStream(data.ToArray(), true, false);
    }

    public class Buffer : Resource
    {
        public Buffer(Device device, BufferDescription description)
            : this(device, null, description)
        {
        }

        public Buffer(Device device, DataStream data, BufferDescription description)
        {
            Data = Copy(data);
            Description = description;
        }

        public DataStream Data { get; }
        public BufferDescription Description { get; }
    }

    public struct BufferDescription
    {
        public int SizeInBytes { get; set; }
        public BindFlags BindFlags { get; set; }
        public CpuAccessFlags CpuAccessFlags { get; set; }
        public ResourceOptionFlags OptionFlags { get; set; }
        public int StructureByteStride { get; set; }
        public ResourceUsage Usage { get; set; }
    }

    public class Texture2D : Resource
    {
        public Texture2D(Device device, Texture2DDescription description)
        {
            Description = description;
        }

        public Texture2D(Device device, Texture2DDescription description, DataRectangle data)
            : this(device, description)
        {
            Data = new DataRectangle(data.Pitch, Copy(data.Data));
        }

        public Texture2DDescription Description { get; }
        public DataRectangle Data { get; }

        /// <summary>
        /// Width and Height come from the image; a missing file throws FileNotFoundException.
        /// </summary>
        public static Texture2D FromFile(Device device, string fileName)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException("Texture file not found.", fileName);
            using (var stream = File.OpenRead(fileName))
                return FromImage(device, stream);
        }

        public static Texture2D FromStream(Device device, Stream stream, int sizeInBytes)
        {
            var bytes = new byte[sizeInBytes];
            for (int read = 0, count; read < sizeInBytes; read += count)
                if ((count = stream.Read(bytes, read, sizeInBytes - read)) == 0)
                    throw new EndOfStreamException();
            using (var memory = new MemoryStream(bytes))
                return FromImage(device, memory);
        }

        private static Texture2D FromImage(Device device, Stream stream)
        {
            // Only the size comes from the image. No pixels are kept, and the format, mip count
            // and binding are fixed, where SlimDX loads the pixels.
            using (var image = System.Drawing.Image.FromStream(stream))
            {
                return new Texture2D(device, new Texture2DDescription
                {
                    Width = image.Width,
                    Height = image.Height,
                    MipLevels = 1,
                    ArraySize = 1,
                    Format = Format.R8G8B8A8_UNorm,
                    SampleDescription = new SampleDescription(1, 0),
                    Usage = ResourceUsage.Default,
                    BindFlags = BindFlags.ShaderResource
                });
            }
        }
    }

    public struct Texture2DDescription
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int MipLevels { get; set; }
        public int ArraySize { get; set; }
        public Format Format { get; set; }
        public SampleDescription SampleDescription { get; set; }
        public ResourceUsage Usage { get; set; }
        public BindFlags BindFlags { get; set; }
        public CpuAccessFlags CpuAccessFlags { get; set; }
        public ResourceOptionFlags OptionFlags { get; set; }
    }

    public abstract class ResourceView : ComObject
    {
        internal ResourceView(Resource resource)
        {
            Resource = resource;
        }

        public Resource Resource { get; }
    }

    public class RenderTargetView : ResourceView
    {
        /// <summary>
        /// No view checks its resource's bind flags, where Direct3D 11 refuses a view of a resource
        /// created without the matching flag.
        /// </summary>
        public RenderTargetView(Device device, Resource resource)
            : base(resource)
        {
        }
    }

    public class ShaderResourceView : ResourceView
    {
        public ShaderResourceView(Device device, Resource resource)
            : base(resource)
        {
        }
    }

    public class UnorderedAccessView : ResourceView
    {
        public UnorderedAccessView(Device device, Resource resource)
            : base(resource)
        {
        }
    }

    public class DepthStencilView : ResourceView
    {
        public DepthStencilView(Device device, Resource resource, DepthStencilViewDescription description)
            : base(resource)
        {
            Description = description;
        }

        public DepthStencilViewDescription Description { get; }
    }

    public struct DepthStencilViewDescription
    {
        public DepthStencilViewDimension Dimension { get; set; }
        public int FirstArraySlice { get; set; }
        public DepthStencilViewFlags Flags { get; set; }
        public Format Format { get; set; }
        public int MipSlice { get; set; }
    }

    public class RasterizerState : ComObject
    {
        private RasterizerState(RasterizerStateDescription description)
        {
            Description = description;
        }

        public RasterizerStateDescription Description { get; }

        /// <summary>
        /// A new object each call, where Direct3D 11 returns the existing state object for an
        /// identical description; the same goes for DepthStencilState.
        /// </summary>
        public static RasterizerState FromDescription(Device device, RasterizerStateDescription description) => new RasterizerState(description);
    }

    public struct RasterizerStateDescription
    {
        public bool IsAntialiasedLineEnabled { get; set; }
        public CullMode CullMode { get; set; }
        public FillMode FillMode { get; set; }
        public bool IsFrontCounterclockwise { get; set; }
        public bool IsMultisampleEnabled { get; set; }
    }

    public class DepthStencilState : ComObject
    {
        private DepthStencilState(DepthStencilStateDescription description)
        {
            Description = description;
        }

        public DepthStencilStateDescription Description { get; }

        public static DepthStencilState FromDescription(Device device, DepthStencilStateDescription description) => new DepthStencilState(description);
    }

    public struct DepthStencilStateDescription
    {
        public bool IsDepthEnabled { get; set; }
        public bool IsStencilEnabled { get; set; }
        public DepthWriteMask DepthWriteMask { get; set; }
        public Comparison DepthComparison { get; set; }
    }

    public class InputLayout : ComObject
    {
        /// <summary>
        /// Nothing is checked, where Direct3D 11 fails when a shader input in the signature has no
        /// matching element of a compatible format.
        /// </summary>
        public InputLayout(Device device, ShaderSignature signature, InputElement[] elements)
        {
            Signature = signature;
            Elements = elements;
        }

        public ShaderSignature Signature { get; }
        public InputElement[] Elements { get; }
    }

    public struct InputElement
    {
        public InputElement(string name, int index, Format format, int offset, int slot)
        {
            SemanticName = name;
            SemanticIndex = index;
            Format = format;
            AlignedByteOffset = offset;
            Slot = slot;
        }

        public string SemanticName { get; }
        public int SemanticIndex { get; }
        public Format Format { get; }
        public int AlignedByteOffset { get; }
        public int Slot { get; }
    }

    public struct VertexBufferBinding
    {
        public VertexBufferBinding(Buffer buffer, int stride, int offset)
        {
            Buffer = buffer;
            Stride = stride;
            Offset = offset;
        }

        public Buffer Buffer { get; }
        public int Stride { get; }
        public int Offset { get; }
    }

    public struct Viewport
    {
        public Viewport(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public float X { get; }
        public float Y { get; }
        public float Width { get; }
        public float Height { get; }
    }

    internal static class Cache
    {
        public static TValue Get<TKey, TValue>(Dictionary<TKey, TValue> cache, TKey key, Func<TValue> create)
        {
            if (!cache.TryGetValue(key, out var value))
                cache[key] = value = create();
            return value;
        }
    }

    [Flags]
    public enum BindFlags
    {
        None = 0,
        VertexBuffer = 0x1,
        IndexBuffer = 0x2,
        ConstantBuffer = 0x4,
        ShaderResource = 0x8,
        RenderTarget = 0x20,
        DepthStencil = 0x40,
        UnorderedAccess = 0x80
    }

    [Flags]
    public enum CpuAccessFlags
    {
        None = 0,
        Write = 0x10000,
        Read = 0x20000
    }

    [Flags]
    public enum ResourceOptionFlags
    {
        None = 0,
        StructuredBuffer = 0x40
    }

    public enum ResourceUsage
    {
        Default = 0,
        Immutable = 1,
        Dynamic = 2,
        Staging = 3
    }

    public enum CullMode
    {
        None = 1,
        Front = 2,
        Back = 3
    }

    public enum FillMode
    {
        Wireframe = 2,
        Solid = 3
    }

    public enum Comparison
    {
        Never = 1,
        Less = 2,
        Equal = 3,
        LessEqual = 4,
        Greater = 5,
        NotEqual = 6,
        GreaterEqual = 7,
        Always = 8
    }

    public enum DepthWriteMask
    {
        Zero = 0,
        All = 1
    }

    public enum DepthStencilViewDimension
    {
        Unknown = 0,
        Texture1D = 1,
        Texture1DArray = 2,
        Texture2D = 3,
        Texture2DArray = 4,
        Texture2DMultisampled = 5,
        Texture2DMultisampledArray = 6
    }

    [Flags]
    public enum DepthStencilViewFlags
    {
        None = 0,
        ReadOnlyDepth = 0x1,
        ReadOnlyStencil = 0x2
    }

    [Flags]
    public enum DepthStencilClearFlags
    {
        Depth = 0x1,
        Stencil = 0x2
    }

    [Flags]
    public enum DeviceCreationFlags
    {
        None = 0,
        SingleThreaded = 0x1,
        Debug = 0x2
    }

    public enum FeatureLevel
    {
        Level_9_1 = 0x9100,
        Level_9_2 = 0x9200,
        Level_9_3 = 0x9300,
        Level_10_0 = 0xa000,
        Level_10_1 = 0xa100,
        Level_11_0 = 0xb000
    }

    public enum PrimitiveTopology
    {
        Undefined = 0,
        PointList = 1,
        LineList = 2,
        LineStrip = 3,
        TriangleList = 4,
        TriangleStrip = 5
    }

    [Flags]
    public enum MapFlags
    {
        None = 0,
        DoNotWait = 0x100000
    }

    public enum FilterFlags
    {
        None = 0x1,
        Point = 0x2,
        Linear = 0x3
    }
}
