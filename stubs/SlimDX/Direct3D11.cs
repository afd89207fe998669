// Stand-in for SlimDX.Direct3D11: a renderer that draws nothing; its objects keep what they are handed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using SlimDX.D3DCompiler;
using SlimDX.DXGI;

namespace SlimDX.Direct3D11
{
    public enum FeatureLevel
    {
        Level_10_0,
        Level_10_1,
        Level_11_0
    }

    public enum DriverType
    {
        Hardware
    }

    public enum DeviceCreationFlags
    {
        None
    }

    [Flags]
    public enum BindFlags
    {
        None = 0,
        VertexBuffer = 1,
        IndexBuffer = 2,
        ShaderResource = 8,
        RenderTarget = 32,
        DepthStencil = 64
    }

    public enum CpuAccessFlags
    {
        None
    }

    public enum ResourceUsage
    {
        Default
    }

    public enum ResourceOptionFlags
    {
        None,
        KeyedMutex
    }

    public enum MapFlags
    {
        None
    }

    public enum PrimitiveTopology
    {
        Undefined,
        TriangleList
    }

    public enum DepthStencilViewDimension
    {
        Texture2DMultisampled
    }

    public enum ShaderResourceViewDimension
    {
        Texture2DMultisampled
    }

    public enum DepthWriteMask
    {
        Zero,
        All
    }

    public enum Comparison
    {
        Less,
        Always
    }

    public enum StencilOperation
    {
        Keep,
        Increment,
        Decrement
    }

    public enum CullMode
    {
        None
    }

    public enum FillMode
    {
        Solid
    }

    public enum DepthStencilClearFlags
    {
        Depth
    }

    public struct Texture2DDescription
    {
        public int Width;
        public int Height;
        public int MipLevels;
        public int ArraySize;
        public Format Format;
        public SampleDescription SampleDescription;
        public ResourceUsage Usage;
        public BindFlags BindFlags;
        public CpuAccessFlags CpuAccessFlags;
        public ResourceOptionFlags OptionFlags;
    }

    public struct BufferDescription
    {
        public int SizeInBytes;
        public ResourceUsage Usage;
        public BindFlags BindFlags;
        public CpuAccessFlags CpuAccessFlags;
        public ResourceOptionFlags OptionFlags;
    }

    public struct DepthStencilViewDescription
    {
        public Format Format;
        public DepthStencilViewDimension Dimension;
        public int MipSlice;
    }

    public struct ShaderResourceViewDescription
    {
        public Format Format;
        public ShaderResourceViewDimension Dimension;
        public int MipLevels;
        public int MostDetailedMip;
    }

    public struct DepthStencilOperationDescription
    {
        public StencilOperation FailOperation;
        public StencilOperation DepthFailOperation;
        public StencilOperation PassOperation;
        public Comparison Comparison;
    }

    public struct DepthStencilStateDescription
    {
        public bool IsDepthEnabled;
        public bool IsStencilEnabled;
        public DepthWriteMask DepthWriteMask;
        public Comparison DepthComparison;
        public byte StencilReadMask;
        public byte StencilWriteMask;
        public DepthStencilOperationDescription FrontFace;
        public DepthStencilOperationDescription BackFace;
    }

    public struct RasterizerStateDescription
    {
        public CullMode CullMode;
        public FillMode FillMode;
        public bool IsAntialiasedLineEnabled;
    }

    public struct Viewport
    {
        public float X;
        public float Y;
        public float Width;
        public float Height;
        public float MinZ;
        public float MaxZ;

