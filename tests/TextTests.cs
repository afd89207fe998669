/*
 * Tests TextSets, which renders Text labels into an overlay texture that the effect reads as
 * g_textOverlay. It covers placement from world and screen positions, deletion, resizing and
 * release of the overlay, and the per-frame fade effects of Text.
 */
using System.Collections.Generic;
using System.Reflection;
using LittleBigTable;
using SlimDX;
using SlimDX.Direct2D;
using SlimDX.Direct3D11;
using SlimDX.DXGI;
using Xunit;

namespace LittleBigTable.Tests
{
    public class TextTests
    {
        /// <summary>
        /// Exposes the render target so tests can read the text and layout rectangle of the last
        /// label drawn.
        /// </summary>
        class Overlay : TextSets
        {
            public Overlay(SceneManager scene)
                : base(scene.GetDevice().GetDevice(), scene.GetDevice().GetAdapter(), scene.GetShader().GetEffect(), scene.GetCamera())
            {
            }

            public RenderTarget Target
            {
                get { return dwRenderTarget; }
            }
        }

        static void Draw(SceneManager scene, TextSets texts, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                texts.drawTexts(scene.GetCamera(), scene.GetDevice().GetDevice(), scene.GetShader().GetEffect());
            }
        }

        [Fact]
        public void WorldTextIsPlacedOnTheScreenAndDrawnOverTheScene()
        {
            SceneManager scene = Scenes.Create();
            Overlay texts = new Overlay(scene);
            Text label = new Text("Score", "Arial", 20, new Vector3(1, 1, 0));
            texts.AddTexts(label);
            texts.SetPositionByIndex(new Vector3(10, -5, 0), 0);
            Draw(scene, texts, 30);

            Camera camera = scene.GetCamera();
            Vector3 projected = Vector3.TransformCoordinate(new Vector3(10, -5, 0), camera.GetViewMatrix() * camera.GetProjectionMatrix());
            Assert.Equal("Score", texts.Target.Text);
            // The rectangle is offset from the screen centre: it is the projected pixel of (10,
            // -5, 0), computed as in the circle tests, minus 400 and 300, within 2 pixels.
            Assert.InRange(texts.Target.LayoutRectangle.X, (projected.X + 1) / 2 * 800 - 400 - 2, (projected.X + 1) / 2 * 800 - 400 + 2);
            Assert.InRange(texts.Target.LayoutRectangle.Y, (1 - projected.Y) / 2 * 600 - 300 - 2, (1 - projected.Y) / 2 * 600 - 300 + 2);
            Assert.Equal(800, texts.Target.LayoutRectangle.Width);
            // After drawing, the context records a 6-vertex draw, and the quad's vertex and index
            // buffers are expected to be disposed.
            Assert.Equal(6, scene.GetDevice().GetDevice().ImmediateContext.VertexCount);
            InputAssemblerWrapper quad = scene.GetDevice().GetDevice().ImmediateContext.InputAssembler;
            Assert.True(quad.VertexBuffer.Buffer.Disposed && quad.IndexBuffer.Disposed);
            Assert.NotNull(Scenes.EffectValue(scene, "g_textOverlay"));

            label.DrawScreenPosition(new Vector2(100, 50));
            Draw(scene, texts, 1);
            // A screen position is used as the rectangle's corner as given, without the centre
            // offset, and the size becomes 800 by 600.
            Assert.Equal(new System.Drawing.Rectangle(100, 50, 800, 600), texts.Target.LayoutRectangle);

            RenderTarget oldTarget = texts.Target;
            // The keyed mutex is private and is read by reflection, so the test can check that
            // resizing disposes it along with the old render target.
            KeyedMutex oldMutex = (KeyedMutex)typeof(TextSets).GetField("MutexD3D10", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(texts);
            texts.ResizeTexture(1024, 768, scene.GetDevice().GetDevice(), scene.GetDevice().GetAdapter());
            Assert.True(oldTarget.Disposed && oldMutex.Resource.Disposed);
            Draw(scene, texts, 1);
            ShaderResourceView overlay = (ShaderResourceView)Scenes.EffectValue(scene, "g_textOverlay");
            // Drawing after the resize publishes a 1024-wide overlay, which ReleaseTexture then
            // disposes.
            Assert.Equal(1024, ((Texture2D)overlay.Resource).Description.Width);
            texts.ReleaseTexture();
            Assert.True(overlay.Resource.Disposed);
        }

        [Fact]
        public void DeleteTextIgnoresNullAndUnknownTexts()
        {
            SceneManager scene = Scenes.Create();
            Overlay texts = new Overlay(scene);
            Text first = new Text("First", "Arial", 20, new Vector3(1, 1, 1));
            Text second = new Text("Second", "Arial", 20, new Vector3(1, 1, 1));
            texts.AddTexts(first);
            texts.AddTexts(second);

            texts.DeleteText(null);
            texts.DeleteText(new Text("Unknown", "Arial", 20, new Vector3(1, 1, 1)));
            Draw(scene, texts, 1);
            // Deleting null or a text that was never added leaves the list as it was, and the
            // target shows the last text drawn, Second; removing Second leaves First.
            Assert.Equal("Second", texts.Target.Text);

            texts.DeleteText(second);
            Draw(scene, texts, 1);
            Assert.Equal("First", texts.Target.Text);
        }

        // A new text given an effect.
        static List<float> Fade(TextEffect effect, float alpha, int frames)
        {
            Text text = new Text("Fade", "Arial", 20, new Vector3(1, 1, 1));
            text.Alpha = alpha;
            text.TriggerEffect(effect, 0.25f);
            List<float> alphas = new List<float>();
            for (int i = 0; i < frames; i++)
            {
                // Alpha is read after each ApplyEffect, so the first entry is already one 0.25
                // step away from the starting alpha.
                text.ApplyEffect();
                alphas.Add(text.Alpha);
            }
            return alphas;
        }

        [Fact]
        public void FadeEffectsStepTheAlphaEachFrameThenStop()
        {
            // Fade in climbs from 0 by 0.25 and holds at 1. Fade out from 0.625 gives 0.375, then
            // 0.125, then clamps at 0. Fade in-out from 0.5 rises to 1, then falls to 0 and stays
            // there.
            Assert.Equal(new[] { 0.25f, 0.5f, 0.75f, 1f, 1f, 1f }, Fade(TextEffect.FADE_IN, 0, 6));
            Assert.Equal(new[] { 0.375f, 0.125f, 0f, 0f }, Fade(TextEffect.FADE_OUT, 0.625f, 4));
            Assert.Equal(new[] { 0.75f, 1f, 0.75f, 0.5f, 0.25f, 0f, 0f, 0f }, Fade(TextEffect.FADE_IN_OUT, 0.5f, 8));
        }
    }
}
