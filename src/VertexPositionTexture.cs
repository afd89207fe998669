/*
 * Defines a vertex with a four-float position and a two-float texture coordinate, together with
 * the matching Direct3D 11 input layout and its byte size.
 */
using System.Runtime.InteropServices;
using SlimDX;
using SlimDX.D3DCompiler;
using SlimDX.Direct3D10;
using SlimDX.DXGI;
using SlimDX.Direct2D;

using SlimDX.Direct3D11;

using SlimDX.DirectWrite;
using WindowsFormsApplication1;
using Device = SlimDX.Direct3D11.Device;
using MapFlags = SlimDX.Direct3D11.MapFlags;
using Resource = SlimDX.DXGI.Resource;
using Texture2D = SlimDX.Direct3D11.Texture2D;
namespace LittleBigTable
{
    /// <summary>
    /// Sequential layout keeps Position at byte 0 and TexCoord at byte 16, matching the offsets in
    /// inputElements; SizeInBytes comes to 24.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct VertexPositionTexture
    {
        //頂点のレイアウト(テクスチャ座標を含む)

        public VertexPositionTexture(Vector4 position, Vector2 texCoord)
        {
            Position = position;
            TexCoord = texCoord;
        }
        public VertexPositionTexture(Vector3 position, Vector2 texCoord)
        {
            // A 3D position is widened with w = 1.
            Position = new Vector4(position, 1.0f);
            TexCoord = texCoord;
        }


        public Vector4 Position;
        public Vector2 TexCoord;

        /// <summary>
        /// Both elements read from vertex buffer slot 0.
        /// </summary>
        public static readonly SlimDX.Direct3D11.InputElement[] inputElements = new[]
        {
            new SlimDX.Direct3D11.InputElement("POSITION", 0, Format.R32G32B32A32_Float, 0, 0),
            new SlimDX.Direct3D11.InputElement("TEXCOORD", 0, Format.R32G32_Float, 16, 0)
        };
        public static readonly int SizeInBytes = Marshal.SizeOf(typeof(VertexPositionTexture));
    }
}
