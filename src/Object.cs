/*
 * Represents one scene object, either driven by a Farseer body or placed statically, drawn as a
 * textured quad. GetPosition reads the body when IsPhysics is set and ObjInf.Position otherwise,
 * and every physics helper does nothing when IsPhysics is false. InitializeGeometry builds a
 * two-triangle quad, binds it to the device's immediate context and keeps a CPU copy of its
 * corners. Pick uses those corners to cast a ray from screen pixels into the quad's local space.
 * Get2DPosition goes the other way, projecting the world position to screen pixels through the
 * SceneMgr camera. Dispose takes the body and mouse joint out of the world and releases both
 * texture views.
 */
using System;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using SlimDX.Direct3D11;
using SlimDX;
using Device = SlimDX.Direct3D11.Device;
using Buffer = SlimDX.Direct3D11.Buffer;
using PrimitiveTopology = SlimDX.Direct3D11.PrimitiveTopology;
using Resource = SlimDX.Direct3D11.Resource;

namespace LittleBigTable
{
    public class Object //물리 객체. 얘로 상속어쩌고 및 physics만 분리해놔서 물리엔진 라이브러리 뜯어낼 수 있음.
    {
        /// <summary>
        /// Members are written through this property, for example ObjectDepth, Index and Pickable,
        /// so it holds a reference type and the writes reach the shared instance. It must be
        /// assigned before the depth, index, position and picking methods run.
        /// </summary>
        public InitializeInf ObjInf { get; set; }
        public bool IsDisposed { set; get; }
        /// <summary>
        /// Gates every use of Body in this class. When it is false, position comes from
        /// ObjInf.Position and the joint, layer and enable methods return without effect.
        /// </summary>
        public bool IsPhysics { set; get; }
        public bool Picked;
        protected Body Body;
        public float Hit { set; get; }
        public float TotalHitBurden { set; get; }
        public bool IsDrawShadow { set; get; }
        public ObjectUIStatus Status { set; get; }
        public Vector2 RelToCenter;

        // Some objects don't need to be rendered since other object includes rendering code for that
        // It is for fixing calculating overhead when there are too many trains.
        public bool WillBeRendered { set; get; }

        // Mouse joint
        public FixedMouseJoint MouseJoint;

        /// <summary>
        /// Filled by InitializeGeometry with the same six corners written to the vertex buffer.
        /// Pick reads it three entries at a time, so calling Pick before InitializeGeometry would
        /// dereference null.
        /// </summary>
        private Vector3[] verticesPosition; // For Picking

        // Texture2D
        protected ShaderResourceView colorTextureRV;
        protected ShaderResourceView normalTextureRV;
        // Name of 2 kinds of texture for material shading
        protected string ColorTextureFileName;
        protected string NormalTextureFileName;

        //Object Generation
        public int GenerateRate;

        //Object has Petrified
        public bool Petrified;

        public SceneManager SceneMgr { get; set; }

        public void SetObjectDepth(float depth)
        {
            // GetPosition uses this depth as Z in both the physics and the static case, and Pick
            // uses it as the translation Z.
            this.ObjInf.ObjectDepth = depth;
        }

        public Object()
        {
            // New objects start unrendered with a generation rate of 1 until a caller changes
            // them.
            WillBeRendered = false;
            GenerateRate = 1;
            this.Petrified = false;
        }

        public float GetObjectDepth()
        {
            return ObjInf.ObjectDepth;
        }

        public void SetIndex(int idx)
        {
            ObjInf.Index = idx;
        }

        public int GetIndex()
        {
            return ObjInf.Index;
        }

        public virtual void Render(Shader shader, Device device, Lighting lighting, Camera camera, float castBoardZ)
        {
            // Need to be overrided by inheritors
        }

        /// <summary>
        /// Each non-null name is resolved through textureMgr.MatchTextures and wrapped in a new
        /// view. A null name leaves the existing view untouched. Always returns true.
        /// </summary>
        public bool SetTextures(Device device, Shader shader, string colorTextureFileName, string normalTextureFileName, TextureManager textureMgr)
        {
            // Create Shader Resource for color texture
            if (colorTextureFileName != null)
            {
                colorTextureRV = new ShaderResourceView(device, textureMgr.MatchTextures(device, colorTextureFileName));
            }

            //Create Shader Resource for normal texture
            if (normalTextureFileName != null)
            {
                normalTextureRV = new ShaderResourceView(device, textureMgr.MatchTextures(device, normalTextureFileName));
            }

            return true;
        }

