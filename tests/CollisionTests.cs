/*
 * Checks collision on scenes from Scenes.Create: GJK on one pair's support function, the
 * sphere-then-shape test between objects, and the response that Render and CollisionDetection
 * apply to velocities and positions. Spread puts every object at a known place, at rest except
 * object 2, so each test places only the objects it uses. Each test then draws those objects
 * before asking about contact.
 */
using LittleBigTable;
using SlimDX;
using Xunit;

namespace LittleBigTable.Tests
{
    public class CollisionTests
    {
        // Objects 2 to 7 stand apart along the top of the box; the tests place the others.
        static SceneManager Spread()
        {
            SceneManager scene = Scenes.Create();
            for (int i = 0; i < 8; i++)
            {
                // x = -40 + 15(i - 2) gives -70 and -55 for objects 0 and 1, then -40, -25, ...,
                // 35 for objects 2 to 7.
                scene.CollisionObj[i].Position = new Vector3(-40 + 15 * (i - 2), 40, 40);
                scene.CollisionObj[i].Velocity = new Vector3(0, 0, 0);
            }
            // Object 2 is the only mover, so later checks that it keeps (1, 2, 3) show that
            // handling a collision elsewhere leaves it alone.
            scene.CollisionObj[2].Velocity = new Vector3(1, 2, 3);
            return scene;
        }

        [Fact]
        public void GjkTellsShapesApartFromOverlappingOrNested()
        {
            SceneManager scene = Scenes.Create();
            ZD3DObject a = scene.CollisionObj[0];
            ZD3DObject b = scene.CollisionObj[1];
            CollisionPairIndices pair = new CollisionPairIndices(0, 1, a, b);
            GJK gjk = new GJK();
            a.Position = new Vector3(0, 0, 0);
            Scenes.Draw(scene, a);

            b.Position = new Vector3(20, 0, 0);
            Scenes.Draw(scene, b);
            Assert.False(gjk.Intersects(pair.SupportFunction, 20));

            b.Position = new Vector3(11, 0.5f, 0);
            Scenes.Draw(scene, b);
            Assert.False(gjk.Intersects(pair.SupportFunction, 20));

            b.Position = new Vector3(6, 1, 0.5f);
            Scenes.Draw(scene, b);
            Assert.True(gjk.Intersects(pair.SupportFunction, 20));
            Assert.False(gjk.Intersects(pair.SupportFunction, 0));

            // The scale is set to 1 for the last case, which the test name treats as nesting; GJK
            // still reports it because it tests solid shapes, not surfaces.
            b.Scale = new Vector3(1, 1, 1);
            b.Position = new Vector3(1, 0.5f, -1);
            Scenes.Draw(scene, b);
            Assert.True(gjk.Intersects(pair.SupportFunction, 20));
        }

        [Fact]
        public void SceneStepPushesOverlappingObjectsApartAndReversesThem()
        {
            SceneManager scene = Spread();
            ZD3DObject a = scene.CollisionObj[0];
            ZD3DObject b = scene.CollisionObj[1];
            a.Position = new Vector3(0, -20, 0);
            a.Velocity = new Vector3(1, 0, 0);
            b.Position = new Vector3(6, -20, 0);
            b.Velocity = new Vector3(-1, 0, 0);
            scene.Render(0.01f);

            Assert.Equal(new Vector3(-1, 0, 0), a.Velocity);
            Assert.Equal(new Vector3(1, 0, 0), b.Velocity);
            Assert.True((b.Position - a.Position).Length() > 7, "distance " + (b.Position - a.Position).Length());
            // Equal and opposite velocities and an equal push keep the sum of positions at (0 + 6,
            // -20 - 20, 0) = (6, -40, 0).
            Scenes.AssertClose(new Vector3(6, -40, 0), a.Position + b.Position, 1e-4f);
            Assert.Equal(new Vector3(1, 2, 3), scene.CollisionObj[2].Velocity);
        }

        [Fact]
        public void CollisionDetectionChecksBoundingSpheresThenShapesOverRecordedPairs()
        {
            SceneManager scene = Spread();
            ZD3DObject a = scene.CollisionObj[0];
            ZD3DObject b = scene.CollisionObj[1];
            ZD3DObject c = scene.CollisionObj[7];
            a.Position = new Vector3(0, -20, 0);
            a.Velocity = new Vector3(1, 0, 0);
            b.Position = new Vector3(6, -20, 0);
            b.Velocity = new Vector3(-1, 0, 0);
            // c is sqrt(11² + 0.5²) ≈ 11.01 from a. That is close enough to pass the first check
            // below, yet c keeps its velocity through detection, as the sphere-then-shape order in
            // the test name expects.
            c.Position = new Vector3(-11, -20, 0.5f);
            c.Velocity = new Vector3(0, 1, 0);
            foreach (ZD3DObject o in scene.CollisionObj)
            {
                Scenes.Draw(scene, o);
            }
            Assert.True(a.CollisionDetectionObj2Obj(c));
            Assert.False(a.CollisionDetectionObj2Obj(scene.CollisionObj[2]));
            scene.CollisionDetection();

            Assert.Equal(new Vector3(-1, 0, 0), a.Velocity);
            Assert.Equal(new Vector3(1, 0, 0), b.Velocity);
            Assert.Equal(new Vector3(0, 1, 0), c.Velocity);
            Assert.Equal(new Vector3(1, 2, 3), scene.CollisionObj[2].Velocity);
        }
    }
}