        public Viewport(float x, float y, float width, float height, float minZ, float maxZ)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            MinZ = minZ;
            MaxZ = maxZ;
        }
    }

    public struct InputElement
    {
        public string SemanticName;
        public int SemanticIndex;
        public Format Format;
        public int AlignedByteOffset;
        public int Slot;

        public InputElement(string name, int index, Format format, int offset, int slot)
        {
            SemanticName = name;
            SemanticIndex = index;
            Format = format;
            AlignedByteOffset = offset;
            Slot = slot;
        }
    }

    public struct VertexBufferBinding
    {
        public Buffer Buffer;
        public int Stride;
        public int Offset;

        public VertexBufferBinding(Buffer buffer, int stride, int offset)
        {
            Buffer = buffer;
            Stride = stride;
            Offset = offset;
        }
    }

    public class Device : ComObject
    {
        public DeviceContext ImmediateContext = new DeviceContext();

        /// <summary>
        /// Ignores the driver type, flags and feature levels and cannot fail, unlike SlimDX, which
        /// creates a real Direct3D 11 device and swap chain.
        /// </summary>
        public static void CreateWithSwapChain(DriverType driverType, DeviceCreationFlags flags, FeatureLevel[] featureLevels,
            SwapChainDescription description, out Device device, out SwapChain swapChain)
        {
            device = new Device();
            swapChain = new SwapChain(description);
        }
    }

    public class DeviceContext
    {
        public InputAssemblerWrapper InputAssembler = new InputAssemblerWrapper();
        public OutputMergerWrapper OutputMerger = new OutputMergerWrapper();
        public RasterizerWrapper Rasterizer = new RasterizerWrapper();
        public int IndexCount;
        public int VertexCount;
        // The effect variable values that the last pass applied, as the draws that follow see them.
        public Dictionary<string, object> Applied;

        /// <summary>
        /// Does nothing, and so does ClearRenderTargetView; SlimDX clears the view.
        /// </summary>
        public void ClearDepthStencilView(DepthStencilView view, DepthStencilClearFlags flags, float depth, byte stencil)
        {
        }

        public void ClearRenderTargetView(RenderTargetView view, Color4 color)
        {
        }

        /// <summary>
        /// Only records the index count and ignores startIndex and baseVertex, where SlimDX issues
        /// a draw call; Draw likewise records only its vertex count.
        /// </summary>
        public void DrawIndexed(int indexCount, int startIndex, int baseVertex)
        {
            IndexCount = indexCount;
        }

        public void Draw(int vertexCount, int startVertex)
        {
            VertexCount = vertexCount;
        }
    }

    public class InputAssemblerWrapper
    {
        public InputLayout InputLayout;
        public PrimitiveTopology PrimitiveTopology;
        public VertexBufferBinding VertexBuffer;
        public Buffer IndexBuffer;

        /// <summary>
        /// Keeps one binding and ignores slot; SlimDX binds the buffer to the given input slot.
        /// </summary>
        public void SetVertexBuffers(int slot, VertexBufferBinding binding)
        {
            VertexBuffer = binding;
        }

        public void SetIndexBuffer(Buffer buffer, Format format, int offset)
        {
            IndexBuffer = buffer;
        }
    }

    public class OutputMergerWrapper
    {
        public DepthStencilState DepthStencilState;
        public DepthStencilView DepthStencilView;
        public RenderTargetView RenderTargetView;

        public void SetTargets(DepthStencilView depthStencilView, RenderTargetView renderTargetView)
        {
            DepthStencilView = depthStencilView;
            RenderTargetView = renderTargetView;
        }
    }

    public class RasterizerWrapper
    {
        public RasterizerState State;
        public Viewport[] Viewports;

        public void SetViewports(params Viewport[] viewports)
        {
            Viewports = viewports;
        }
    }

    public class Resource : ComObject
    {
        /// <summary>
        /// Returns a fresh empty resource and ignores index, where SlimDX returns the swap chain's
        /// buffer.
        /// </summary>
        public static T FromSwapChain<T>(SwapChain swapChain, int index) where T : Resource, new()
        {
            return new T();
        }
    }

    public class Texture2D : Resource
    {
        public Texture2DDescription Description;
        public byte[] Data;

        public Texture2D()
        {
        }

        /// <summary>
        /// Only stores the description and creates no texture, unlike SlimDX, which creates the
        /// texture and can fail on a bad description.
        /// </summary>
        public Texture2D(Device device, Texture2DDescription description)
        {
            Description = description;
        }

        // Opens its file: a missing one fails.
        public static Texture2D FromFile(Device device, string fileName)
        {
            // Keeps the file's bytes undecoded and leaves Description at its default; SlimDX
            // decodes the image, and the texture's description reflects it.
            return new Texture2D { Data = File.ReadAllBytes(fileName) };
        }
    }

    public class Buffer : Resource
    {
        public BufferDescription Description;
        public byte[] Data;

        public Buffer(Device device, DataStream data, BufferDescription description)
        {
            Description = description;
            Data = data.ToArray();
        }
    }

    public class RenderTargetView : ComObject
    {
        public Resource Resource;

        public RenderTargetView(Device device, Resource resource)
        {
            Resource = resource;
        }
    }

    public class DepthStencilView : ComObject
    {
        public Resource Resource;
        public DepthStencilViewDescription Description;

        public DepthStencilView(Device device, Resource resource, DepthStencilViewDescription description)
        {
            Resource = resource;
            Description = description;
        }
    }

    public class ShaderResourceView : ComObject
    {
        public Resource Resource;
        public ShaderResourceViewDescription Description;

        public ShaderResourceView(Device device, Resource resource)
        {
            Resource = resource;
        }

        public ShaderResourceView(Device device, Resource resource, ShaderResourceViewDescription description)
        {
            Resource = resource;
            Description = description;
        }
    }

    public class DepthStencilState : ComObject
    {
        public DepthStencilStateDescription Description;

        public static DepthStencilState FromDescription(Device device, DepthStencilStateDescription description)
        {
            return new DepthStencilState { Description = description };
        }
    }

    public class RasterizerState : ComObject
    {
        public RasterizerStateDescription Description;

        public static RasterizerState FromDescription(Device device, RasterizerStateDescription description)
        {
            return new RasterizerState { Description = description };
        }
    }

    public class InputLayout : ComObject
    {
        public InputElement[] Elements;

        /// <summary>
        /// Takes the elements without checking them against the signature; SlimDX fails when they
        /// do not match the shader's input.
        /// </summary>
        public InputLayout(Device device, ShaderSignature signature, InputElement[] elements)
        {
            Elements = elements;
        }
    }

    // Keeps the effect's source text; a technique, pass or variable that the text does not hold fails.
    public class Effect : ComObject
    {
        public string Source;
        private Dictionary<string, EffectVariable> variables = new Dictionary<string, EffectVariable>();

        public Effect(Device device, ShaderBytecode bytecode)
        {
            Source = bytecode.Source;
        }

        internal void Find(string pattern, string name)
        {
            // Searches the source text with a regular expression, so a name written anywhere as a
            // whole word, even in a comment, is found; SlimDX looks names up in the compiled
            // effect.
            if (!Regex.IsMatch(Source, pattern + Regex.Escape(name) + @"\b"))
            {
                throw new ArgumentException("The effect holds no " + name + ".");
            }
        }

        public EffectTechnique GetTechniqueByName(string name)
        {
            Find(@"\btechnique11\s+", name);
            return new EffectTechnique { Effect = this };
        }

        public EffectVariable GetVariableByName(string name)
        {
            Find(@"\b", name);
            if (!variables.ContainsKey(name))
            {
                variables[name] = new EffectVariable();
            }
            return variables[name];
        }

        internal Dictionary<string, object> Values()
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (KeyValuePair<string, EffectVariable> variable in variables)
            {
                values[variable.Key] = variable.Value.Value;
            }
            return values;
        }
    }

    public class EffectTechnique
    {
        public Effect Effect;

        public EffectPass GetPassByName(string name)
        {
            Effect.Find(@"\bpass\s+", name);
            return new EffectPass { Name = name, Effect = Effect };
        }
    }

    public class EffectPassDescription
    {
        public ShaderSignature Signature = new ShaderSignature();
    }

    public class EffectPass
    {
        public string Name;
        public Effect Effect;
        public EffectPassDescription Description = new EffectPassDescription();

        /// <summary>
        /// Only copies the current variable values into context.Applied; SlimDX's Apply binds the
        /// pass's shaders, states and constant buffers.
        /// </summary>
        public void Apply(DeviceContext context)
        {
            context.Applied = Effect.Values();
        }
    }

    // Keeps the last value set on it.
    public class EffectVariable
    {
        public object Value;

        public EffectResourceVariable AsResource()
        {
            return new EffectResourceVariable { Variable = this };
        }

        public EffectVectorVariable AsVector()
        {
            return new EffectVectorVariable { Variable = this };
        }

        public EffectScalarVariable AsScalar()
        {
            return new EffectScalarVariable { Variable = this };
        }

        public EffectMatrixVariable AsMatrix()
        {
            return new EffectMatrixVariable { Variable = this };
        }
    }

    public class EffectResourceVariable
    {
        public EffectVariable Variable;

        public void SetResource(ShaderResourceView view)
        {
            Variable.Value = view;
        }
    }

    public class EffectVectorVariable
    {
        public EffectVariable Variable;

        public void Set(Vector2 value)
        {
            Variable.Value = value;
        }

        public void Set(Vector3 value)
        {
            Variable.Value = value;
        }

        public void Set(Vector4 value)
        {
            Variable.Value = value;
        }
    }

    public class EffectScalarVariable
    {
        public EffectVariable Variable;

        public void Set(float value)
        {
            Variable.Value = value;
        }
    }

    public class EffectMatrixVariable
    {
        public EffectVariable Variable;

        public void SetMatrix(Matrix value)
        {
            Variable.Value = value;
        }
    }
}