        /// <summary>
        /// Unlike SetTextures, both names are used unconditionally. Both views must already exist,
        /// because their Disposed flag is read before they are replaced.
        /// </summary>
        public bool ChangeTextures(Device device, Shader shader, string colorTextureFileName, string normalTextureFileName, TextureManager textureMgr)
        {
            if (!colorTextureRV.Disposed)
                colorTextureRV.Dispose();
            colorTextureRV = new ShaderResourceView(device, textureMgr.MatchTextures(device, colorTextureFileName));

            if (!normalTextureRV.Disposed)
                normalTextureRV.Dispose();
            normalTextureRV = new ShaderResourceView(device, textureMgr.MatchTextures(device, normalTextureFileName));

            return true;
        }

        public void EnablePhysics()
        {
            if (IsPhysics)
                this.Body.Enabled = true;
        }

        public void DisablePhysics()
        {
            if (IsPhysics)
                this.Body.Enabled = false;
        }

        public SlimDX.Vector3 GetPosition()
        {
            // Z always comes from ObjInf.ObjectDepth, because the physics body only carries a 2D
            // position.
            if(IsPhysics)
                return new SlimDX.Vector3(Body.Position.X, Body.Position.Y, this.ObjInf.ObjectDepth);
            else
                return new SlimDX.Vector3(ObjInf.Position.X, ObjInf.Position.Y, this.ObjInf.ObjectDepth);
        }

        public Body GetBody()
        {
            return Body;
        }

        /// <summary>
        /// Creates a revolute joint between this body and the other object's body at the given
        /// local anchors and hands it to the world. Only this object's IsPhysics flag is checked.
        /// The joint is not stored, so the object cannot remove it later.
        /// </summary>
        public void AddJoint(World world, Object jointed, bool enableLimit, float maxMotorTorque, float motorSpeed, bool enableMotor, Microsoft.Xna.Framework.Vector2 localA, Microsoft.Xna.Framework.Vector2 localB)
        {
            if (IsPhysics)
            {
                RevoluteJoint joint = new RevoluteJoint(Body, jointed.GetBody(), localA, localB);
                joint.LimitEnabled = enableLimit;
                joint.MaxMotorTorque = maxMotorTorque;
                joint.MotorSpeed = motorSpeed;
                joint.MotorEnabled = enableMotor;

                world.AddJoint(joint);
            }
        }

        public void SetLayer(Category category)
        {
            if (IsPhysics)
            {
                // Setting both fields to the same category means this body collides only with
                // bodies whose category and mask bits overlap it under Farseer's mutual filter.
                Body.CollisionCategories = category;
                Body.CollidesWith = category;
            }
        }

        public void initializeMouseJoint(World world)
        {
            if (IsPhysics)
            {
                // Anchored at the body's current position. It is created disabled, so it applies
                // no force until a caller enables it. It is kept in MouseJoint so Dispose can
                // remove it from the world.
                MouseJoint = new FixedMouseJoint(Body, new Microsoft.Xna.Framework.Vector2(Body.Position.X, Body.Position.Y));
                MouseJoint.MaxForce = 500000;
                MouseJoint.Frequency = 100.1f;
                MouseJoint.Breakpoint = 50000;
                MouseJoint.Enabled = false;

                world.AddJoint(MouseJoint);
            }
        }

        public void SetPickable(bool pickable)
        {
            ObjInf.Pickable = pickable;
        }

