/*
 * Defines vertex structs for the Direct3D 11 input assembler. Each struct is a run of four-float
 * vectors with no padding, so every field takes 16 bytes and the fields sit at byte offsets 0, 16
 * and 32 in declaration order. PNVertex and PNTVertex each build their own input layout on the
 * engine's device from a shader signature. Each layout names the fields by semantic at those same
 * offsets.
 */
using System.Runtime.InteropServices;
using SlimDX.D3DCompiler;
using SlimDX.Direct3D11;
using SlimDX.DXGI;
using Vector4 = SlimDX.Vector4;

namespace Jolt
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PVertex : IVertex
    {
        public Vector4 Position;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PNVertex : IVertex
    {
        public Vector4 Position;
        public Vector4 Normal;

        public static InputLayout CreateInputLayout(ShaderSignature signature)
        {
            // The offsets must follow the field order of the struct: swapping Position and Normal
            // without swapping 0 and 16 would feed normals in as positions.
            return new InputLayout(Engine.Instance.Device, signature, new[]
            {
                new InputElement("POSITION", 0, Format.R32G32B32A32_Float, 0, 0),
                new InputElement("NORMAL", 0, Format.R32G32B32A32_Float, 16, 0),
            });
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PNTVertex : IVertex
    {
        public Vector4 Position;
        public Vector4 Normal;
        public Vector4 TexCoord;

        public static InputLayout CreateInputLayout(ShaderSignature signature)
        {
            return new InputLayout(Engine.Instance.Device, signature, new[]
            {
                new InputElement("POSITION", 0, Format.R32G32B32A32_Float, 0, 0),
                new InputElement("NORMAL", 0, Format.R32G32B32A32_Float, 16, 0),
                new InputElement("TEXCOORD", 0, Format.R32G32B32A32_Float, 32, 0),
            });
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PTVertex : IVertex
    {
        public Vector4 Position;
        public Vector4 TexCoord;
    }
}
