/*
 * Draws 2D text as an overlay on a Direct3D 11 scene. The constructor creates a camera-sized BGRA
 * texture on the D3D11 device, opens it through its shared handle on a Direct3D 10.1 device, and
 * wraps that view in a Direct2D render target, with a keyed mutex on each side. AddTexts
 * initializes each Text against that render target and the DirectWrite factory. Each drawTexts
 * call renders every Text with Direct2D under the 10.1 mutex. It then takes the 11 mutex and
 * samples the texture in the effect's Text technique on a quad that InitializeGeometry rebuilds.
 */
using System;
using System.Windows.Forms;
using SlimDX;
using System.Collections.Generic;
using SlimDX.Direct3D10;
using SlimDX.Direct3D10_1;
using SlimDX.DXGI;
using SlimDX.Direct2D;
using SlimDX.Direct3D11;
using SlimDX.DirectWrite;
using Device = SlimDX.Direct3D11.Device;
using Resource = SlimDX.DXGI.Resource;
using Texture2D = SlimDX.Direct3D11.Texture2D;
using Device1 = SlimDX.Direct3D10_1.Device1;

namespace LittleBigTable
{
    //文字类，包含3D11和3D10的texture和对其操作的text数组
    public class TextSets
    {
        /// <summary>
        /// Texture shared by both devices: Direct2D writes the text into it and the D3D11 effect
        /// reads it as g_textOverlay. Its size is the camera's width and height until ResizeTexture
        /// replaces it.
        /// </summary>
        protected Texture2D TextureD3D11;
        /// <summary>
        /// Keyed mutexes on the same texture, one per device. drawTexts acquires and releases key 0
        /// on the 10 side before the 11 side, so the D3D11 read follows the Direct2D write.
        /// </summary>
        KeyedMutex MutexD3D10;
        KeyedMutex MutexD3D11;
        /// <summary>
        /// Direct2D target on the 10.1 view of the shared texture; every Text is initialized
        /// against it in AddTexts and draws into it.
        /// </summary>
        protected RenderTarget dwRenderTarget;
        private List<Text> Texts;
        Device1 device10_1;
        SlimDX.Direct2D.Factory d2Factory;
        /// <summary>
        /// Counts calls to AddTexts; nothing here uses it to index Texts.
        /// </summary>
        int TextCount = 0;
        private  SlimDX.DirectWrite.Factory dwFactory;
        /// <summary>
        /// Quad buffers that InitializeGeometry creates in each drawTexts call and that are
        /// disposed at its end.
        /// </summary>
        SlimDX.Direct3D11.Buffer vBuffer;
        SlimDX.Direct3D11.Buffer iBuffer;
        /// <summary>
        /// 根据编号初始化位置
        /// </summary>
        /// <param name="position"></param>
        /// <param name="index"></param>
        public void SetPositionByIndex(Vector3 position, int index)
        {

            // index is a position in Texts, so it shifts down after DeleteText removes an earlier
            // entry; an index outside 0..Count-1 throws from the List indexer.
            Texts[index].worldPosition = position;
        }

        public TextSets(Device device11, Adapter1 adapter1, SlimDX.Direct3D11.Effect effect, Camera camera)
        {
            Texts = new List<Text>();
            //Set up DirectWrite Factory
            dwFactory = new SlimDX.DirectWrite.Factory(SlimDX.DirectWrite.FactoryType.Isolated);
            //Set up Direect3D 10.1 device & use it to open a shared handle to DIrect3D 11 object (our texture)
            device10_1 = new Device1(adapter1, SlimDX.Direct3D10.DriverType.Hardware, SlimDX.Direct3D10.DeviceCreationFlags.BgraSupport, SlimDX.Direct3D10_1.FeatureLevel.Level_10_0);
            // The texture can be both a render target and a shader resource. The KeyedMutex option
            // makes it shareable and gives it the mutex that MutexD3D10 and MutexD3D11 wrap.
            TextureD3D11 = new Texture2D(device11, new SlimDX.Direct3D11.Texture2DDescription
            {
                Width = camera.GetWidth(),
                Height = camera.GetHeight(), //窗口高度
                MipLevels = 1,
                ArraySize = 1,
                Format = Format.B8G8R8A8_UNorm,
                SampleDescription = new SampleDescription(1, 0),
                Usage = SlimDX.Direct3D11.ResourceUsage.Default,
                BindFlags = SlimDX.Direct3D11.BindFlags.ShaderResource | SlimDX.Direct3D11.BindFlags.RenderTarget,
                CpuAccessFlags = SlimDX.Direct3D11.CpuAccessFlags.None,
                OptionFlags = SlimDX.Direct3D11.ResourceOptionFlags.KeyedMutex
            });
            Resource SharedResource = new Resource(TextureD3D11);
            // Opens the same memory on the 10.1 device through the DXGI shared handle, because the
            // Direct2D render target is built on a 10.1 DXGI surface.
            SlimDX.Direct3D10.Texture2D TextureD3D10 = device10_1.OpenSharedResource<SlimDX.Direct3D10.Texture2D>(SharedResource.SharedHandle);
            MutexD3D10 = new KeyedMutex(TextureD3D10);
            MutexD3D11 = new KeyedMutex(TextureD3D11);

            
            //Now use our 3D10 texture to finally make a 2D Render Target
            d2Factory = new SlimDX.Direct2D.Factory(SlimDX.Direct2D.FactoryType.SingleThreaded, DebugLevel.Information);
            var surface = TextureD3D10.AsSurface();
            // Unknown format with premultiplied alpha takes the pixel format from the surface, and
            // DPI 0 selects Direct2D's default DPI.
            RenderTargetProperties renderTargetProperties = new RenderTargetProperties
            {
                MinimumFeatureLevel = SlimDX.Direct2D.FeatureLevel.Level_10,
                Type = RenderTargetType.Hardware,
                Usage = RenderTargetUsage.None,
                PixelFormat = new PixelFormat(Format.Unknown, SlimDX.Direct2D.AlphaMode.Premultiplied),
                DpiX = 0,
                DpiY = 0
            };
            dwRenderTarget = RenderTarget.FromDXGI(d2Factory, surface, renderTargetProperties);
            // Once the render target and mutexes exist, the temporary surface, 10.1 texture and
            // resource wrappers are released; nothing below uses them.
            surface.Dispose();
            TextureD3D10.Dispose();
            SharedResource.Dispose();

        }

