/*
 * Runs the real MainForm in a message loop for five frames, then inspects the scene it built:
 * window title, camera size, eight collision objects, five private ZD3DObject fields set, and the
 * wood texture bound to the shader.
 */
using System.Linq;
using System.Reflection;
using LittleBigTable;
using SlimDX;
using SlimDX.Direct3D11;
using SlimDX.Windows;
using Xunit;

namespace LittleBigTable.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainFormBuildsItsSceneAndRunsFramesUntilClosed()
        {
            // MainForm loads its files by relative name, so the current directory must be the
            // output folder before it is constructed.
            System.Environment.CurrentDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
            MainForm form = new MainForm();
            int frames = 0;
            Vector3 start = new Vector3();
            MessagePump.Run(form, () =>
            {
                SceneManager current = Scenes.Field<SceneManager>(form, "scene");
                if (frames == 0)
                {
                    // Object 7's position is captured on the first frame, so the checks below can
                    // show that the frames actually moved it.
                    start = current.CollisionObj[7].Position;
                }
                form.SetMouse();
                form.Render();
                if (++frames == 5)
                {
                    form.Close();
                }
            });
            SceneManager scene = Scenes.Field<SceneManager>(form, "scene");

            Assert.Equal(5, frames);
            Assert.Equal("LittleBigTable", form.Text);
            Assert.Equal(form.ClientSize.Width, scene.GetCamera().GetWidth());
            Assert.Equal(form.ClientSize.Height, scene.GetCamera().GetHeight());
            Assert.Equal(8, scene.CollisionObj.Count);
            Assert.All(scene.CollisionObj, o => Assert.True(o.Radius > 0));
            Assert.NotEqual(start, scene.CollisionObj[7].Position);
            Assert.NotNull(scene.MousePosition);
            // Counts the private instance fields of SceneManager typed ZD3DObject that hold a
            // value after startup; five are expected.
            int walls = typeof(SceneManager).GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                .Count(f => f.FieldType == typeof(ZD3DObject) && f.GetValue(scene) != null);
            Assert.Equal(5, walls);
            ShaderResourceView wood = (ShaderResourceView)Scenes.EffectValue(scene, "colorTexture");
            Assert.Same(scene.TextureMgr.MatchTextures(scene.GetDevice().GetDevice(), "Wood.jpg"), wood.Resource);
        }
    }
}
