// A stand-in for SlimDX written for this project: the math is real, Direct3D a plain stand-in.
// Nothing is compiled: the shader file is only read, so a missing one still fails as it would.
using System;
using System.IO;

namespace SlimDX.D3DCompiler
{
    public class ShaderBytecode : ComObject
    {
        private ShaderBytecode()
        {
        }

        public static ShaderBytecode CompileFromFile(string fileName, string profile, ShaderFlags shaderFlags, EffectFlags effectFlags) =>
            CompileFromFile(fileName, null, profile, shaderFlags, effectFlags, null, null);

        public static ShaderBytecode CompileFromFile(string fileName, string entryPoint, string profile, ShaderFlags shaderFlags,
            EffectFlags effectFlags, ShaderMacro[] defines, Include include)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException("Shader file not found.", fileName);
            File.ReadAllBytes(fileName);
            return new ShaderBytecode();
        }
    }

    public class ShaderSignature : ComObject
    {
        internal ShaderSignature()
        {
        }
    }

    public struct ShaderMacro
    {
        public ShaderMacro(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; }
    }

    public interface Include
    {
    }

    [Flags]
    public enum ShaderFlags
    {
        None = 0,
        Debug = 0x1,
        SkipOptimization = 0x4,
        PackMatrixRowMajor = 0x8,
        EnableStrictness = 0x800,
        OptimizationLevel3 = 0x8000
    }

    [Flags]
    public enum EffectFlags
    {
        None = 0,
        ChildEffect = 0x1,
        AllowSlowOperations = 0x2
    }
}