        /// <summary>
        /// Rebuilds the shared texture chain at the new size in the constructor's order, reusing
        /// device10_1 and d2Factory. The old render target, texture and mutexes are disposed first,
        /// so none of them may be used until this returns.
        /// </summary>
        public  void ResizeTexture(int width, int height, Device device11, Adapter1 adapter1)
        {
            dwRenderTarget.Dispose();
            TextureD3D11.Dispose();
            MutexD3D10.Dispose();
            MutexD3D11.Dispose();
            TextureD3D11 = new Texture2D(device11, new SlimDX.Direct3D11.Texture2DDescription
            {
                Width = width,
                Height = height, //窗口高度
                MipLevels = 1,
                ArraySize = 1,
                Format = Format.B8G8R8A8_UNorm,
                SampleDescription = new SampleDescription(1, 0),
                Usage = SlimDX.Direct3D11.ResourceUsage.Default,
                BindFlags = SlimDX.Direct3D11.BindFlags.ShaderResource | SlimDX.Direct3D11.BindFlags.RenderTarget,
                CpuAccessFlags = SlimDX.Direct3D11.CpuAccessFlags.None,
                OptionFlags = SlimDX.Direct3D11.ResourceOptionFlags.KeyedMutex
            });
            Resource SharedResource = new Resource(TextureD3D11);
            SlimDX.Direct3D10.Texture2D TextureD3D10 = device10_1.OpenSharedResource<SlimDX.Direct3D10.Texture2D>(SharedResource.SharedHandle);
            MutexD3D10 = new KeyedMutex(TextureD3D10);
            MutexD3D11 = new KeyedMutex(TextureD3D11);


            //Now use our 3D10 texture to finally make a 2D Render Target
            var surface = TextureD3D10.AsSurface();
            RenderTargetProperties renderTargetProperties = new RenderTargetProperties
            {
                MinimumFeatureLevel = SlimDX.Direct2D.FeatureLevel.Level_10,
                Type = RenderTargetType.Hardware,
                Usage = RenderTargetUsage.None,
                PixelFormat = new PixelFormat(Format.Unknown, SlimDX.Direct2D.AlphaMode.Premultiplied),
                DpiX = 0,
                DpiY = 0
            };
            dwRenderTarget = RenderTarget.FromDXGI(d2Factory, surface, renderTargetProperties);
            surface.Dispose();
            TextureD3D10.Dispose();
            SharedResource.Dispose();

        }
        /// <summary>
        /// Disposes only the D3D11 texture; the mutexes, render target and factories stay alive.
        /// </summary>
        public void ReleaseTexture()
        {
            TextureD3D11.Dispose();
           
        }

