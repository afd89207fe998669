/*
 * Owns the Direct3D 11 device and swap chain, a 4x multisampled depth buffer, depth and rasterizer
 * state, a shadow depth texture with depth and shader-resource views, and DirectInput mouse and
 * keyboard. CreateDevice must run first, because every other method uses the fields it fills. Each
 * frame, BeginScene rebinds the state, targets and viewport and clears them, drawing follows, and
 * EndScene polls input and presents. Resize rebuilds the size-dependent views, and Dispose
 * releases everything.
 */
using System;
using System.Windows.Forms;
using SlimDX;
using SlimDX.Direct3D11;
using SlimDX.DXGI;
using SlimDX.DirectInput;

using Device = SlimDX.Direct3D11.Device;
using Buffer = SlimDX.Direct3D11.Buffer;
using Resource = SlimDX.Direct3D11.Resource;

namespace LittleBigTable
{
    public class D3DDevice
    {
        // Device stuff
        private Device device11 = null;
        /// <summary>
        /// Kept so BeginScene can rebuild the viewport each frame; Resize updates them.
        /// </summary>
        private float Width;
        private float Height; 
        private Factory1 factory1;
        private Adapter1 adapter1;
        /// <summary>
        /// keyboardState is refreshed in EndScene, so during a frame it holds the poll taken at the
        /// end of the previous frame.
        /// </summary>
        public Keyboard keyboard;
        public KeyboardState keyboardState;
        private SwapChain swapChain;
        private DirectInput input;
        private Mouse mouse;
        private MouseState mouseState;
        private Texture2D backBuffer;
        private RenderTargetView renderTargetView;
        private DepthStencilView depthStencilView;
        private DepthStencilState dssState;
        private Texture2DDescription depthBufferDescription;
        private DepthStencilViewDescription depthDescription;

        /// <summary>
        /// ShadowTexture is seen two ways: ShadowDepthStencilView writes depth into it, and
        /// ShadowShaderResourceView lets shaders read the same data.
        /// </summary>
        private DepthStencilView ShadowDepthStencilView;
        private ShaderResourceView ShadowShaderResourceView;
        private Texture2D ShadowTexture;

