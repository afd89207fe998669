/*
 * Checks ZD3DObject's three solvers against a spring with a known exact answer, the air-friction
 * and damped-spring forces, and the scene's Confine step that advances and bounces its collision
 * objects.
 */
using System;
using LittleBigTable;
using SlimDX;
using Xunit;

namespace LittleBigTable.Tests
{
    public class MotionTests
    {
        /// <summary>
        /// Builds an object on the scene's device, shader and texture manager, textured from two
        /// files in the output folder.
        /// </summary>
        static ZD3DObject Create(SceneManager scene)
        {
            return new ZD3DObject(scene.GetDevice().GetDevice(), scene.GetShader(), "Blue.jpg", "glazed_brick_N.jpg", scene.TextureMgr);
        }

        // x'' = -4x from x = 1 at rest, for one second: x(1) = cos(2).
        static float SpringError(SceneManager scene, Action<ZD3DObject> step)
        {
            // 100 steps of 0.01 make the one second; with angular frequency 2 the exact answer
            // cos(2) is about -0.416, and the absolute gap from it is returned.
            ZD3DObject mass = Create(scene);
            mass.Position = new Vector3(1, 0, 0);
            mass.AddConstraint(new Spring(1, 4, 0, 0, new Vector3(0, 0, 0)));
            for (int i = 0; i < 100; i++)
            {
                step(mass);
            }
            return Math.Abs(mass.Position.X - (float)Math.Cos(2));
        }

        [Fact]
        public void EachSolverFollowsASpringAndRungeKuttaFollowsItClosest()
        {
            SceneManager scene = Scenes.Create();
            float euler = SpringError(scene, o => o.EularSover(0.01f));
            float midPoint = SpringError(scene, o => o.MidPointSolver(0.01f));
            float rungeKutta = SpringError(scene, o => o.RungeKutta4(0.01f));

            Assert.True(euler < 0.05f, "Euler " + euler);
            // Midpoint must beat Euler tenfold, and fourth-order Runge-Kutta must land within
            // 1e-5, which is the accuracy order these methods are known for.
            Assert.True(midPoint < euler / 10, "RK2 " + midPoint);
            Assert.True(rungeKutta < 1e-5f, "RK4 " + rungeKutta);
        }

        [Fact]
        public void AirFrictionSlowsAMovingObject()
        {
            ZD3DObject body = Create(Scenes.Create());
            body.Velocity = new Vector3(10, 0, 0);
            body.AngularVelocity = 1;
            body.AddConstraint(new AirFriction(0.5f));
            body.EularSover(0.01f);

            // One Euler step of 0.01 at coefficient 0.5 takes the X speed from 10 to 9.95. The
            // stored acceleration must match that new speed, giving -4.975, and the angle gains
            // angular velocity 1 times 0.01.
            Assert.Equal(10 * (1 - 0.5f * 0.01f), body.Velocity.X, 4);
            Assert.Equal(-0.5f * body.Velocity.X, body.Accelerate.X, 4);
            Assert.Equal(0.01f, body.Angle, 4);
        }

        [Fact]
        public void SpringDampingSlowsMotionAlongTheSpring()
        {
            ZD3DObject body = Create(Scenes.Create());
            body.AddConstraint(new Spring(2, 4, 1, 1, new Vector3(0, 0, 0)));

            // With the mass at (1,0,0) the spring lies along X, so the Y part of the velocity, 3,
            // must not reach the result.
            Assert.Equal(new Vector3(-1, 0, 0), body.SolveAccelerate(new Vector3(1, 0, 0), new Vector3(2, 3, 0), 0));
        }

        [Theory]
        [InlineData(SimulationStyle.Euler)]
        [InlineData(SimulationStyle.RK2)]
        [InlineData(SimulationStyle.RK4)]
        public void ConfineAdvancesEveryObjectWithTheSolverTheStyleNames(SimulationStyle style)
        {
            SceneManager scene = Scenes.Create();
            ZD3DObject reference = Create(scene);
            // Both objects get the same setup, so exact equality below shows that Confine made one
            // 0.01 step with the solver the style selects.
            foreach (ZD3DObject o in new[] { scene.CollisionObj[0], reference })
            {
                o.Position = new Vector3(1, 0, 0);
                o.Velocity = new Vector3(0, 2, 0);
                o.AddConstraint(new Spring(1, 4, 0, 0, new Vector3(0, 0, 0)));
            }
            scene.SceneSimulationStyle = style;
            scene.Confine();
            if (style == SimulationStyle.Euler)
            {
                reference.EularSover(0.01f);
            }
            if (style == SimulationStyle.RK2)
            {
                reference.MidPointSolver(0.01f);
            }
            if (style == SimulationStyle.RK4)
            {
                reference.RungeKutta4(0.01f);
            }

            Assert.Equal(reference.Position, scene.CollisionObj[0].Position);
            Assert.Equal(reference.Velocity, scene.CollisionObj[0].Velocity);
        }

        [Fact]
        public void ConfineBouncesAnObjectBackIntoTheBox()
        {
            SceneManager scene = Scenes.Create();
            ZD3DObject o = scene.CollisionObj[0];
            // The object starts 0.005 inside X = 50 and moves at +1, so one step crosses the wall;
            // Confine must clamp X to 50 and reverse both velocity and spin. The floor object near
            // Z = -50, moving outward, must have its Z velocity reversed.
            o.Position = new Vector3(49.995f, -49.995f, 0);
            o.Velocity = new Vector3(1, 0, 0);
            o.AngularVelocity = 0.1f;
            ZD3DObject floor = scene.CollisionObj[1];
            floor.Position = new Vector3(0, 0, -49.995f);
            floor.Velocity = new Vector3(0, 0, -1);
            scene.Confine();

            Assert.Equal(new Vector3(50, -49.995f, 0), o.Position);
            Assert.Equal(new Vector3(-1, 0, 0), o.Velocity);
            Assert.Equal(-0.1f, o.AngularVelocity);
            Assert.Equal(new Vector3(0, 0, 1), floor.Velocity);
        }
    }
}