        public void AddTexts(Text text)
        {
            // The text is bound to the current render target and DirectWrite factory before it
            // joins the draw list.
            text.InitializeText(dwRenderTarget, dwFactory);
            Texts.Add(text);
            TextCount++;
        }
        public void DeleteText(Text text)
        {
            // Removes the text only when it is non-null and reports IsCreated; otherwise the list
            // is unchanged.
            if (text != null && text.IsCreated==true)
            {
                Texts.Remove(text);
            }
        }
        public void drawTexts(Camera camera, Device device11, SlimDX.Direct3D11.Effect effect)
        {

            //Acquire shared texture, then draw everything
            MutexD3D10.Acquire(0, 100);
            dwRenderTarget.BeginDraw();
            // Clearing to transparent black each frame leaves alpha 0 wherever there is no text
            // and erases the last frame's text.
            dwRenderTarget.Clear(new Color4(0, 0, 0, 0));

           // Texts draw in list order, so later entries paint over earlier ones where they
           // overlap.
           for(int n=0;n<Texts.Count;n++)
            {
                Texts[n].ApplyEffect();
                Texts[n].drawText( camera, dwRenderTarget);
            }

            //End rendering and release our hold
            dwRenderTarget.EndDraw();
           
            
            // Releasing key 0 lets the D3D11 acquire below take the texture that now holds the
            // finished text.
            MutexD3D10.Release(0);

            //Now actually draw the texture to the screen.
            MutexD3D11.Acquire(0, 100);

            // The view, vertex buffer and index buffer exist for this frame only and are disposed
            // after the draw.
            SlimDX.Direct3D11.ShaderResourceView SRView = new SlimDX.Direct3D11.ShaderResourceView(device11, TextureD3D11);
            // Binds the quad to the input assembler, so it must run before Draw.
            InitializeGeometry(device11);
            effect.GetVariableByName("g_textOverlay").AsResource().SetResource(SRView);
            effect.GetTechniqueByName("Text").GetPassByName("P0").Apply(device11.ImmediateContext);
            // Draws six vertices from vertex 0 as the quad's two triangles.
            device11.ImmediateContext.Draw(6, 0);


            SRView.Dispose();
            vBuffer.Dispose();
            iBuffer.Dispose();
            // Frees key 0 for the next frame's 10.1 acquire.
            MutexD3D11.Release(0);
        }
        protected void InitializeGeometry(Device device)
        {
            //矩形を生成（world座標系）
            float[] vertices =
{
                -1, 1,-0.2f,    0, 0,   0,0,-1,   1,0,0,   0,-1,0,
                1, 1,-0.2f,    1, 0,   0,0,-1,   1,0,0,   0,-1,0,
                -1, -1,-0.2f,   0, 1,   0,0,-1,   1,0,0,   0,-1,0,

                -1, -1,-0.2f,   0, 1,   0,0,-1,   1,0,0,   0,-1,0,
                1, 1,-0.2f,    1, 0,   0,0,-1,   1,0,0,   0,-1,0,
                1, -1,-0.2f,   1, 1,   0,0,-1,   1,0,0,   0,-1,0
};
            //頂点のIndex
            short[] indices =
{
                0, 1, 2, 3, 4, 5,
};

            // 336 bytes = 6 vertices × 14 floats × 4 bytes. The stream is rewound to 0 so the
            // buffer copies from its start.
            DataStream data = new DataStream(336, true, true);
            data.WriteRange(vertices);
            data.Position = 0;

            //3D上であらかじめ決めておいた頂点データを使うバッファの作成
            vBuffer = new SlimDX.Direct3D11.Buffer(device, data, new SlimDX.Direct3D11.BufferDescription()
            {
                BindFlags = SlimDX.Direct3D11.BindFlags.VertexBuffer,
                CpuAccessFlags = SlimDX.Direct3D11.CpuAccessFlags.None,
                OptionFlags = SlimDX.Direct3D11.ResourceOptionFlags.None,
                SizeInBytes = (int)data.Length,
                Usage = SlimDX.Direct3D11.ResourceUsage.Default
            });

            data.Dispose();

            // 12 bytes = 6 shorts × 2 bytes, matching the R16_UInt index format.
            data = new DataStream(12, true, true);
            data.WriteRange(indices);
            data.Position = 0;

            iBuffer = new SlimDX.Direct3D11.Buffer(device, data, new SlimDX.Direct3D11.BufferDescription()
            {
                BindFlags = SlimDX.Direct3D11.BindFlags.IndexBuffer,
                CpuAccessFlags = SlimDX.Direct3D11.CpuAccessFlags.None,
                OptionFlags = SlimDX.Direct3D11.ResourceOptionFlags.None,
                SizeInBytes = (int)data.Length,
                Usage = SlimDX.Direct3D11.ResourceUsage.Default
            });

            data.Dispose();

            //IAステージのリソースセットアップ
            device.ImmediateContext.InputAssembler.PrimitiveTopology = SlimDX.Direct3D11.PrimitiveTopology.TriangleList;

            // Stride 56 matches the 14-float vertex, and offset 0 starts at the first vertex.
            device.ImmediateContext.InputAssembler.SetVertexBuffers(0, new SlimDX.Direct3D11.VertexBufferBinding(vBuffer, 56, 0));
            device.ImmediateContext.InputAssembler.SetIndexBuffer(iBuffer, SlimDX.DXGI.Format.R16_UInt, 0);
        }
    }
}
