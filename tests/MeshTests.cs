/*
 * Checks mesh data. Bunny, Model1 and Model2 must share one shape with unit normals, and
 * createCube must give each triangle a normal across it. Support points and world vertices must
 * follow position and rotation, and Face2Face must spot one triangle's edge crossing another.
 */
using LittleBigTable;
using SlimDX;
using Xunit;

namespace LittleBigTable.Tests
{
    public class MeshTests
    {
        [Fact]
        public void ModelsShareTheBunnyShapeWithUnitNormalsAcrossEachFace()
        {
            Bunny[] models = { new Bunny(), new Model1(), new Model2() };
            foreach (Bunny model in models)
            {
                Assert.Equal(6, model.vertices.Length);
                Assert.Equal(24, model.faces.Length);
                foreach (Face face in model.PositionFace)
                {
                    // With precision 4, xUnit rounds both values to four decimals before
                    // comparing.
                    Assert.Equal(1, face.normal.Length(), 4);
                    Assert.Equal(0, Vector3.Dot(face.normal, face.v2 - face.v1), 4);
                    Assert.Equal(0, Vector3.Dot(face.normal, face.v3 - face.v1), 4);
                }
                foreach (Vertex v in model.vertices)
                {
                    Assert.Equal(1, v.normal.Length(), 4);
                    // A dot of 1 with the unit position vector makes each vertex normal point
                    // straight out from the model's origin.
                    Assert.Equal(1, Vector3.Dot(v.normal, v.pos / v.pos.Length()), 4);
                    Assert.Equal(0, Vector3.Dot(v.normal, v.tangent), 4);
                    Assert.Equal(0, Vector3.Dot(v.normal, v.binormal), 4);
                }
            }
            Assert.Equal(new Bunny().faces, new Model2().faces);
        }

        [Fact]
        public void CubeFacesGetNormalsAcrossThemAndTangentsAlongThem()
        {
            SceneManager scene = Scenes.Create();
            ZD3DObject cube = new ZD3DObject(scene.GetDevice().GetDevice(), scene.GetShader(), "Wood.jpg", "glazed_brick_N.jpg", scene.TextureMgr);
            cube.createCube(scene.GetDevice().GetDevice());
            // The buffer bound while the cube is built is disposed by the time createCube returns;
            // the stub's Dispose only sets the flag.
            Assert.True(scene.GetDevice().GetDevice().ImmediateContext.InputAssembler.IndexBuffer.Disposed);

            Assert.Equal(36, cube.Faces.Length);
            for (int i = 0; i < 36; i += 3)
            {
                Vertex v = cube.Vertices[i];
                Assert.Equal(1, v.normal.Length(), 4);
                Assert.Equal(0, Vector3.Dot(v.normal, cube.Vertices[i + 1].pos - v.pos), 4);
                Assert.Equal(0, Vector3.Dot(v.normal, cube.Vertices[i + 2].pos - v.pos), 4);
                Assert.Equal(0, Vector3.Dot(v.normal, v.tangent), 4);
            }
        }

        [Fact]
        public void SupportPointIsTheTurnedShapesFarthestCornerInADirection()
        {
            SceneManager scene = Scenes.Create();
            ZD3DObject o = scene.CollisionObj[0];
            o.Position = new Vector3(10, 20, 30);
            o.SetRotation((float)System.Math.PI / 6, new Vector3(0, 0, 2));
            Scenes.Draw(scene, o);

            // The expected offsets are corners (5, -5, 0) and (5, 5, 0) turned 30 degrees about z:
            // 5cos30 + 5sin30 = 6.830 and 5sin30 - 5cos30 = -1.830, while the second corner gives
            // (1.830, 6.830). Its normal, at 45 degrees before the turn, ends at 75 degrees,
            // (cos75, sin75) = (0.2588, 0.9659). The z support is untouched by the turn.
            Scenes.AssertClose(new Vector3(10 + 6.830f, 20 - 1.830f, 30), o.SupportPoint(new Vector3(1, 0.1f, 0)), 1e-3f);
            Scenes.AssertClose(new Vector3(10, 20, 35), o.SupportPoint(new Vector3(0, 0, 1)), 1e-3f);
            Scenes.AssertClose(new Vector3(10 + 1.830f, 20 + 6.830f, 30), o.WorldVertics[0].pos, 1e-3f);
            Scenes.AssertClose(new Vector3(0.2588f, 0.9659f, 0), o.WorldVertics[0].normal, 1e-3f);
        }

        [Fact]
        public void Face2FaceFindsATriangleEdgeThroughAnother()
        {
            SceneManager scene = Scenes.Create();
            ZD3DObject o = scene.CollisionObj[0];
            o.Position = new Vector3(0, 0, 0);
            o.Scale = new Vector3(1, 1, 1);
            Scenes.Draw(scene, o);
            Face flat = new Face { v1 = new Vector3(0, 0, 0), v2 = new Vector3(2, 0, 0), v3 = new Vector3(0, 2, 0) };
            Face through = new Face { v1 = new Vector3(0.5f, 0.5f, -1), v2 = new Vector3(0.5f, 0.5f, 1), v3 = new Vector3(3, 3, 3) };
            Face beside = new Face { v1 = new Vector3(5.5f, 0.5f, -1), v2 = new Vector3(5.5f, 0.5f, 1), v3 = new Vector3(8, 3, 3) };

            // through's edge v1-v2 crosses z = 0 at (0.5, 0.5), where x + y = 1 ≤ 2 puts it inside
            // flat. beside's edge crosses at (5.5, 0.5), where x + y = 6 is outside. The edges to
            // each v3 cross the plane outside flat or not at all.
            Assert.True(o.Face2Face(flat, through, o));
            Assert.False(o.Face2Face(flat, beside, o));
        }
    }
}
