// Stand-in for SlimDX.D3DCompiler: no compiler here, so the bytecode keeps the effect's source text.
using System.IO;

namespace SlimDX.D3DCompiler
{
    public enum ShaderFlags
    {
        None,
        OptimizationLevel3
    }

    public enum EffectFlags
    {
        None
    }

    public class ShaderSignature
    {
    }

    public class ShaderBytecode : ComObject
    {
        public string Source;

        // A missing file fails as the real compiler does.
        public static ShaderBytecode CompileFromFile(string fileName, string profile, ShaderFlags shaderFlags, EffectFlags effectFlags)
        {
            return new ShaderBytecode { Source = File.ReadAllText(fileName) };
        }
    }
}