        public bool CreateDevice(IntPtr Handle, int width, int height)
        {
            // Device creation tries these in order and takes the first level the hardware
            // supports.
            FeatureLevel[] pFeatureLevels = new FeatureLevel[]
		    {
				FeatureLevel.Level_11_0,
				FeatureLevel.Level_10_1,
				FeatureLevel.Level_10_0,
		    };
            Width = width;
            Height = height;

            // Zero width and height in the mode make DXGI size the buffers from the window; 4
            // samples at quality 0 set the multisampling that the depth buffers here must match.
            SwapChainDescription desc = new SwapChainDescription()
            {
                BufferCount = 2,
                Usage = Usage.RenderTargetOutput |Usage.BackBuffer,
                ModeDescription = new ModeDescription(0,0,new Rational(0,0),Format.R8G8B8A8_UNorm),					
				SampleDescription = new SampleDescription(4,0),
                OutputHandle = Handle,
                IsWindowed = true,
                SwapEffect = SwapEffect.Discard,
			};

			// create the device and swap chain
            Device.CreateWithSwapChain(DriverType.Hardware, DeviceCreationFlags.None, pFeatureLevels, desc, out device11, out swapChain);

			// get the back buffer
			backBuffer = Resource.FromSwapChain<Texture2D>(swapChain, 0);

			// create the render target view
            renderTargetView = new RenderTargetView(device11, backBuffer);
            // The view holds its own reference to the back buffer, so this handle can be released.
            backBuffer.Dispose();

			// Depth buffers bound with the render target need the same sample count as the swap
			// chain, so this uses 4 as well.
			SampleDescription sampler = new SampleDescription()
			{
				Count = 4,
				Quality = 0,
			};


			// Kept as a field so Resize can recreate the depth buffer with only Width and Height
			// changed.
			depthBufferDescription = new Texture2DDescription()
			{
				Format = Format.D24_UNorm_S8_UInt,
				Width = width,
				Height = height,
				MipLevels = 1,
				ArraySize = 1,
				BindFlags = BindFlags.DepthStencil,
                CpuAccessFlags = CpuAccessFlags.None,	
				SampleDescription = sampler,
			};

            Texture2DDescription shadowTexturedesc = new Texture2DDescription()
            {
                BindFlags = BindFlags.DepthStencil,
                Format = Format.R32G8X24_Typeless,
                Width = width,
                Height = height,
                MipLevels = 1,
                SampleDescription = sampler,
                Usage = ResourceUsage.Default,
                OptionFlags = ResourceOptionFlags.None,
                CpuAccessFlags = CpuAccessFlags.None,
                ArraySize = 1,
            };


            // A multisampled view dimension is required because the depth texture has 4 samples.
            depthDescription = new DepthStencilViewDescription()
            {
                Dimension = DepthStencilViewDimension.Texture2DMultisampled,
                Format = depthBufferDescription.Format,
                MipSlice = 0,
            };

            // The view keeps the texture alive, so the texture wrapper can be disposed at the end
            // of the block.
            using (Texture2D depthBuffer = new Texture2D(device11, depthBufferDescription))
            {
                depthStencilView = new DepthStencilView(device11, depthBuffer, depthDescription);
            }
            // The depth test passes nearer fragments (Less) and writes depth, which makes the 1.0
            // cleared in BeginScene the farthest value.
            DepthStencilStateDescription depthState = new DepthStencilStateDescription()
            {
                IsDepthEnabled = true,
                IsStencilEnabled = false,
                DepthWriteMask = DepthWriteMask.All,
                DepthComparison = Comparison.Less,
                StencilReadMask = 255,
                StencilWriteMask = 255,
            };
            DepthStencilOperationDescription faceOperation = new DepthStencilOperationDescription()
            {
                FailOperation = StencilOperation.Keep,
                DepthFailOperation = StencilOperation.Increment,
                PassOperation = StencilOperation.Keep,
                Comparison = Comparison.Always,
            };
            depthState.FrontFace = faceOperation;
            // Front faces increment the stencil on depth fail; back faces get the same settings
            // except that they decrement.
            faceOperation.DepthFailOperation = StencilOperation.Decrement;
            depthState.BackFace = faceOperation;
            dssState = DepthStencilState.FromDescription(device11, depthState);
            // Initial binding; BeginScene sets the state, targets and viewport again every frame.
            device11.ImmediateContext.OutputMerger.DepthStencilState = dssState;

            device11.ImmediateContext.OutputMerger.SetTargets(depthStencilView, renderTargetView);
            device11.ImmediateContext.Rasterizer.SetViewports(new Viewport(0.0f, 0.0f, width, height, 0.0f, 1.0f));

            input = new DirectInput();
            mouse = new Mouse(input);
            mouse.Acquire();
            mouseState = new MouseState();
            // Reads a first state right after acquiring, so GetMouseState has data before the
            // first EndScene.
            mouse.GetCurrentState(ref mouseState);

            factory1 = new Factory1();
            // The factory's first adapter (index 0), handed out by GetAdapter.
            adapter1 = factory1.GetAdapter1(0);

            keyboard = new Keyboard(input);
            keyboard.Acquire();
            keyboardState = new KeyboardState();
            keyboard.GetCurrentState(ref keyboardState);
            // No culling, so triangles draw whichever way they wind.
            RasterizerStateDescription description = new RasterizerStateDescription()
            {
                CullMode = CullMode.None,
                FillMode = FillMode.Solid,
                IsAntialiasedLineEnabled = true,
            };
            device11.ImmediateContext.Rasterizer.State = RasterizerState.FromDescription(device11, description);

            // The typeless 32-bit format lets one texture be viewed as D32_Float depth for writing
            // and as R32_Float for shader reads. It is multisampled like the main depth buffer.
            Texture2DDescription shadowTexDesc = new Texture2DDescription()
            {
                Width = width,
                Height = height,
                MipLevels = 1,
                ArraySize = 1,
                Format = Format.R32_Typeless,
                SampleDescription = sampler,
                Usage = ResourceUsage.Default,
                BindFlags = BindFlags.ShaderResource | BindFlags.DepthStencil,
                CpuAccessFlags = CpuAccessFlags.None


            };
            DepthStencilViewDescription ShadowDepthDescription = new DepthStencilViewDescription()
            {
                Format = Format.D32_Float,
                Dimension = DepthStencilViewDimension.Texture2DMultisampled,
                MipSlice = 0
            };
            ShaderResourceViewDescription ShadowShaderResourceViewDesc = new ShaderResourceViewDescription()
            {
                Format = Format.R32_Float,
                Dimension = ShaderResourceViewDimension.Texture2DMultisampled,
                MipLevels = shadowTexDesc.MipLevels,
                MostDetailedMip = 0
            };


            ShadowTexture = new Texture2D(device11, shadowTexDesc);
            ShadowDepthStencilView = new DepthStencilView(device11, ShadowTexture, ShadowDepthDescription);
            ShadowShaderResourceView = new ShaderResourceView(device11, ShadowTexture, ShadowShaderResourceViewDesc);


            return true;
        }
        /// <summary>
        /// Returns null before CreateDevice and after Dispose.
        /// </summary>
        public Device GetDevice()
	    {
	        return device11;
	    }

