/*
 * Drives CircleObject through a live scene: depth ordering, rendering and deletion in ObjectSets,
 * mouse picking and dragging with or without a mouse joint, explosion, projection, hit accounting
 * from contacts, border blocks, joints, layers and texture swaps. Mouse input is simulated by
 * setting the scene's mouse pixel, sending a button message through the application filter, and
 * running Frame, which renders the objects and then calls HandleInput.
 */
using System.Windows.Forms;
using FarseerPhysics.Collision;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using LittleBigTable;
using SlimDX;
using SlimDX.Direct3D11;
using Xunit;
using XnaVector2 = Microsoft.Xna.Framework.Vector2;

namespace LittleBigTable.Tests
{
    public class TableTests
    {
        static void Point(SceneManager scene, Vector2 screen)
        {
            // Rounds to the nearest pixel, since the scene takes integer mouse coordinates.
            scene.SetMousePosition((int)System.Math.Round(screen.X), (int)System.Math.Round(screen.Y));
        }

        static Vector3 Under(SceneManager scene, Object obj)
        {
            Vector3 position;
            // Asserts that the ray from the current mouse pixel hits obj and returns the hit
            // point, which the drag tests use to measure pointer travel on the table.
            Assert.True(obj.Pick(scene.MousePosition[0], scene.MousePosition[1], out position, scene.GetCamera()));
            return position;
        }

        // A left button event in the window, read by the next frame.
        static void Button(SceneManager scene, int message)
        {
            Scenes.Send(message, Keys.None);
            scene.Render(0.01f);
        }

        static void Frame(SceneManager scene, bool isMouseJointUsed)
        {
            // isMouseJointUsed decides what a drag moves: the body itself when false, and the
            // mouse joint's target when true.
            scene.GetObjectSets().RenderObjects(scene.GetShader(), scene.GetDevice(), scene.GetLighting(), scene.GetCamera());
            scene.HandleInput(isMouseJointUsed);
        }

        [Fact]
        public void CirclesAreOrderedByDepthAndRenderedWithTheirShadows()
        {
            SceneManager scene = Scenes.Create();
            // The circles are added as middle, back, front, with depths -1, 0 and -2. ObjectSets
            // must reorder them by decreasing depth, so the depth 0 circle comes first and the
            // depth -2 circle last.
            CircleObject middle = Scenes.Circle(scene, 0, 0, -1, 5);
            CircleObject back = Scenes.Circle(scene, 20, 0, 0, 4);
            CircleObject front = Scenes.Circle(scene, -20, 0, -2, 3);
            ObjectSets sets = scene.GetObjectSets();
            Assert.True(scene.GetDevice().GetDevice().ImmediateContext.InputAssembler.IndexBuffer.Disposed);

            Assert.Equal(3, sets.GetObjectCount());
            Assert.Same(back, sets.GetObjectByIndex(0));
            Assert.Same(middle, sets.GetObjectByIndex(1));
            Assert.Same(front, sets.GetObjectByIndex(2));
            Assert.Same(scene, front.SceneMgr);
            // There is one body and one joint per circle; the joint is the circle's mouse joint,
            // as the checks after deletion show.
            Assert.Equal(3, Scenes.World(scene).BodyList.Count);
            Assert.Equal(3, Scenes.World(scene).JointList.Count);

            sets.RenderObjects(scene.GetShader(), scene.GetDevice(), scene.GetLighting(), scene.GetCamera());
            // The effect keeps the values of the last circle drawn, the front one: its centre,
            // radius 3, and the 0.1 blur that Scenes.Circle gives every circle.
            Assert.Equal(new Vector4(-20, 0, -2, 1), (Vector4)Scenes.EffectValue(scene, "centerPosition"));
            Assert.Equal(3f, (float)Scenes.EffectValue(scene, "radius"));
            Assert.Equal(0.1f, (float)Scenes.EffectValue(scene, "blurExtended"));
            Assert.Equal(6, scene.GetDevice().GetDevice().ImmediateContext.IndexCount);

            Assert.Equal(0, scene.CountRendered());
            middle.WillBeRendered = true;
            Assert.Equal(1, scene.CountRendered());

            // Deleting null, or deleting a circle a second time, does nothing. The one real delete
            // disposes the circle, keeps the others in depth order, and removes its body and mouse
            // joint from the world.
            scene.DeleteObject(null);
            scene.DeleteObject(middle);
            scene.DeleteObject(middle);
            Assert.True(middle.IsDisposed);
            Assert.Equal(2, sets.GetObjectCount());
            Assert.Same(back, sets.GetObjectByIndex(0));
            Assert.Same(front, sets.GetObjectByIndex(1));
            Assert.DoesNotContain(middle.GetBody(), Scenes.World(scene).BodyList);
            Assert.DoesNotContain(middle.MouseJoint, Scenes.World(scene).JointList);
        }

