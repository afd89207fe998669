/*
 * Helpers that build a SceneManager the way the program does and reach into it: private fields by
 * reflection, window messages, shader variables, drawing and physics circles. Parallel test runs
 * are turned off for the assembly, so tests never race on the process-wide current directory that
 * Create changes.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using FarseerPhysics.Dynamics;
using LittleBigTable;
using SlimDX;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LittleBigTable.Tests
{
    // Builds scenes as MainForm does, in the folder that holds Effet.fx and the textures.
    static class Scenes
    {
        public static SceneManager Create()
        {
            // Relative file names resolve against the current directory, so it is set before
            // construction. The scene gets no window handle and an 800 by 600 size, which the
            // pixel checks rely on.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            return new SceneManager(IntPtr.Zero, 800, 600);
        }

        public static T Field<T>(object owner, string name)
        {
            // Reads a non-public instance field of the owner's runtime type by name; a name that
            // is not found makes GetField return null, so the call throws.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static World World(SceneManager scene)
        {
            return Field<World>(scene, "SceneWorld");
        }

        // A window message as the program's window receives it.
        public static void Send(int message, Keys key)
        {
            Message m = Message.Create(IntPtr.Zero, message, (IntPtr)(int)key, IntPtr.Zero);
            // The key travels in WParam; FilterMessage passes the message to the application's
            // registered message filters, not to a window.
            Application.FilterMessage(ref m);
        }

        public static object EffectValue(SceneManager scene, string name)
        {
            return scene.GetShader().GetEffect().GetVariableByName(name).Value;
        }

        public static void Draw(SceneManager scene, ZD3DObject obj)
        {
            obj.Render(scene.GetShader(), scene.GetDevice().GetDevice(), scene.GetLighting(), scene.GetCamera());
        }

        public static CircleObject Circle(SceneManager scene, float x, float y, float depth, float radius)
        {
            InitializeInf inf = new InitializeInf();
            inf.CreateObjectInf(new Vector2(x, y), new Vector3(x, y, depth), depth, depth, 1, 0.1f, 0, true, 0.5f, 1, new Vector2(0, 0));
            inf.colorTextureFileName = "Blue.jpg";
            inf.normalTextureFileName = "glazed_brick_N.jpg";
            CircleObject circle = new CircleObject();
            scene.InitializeCircle(circle, inf, radius);
            scene.AddObject(circle);
            return circle;
        }

        public static void AssertClose(Vector3 expected, Vector3 actual, float tolerance)
        {
            // The tolerance bounds the Euclidean distance between the vectors, not each component.
            Assert.True((expected - actual).Length() <= tolerance, "expected " + Show(expected) + ", got " + Show(actual));
        }

        static string Show(Vector3 v)
        {
            return "(" + v.X + ", " + v.Y + ", " + v.Z + ")";
        }
    }
}