        /// <summary>
        /// Resets the object to a live, released state, then builds a unit quad spanning -1..1 on X
        /// and Y at z = -0.2 and binds it as the current geometry.
        /// </summary>
        protected void InitializeGeometry(Device device)
        {
            this.IsDisposed = false;
            this.Status = ObjectUIStatus.Released;
            // Each vertex has 14 floats: position 3, texcoord 2, normal 3, tangent 3 and binormal
            // 3. This gives a stride of 56 bytes and element offsets 0, 12, 20, 32 and 44, which
            // match the input layout that Shader.CompileShader creates.
            float[] vertices = {
                // 3D Coordinates     // TexCoordinate    //Normal              //Tangent             //Binormal
                -1.0f, 1.0f, -0.2f,      0.0f, 0.0f,     0.0f, 0.0f, -1.0f,    1.0f, 0.0f, 0.0f,    0.0f, -1.0f, 0.0f, // Front
                1.0f, 1.0f, -0.2f,      1.0f, 0.0f,     0.0f, 0.0f, -1.0f,    1.0f, 0.0f, 0.0f,    0.0f, -1.0f, 0.0f,
                -1.0f, -1.0f, -0.2f,      0.0f, 1.0f,     0.0f, 0.0f, -1.0f,    1.0f, 0.0f, 0.0f,    0.0f, -1.0f, 0.0f,
				
	    	    -1.0f, -1.0f, -0.2f,      0.0f, 1.0f,     0.0f, 0.0f, -1.0f,    1.0f, 0.0f, 0.0f,    0.0f, -1.0f, 0.0f,
                1.0f, 1.0f, -0.2f,      1.0f, 0.0f,     0.0f, 0.0f, -1.0f,    1.0f, 0.0f, 0.0f,    0.0f, -1.0f, 0.0f,
                1.0f, -1.0f, -0.2f,      1.0f, 1.0f,     0.0f, 0.0f, -1.0f,    1.0f, 0.0f, 0.0f,    0.0f, -1.0f, 0.0f,
            };

            // Same positions as the vertex array, in the same order, so triangle i in Pick is
            // entries 3i..3i+2.
            verticesPosition = new Vector3[6]{  // For Picking
                new Vector3(-1.0f, 1.0f, -0.2f),
                new Vector3(1.0f, 1.0f, -0.2f),
                new Vector3(-1.0f, -1.0f, -0.2f),

                new Vector3(-1.0f, -1.0f, -0.2f),
                new Vector3(1.0f, 1.0f, -0.2f),
                new Vector3(1.0f, -1.0f, -0.2f),
            };

            // The triangles share no vertices, so each of the six indices is used once.
            short[] indices = {
				       0,1,2,  3,4,5
                    };

            // 14 floats × 4 bytes × 6 vertices = 336 bytes, exactly the size of the vertices
            // array.
            DataStream ds = new DataStream(14 * 4 * 6, true, true);
            ds.WriteRange(vertices);
            ds.Position = 0;

            Buffer vertexBuffer = new Buffer(device, ds, new BufferDescription()
            {
                BindFlags = BindFlags.VertexBuffer,
                CpuAccessFlags = CpuAccessFlags.None,
                OptionFlags = ResourceOptionFlags.None,
                SizeInBytes = (int)ds.Length,
                Usage = ResourceUsage.Default
            });
            ds.Dispose();

            // 2 bytes × 6 indices = 12 bytes, matching the 16-bit R16_UInt index format bound
            // below.
            ds = new DataStream(2 * 6, true, true);
            ds.WriteRange(indices);
            ds.Position = 0;

            Buffer indexBuffer = new Buffer(device, ds,
                new BufferDescription()
                {
                    BindFlags = BindFlags.IndexBuffer,
                    CpuAccessFlags = CpuAccessFlags.None,
                    OptionFlags = ResourceOptionFlags.None,
                    SizeInBytes = (int)ds.Length,
                    Usage = ResourceUsage.Default
                });
            ds.Dispose();

            // This binds device-wide state on the immediate context, so the next DrawIndexed uses
            // whichever object's buffers were bound last.
            device.ImmediateContext.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
            device.ImmediateContext.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(vertexBuffer, sizeof(float) * 14, 0));
            device.ImmediateContext.InputAssembler.SetIndexBuffer(indexBuffer, SlimDX.DXGI.Format.R16_UInt, 0);
            vertexBuffer.Dispose();
            indexBuffer.Dispose();
        }
        // 3D to 2D
        public Vector2 Get2DPosition()
        {
            Camera mainCamera;
            // Without a scene manager there is no camera, so the method returns (0,0).
            if (SceneMgr != null)
            {
                mainCamera = SceneMgr.GetCamera();
            }
            else
            {
                return new Vector2(0.0f, 0.0f);
            }
            Vector3 worldPosition = this.GetPosition();
            // Depth is dropped, so the point is projected as if it lay on the z = 0 plane.
            worldPosition.Z = 0.0f;
            // SlimDX uses row vectors, so dotting (X, Y, Z, 1) with column i of view×projection
            // gives clip coordinate i.
            Matrix mVM = mainCamera.GetViewMatrix() * mainCamera.GetProjectionMatrix();

            float x = worldPosition.X * mVM.get_Columns(0).X + worldPosition.Y * mVM.get_Columns(0).Y + worldPosition.Z * mVM.get_Columns(0).Z + mVM.get_Columns(0).W;
            float y = worldPosition.X * mVM.get_Columns(1).X + worldPosition.Y * mVM.get_Columns(1).Y + worldPosition.Z * mVM.get_Columns(1).Z + mVM.get_Columns(1).W;
            float z = worldPosition.X * mVM.get_Columns(2).X + worldPosition.Y * mVM.get_Columns(2).Y + worldPosition.Z * mVM.get_Columns(2).Z + mVM.get_Columns(2).W;
            float w = worldPosition.X * mVM.get_Columns(3).X + worldPosition.Y * mVM.get_Columns(3).Y + worldPosition.Z * mVM.get_Columns(3).Z + mVM.get_Columns(3).W;

            Vector2 scrCoordinate;
            // Dividing by w gives normalized device coordinates in -1..1. Y is negated because
            // screen Y grows downward.
            scrCoordinate.X = x / w;
            scrCoordinate.Y = -y / w;
            // Maps -1..1 to 0..1. For example, NDC x = 0 becomes 0.5, which is half the camera
            // width. NDC y = 1, after the flip, becomes 0, the top edge.
            scrCoordinate.X = scrCoordinate.X / 2 + 0.5f;
            scrCoordinate.Y = scrCoordinate.Y / 2 + 0.5f;
            Vector2 screenCoordinate;
            screenCoordinate.X = scrCoordinate.X * mainCamera.GetWidth();
            screenCoordinate.Y = scrCoordinate.Y * mainCamera.GetHeight();
            return screenCoordinate;
        }