        [Fact]
        public void LeftButtonDragsTheTopCircleUnderTheMouse()
        {
            SceneManager scene = Scenes.Create();
            // The centres are 2 apart and both radii are 5, so the circles overlap and the pointer
            // at the lower circle's centre is over both. The depth -1 circle is the one picked,
            // and hovering alone gives Moved.
            CircleObject lower = Scenes.Circle(scene, 0, 0, 0, 5);
            CircleObject top = Scenes.Circle(scene, 2, 0, -1, 5);
            Vector2 grab = lower.Get2DPosition();
            Point(scene, grab);
            Frame(scene, false);
            Assert.Equal(ObjectUIStatus.Moved, top.Status);
            Assert.True(scene.Pick(top));
            Assert.False(scene.Pick(lower));

            try
            {
                // 0x201 and 0x202 are the Windows left button down and up messages; the release
                // sits in finally so the button is let go even when an assertion fails.
                Button(scene, 0x201);
                Frame(scene, false);
                Assert.Equal(ObjectUIStatus.Pressed, top.Status);
                Assert.True(scene.Pressed);
                Vector3 grabbed = Under(scene, top);

                Point(scene, new Vector2(grab.X + 30, grab.Y + 20));
                Frame(scene, false);
                Vector3 dropped = Under(scene, top);
                // Without the joint the body follows the pointer directly: its X starts at 2 and
                // gains the table-plane distance between the hit points before and after the 30 by
                // 20 pixel move.
                Assert.Equal(2 + dropped.X - grabbed.X, top.GetBody().Position.X, 3);
                Assert.Equal(dropped.Y - grabbed.Y, top.GetBody().Position.Y, 3);
                Assert.Equal(ObjectUIStatus.Pressed, top.Status);
            }
            finally
            {
                Button(scene, 0x202);
            }
            Frame(scene, false);
            Assert.Equal(ObjectUIStatus.Moved, top.Status);
            Assert.False(scene.Pressed);

            Point(scene, new Vector2(grab.X + 400, grab.Y));
            Frame(scene, false);
            Assert.Equal(ObjectUIStatus.Released, top.Status);
            Assert.Equal(ObjectUIStatus.Released, lower.Status);
        }

        [Fact]
        public void WithTheMouseJointTheDragPullsTheJointInstead()
        {
            SceneManager scene = Scenes.Create();
            CircleObject top = Scenes.Circle(scene, 2, 0, -1, 5);
            Vector2 grab = top.Get2DPosition();
            Point(scene, new Vector2(grab.X + 5, grab.Y));
            try
            {
                Button(scene, 0x201);
                Frame(scene, true);
                Vector3 grabbed = Under(scene, top);
                Point(scene, new Vector2(grab.X + 12, grab.Y - 6));
                Frame(scene, true);
                Vector3 dropped = Under(scene, top);

                Assert.True(top.MouseJoint.Enabled);
                // With the joint, the body stays at (2, 0) and only WorldAnchorB moves, by the
                // hit-point difference; releasing the button disables the joint.
                Assert.Equal(2 + dropped.X - grabbed.X, top.MouseJoint.WorldAnchorB.X, 3);
                Assert.Equal(dropped.Y - grabbed.Y, top.MouseJoint.WorldAnchorB.Y, 3);
                Assert.Equal(new XnaVector2(2, 0), top.GetBody().Position);
            }
            finally
            {
                Button(scene, 0x202);
            }
            Frame(scene, true);
            Assert.False(top.MouseJoint.Enabled);
        }

