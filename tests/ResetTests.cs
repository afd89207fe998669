/*
 * Checks that ResetObjects places and launches the bullet from the scene's Angle, Powder and Mass
 * settings, and parks the spring mass at rest.
 */
using LittleBigTable;
using SlimDX;
using Xunit;

namespace LittleBigTable.Tests
{
    public class ResetTests
    {
        [Fact]
        public void ResetObjectsLaunchesTheBulletFromAngleAndPowderAndParksTheSpringMass()
        {
            SceneManager scene = Scenes.Create();
            scene.Bullet = scene.CollisionObj[0];
            scene.SpringMass = scene.CollisionObj[1];
            scene.SpringMass.Velocity = new Vector3(1, 2, 3);
            scene.Angle = 1.57f;
            scene.Powder = 5000;
            scene.Mass = 10;
            scene.ResetObjects();

            // The angle is divided by 3.14 before use, so 1.57 becomes 0.5 radians. The bullet
            // starts 20 units out along that direction and moves at speed 10, with Z negative.
            float c = (float)System.Math.Cos(1.57 / 3.14);
            float s = (float)System.Math.Sin(1.57 / 3.14);
            Assert.Equal(10, scene.Bullet.Mass);
            Scenes.AssertClose(new Vector3(20 * c, 0, -20 * s), scene.Bullet.Position, 1e-4f);
            Scenes.AssertClose(new Vector3(10 * c, 0, -10 * s), scene.Bullet.Velocity, 1e-4f);
            Assert.Equal(new Vector3(3, 3, 3), scene.Bullet.Scale);
            Assert.Equal(new Vector3(-60, 0, -20), scene.SpringMass.Position);
            Assert.Equal(new Vector3(0, 0, 0), scene.SpringMass.Velocity);
        }
    }
}