        public bool Pick(float x, float y, out Vector3 worldPosition, Camera camera)
        {
            worldPosition = default(Vector3);
            // Non-pickable objects always report a miss and leave worldPosition at its default.
            if (ObjInf.Pickable)
            {
                Quaternion rotate = Quaternion.RotationAxis(new Vector3(0.0f, 0.0f, 1.0f), ObjInf.Angle);
                Quaternion center = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);
                // Builds the same kind of world matrix as Shader.SetRectangle: scale (Scale,
                // 0.01), rotation about Z by Angle, then translation to Position and depth. It
                // uses ObjInf.Position, not the body's position.
                Matrix worldMatrix = Matrix.Transformation(new Vector3(0, 0, 0), center, new Vector3(ObjInf.Scale, 0.01f), new Vector3(0, 0, 0), rotate, new Vector3(ObjInf.Position.X, ObjInf.Position.Y, ObjInf.ObjectDepth));

                Vector3 direction;
                Vector3 origin;

                // Convert world space to model's local space
                Vector3 v = default(Vector3);
                // Turns the pixel into a view-space ray direction. The pixel is converted to NDC
                // and divided by the projection's X and Y scale terms, with Z = 1 pointing forward
                // in a left-handed view. A pixel at width/2 gives X = 0, a ray straight ahead.
                v.X = (2.0f * x / camera.GetWidth() - 1f) / camera.GetProjectionMatrix().M11;
                v.Y = -(2.0f * y / camera.GetHeight() - 1f) / camera.GetProjectionMatrix().M22;
                v.Z = 1.0f;

                // Inverting world×view maps view space back into the quad's model space, where the
                // stored corners live.
                Matrix mWV = worldMatrix * camera.GetViewMatrix();
                Matrix m;
                Matrix.Invert(ref mWV, out m);
                // Only the upper 3×3 of the inverse is applied, because a direction takes no
                // translation.
                direction.X = v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31;
                direction.Y = v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32;
                direction.Z = v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33;

                // The camera sits at the view-space origin, so its model-space position is the
                // translation row of the inverse.
                origin.X = m.M41;
                origin.Y = m.M42;
                origin.Z = m.M43;

                // Iterate trianlges in mesh to find picking collision
                int verticesPosId = 0;

                // Tests the two triangles in order and returns at the first hit, so the result
                // reflects triangle 0 when both would hit.
                for (int i = 0; i < 2; i++)
                {
                    Vector3 v0 = verticesPosition[verticesPosId];
                    verticesPosId++;
                    Vector3 v1 = verticesPosition[verticesPosId];
                    verticesPosId++;
                    Vector3 v2 = verticesPosition[verticesPosId];
                    verticesPosId++;

                    // Check intersection between Ray and Triangle
                    float t = 0f, u = 0f, v_ = 0f;
                    if (IntersectTriangle(origin, direction, v0, v1, v2, ref t, ref u, ref v_))
                    {
                        // The hit point is found in model space, then each world coordinate is
                        // taken as the dot of (point, 1) with a column of worldMatrix.
                        Vector3 worldVertexPosition = origin + direction * t;
                        float worldX = worldVertexPosition.X * worldMatrix.get_Columns(0).X + worldVertexPosition.Y * worldMatrix.get_Columns(0).Y + worldVertexPosition.Z * worldMatrix.get_Columns(0).Z + worldMatrix.get_Columns(0).W;
                        float worldY = worldVertexPosition.X * worldMatrix.get_Columns(1).X + worldVertexPosition.Y * worldMatrix.get_Columns(1).Y + worldVertexPosition.Z * worldMatrix.get_Columns(1).Z + worldMatrix.get_Columns(1).W;
                        float worldZ = worldVertexPosition.X * worldMatrix.get_Columns(2).X + worldVertexPosition.Y * worldMatrix.get_Columns(2).Y + worldVertexPosition.Z * worldMatrix.get_Columns(2).Z + worldMatrix.get_Columns(2).W;
                        worldPosition = new Vector3(worldX, worldY, worldZ);

                        return true;
                    }
                }
                return false;
            }
            else return false;
        }

        /// <summary>
        /// Möller–Trumbore ray/triangle test. On success, t is the distance along dir in units of
        /// dir, and u and v are barycentric weights of v1 and v2.
        /// </summary>
        private bool IntersectTriangle(Vector3 orig, Vector3 dir, Vector3 v0, Vector3 v1, Vector3 v2,
                    ref float t, ref float u, ref float v)
        {
            // Find vectors for two edges sharing vert 0
            Vector3 edge1 = v1 - v0;
            Vector3 edge2 = v2 - v0;

            // Begin calculating determinant - also used to calculate U parameter
            Vector3 pvec;
            Vector3.Cross(ref dir, ref edge2, out pvec);

            // If determinant is near zero, ray lies in plane of triangle
            float det = Vector3.Dot(edge1, pvec);

            Vector3 tvec;
            // Flipping tvec and det keeps det positive, so triangles are hit from either side.
            if (det > 0)
            {
                tvec = orig - v0;
            }
            else
            {
                tvec = v0 - orig;
                det = -det;
            }

            // A determinant below 0.0001 means the ray is almost parallel to the triangle's plane,
            // and it is rejected.
            if (det < 0.0001f)
                return false;

            // Calculate U parameter and test bound
            u = Vector3.Dot(tvec, pvec);
            // u and v are checked against det before dividing, so misses cost no division. After
            // scaling, a hit has u, v ≥ 0 and u + v ≤ 1.
            if ((u < 0.0f) || (u > det))
                return false;

            // Prepare to test V parameter
            Vector3 qvec;
            Vector3.Cross(ref tvec, ref edge1, out qvec);

            // Calculate V parameter and test bound
            v = Vector3.Dot(dir, qvec);
            if ((v < 0.0f) || (u + v > det))
                return false;

            // Calculate t, scale parameters, ray intersects triangle
            t = Vector3.Dot(edge2, qvec);
            // A single reciprocal scales all three results.
            float invDet = 1.0f / det;
            t *= invDet;
            u *= invDet;
            v *= invDet;

            return true;
        }

        public void Dispose(World world)
        {
            // Both the body and the mouse joint are removed from the world here, so
            // initializeMouseJoint must have run for physics objects. Both texture views must also
            // exist before this call.
            if (IsPhysics)
            {
                world.RemoveBody(Body);
                world.RemoveJoint(MouseJoint);
            }
            colorTextureRV.Dispose();
            normalTextureRV.Dispose();

            this.IsDisposed = true;
        }
    }
}
