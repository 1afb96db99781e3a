using System;
using System.IO;
using SlimDX.D3DCompiler;
using SlimDX.Direct3D11;

namespace Jolt
{
    /// <summary>
    /// The demo's files, found under Resources in the program's folder.
    /// </summary>
    public static class Resources
    {
        private static string GetPath(string path)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
        }

        private static string GetShaderPath(string name)
        {
            return GetPath(Path.Combine("Resources", "Shaders", name));
        }

        public static ShaderBytecode CompileShader(string name)
        {
            return ShaderBytecode.CompileFromFile(GetShaderPath(name), "fx_5_0", ShaderFlags.None, EffectFlags.None);
        }

        public static ShaderBytecode CompileShader(string name, string entryPoint, string profile, ShaderFlags shaderFlags,
            EffectFlags effectFlags = EffectFlags.None, ShaderMacro[] defines = null)
        {
            return ShaderBytecode.CompileFromFile(GetShaderPath(name), entryPoint, profile, shaderFlags, effectFlags, defines, null);
        }

        public static Texture2D OpenTexture(string name)
        {
            return Texture2D.FromFile(Engine.Instance.Device, GetPath(Path.Combine("Resources", "Images", name)));
        }

        public static Stream OpenStream(string path)
        {
            return File.OpenRead(GetPath(path));
        }

        public static Stream OpenAudioStream(string name)
        {
            return OpenStream(Path.Combine("Resources", "Music", name));
        }
    }
}