        [Fact]
        public void CircleThatIsNotPickableIsNeverPicked()
        {
            SceneManager scene = Scenes.Create();
            CircleObject lower = Scenes.Circle(scene, 0, 0, 0, 5);
            CircleObject top = Scenes.Circle(scene, 0, 0, -1, 5);
            Point(scene, lower.Get2DPosition());
            // Both circles sit on the same spot, and the upper one would win as in the drag test.
            // With its picking off, the pick must fall through to the lower circle.
            top.SetPickable(false);

            Assert.False(scene.Pick(top));
            Assert.True(scene.Pick(lower));
        }

        [Fact]
        public void ExplosionGrowsTheCircleThenFadesIt()
        {
            SceneManager scene = Scenes.Create();
            CircleObject circle = Scenes.Circle(scene, 0, 0, 0, 5);
            circle.ObjInf.ShadowDarkness = 0.5f;
            // Each call adds 0.5 to the radius up to 6, giving 5.5, then 6, then 6 again. The
            // first call disables the body and picking. After three calls alpha is one 0.25 step
            // down at 0.75, and shadow darkness has gone from 0.5 to 0.25.
            circle.Explosion(6, 0.5f, 0.25f);
            Assert.Equal(5.5f, circle.Radius);
            Assert.False(circle.GetBody().Enabled);
            Assert.False(circle.ObjInf.Pickable);
            Assert.Equal(1f, circle.ObjInf.Alpha);

            circle.Explosion(6, 0.5f, 0.25f);
            circle.Explosion(6, 0.5f, 0.25f);
            Assert.Equal(6f, circle.Radius);
            Assert.Equal(0.75f, circle.ObjInf.Alpha);
            Assert.Equal(0.25f, circle.ObjInf.ShadowDarkness);
        }

        [Fact]
        public void Get2DPositionProjectsTheCircleOntoTheScreen()
        {
            SceneManager scene = Scenes.Create();
            CircleObject circle = Scenes.Circle(scene, 10, -5, -1, 5);
            Camera camera = scene.GetCamera();
            // Projection uses the circle's X and Y on the plane Z = 0, not its depth of -1. Clip
            // space maps to pixels by (X + 1) / 2 * 800 and (1 - Y) / 2 * 600; Y is flipped
            // because screen rows grow downward.
            Vector3 projected = Vector3.TransformCoordinate(new Vector3(10, -5, 0), camera.GetViewMatrix() * camera.GetProjectionMatrix());

            Vector2 screen = circle.Get2DPosition();
            Assert.Equal((projected.X + 1) / 2 * 800, screen.X, 2);
            Assert.Equal((1 - projected.Y) / 2 * 600, screen.Y, 2);
            Assert.Equal(new Vector2(0, 0), new CircleObject().Get2DPosition());
        }

        [Fact]
        public void CalculateHitSumsTheContactsThatTouchTheBody()
        {
            SceneManager scene = Scenes.Create();
            CircleObject circle = Scenes.Circle(scene, 0, 0, 0, 5);
            CircleObject other = Scenes.Circle(scene, 20, 0, 0, 5);
            CircleObject far = Scenes.Circle(scene, 40, 0, 0, 5);
            circle.GetBody().LinearVelocity = new XnaVector2(3, 1);
            other.GetBody().LinearVelocity = new XnaVector2(-1, 0);
            far.GetBody().LinearVelocity = new XnaVector2(0, 7);
            World world = Scenes.World(scene);
            // Only the first two contacts touch circle. Taking the first body's velocity minus the
            // second's, along each normal: (3,1) - (-1,0) on (1,0) gives 4, and (0,7) - (3,1) on
            // (0,1) gives 6. So Hit is 10 and the burden falls from 3000 to 2990.
            world.ContactManager.ContactList.Add(Contact(circle, other, new XnaVector2(1, 0)));
            world.ContactManager.ContactList.Add(Contact(far, circle, new XnaVector2(0, 1)));
            world.ContactManager.ContactList.Add(Contact(other, far, new XnaVector2(0, 1)));

            scene.CalculateHit(circle);
            Assert.Equal(4 + 6, circle.Hit);
            Assert.Equal(3000 - 10, circle.TotalHitBurden);

            circle.Petrified = true;
            // With Petrified set, a second call takes 60 more and leaves 2930, which the test
            // writes as 3000 minus two hits of 10 minus 50.
            scene.CalculateHit(circle);
            Assert.Equal(3000 - 20 - 50, circle.TotalHitBurden);
        }

