/*
 * Builds and runs a small 3D physics scene on a window handle: a camera, a Direct3D device and
 * shader, a Farseer world with gravity (0, -30), lighting, a large background circle used only as
 * a picking surface, eight randomly moving model bodies and five box walls. Initialize runs from
 * the constructor and must finish before anything else, because every later call uses the device,
 * shader and lists it creates. Each Render call moves the camera from the keyboard, draws the
 * bodies, then integrates every body, clamps it into the cube the walls bound, and resolves
 * collisions through a broadphase followed by GJK tests. HandleInput and Pick turn the stored
 * mouse position into picks and drags of scene objects, while Lighting and Camera hold the light
 * values and view and projection matrices handed to each object's Render.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SlimDX.DirectInput;
using SlimDX;

using FarseerPhysics.Collision;
using System.Windows.Forms;
using FarseerPhysics.Collision.Shapes;

using System.Drawing;

using SlimDX.DXGI;

using SlimDX.Windows;

using SlimDX.Direct2D;

using SlimDX.Direct3D10;

using Factory = SlimDX.Direct2D.Factory;
using Point = SlimDX.Direct2D.Point;
using PixelFormat = SlimDX.Direct2D.PixelFormat;
using Rectangle = SlimDX.Direct2D.Rectangle;
using PathGeometry = SlimDX.Direct2D.PathGeometry;
using Bitmap = SlimDX.Direct2D.Bitmap;
using Font = System.Drawing.Font;

using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;

using FarseerPhysics.Dynamics.Joints;

namespace LittleBigTable
{
    /// <summary>
    /// Mouse states that HandleInput assigns to each scene object every call, depending on whether
    /// the cursor is over it and the left button is down.
    /// </summary>
    public enum ObjectUIStatus
    {
        Pressed,
        Released,
        Touched,
        Moved
    };
    /// <summary>
    /// Chooses the integrator Confine calls on each body: EularSover, MidPointSolver or
    /// RungeKutta4, each with a fixed step of 0.01.
    /// </summary>
    public enum SimulationStyle
    {
        Euler,
        RK2,
        RK4
    };
    public class SceneManager
    {
        private TextureManager textureManager;

        public TextureManager TextureMgr
        {
            get { return textureManager; }
            set { textureManager = value; }
        }

        /// <summary>
        /// True only while Render runs; it is set at the start of Render and cleared at the end.
        /// </summary>
        public bool OnRendering;

        private DateTime startTime;

        private int FrameCount;

        /// <summary>
        /// Sum of the Milliseconds component of the physics part of each Render.
        /// </summary>
        private long Time;

        /// <summary>
        /// Set to Euler by the constructor and read once per body in every Confine call.
        /// </summary>
        public SimulationStyle SceneSimulationStyle;

        public Spring SpringConstraint;

 

        private Camera SceneCamera;
        private D3DDevice SceneDevice;
        private ObjectSets SceneObjSets;

        private TextSets TSets;

        private Shader SceneShader;

        /// <summary>
        /// ResetObjects dereferences this without a check, so it must be assigned before that call.
        /// </summary>
        public ZD3DObject SpringMass;

        /// <summary>
        /// Reset to false at the start of each HandleInput and set to true when the left button is
        /// down over any object.
        /// </summary>
        private bool pressed;

        public bool Pressed
        {
            get { return pressed; }
            set { pressed = value; }
        }
 


        private World SceneWorld;

        private Surface surface;

        private DateTime PreviousTime;

        private Object PickingObj;

        private double TimeInterval;

        private Lighting lighting;

        /// <summary>
        /// Non-physical circle of radius 1000, used only as a surface to turn screen coordinates
        /// into world X and Y.
        /// </summary>
        private CircleObject circle2;

        public float Powder;
        public float Angle;
        public float Mass;

        private Vector3 PickingPosition;

        /// <summary>
        /// Two elements, x then y. It stays null until SetMousePosition or HandleInput creates it,
        /// and Pick and GetPickingPositionFromBackGround index it directly.
        /// </summary>
        public int[] MousePosition;

 


        private TimeSpan interval;

        private IntPtr Handle;

        private Broadphase broadphase;

        private float averageInterval;

        private long fps;

        private int Width;
        private int Height;

        private ZD3DObject objectA;

        private ZD3DObject Ground;

        private ZD3DObject Ground1;

        private ZD3DObject Ground2;

        private ZD3DObject Ground3;

        private ZD3DObject Ground4;

        private ZD3DObject Upper;

        private ZD3DObject objectB;

        private Bunny bunnyModel;

        private ZD3DObject bunny;

        private ZD3DObject bunny2;

        private GJK gjk;

        /// <summary>
        /// ResetObjects reads and writes this without a check, so it must be assigned first.
        /// </summary>
        public ZD3DObject Bullet;

        private ZD3DObject Base;

        /// <summary>
        /// One entry per unordered pair of CollisionObj entries, filled by AddCollisionObj and read
        /// by CollisionDetection.
        /// </summary>
        private List<CollisionPairIndices> CollisionPair;

        /// <summary>
        /// Bodies that Render draws and that Confine and the broadphase step and collide each
        /// frame.
        /// </summary>
        public List<ZD3DObject> CollisionObj;

        private List<ZD3DObject> Gunlist;

        private List<ZD3DObject> SpringList;

        protected RenderTarget dwRenderTarget;

        /// <summary>
        /// Handle, Width and Height are stored before Initialize because the camera and device are
        /// built from them.
        /// </summary>
        public SceneManager(IntPtr handle, int width, int height)
        {
            Handle = handle;
            Width = width;
            Height = height;
            Initialize();
            SceneSimulationStyle = SimulationStyle.Euler;
            gjk = new GJK();
        }

   

        public void InitializeCollisionPair()
        {

        }

        /// <summary>
        /// Pairs the new object with each existing one before appending it, so index2 of every new
        /// pair is the index the object is about to get. Example: with two objects present, adding
        /// a third creates pairs (0, 2) and (1, 2); eight bodies give 28 pairs.
        /// </summary>
        public void AddCollisionObj(ZD3DObject Obj)
        {
            for (int i = 0; i < CollisionObj.Count; i++)
            {
                CollisionPairIndices p = new CollisionPairIndices(i, CollisionObj.Count, CollisionObj[i], Obj);

                CollisionPair.Add(p);
            }

            CollisionObj.Add(Obj);
        }

        /// <summary>
        /// For each stored pair, a per-object test runs first and GJK (with the argument 20) runs
        /// only on a hit, so GJK is reached only for pairs that pass the per-object test.
        /// </summary>
        public void CollisionDetection()
        {
            int count = 0;
            for (int i = 0; i < CollisionPair.Count; i++)
            {
                if (CollisionObj[CollisionPair[i].index1].CollisionDetectionObj2Obj(CollisionObj[CollisionPair[i].index2]))
                {
                    count++;
                    if (gjk.Intersects(CollisionPair[i].SupportFunction, 20))
                    {
                        // The difference is projected onto a's face normal and halved so the two
                        // bodies move apart by equal amounts. Example: difference (4, 0, 2) with
                        // normal (1, 0, 0) gives (2, 0, 0), so a moves +2 in X and b moves −2.
                        Vector3 penetrationVec = CollisionPair[i].p1 - CollisionPair[i].p2;
                        Vector3 normal = CollisionPair[i].a.WorldVertics[CollisionPair[i].a.indexSplit].normal;
                        normal.Normalize();

                        penetrationVec = Vector3.Dot(penetrationVec, normal) * normal * .5f;
                        CollisionPair[i].a.Position += penetrationVec;
                        CollisionPair[i].b.Position -= penetrationVec;
                  
                        // Linear and angular velocities of both bodies are negated outright rather
                        // than reflected about the normal.
                        CollisionPair[i].a.Velocity = -CollisionPair[i].a.Velocity;
                        CollisionPair[i].a.AngularVelocity = -CollisionPair[i].a.AngularVelocity;

                        CollisionPair[i].b.Velocity = -CollisionPair[i].b.Velocity;
                        CollisionPair[i].b.AngularVelocity = -CollisionPair[i].b.AngularVelocity;

                    }


                }
            }
         


        }

        /// <summary>
        /// Counts objects in SceneObjSets whose WillBeRendered flag is set.
        /// </summary>
        public int CountRendered()
        {
            int count = 0;
            for (int i = 0; i < SceneObjSets.GetObjectCount(); i++)
            {
                if (SceneObjSets.GetObjectByIndex(i).WillBeRendered)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Allocates a fresh array on every call.
        /// </summary>
        public void SetMousePosition(int x, int y)
        {
            MousePosition = new int[2];
            MousePosition[0] = x;
            MousePosition[1] = y;
        }

         

        public Lighting GetLighting()
        {
            return lighting;
        }

        public ObjectSets GetObjectSets()
        {
            return SceneObjSets;
        }

        public Shader GetShader()
        {
            return SceneShader;
        }

        /// <summary>
        /// Places four static Farseer rectangles, 16 units thick with density 0 and friction 1,
        /// just outside the rectangle centered on center. The offset of 8 is half the thickness, so
        /// inner faces sit on the edges: center (0, 0) and width 100 put the right block at x = 58,
        /// spanning 50 to 66.
        /// </summary>
        public void CreateBlocksAroungd(Vector2 center, float width, float height)
        {
            FarseerPhysics.Dynamics.Body rightBlock = BodyFactory.CreateRectangle(this.SceneWorld, 16f, height, 0f);
            rightBlock.Position = new Microsoft.Xna.Framework.Vector2(center.X + width / 2.0f + 8, center.Y);
            rightBlock.IsStatic = true;
            rightBlock.Enabled = true;
            rightBlock.Friction = 1f;

            FarseerPhysics.Dynamics.Body leftBlock = BodyFactory.CreateRectangle(this.SceneWorld, 16f, height, 0f);
            leftBlock.Position = new Microsoft.Xna.Framework.Vector2(center.X - width / 2.0f - 8, center.Y);
            leftBlock.IsStatic = true;
            leftBlock.Enabled = true;
            leftBlock.Friction = 1f;

            FarseerPhysics.Dynamics.Body upperBlock = BodyFactory.CreateRectangle(this.SceneWorld, width, 16f, 0f);
            upperBlock.Position = new Microsoft.Xna.Framework.Vector2(center.X, center.Y + height / 2.0f + 8);
            upperBlock.IsStatic = true;
            upperBlock.Enabled = true;
            upperBlock.Friction = 1f;

            FarseerPhysics.Dynamics.Body lowerBlock = BodyFactory.CreateRectangle(this.SceneWorld, width, 16f, 0f);
            lowerBlock.Position = new Microsoft.Xna.Framework.Vector2(center.X, center.Y - height / 2.0f - 8);
            lowerBlock.IsStatic = true;
            lowerBlock.Enabled = true;
            lowerBlock.Friction = 1f;
        }

        /// <summary>
        /// Casts the mouse position onto the background circle and returns the world X and Y of the
        /// hit, or (0, 0) on a miss, which cannot be told apart from a real hit at the origin.
        /// </summary>
        public Vector2 GetPickingPositionFromBackGround()
        {
            Vector3 pos=new Vector3();
            if (circle2.Pick(MousePosition[0], MousePosition[1], out pos, SceneCamera))
            {
                return new Vector2(pos.X, pos.Y);
            }
            else
                return new Vector2(0.0f, 0.0f);
        }

        /// <summary>
        /// Same as GetPickingPositionFromBackGround but for an arbitrary screen point.
        /// </summary>
        public Vector2 GetWorldPositionFromScreen(float x, float y)
        {
            Vector3 pos = new Vector3();
            if (circle2.Pick(x, y, out pos, SceneCamera))
            {
                return new Vector2(pos.X, pos.Y);
            }
            else
                return new Vector2(0.0f, 0.0f);
        }

        /// <summary>
        /// Advances every body by 0.01 with the selected integrator, then clamps each coordinate
        /// into [−50, 50], matching the walls Initialize places at ±50. Example: X = −53 gives X +=
        /// (−50 − (−53)) = +3, so X becomes −50, and the body's velocity and angular velocity are
        /// negated.
        /// </summary>
        public void Confine()
        {
            float range;
            foreach (ZD3DObject O in CollisionObj)
            {
                switch (SceneSimulationStyle)
                {
                    case SimulationStyle.Euler:
                        O.EularSover(0.01f);
                        break;
                    case SimulationStyle.RK2:
                        O.MidPointSolver(0.01f);
                        break;
                    case SimulationStyle.RK4:
                        O.RungeKutta4(0.01f);
                        break;
                }
                range = 50f;
                if (O.Position.X < -range)
                {
                    O.Position.X += (-range - O.Position.X);

                    O.Velocity = -O.Velocity;
                    O.AngularVelocity = -O.AngularVelocity;

               }

                if (O.Position.Y < -range)
                {
                    O.Velocity = -O.Velocity;
                    O.AngularVelocity = -O.AngularVelocity;

                    O.Position.Y += (-range - O.Position.Y);
                }

                if (O.Position.Z < -range)
                {
                    O.Velocity = -O.Velocity;
                    O.AngularVelocity = -O.AngularVelocity;

                    O.Position.Z += (-range - O.Position.Z);
                }

                if (O.Position.X > range)
                {
                    O.Velocity = -O.Velocity;
                    O.AngularVelocity = -O.AngularVelocity;
                    O.Position.X += (range - O.Position.X);
                }

                if (O.Position.Y > range)
                {
                    O.Velocity = -O.Velocity;
                    O.AngularVelocity = -O.AngularVelocity;
                    O.Position.Y += (range - O.Position.Y);
                }

                if (O.Position.Z > range)
                {
                    O.Velocity = -O.Velocity;
                    O.AngularVelocity = -O.AngularVelocity;
                    O.Position.Z += (range - O.Position.Z);
                }
                
            }
        }

        /// <summary>
        /// Order matters here: the device must exist before the shader is compiled and before any
        /// object or circle is built, the shader and texture manager must exist before objects use
        /// them, and CollisionObj must be created before AddCollisionObj is called.
        /// </summary>
        public void Initialize()
        {
        
            startTime = new DateTime();
            FrameCount = 0;
            Time = 0;


            OnRendering = false;

            SceneCamera = new Camera();
            // Camera at (60, 60, 60) looking toward (−50, 0, −100) with Z as up, a field of view
            // of 0.8 radians, and near and far planes of 0.1 and 4000.
            SceneCamera.InitializeCamera(new Vector3(60f, 60f, 60f), new Vector3(-50f, 0f, -100), new Vector3(0f, 0f, 1f), 0.8f, Width, Height, 0.1f, 4000.0f);

            SceneDevice = new D3DDevice();
            SceneDevice.CreateDevice(Handle, Width, Height);

            SceneObjSets = new ObjectSets();


            SceneShader = new Shader();
            SceneShader.CompileShader(SceneDevice.GetDevice(), "Effet.fx", "fx_5_0");

            // Create the world
            SceneWorld = new World(new Microsoft.Xna.Framework.Vector2(0, -30));

            TextureMgr = new TextureManager();

            InitializeInf backgroundInf = new InitializeInf();
            backgroundInf.CreateObjectInf(new Vector2(0, 0), new Vector3(0, 0, 0), 0, 0, 1, 0, 0, true, 0, 1, new Vector2(0, 0));
            // IsPhysics is false, so HandleInput never touches this circle's mouse joint.
            circle2 = new CircleObject { IsPhysics = false };
            InitializeCircle(circle2, backgroundInf, 1000);


            lighting = new Lighting();
            lighting.SetLightPosition(new Vector3(0.0f, 40.0f, -30.0f));
            lighting.SetAmbientValue(0.4f);
            lighting.SetSpotIntensy(2.0f);


           CollisionObj = new List<ZD3DObject>();
           CollisionPair = new List<CollisionPairIndices>();


           bunnyModel = new Bunny();

           Model1 m1 = new Model1();
           Model2 m2 = new Model2();

           System.Random random = new System.Random();

           // Creates a 2×2×2 grid of eight bodies spaced 10 units apart from the origin.
           // Random.Next(n) returns 0 to n−1, so axis components fall in 0–9 and velocity
           // components in 0–34.
           for (int i = 0; i < 2; i++)
           {
               for (int j = 0; j < 2; j++)
               {
                   for (int m = 0; m < 2; m++)
                   {

                       ZD3DObject body = new ZD3DObject(this.SceneDevice.GetDevice(), SceneShader, "Blue.jpg", "glazed_brick_N.jpg", this.TextureMgr);
                       body.Position = new Vector3(i * 10, j * 10, m * 10);

                       body.AngularVelocity = 0.1f;
                       body.AngleAxis = new Vector3(random.Next(10), random.Next(10), random.Next(10));

                       body.Scale = new Vector3(5, 5, 5);
                       body.SetGeometry(m2.vertices, m2.faces, this.SceneDevice.GetDevice(), m2.PositionFace);

                       body.Velocity = new Vector3(random.Next(35), random.Next(35), random.Next(35));

                       AddCollisionObj(body);
       
                   }
               }
           }
    

           // Five thin 100-unit plates bound the cube: Ground at z = −50, Ground1 and Ground2 at x
           // = ±50, Ground3 and Ground4 at y = ±50. They are not in CollisionObj, so only Confine
           // keeps bodies inside.
           Ground = new ZD3DObject(this.SceneDevice.GetDevice(), SceneShader,
               "Wood.jpg", "glazed_brick_N.jpg", this.TextureMgr);
           Ground.Position = new Vector3(0, 0, -50f);
           Ground.Scale = new Vector3(100.0f, 100.0f, 1.0f);
           Ground.createCube(this.SceneDevice.GetDevice());

           Ground1 = new ZD3DObject(this.SceneDevice.GetDevice(),SceneShader, "Wood.jpg", "glazed_brick_N.jpg" ,this.TextureMgr);
           Ground1.Position = new Vector3(-50, 0, 0f);
           Ground1.Scale = new Vector3(1.0f, 100.0f, 100.0f);
           Ground1.createCube(this.SceneDevice.GetDevice());

           Ground2 = new ZD3DObject(this.SceneDevice.GetDevice(), SceneShader, "Wood.jpg", "glazed_brick_N.jpg" ,this.TextureMgr);
           Ground2.Position = new Vector3(50, 0, 0f);
           Ground2.Scale = new Vector3(1.0f, 100.0f, 100.0f);
           Ground2.createCube(this.SceneDevice.GetDevice());

           Ground3 = new ZD3DObject(this.SceneDevice.GetDevice(), SceneShader, "Wood.jpg", "glazed_brick_N.jpg" ,this.TextureMgr);
           Ground3.Position = new Vector3(0, -50, 0f);
           Ground3.Scale = new Vector3(100.0f, 1.0f, 100.0f);
           Ground3.createCube(this.SceneDevice.GetDevice());


           Ground4 = new ZD3DObject(this.SceneDevice.GetDevice(), SceneShader, "Wood.jpg", "glazed_brick_N.jpg" ,this.TextureMgr);
           Ground4.Position = new Vector3(0, 50, 0f);
           Ground4.Scale = new Vector3(100.0f, 1.0f, 100.0f);
           Ground4.createCube(this.SceneDevice.GetDevice());

           // Built after every body has been added, so it covers the full list.
           broadphase = new Broadphase(CollisionObj);

        }


        /// <summary>
        /// Places Bullet on a radius-20 circle in the XZ plane and gives it speed v = Powder × 0.02
        /// / Mass along the same direction, with Angle divided by 3.14 before cos and sin. Example:
        /// Angle 0, Powder 1000 and Mass 2 give position (20, 0, 0) and velocity (10, 0, 0). A Mass
        /// of 0 makes v infinite or NaN.
        /// </summary>
        public void ResetObjects()
        {
            Bullet.Mass = Mass;
            Bullet.Position = new Vector3(20 * (float)System.Math.Cos(Angle / 3.14), 0, -20 * (float)System.Math.Sin(Angle / 3.14));
            float v = Powder * 0.02f / Bullet.Mass;
            Bullet.Velocity = new Vector3(v * (float)System.Math.Cos(Angle / 3.14), 0, -v * (float)System.Math.Sin(Angle / 3.14));
            Bullet.Scale = new Vector3(3, 3, 3);

            SpringMass.Position = new Vector3(-60, 0, -20);
            SpringMass.Velocity = new Vector3(0, 0, 0);
            SpringMass.Scale = new Vector3(3, 3, 3);
            SpringMass.Accelerate = new Vector3(0, 0, 0);

        }

        public Camera GetCamera()
        {
            return SceneCamera;


        }

        /// <summary>
        /// Sets the back reference so the object can reach this manager.
        /// </summary>
        public void AddObject(Object obj)
        {
            SceneObjSets.AddObject(obj);

            obj.SceneMgr = this;


        }

        /// <summary>
        /// Null or already-disposed objects are ignored. Dispose receives the Farseer world and
        /// runs before the object is removed from the set.
        /// </summary>
        public void DeleteObject(Object obj)
        {
            if (obj != null)
            {
                if (obj.IsDisposed == false)
                {
                    obj.Dispose(SceneWorld);
                    SceneObjSets.DeleteObject(obj);
                }

            }


        }

        


        /// <summary>
        /// Drawing happens before the physics step, so each frame shows positions from the previous
        /// step. Physics advances by the fixed 0.01 inside Confine.
        /// </summary>
        public void Render(float dt)
        {
            OnRendering = true;

            MoveView();
            SceneDevice.BeginScene(SceneShader.GetEffect());
                SceneCamera.UpdateCamera();
                int i;

                for (i = 0; i < CollisionObj.Count; i++)
                {
 
                    CollisionObj[i].Render(SceneShader, SceneDevice.GetDevice(), lighting, SceneCamera);

                }


                 // Three of the five walls are drawn.
                 Ground.Render(SceneShader, SceneDevice.GetDevice(), lighting, SceneCamera);
                 Ground1.Render(SceneShader, SceneDevice.GetDevice(), lighting, SceneCamera);

                 Ground3.Render(SceneShader, SceneDevice.GetDevice(), lighting, SceneCamera);


                SceneDevice.UnBindMap(SceneShader.GetEffect());
            SceneDevice.EndScene();

              DateTime t2;

              // Only the physics part of Render, from Confine through broadphase.Clear, falls
              // between t1 and t2.
              DateTime t1 = DateTime.Now;

              Confine();
            // The broadphase is refreshed with current positions, its candidates are resolved, and
            // it is then cleared to the body count for the next frame.
            broadphase.Update(CollisionObj);
            BroadPhaseCollisionDetection();
            broadphase.Clear(CollisionObj.Count);



              t2 = DateTime.Now;

              TimeSpan difference = t2.Subtract(t1);

              Time += difference.Milliseconds;
             
             FrameCount++;

             OnRendering = false;

            
        }

        public D3DDevice GetDevice()
        {
            return SceneDevice;
        }

        /// <summary>
        /// For each body i, indexInv[i] lists candidate partner indices. Each becomes a new pair
        /// that goes straight to GJK, without the per-object test CollisionDetection uses, and hits
        /// are resolved the same way as there.
        /// </summary>
        public void BroadPhaseCollisionDetection()
        {
            for (int i = 0; i < broadphase.indexInv.Length; i++)
            {
                for (int j = 0; j < broadphase.indexInv[i].Count;j++ )
                {
                    int index = broadphase.indexInv[i][j];
                    {
                        CollisionPairIndices p = new CollisionPairIndices(i,index ,CollisionObj[i], CollisionObj[index]);

    

                        if (gjk.Intersects(p.SupportFunction, 20))
                        {
                            Vector3 penetrationVec = p.p1 - p.p2;
                            Vector3 normal = p.a.WorldVertics[p.a.indexSplit].normal;
                            normal.Normalize();

                            penetrationVec = Vector3.Dot(penetrationVec, normal) * normal * .5f;
                         
                            p.a.Position += penetrationVec;
                            p.b.Position -= penetrationVec;

                             p.a.Velocity = -p.a.Velocity;
                             p.a.AngularVelocity = -p.a.AngularVelocity;

                             p.b.Velocity = -p.b.Velocity;
                             p.b.AngularVelocity = -p.b.AngularVelocity;


                        }




             
                    }
                }
            }
        }

        /// <summary>
        /// Walks objects from last to first and stops at the first one under the cursor. It returns
        /// true and records the object and hit point only when that first hit is obj, so obj lying
        /// under another object yields false.
        /// </summary>
        public bool Pick(Object obj)
        {
            int i;
            Vector3 pos;
            pos = new Vector3();
            for (i = SceneObjSets.GetObjectCount() - 1; i >= 0; i--)
            {

 

                if (SceneObjSets.GetObjectByIndex(i).Pick(MousePosition[0], MousePosition[1], out pos,SceneCamera))
                {

                    if (SceneObjSets.GetObjectByIndex(i) != obj)
                    return false;

                    PickingObj = obj;
                    PickingPosition = pos;


                    return true;
                }

            }

            return false;

        }
        /// <summary>
        /// Creates MousePosition at (0, 0) if needed, then checks every object from last to first
        /// without stopping at a hit, so every physics object under the cursor is dragged. Released
        /// or Moved becomes Touched on press, Touched records the grab offset and becomes Pressed,
        /// hovering without pressing gives Moved, and not hovering gives Released.
        /// </summary>
        public void HandleInput(bool isMouseJointUsed)
        {
            if (MousePosition == null)
            {
                MousePosition = new int[2];
                MousePosition[0] = 0;

                MousePosition[1] = 0;
            }



            Pressed = false;

            int i;
            Vector3 pos;
            pos = new Vector3();
            for (i = SceneObjSets.GetObjectCount() - 1; i >= 0; i--)
            {

                // Joints are disabled on every call, so only objects held this call end with an
                // enabled joint.
                if(SceneObjSets.GetObjectByIndex(i).IsPhysics)
                    SceneObjSets.GetObjectByIndex(i).MouseJoint.Enabled = false;

                if (SceneObjSets.GetObjectByIndex(i).Pick(MousePosition[0], MousePosition[1], out pos, SceneCamera))
                {

                    if (SceneDevice.GetMouseState().IsPressed(0))
                    {

                        Pressed = true;

  


                        if (SceneObjSets.GetObjectByIndex(i).Status == ObjectUIStatus.Released || SceneObjSets.GetObjectByIndex(i).Status == ObjectUIStatus.Moved)
                        {
                            SceneObjSets.GetObjectByIndex(i).Status = ObjectUIStatus.Touched;
                        }

                        if (SceneObjSets.GetObjectByIndex(i).Status == ObjectUIStatus.Pressed)
                        {
                            SceneObjSets.GetObjectByIndex(i).Status = ObjectUIStatus.Pressed;
                        }

                        if (SceneObjSets.GetObjectByIndex(i).IsPhysics)
                        {

                            Vector3 temp;

                            if (SceneObjSets.GetObjectByIndex(i).Status == ObjectUIStatus.Touched)
                            {

                                // Offset from the body center to the grab point. Example: a grab
                                // at (12, 5) on a body at (10, 5) stores (2, 0), and a later hit
                                // at (20, 8) targets (18, 8).
                                temp = pos - SceneObjSets.GetObjectByIndex(i).GetPosition();
                                SceneObjSets.GetObjectByIndex(i).RelToCenter = new Vector2(temp.X, temp.Y);
                                SceneObjSets.GetObjectByIndex(i).Status = ObjectUIStatus.Pressed;

                            }

                            Vector2 p = (new Vector2(pos.X, pos.Y) - SceneObjSets.GetObjectByIndex(i).RelToCenter);
               
                            if (isMouseJointUsed)
                            {
                                SceneObjSets.GetObjectByIndex(i).MouseJoint.Enabled = true;
                                SceneObjSets.GetObjectByIndex(i).MouseJoint.WorldAnchorB = new Microsoft.Xna.Framework.Vector2(p.X, p.Y);
                            }
                            else
                            {

                                // The transform sets the rotation to 0, so a dragged body loses
                                // its angle.
                                SceneObjSets.GetObjectByIndex(i).GetBody().SetTransform(new Microsoft.Xna.Framework.Vector2(p.X, p.Y), 0);
                            }

                        }

                       


                    }
                    else
                    {
                        SceneObjSets.GetObjectByIndex(i).Status = ObjectUIStatus.Moved;
                    }
                }
                else
                {
                    SceneObjSets.GetObjectByIndex(i).Status = ObjectUIStatus.Released;
                }
          }
        }

 

        /// <summary>
        /// Each held key applies once per Render: A and D yaw by ±0.1, W and S pitch by ±0.1, and Q
        /// and E move ±6 units, all read from the device's keyboard state.
        /// </summary>
        public void MoveView()
        {
              if (this.SceneDevice.keyboardState.IsPressed(Key.A))
              {
                  SceneCamera.Rotation(0.1f, 0.0f, 0.0f);
              }

              if (this.SceneDevice.keyboardState.IsPressed(Key.D))
              {
                  SceneCamera.Rotation(-0.1f, 0.0f, 0.0f);
              }

              if (this.SceneDevice.keyboardState.IsPressed(Key.W))
              {
                  SceneCamera.Rotation(0.0f, 0.1f, 0.0f);
              }

              if (this.SceneDevice.keyboardState.IsPressed(Key.S))
              {
                  SceneCamera.Rotation(0.0f, -0.1f, 0.0f);
              }

              if (this.SceneDevice.keyboardState.IsPressed(Key.Q))
              {
                  SceneCamera.MoveForward(6f);
              }

              if (this.SceneDevice.keyboardState.IsPressed(Key.E))
              {
                  SceneCamera.MoveForward(-6f);
              }

        }



        /// <summary>
        /// Needs the device, shader, world and texture manager that Initialize creates.
        /// </summary>
        public void InitializeCircle(CircleObject circle, InitializeInf objInf, float radius)
        {


            circle.InitializeParameters(SceneDevice.GetDevice(), SceneShader, SceneWorld, objInf, radius, TextureMgr);


        }

        /// <summary>
        /// Sums |normal · (vA − vB)| over every contact whose fixture belongs to obj's body, using
        /// the manifold's local normal, stores the sum as Hit and subtracts it from TotalHitBurden.
        /// Petrified objects lose an extra 50 per call. Example: one contact with relative velocity
        /// (3, −4) and normal (0, 1) gives hit 4, which lowers a petrified object's burden by 54.
        /// </summary>
        public void CalculateHit(Object obj)
        {
            Microsoft.Xna.Framework.Vector2 total = new Microsoft.Xna.Framework.Vector2(0.0f, 0.0f);
            float hit = 0;

            for (int i = 0; i < SceneWorld.ContactManager.ContactList.Count; i++)
            {

                if (SceneWorld.ContactManager.ContactList[i].FixtureA.Body == obj.GetBody() || SceneWorld.ContactManager.ContactList[i].FixtureB.Body == obj.GetBody())
                {
                    total = SceneWorld.ContactManager.ContactList[i].FixtureA.Body.LinearVelocity - SceneWorld.ContactManager.ContactList[i].FixtureB.Body.LinearVelocity;
                    Microsoft.Xna.Framework.Vector2 normal = SceneWorld.ContactManager.ContactList[i].Manifold.LocalNormal;
                 
                    hit += System.Math.Abs(Microsoft.Xna.Framework.Vector2.Dot(normal, total));

                    }

            }


                if (obj.Petrified)
                {
                    obj.Hit = hit;
                }
                else
                {
                    obj.Hit = hit;

                }
  

                obj.TotalHitBurden -= hit;

                if (obj.Petrified)
                {
                    obj.TotalHitBurden -= 50;
                }

      }


    
    }


    /// <summary>
    /// Eight floats per vertex: position, texture coordinates, then normal.
    /// </summary>
    public struct TempVertexType
    {
        public float x;
        public float y;
        public float z;

        public float tu;
        public float tv;

        public float nx;
        public float ny;
        public float nz;
    }
    /// <summary>
    /// Holds the ambient level, spot intensity, position and direction that SceneManager passes to
    /// each object's Render.
    /// </summary>
    public class Lighting
    {

        private float ambientValue;

        private float SpotIntensy;

        private Vector3 lightPosition;
        private Vector3 direction;

        public Vector3 lightDirection
        {
            get { return direction; }
            set { direction = value; }
        }



        /// <summary>
        /// SpotIntensy and the direction keep their zero defaults until set.
        /// </summary>
        public Lighting()
        {
            ambientValue = 0.0f;
            lightPosition = new Vector3(0, 0, 0);
     

        }

        public void SetAmbientValue(float value)
        {
            ambientValue = value;
        }

        public float GetAmbientValue()
        {
            return ambientValue;
        }

        public void SetLightPosition(Vector3 position)
        {
            lightPosition = position;
        }

        public Vector3 GetLightPosition()
        {
            return lightPosition;
        }



        public void SetSpotIntensy(float spotIntensy)
        {
            SpotIntensy = spotIntensy;
        }

        public float GetSpotIntensy()
        {
            return SpotIntensy;

        }

    }

    /// <summary>
    /// ViewMatrix is changed step by step through Rotation, MoveForward and Translation. Position
    /// and LookAt feed it only in InitializeCamera, so SetPosition and SetLookAt do not move the
    /// view.
    /// </summary>
    public class Camera
    {
        public Vector3 Position;
        public Vector3 LookAt;
        private Vector3 Up;

        public Matrix ViewMatrix;
        public Matrix ProjectionMatrix;

        private float Fov;
        private int Width;
        private int Height;
        private float Near;
        private float Far;




        /// <summary>
        /// Holds only the most recent rotation step, which MoveForward uses for its direction.
        /// </summary>
        Matrix rotation;

        Matrix translation;



        public Camera()
        {




        }

        /// <summary>
        /// rotation and translation are not copied and stay at their default all-zero value until
        /// Rotation or InitializeCamera sets them.
        /// </summary>
        public Camera(Camera camera)
        {
            Position = camera.Position;
            LookAt = camera.LookAt;
            Up = camera.Up;
            ViewMatrix = camera.ViewMatrix;
            ProjectionMatrix = camera.ProjectionMatrix;
            Fov = camera.Fov;
            Width = camera.Width;
            Height = camera.Height;
            Near = camera.Near;
            Far = camera.Far;


        }

        public int GetWidth()
        {
            return Width;
        }

        public int GetHeight()
        {
            return Height;
        }

        /// <summary>
        /// Builds a left-handed look-at view, resets rotation to identity, and builds the
        /// projection.
        /// </summary>
        public void InitializeCamera(Vector3 posValue, Vector3 targetValue, Vector3 upValue, float FovValue, int WidthValue, int HeightValue, float NearValue, float FarValue)
        {
            Position = posValue;
            LookAt = targetValue;
            Up = upValue;
            Fov = FovValue;
            Width = WidthValue;
            Height = HeightValue;
            Near = NearValue;
            Far = FarValue;

            ViewMatrix = Matrix.LookAtLH(Position, LookAt, Up);

            rotation = Matrix.Identity;

            UpdateCamera();

        }

        public void SetProjectionValues(float FovValue, int WidthValue, int HeightValue, float NearValue, float FarValue)
        {
            Fov = FovValue;
            Width = WidthValue;
            Height = HeightValue;
            Near = NearValue;
            Far = FarValue;

            UpdateCamera();
        }

        public void SetPosition(Vector3 posValue)
        {
            Position = posValue;

        }

        public void SetLookAt(Vector3 targetValue)
        {
            LookAt = targetValue;
        }



        public void SetUp(Vector3 upValue)
        {
            Up = upValue;
        }



        public Vector3 GetPosition()
        {
            return Position;
        }

        public Vector3 GetLookAt()
        {
            return LookAt;
        }

        public Vector3 GetUpAxis()
        {
            return Up;
        }

        public Matrix GetViewMatrix()
        {
            return ViewMatrix;
        }

        public Matrix GetProjectionMatrix()
        {
            return ProjectionMatrix;
        }



        /// <summary>
        /// Rebuilds only the projection, with aspect Width/Height, so 800×600 gives about 1.333.
        /// </summary>
        public void UpdateCamera()
        {

            ProjectionMatrix = Matrix.PerspectiveFovLH(Fov, (float)Width / (float)Height, Near, Far);
        }



        /// <summary>
        /// Overwrites LookAt with the Z unit vector transformed by the latest rotation step only,
        /// then post-multiplies the view by a translation of scale times that vector.
        /// </summary>
        public void MoveForward(float scale)
        {
            LookAt = Vector3.TransformCoordinate(Vector3.UnitZ, rotation);


            ViewMatrix *= Matrix.Translation(scale * LookAt);
        }



        /// <summary>
        /// Replaces the stored rotation with this single step, so turns add up in ViewMatrix while
        /// rotation keeps only the last one.
        /// </summary>
        public void Rotation(float y, float p, float r)
        {
            rotation = Matrix.RotationYawPitchRoll(y, p, r);

            ViewMatrix *= rotation;
        }

        public void Translation(float x, float y, float z)
        {
            ViewMatrix = Matrix.Multiply(ViewMatrix, Matrix.Translation(x, y, z));


        }




        /// <summary>
        /// Dots v with the first three components of each column, which multiplies v by the
        /// transpose of the upper 3×3 and ignores translation. The parameter hides the field of the
        /// same name.
        /// </summary>
        public Vector3 Multiply(Vector3 v, Matrix rotation)
        {
            float x = v.X * rotation.get_Columns(0).X + v.Y * rotation.get_Columns(0).Y + v.Z * rotation.get_Columns(0).Z;
            float y = v.X * rotation.get_Columns(1).X + v.Y * rotation.get_Columns(1).Y + v.Z * rotation.get_Columns(1).Z;
            float z = v.X * rotation.get_Columns(2).X + v.Y * rotation.get_Columns(2).Y + v.Z * rotation.get_Columns(2).Z;

            return new Vector3(x, y, z);
        }

        /// <summary>
        /// The projection picks up the new size only on the next UpdateCamera, which Render calls
        /// every frame.
        /// </summary>
        public void SetWidthHeight(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }
}