        /// <summary>
        /// Polls mouse and keyboard, then presents; sync interval 0 presents without waiting for
        /// vertical blank.
        /// </summary>
        public void EndScene()
        {

            mouse.GetCurrentState(ref mouseState);
            keyboard.GetCurrentState(ref keyboardState);

            
            swapChain.Present(0, PresentFlags.None);

        }

        /// <summary>
        /// Setting the effect variable alone does not touch the device context; applying pass P0
        /// pushes the cleared shadowMap binding to it.
        /// </summary>
        public void UnBindMap(Effect effect)
        {
            effect.GetVariableByName("shadowMap").AsResource().SetResource(null);
            effect.GetTechniqueByName("ShadowMapRenderPassFrontFaces").GetPassByName("P0").Apply(device11.ImmediateContext);
        }

	    /// <summary>
	    /// Restores the depth state, targets and viewport so the frame starts from them even if
	    /// other targets or states were bound in between, then clears depth to 1.0 and color to
	    /// black.
	    /// </summary>
	    public void BeginScene(Effect effect)
	    {   
            device11.ImmediateContext.OutputMerger.DepthStencilState=dssState;

            device11.ImmediateContext.OutputMerger.SetTargets(depthStencilView, renderTargetView);
            device11.ImmediateContext.Rasterizer.SetViewports(new Viewport(0.0f, 0.0f, Width, Height, 0.0f, 1.0f));
            device11.ImmediateContext.ClearDepthStencilView(depthStencilView, DepthStencilClearFlags.Depth, 1.0f, 0);
            device11.ImmediateContext.ClearRenderTargetView(renderTargetView, new Color4(0, 0, 0));
            
        }
        public void prevScene()
        {
            
        }
        public Adapter1 GetAdapter()
	    {
            return adapter1;
	    }

        /// <summary>
        /// Releases the input objects, views, states and swap chain before the device, then the
        /// adapter and factory. device11 is set to null, so GetDevice returns null afterwards.
        /// </summary>
        public void Dispose()
        {
            input.Dispose();
            mouse.Dispose();
            keyboard.Dispose();
            renderTargetView.Dispose();
            backBuffer.Dispose();
            depthStencilView.Dispose();
            dssState.Dispose();
            ShadowDepthStencilView.Dispose();
            ShadowShaderResourceView.Dispose();
            ShadowTexture.Dispose();
            swapChain.Dispose();
            device11.Dispose();
            device11 = null;
            adapter1.Dispose();
            factory1.Dispose();
        }

        public MouseState GetMouseState()
        {
            return mouseState;
        }
        /// <summary>
        /// The render target view is released before ResizeBuffers, because DXGI cannot resize back
        /// buffers that are still referenced. The views are then rebuilt at the new size and
        /// rebound with a matching viewport.
        /// </summary>
        public void Resize(int width,int height)
        {
            Width = width;
            Height = height;
            renderTargetView.Dispose();
            swapChain.ResizeBuffers(1, width, height, Format.R8G8B8A8_UNorm, SwapChainFlags.None);
            using (Texture2D backBuffer = Resource.FromSwapChain<Texture2D>(swapChain, 0))
                renderTargetView = new RenderTargetView(device11, backBuffer);
            depthStencilView.Dispose();
            // Only the size changes; the format and 4-sample setting are reused, so
            // depthDescription still fits.
            depthBufferDescription.Width = width;
            depthBufferDescription.Height = height;
            using (Texture2D depthBuffer = new Texture2D(device11, depthBufferDescription))
                depthStencilView = new DepthStencilView(device11, depthBuffer, depthDescription);
            device11.ImmediateContext.OutputMerger.SetTargets(depthStencilView, renderTargetView);
            device11.ImmediateContext.Rasterizer.SetViewports(new Viewport(0.0f, 0.0f, width, height, 0.0f, 1.0f));
        }
    }
}