        static Contact Contact(Object a, Object b, XnaVector2 normal)
        {
            // Fills only the two fixture bodies and the manifold's local normal; these contacts
            // are put into the world's list by hand, not made by a physics step.
            return new Contact
            {
                FixtureA = new Fixture { Body = a.GetBody() },
                FixtureB = new Fixture { Body = b.GetBody() },
                Manifold = new Manifold { LocalNormal = normal }
            };
        }

        [Fact]
        public void CreateBlocksAroungdWallsTheTableWithStaticBlocks()
        {
            SceneManager scene = Scenes.Create();
            // From the centre (10, 0) the blocks sit 8 beyond each edge. Half of 100 plus 8 gives
            // X = 10 ± 58, and half of 50 plus 8 gives Y = ±33, in the order right, left, top,
            // bottom.
            scene.CreateBlocksAroungd(new Vector2(10, 0), 100, 50);
            var bodies = Scenes.World(scene).BodyList;

            Assert.Equal(4, bodies.Count);
            Assert.All(bodies, b => Assert.True(b.IsStatic && b.Enabled));
            Assert.Equal(new XnaVector2(68, 0), bodies[0].Position);
            Assert.Equal(new XnaVector2(-48, 0), bodies[1].Position);
            Assert.Equal(new XnaVector2(10, 33), bodies[2].Position);
            Assert.Equal(new XnaVector2(10, -33), bodies[3].Position);
        }

        [Fact]
        public void PhysicsCallsReachTheBodyOnlyOfAPhysicsCircle()
        {
            SceneManager scene = Scenes.Create();
            CircleObject a = Scenes.Circle(scene, 0, 0, 0, 5);
            CircleObject b = Scenes.Circle(scene, 20, 0, 0, 5);
            World world = Scenes.World(scene);

            // Adds a revolute joint from a to b with both limit and motor on, torque 10 and speed
            // 2, as the assertions read back.
            a.AddJoint(world, b, true, 10, 2, true, new XnaVector2(1, 0), new XnaVector2(-1, 0));
            RevoluteJoint joint = Assert.IsType<RevoluteJoint>(world.JointList[world.JointList.Count - 1]);
            Assert.Same(a.GetBody(), joint.BodyA);
            Assert.Same(b.GetBody(), joint.BodyB);
            Assert.True(joint.LimitEnabled && joint.MotorEnabled);
            Assert.Equal(10, joint.MaxMotorTorque);
            Assert.Equal(2, joint.MotorSpeed);

            a.SetLayer(Category.Cat2);
            Assert.Equal(Category.Cat2, a.GetBody().CollidesWith);
            a.DisablePhysics();
            Assert.False(a.GetBody().Enabled);
            a.EnablePhysics();
            Assert.True(a.GetBody().Enabled);

            // Once IsPhysics is false, AddJoint, DisablePhysics and SetLayer must leave the world
            // unchanged: no new joint, the body still enabled and still on Cat2.
            a.IsPhysics = false;
            int joints = world.JointList.Count;
            a.AddJoint(world, b, true, 10, 2, true, new XnaVector2(1, 0), new XnaVector2(-1, 0));
            a.DisablePhysics();
            a.SetLayer(Category.Cat3);
            Assert.Equal(joints, world.JointList.Count);
            Assert.True(a.GetBody().Enabled);
            Assert.Equal(Category.Cat2, a.GetBody().CollidesWith);
        }

        [Fact]
        public void ChangeTexturesSwapsWhatTheCircleDrawsWith()
        {
            SceneManager scene = Scenes.Create();
            CircleObject circle = Scenes.Circle(scene, 0, 0, 0, 5);
            Device device = scene.GetDevice().GetDevice();
            // The first name becomes the colour texture and the second the normal texture;
            // Assert.Same shows the texture manager returns one shared texture per file name.
            circle.ChangeTextures(device, scene.GetShader(), "Wood.jpg", "Blue.jpg", scene.TextureMgr);
            circle.Render(scene.GetShader(), device, scene.GetLighting(), scene.GetCamera(), 0);

            Assert.Same(scene.TextureMgr.MatchTextures(device, "Wood.jpg"), ((ShaderResourceView)Scenes.EffectValue(scene, "colorTexture")).Resource);
            Assert.Same(scene.TextureMgr.MatchTextures(device, "Blue.jpg"), ((ShaderResourceView)Scenes.EffectValue(scene, "normalTexture")).Resource);
        }
    }
}
