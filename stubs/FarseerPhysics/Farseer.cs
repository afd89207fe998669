// Stand-in for Farseer Physics (not served here): bodies, joints and contacts that keep what is set on them.
// It simulates nothing: the project never steps the world, and the stand-in makes no contacts by itself.
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework
{
    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X - b.X, a.Y - b.Y);
        }

        public static float Dot(Vector2 a, Vector2 b)
        {
            return a.X * b.X + a.Y * b.Y;
        }
    }
}

namespace FarseerPhysics.Common
{
    public struct Transform
    {
        public Vector2 Position;
        public float Angle;
    }
}

namespace FarseerPhysics.Collision
{
    public struct Manifold
    {
        public Vector2 LocalNormal;
    }
}

namespace FarseerPhysics.Collision.Shapes
{
    public class Shape
    {
        public float Radius;
        public float Width;
        public float Height;
        public float Density;
    }
}

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// Only three categories are declared here, while Farseer's Category enum goes on up to Cat31.
    /// </summary>
    [System.Flags]
    public enum Category
    {
        None = 0,
        All = int.MaxValue,
        Cat1 = 1,
        Cat2 = 2,
        Cat3 = 4
    }

    public class World
    {
        public Vector2 Gravity;
        public List<Body> BodyList = new List<Body>();
        public List<Joint> JointList = new List<Joint>();
        public ContactManager ContactManager = new ContactManager();

        public World(Vector2 gravity)
        {
            Gravity = gravity;
        }

        public void AddJoint(Joint joint)
        {
            JointList.Add(joint);
        }

        public void RemoveJoint(Joint joint)
        {
            JointList.Remove(joint);
        }

        /// <summary>
        /// Takes the body out of BodyList only: joints that name it stay in JointList and contacts
        /// stay in ContactList. Farseer's RemoveBody also destroys the body's joints and contacts.
        /// </summary>
        public void RemoveBody(Body body)
        {
            BodyList.Remove(body);
        }
    }

    public class ContactManager
    {
        public List<Contact> ContactList = new List<Contact>();
    }

    public class Fixture
    {
        public Body Body;
    }

    public class Body
    {
        public FarseerPhysics.Collision.Shapes.Shape Shape;
        public Vector2 Position;
        public float Rotation;
        public bool IsStatic;
        public bool Enabled = true;
        public float LinearDamping;
        public float AngularDamping;
        public float Friction;
        public float Restitution;
        public Vector2 LinearVelocity;
        public Category CollisionCategories = Category.Cat1;
        public Category CollidesWith = Category.All;

        public void SetTransform(Vector2 position, float angle)
        {
            Position = position;
            Rotation = angle;
        }

        public void GetTransform(ref FarseerPhysics.Common.Transform transform)
        {
            transform.Position = Position;
            transform.Angle = Rotation;
        }
    }
}

namespace FarseerPhysics.Dynamics.Contacts
{
    public class Contact
    {
        public Fixture FixtureA;
        public Fixture FixtureB;
        public FarseerPhysics.Collision.Manifold Manifold;
    }
}

namespace FarseerPhysics.Dynamics.Joints
{
    public class Joint
    {
        public bool Enabled = true;
        public float Breakpoint = float.MaxValue;
        public Vector2 WorldAnchorB;
    }

    public class FixedMouseJoint : Joint
    {
        public Body BodyA;
        public float MaxForce;
        public float Frequency;

        public FixedMouseJoint(Body body, Vector2 worldAnchor)
        {
            BodyA = body;
            WorldAnchorB = worldAnchor;
        }
    }

    public class RevoluteJoint : Joint
    {
        public Body BodyA;
        public Body BodyB;
        public Vector2 LocalAnchorA;
        public Vector2 LocalAnchorB;
        public bool LimitEnabled;
        public float MaxMotorTorque;
        public float MotorSpeed;
        public bool MotorEnabled;

        public RevoluteJoint(Body bodyA, Body bodyB, Vector2 localAnchorA, Vector2 localAnchorB)
        {
            BodyA = bodyA;
            BodyB = bodyB;
            LocalAnchorA = localAnchorA;
            LocalAnchorB = localAnchorB;
        }
    }
}

namespace FarseerPhysics.Factories
{
    public static class BodyFactory
    {
        public static Body CreateCircle(World world, float radius, float density)
        {
            return Create(world, new FarseerPhysics.Collision.Shapes.Shape { Radius = radius, Density = density });
        }

        public static Body CreateRectangle(World world, float width, float height, float density)
        {
            return Create(world, new FarseerPhysics.Collision.Shapes.Shape { Width = width, Height = height, Density = density });
        }

        private static Body Create(World world, FarseerPhysics.Collision.Shapes.Shape shape)
        {
            // No Fixture is made and the shape sits on the body itself, whereas Farseer's
            // factories attach to the new body a fixture that holds a circle or polygon shape.
            Body body = new Body { Shape = shape };
            world.BodyList.Add(body);
            return body;
        }
    }
}
