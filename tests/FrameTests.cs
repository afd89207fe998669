/*
 * Checks one frame of the scene against the stub renderer. It covers the values the effect last
 * applied, the draw that was recorded, the viewport and depth target after a resize, the camera's
 * view and projection, and key presses that turn and move the view.
 */
using System.Windows.Forms;
using LittleBigTable;
using SlimDX;
using SlimDX.Direct3D11;
using Xunit;

namespace LittleBigTable.Tests
{
    public class FrameTests
    {
        [Fact]
        public void RenderHandsTheCameraAndLightToTheEffectAndDrawsEachShape()
        {
            SceneManager scene = Scenes.Create();
            Scenes.Draw(scene, scene.CollisionObj[0]);
            // Drawing one object already leaves the camera's view matrix among the values the last
            // pass applied, before any Render.
            Assert.Equal(scene.GetCamera().GetViewMatrix(), scene.GetDevice().GetDevice().ImmediateContext.Applied["viewMatrix"]);
            scene.Render(0.01f);
            Camera camera = scene.GetCamera();

            Assert.Equal(camera.GetViewMatrix(), (Matrix)Scenes.EffectValue(scene, "viewMatrix"));
            Assert.Equal(camera.GetProjectionMatrix(), (Matrix)Scenes.EffectValue(scene, "projectionMatrix"));
            Assert.Equal(new Vector4(0, 40, -30, 1), (Vector4)Scenes.EffectValue(scene, "lightPosition"));
            Assert.Equal(0.4f, (float)Scenes.EffectValue(scene, "ambiValue"));
            Assert.Equal(2.0f, (float)Scenes.EffectValue(scene, "spotIntensy"));
            // Ground3, the last drawn: a cube of 36 indices, scaled 100 x 1 x 100 and set at y = -50.
            Matrix world = (Matrix)Scenes.EffectValue(scene, "worldMatrix");
            Assert.Equal(100, world.M11);
            Assert.Equal(1, world.M22);
            // SlimDX matrices act on row vectors, so translation sits in row 4 and M42 is the y
            // offset.
            Assert.Equal(-50, world.M42);
            Assert.Equal(36, scene.GetDevice().GetDevice().ImmediateContext.IndexCount);
        }

        [Fact]
        public void FrameAfterAResizeDrawsAtTheNewSize()
        {
            SceneManager scene = Scenes.Create();
            OutputMergerWrapper output = scene.GetDevice().GetDevice().ImmediateContext.OutputMerger;
            // Kept from before the resize; OutputMerger is the same object afterward, so
            // output.DepthStencilView then shows the replacement.
            DepthStencilView oldDepth = output.DepthStencilView;
            scene.GetDevice().Resize(1024, 768);
            scene.Render(0.01f);

            Viewport viewport = scene.GetDevice().GetDevice().ImmediateContext.Rasterizer.Viewports[0];
            Assert.Equal(new[] { 1024f, 768f }, new[] { viewport.Width, viewport.Height });
            Texture2DDescription depth = ((Texture2D)output.DepthStencilView.Resource).Description;
            Assert.Equal(new[] { 1024, 768 }, new[] { depth.Width, depth.Height });
            // The stub's Dispose only sets Disposed, so this shows the resize released the old
            // depth view.
            Assert.True(oldDepth.Disposed);
        }

        [Fact]
        public void CameraLooksFromItsPositionToItsTargetThroughItsLens()
        {
            Camera camera = Scenes.Create().GetCamera();
            Matrix view = camera.GetViewMatrix();
            Matrix viewProjection = view * camera.GetProjectionMatrix();

            Scenes.AssertClose(new Vector3(0, 0, 0), Vector3.TransformCoordinate(new Vector3(60, 60, 60), view), 1e-3f);
            // sqrt(110² + 60² + 160²) = sqrt(41300) ≈ 203.2; the view puts the eye at the origin
            // and the target that far along +z.
            float distance = (new Vector3(-50, 0, -100) - new Vector3(60, 60, 60)).Length();
            Scenes.AssertClose(new Vector3(0, 0, distance), Vector3.TransformCoordinate(new Vector3(-50, 0, -100), view), 1e-3f);
            Assert.Equal(1 / System.Math.Tan(0.4), camera.GetProjectionMatrix().M22, 5);
            // M22 = 1/tan(0.4) gives a half vertical field of view of 0.4 rad, and M11 = 0.75 ×
            // M22 gives a 4:3 aspect.
            Assert.Equal(0.75 / System.Math.Tan(0.4), camera.GetProjectionMatrix().M11, 5);
            Assert.Equal(1.0f, Vector3.TransformCoordinate(new Vector3(-50, 0, -100), viewProjection).Z, 2);
        }

        [Fact]
        public void KeysHeldInTheWindowTurnAndMoveTheView()
        {
            SceneManager scene = Scenes.Create();
            Camera camera = scene.GetCamera();
            scene.Render(0.01f);
            Matrix start = camera.ViewMatrix;
            scene.Render(0.01f);
            Assert.Equal(start, camera.ViewMatrix);

            Matrix yaw = Matrix.RotationYawPitchRoll(0.1f, 0, 0);
            try
            {
                // 0x100 and 0x101 are the Windows key-down and key-up messages.
                Scenes.Send(0x100, Keys.A);
                scene.Render(0.01f);
                scene.Render(0.01f);
                // Two frames with A held give exactly one yaw of 0.1 rad.
                Assert.Equal(start * yaw, camera.ViewMatrix);

                Scenes.Send(0x101, Keys.A);
                Scenes.Send(0x100, Keys.Q);
                scene.Render(0.01f);
                Matrix turned = camera.ViewMatrix;
                scene.Render(0.01f);
                // Yaw turns UnitZ to (sin 0.1, 0, cos 0.1), so the step is about (0.599, 0,
                // 5.970), which is 6 units along the turned forward axis.
                Matrix forward = Matrix.Translation(6f * Vector3.TransformCoordinate(Vector3.UnitZ, yaw));
                Assert.Equal(turned * forward, camera.ViewMatrix);
            }
            finally
            {
                // Runs even when an assertion fails, so no key stays down for later tests.
                Scenes.Send(0x101, Keys.A);
                Scenes.Send(0x101, Keys.Q);
            }
            scene.Render(0.01f);
            Matrix still = camera.ViewMatrix;
            scene.Render(0.01f);
            Assert.Equal(still, camera.ViewMatrix);
        }
    }
}
