/*
 * Checks that screen-to-table mapping and circle projection undo each other on the 800 by 600
 * scene. A point picked from a pixel and turned into a circle at depth 0 must project back to that
 * pixel, to one decimal place.
 */
using LittleBigTable;
using SlimDX;
using Xunit;

namespace LittleBigTable.Tests
{
    public class ScreenTests
    {
        static void AssertProjectsBack(SceneManager scene, Vector2 world, float x, float y)
        {
            Vector2 screen = Scenes.Circle(scene, world.X, world.Y, 0, 1).Get2DPosition();
            Assert.Equal(x, screen.X, 1);
            Assert.Equal(y, screen.Y, 1);
        }

        [Fact]
        public void ScreenPointsMapToTheTablePlaneAndProjectBack()
        {
            SceneManager scene = Scenes.Create();
            scene.SetMousePosition(400, 300);
            Vector2 center = scene.GetPickingPositionFromBackGround();
            Vector2 corner = scene.GetWorldPositionFromScreen(120, 520);

            Assert.NotEqual(center, corner);
            AssertProjectsBack(scene, center, 400, 300);
            AssertProjectsBack(scene, corner, 120, 520);
        }
    }
}
