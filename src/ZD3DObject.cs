/*
 * Represents one rigid object that is both moved by a small physics step and drawn with Direct3D
 * 11 through SlimDX. Geometry comes from either createCube or SetGeometry. Both pack each vertex
 * into 14 interleaved floats and build vertex and index buffers. Render rebuilds those buffers and
 * composes worldMatrix from Scale, quaternion and Position. It then hands the textures and
 * transform to the Shader and refreshes the world-space copies of vertices and faces. Motion is
 * advanced by an Euler, midpoint or RK4 step, each taking acceleration from SolveAccelerate, which
 * sums the registered Constraint objects. The collision helpers use the bounding Radius or those
 * world-space copies, so they depend on the worldMatrix left by the latest Render.
 */
using SlimDX;
using SlimDX.Direct3D11;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Buffer = SlimDX.Direct3D11.Buffer;

namespace LittleBigTable
{
    /// <summary>
    /// One simulated and renderable body: the public vector fields are the integration state, and
    /// the private arrays and buffers hold the mesh in model and world space.
    /// </summary>
    public class ZD3DObject
    {
        // Object 's matrix
        private Matrix worldMatrix;
        // Turns model normals into world normals: the inverse transpose of worldMatrix
        private Matrix normalMatrix;
        /// <summary>
        /// Every constraint here adds to the acceleration in SolveAccelerate; the list starts
        /// empty, so a fresh object keeps a constant velocity.
        /// </summary>
        public List<Constraint> ConstraintList;
        // Position
        public Vector3 Position;
        /// <summary>
        /// Position1 to Position4, Velocity1 to Velocity4 and Accelerate1 to Accelerate4 hold the
        /// stage values of MidPointSolver and RungeKutta4; they are overwritten on every step and
        /// only read inside those methods.
        /// </summary>
        public Vector3 Position1;
        public Vector3 Position2;
        public Vector3 Position3;
        public Vector3 Position4;
        // Scale
        public Vector3 Scale;
        /// <summary>
        /// Index into WorldVertics of the vertex last picked by SupportPoint; it is 0 when
        /// WorldVertics is empty.
        /// </summary>
        public int indexSplit;
        // Velocity 
        public Vector3 Velocity;
        public Vector3 Velocity1;
        public Vector3 Velocity2;
        public Vector3 Velocity3;
        public Vector3 Velocity4;
        // Angular Velocity
        public Vector3 AngleAxis;
        // Acceleraqtion
        public Vector3 Accelerate;
        public Vector3 Accelerate1;
        public Vector3 Accelerate2;
        public Vector3 Accelerate3;
        public Vector3 Accelerate4;
        // vertices with position in world
        public Vertex[] WorldVertics;
        // indices
        public List<int> indices;
        /// <summary>
        /// Bounding-sphere radius in scaled model units, set only by SetGeometry; a cube from
        /// createCube keeps 0.
        /// </summary>
        public float Radius;
        /// <summary>
        /// Byte stride of one packed vertex: 14 floats times 4 bytes gives 56.
        /// </summary>
        int vertexSize;
        SlimDX.Direct3D11.Buffer vertexBuffer;
        /// <summary>
        /// Interleaved GPU vertex data: for each vertex, position (3), texture coordinate (2),
        /// normal (3), tangent (3) and binormal (3), in that order.
        /// </summary>
        public float[] vertices;
        /// <summary>
        /// Orientation used for worldMatrix and passed to the shader. It keeps the all-zero default
        /// of the struct until SetRotation, MultiplyRotation or EularSover assigns it.
        /// </summary>
        SlimDX.Quaternion quaternion;
        // Angle
        public float Angle;
        /// <summary>
        /// Radians per second added to Angle by EularSover only; the midpoint and RK4 steps leave
        /// Angle and the orientation alone.
        /// </summary>
        public float AngularVelocity;
        // Mass
        public float Mass;
        protected ShaderResourceView colorTextureRV;
        protected ShaderResourceView normalTextureRV;
        private bool isStatic;
        /// <summary>
        /// Triangles in model space. WorldPositionFace holds the same triangles after worldMatrix
        /// and normalMatrix, refreshed by UpdateFaces.
        /// </summary>
        private Face[] PositionFace;
        private Face[] WorldPositionFace;
        /// <summary>
        /// 16-bit indices written to the index buffer, so any index must fit in a short.
        /// </summary>
        public short[] Faces;
        public Vertex[] Vertices;
        /// <summary>
        /// Plain copy of the vertex positions, filled only by createCube.
        /// </summary>
        public Vector3[] verticesPosition;
        // Useful for free vertex shader and not for CPU vertex shader
        int vertexCount;

        /// <summary>
        /// Loads the textures at once, so the device and texture manager must be ready; Scale
        /// starts at 10 on each axis and Mass at 500.
        /// </summary>
        public ZD3DObject(Device device, Shader shader, string colorName, 
            string normalName, TextureManager textureMgr)
        {
            Position = new Vector3(0, 0, 0);
            Velocity = new Vector3(0, 0, 0);
            Accelerate = new Vector3(0, 0, 0);
            Scale = new Vector3(10, 10, 10);
            SetTextures(device, shader, colorName, normalName, textureMgr);
            Mass = 500;
            ConstraintList = new List<Constraint>();
        }
        
        #region Collision

        // Collision dectection of Object to Object
        public bool CollisionDetectionObj2Obj(ZD3DObject obj)
        {
            // Only the position difference affects the result below; relative_velocity is not
            // used.
            Vector3 relative_velocity = this.Velocity - obj.Velocity;
            Vector3 relative_position = (this.Position - obj.Position);
            float sum_R = this.Radius + obj.Radius;
            // (x1 - x2)2 + (y1 - y2)2 + (z1 - z2)2 = (r1 + r2)2
            float f_dot_f = relative_position.X * relative_position.X + 
                relative_position.Y * relative_position.Y + 
                relative_position.Z * relative_position.Z - 
                sum_R * sum_R;
            if (f_dot_f < 0)
            {
                return true;
            }
            return false;
        }

        public bool NarrowphaseCollisionDetection(ZD3DObject obj)
        {
            // trinangles detection;
            for (int i = 0; i < PositionFace.Length; i++)
            {
                for (int j = 0; j < obj.PositionFace.Length; j++)
                {
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the world-space vertex that lies furthest along Direction, measured from
        /// Position. Direction need not be normalised, since only the order of the dot products
        /// matters. WorldVertics is rebuilt first from the current worldMatrix, which Render sets.
        /// </summary>
        public Vector3 SupportPoint(Vector3 Direction)
        {
            Vector3 Point;
            // Starting from the lowest float lets the first finite product win. With an empty
            // WorldVertics the loop does not run, so the result is Vector3.Zero and indexSplit is
            // 0.
            float maxProduct = Single.MinValue;
            Point = Vector3.Zero;
            UpdateVertices(); // update worldvertics!
            int maxIndex = 0;
                for (int j = 0; j < WorldVertics.Length; j++)
                {
                    Vector3 vertex = WorldVertics[j].pos - Position;
                    // Calculate the vector from center to the point and take the dot product
                    // with the given direction.
                    float product = Vector3.Dot(Direction, vertex);
                    // Updates if we have a new vertex in the support direction
                    if (product > maxProduct)
                    {
                        maxProduct = product;
                        maxIndex = j;
                        Point = WorldVertics[j].pos;
                    }
                }
            indexSplit = maxIndex;
            
            return Point;
        }

        /// <summary>
        /// Intersects segment vLineStart to vLineEnd with the plane through vPointInPlane with
        /// normal vPlaneNormal. On success it writes the hit point into vIntersection and returns
        /// true; otherwise vIntersection is left unchanged.
        /// </summary>
        private bool getLinePlaneIntersectionPoint(Vector3 vLineStart, 
            Vector3 vLineEnd, Vector3 vPointInPlane, 
            Vector3 vPlaneNormal, ref Vector3 vIntersection)
        {
            Vector3 vLine;

            vLine.X = vLineEnd.X - vLineStart.X;
            vLine.Y = vLineEnd.Y - vLineStart.Y;
            vLine.Z = vLineEnd.Z - vLineStart.Z;

            Vector3 vt;
            float fDotProduct = Vector3.Dot(vLine, vPlaneNormal);

            // If the dot product is not close to zero then the lines are not parallel
            // The only problem with this is the round off of a floating point unint, 
            // if the line is almost parallel then the dotproduct could come back as
            // very VERY small, which would cause the vLine to have a huge length.
            // Because of this we compare the dot product against a small epsilon.
            if (Math.Abs(fDotProduct) >= 0.001f)
            {
                // start to calculate percentage offset of intersection in first part of the equation
                vt.X = vPointInPlane.X - vLineStart.X;
                vt.Y = vPointInPlane.Y - vLineStart.Y;
                vt.Z = vPointInPlane.Z - vLineStart.Z;

                // finish with the equation
                float fPosOffset = Vector3.Dot(vt, vPlaneNormal);

                // Fraction t along the segment from start to end. Example: start (0,0,-1), end
                // (0,0,1), plane z = 0 with normal (0,0,1) gives 1 / 2 = 0.5, so the hit is at
                // (0,0,0).
                float ptValue = fPosOffset / fDotProduct;

                // Now assuming that percentage is between 0 to 1, we get the point by adding a percentage along the vector
                // Make sure the percentage is between 0 and 1, which is on the line segment
                if (ptValue < 0 || ptValue > 1)
                {
                    // Warning: dev should check if line is segment before passing it through!
                    return false;
                }

                // Finally our equation is:  vIntersection = vLineStart + (vLine*percentage)
                vIntersection.X = vLineStart.X + vLine.X * ptValue;
                vIntersection.Y = vLineStart.Y + vLine.Y * ptValue;
                vIntersection.Z = vLineStart.Z + vLine.Z * ptValue;

                return true;
            }

            // return false if no intersection point was calculated
            return false;
        }

        /// <summary>
        /// Decides containment by summing the angles that the triangle's corners subtend at the
        /// point. Inside a triangle they add up to a full turn, and outside to less. The point is
        /// assumed to lie in the triangle's plane already, as getLinePlaneIntersectionPoint
        /// guarantees.
        /// </summary>
        private bool isPointInsideTriangle(Vector3 vIntersectionPoint, 
            Face tri)
        {
            Vector3[] vVectors = new Vector3[3];
            float angle = 0.0f;

            // find the angle between vertice1 and vertice2
            vVectors[0] = vIntersectionPoint - tri.v1;
            vVectors[0].Normalize();

            // find the angle between vertice1, and vertice3
            vVectors[1] = vIntersectionPoint - tri.v2;
            vVectors[1].Normalize();

            // find the angle between vertice2, and vertice3
            vVectors[2] = vIntersectionPoint - tri.v3;
            vVectors[2].Normalize();

            // Sum up the 3 angles from the different vectors
            angle = (float)(Math.Acos(Vector3.Dot(vVectors[0], vVectors[1])));
            angle += (float)(Math.Acos(Vector3.Dot(vVectors[1], vVectors[2])));
            angle += (float)(Math.Acos(Vector3.Dot(vVectors[2], vVectors[0])));

            // 6.28 sits about 0.0032 below 2π, so the 0.01 window still accepts a sum of exactly
            // 2π along with small arccos rounding.
            if (Math.Abs(angle - 6.28f) < 0.01f)　// Treat Arccosing Error!
            {
                return true;
            }

            // If the angle is close to 360 degrees, then we are inside the triangle.
            // Otherwise, we are somewhere outside the triangle.
            return false;
        }

        /// <summary>
        /// Tests whether any edge of f2 (placed by obj.worldMatrix) crosses the interior of f1
        /// (placed by this worldMatrix). Only f2's edges are tested against f1's plane, so argument
        /// order changes which contacts are seen.
        /// </summary>
        public bool Face2Face(Face f1,Face f2, ZD3DObject obj)
        {
            Face triangle1 = new Face();
            triangle1.v1 = Multiply(f1.v1, worldMatrix);
            triangle1.v2 = Multiply(f1.v2, worldMatrix);
            triangle1.v3 = Multiply(f1.v3, worldMatrix);
            
            Face triangle2 = new Face();
            triangle2.v1 = Multiply(f2.v1, obj.worldMatrix);
            triangle2.v2 = Multiply(f2.v2, obj.worldMatrix);
            triangle2.v3 = Multiply(f2.v3, obj.worldMatrix);
            bool flag = false;
            Vector3 vIntersection = new Vector3(0,0,0);

            Vector3 edge1 = triangle1.v2 - triangle1.v1;
            Vector3 edge2 = triangle1.v3 - triangle1.v1;
            // The unnormalised cross product of two edges serves as the plane normal; its length
            // scales the parallel threshold in getLinePlaneIntersectionPoint.
            Vector3 dir = Vector3.Cross(edge1, edge2);
            // test first plane
            flag = getLinePlaneIntersectionPoint(triangle2.v1, triangle2.v2,
                triangle1.v1, dir, ref vIntersection);
            // Each of the three edges is tried in turn and the method returns on the first edge
            // whose plane hit falls inside triangle1.
            if (flag)
            {
                if (isPointInsideTriangle(vIntersection, triangle1))
                {
                    return true;
                }
            }
            flag = getLinePlaneIntersectionPoint(triangle2.v2, triangle2.v3,
                triangle1.v1, dir, ref vIntersection);
            if (flag)
            {
                if (isPointInsideTriangle(vIntersection, triangle1))
                {
                    return true;
                }
            }
            flag = getLinePlaneIntersectionPoint(triangle2.v3, triangle2.v1,
                triangle1.v1, dir, ref vIntersection);
            if (flag)
            {
                if (isPointInsideTriangle(vIntersection, triangle1))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
        /// <summary>
        /// Transforms a point as a row vector: x = v·(M11,M21,M31) + M41, and so on. The fourth row
        /// therefore supplies the translation, which suits matrices built by Matrix.Transformation.
        /// Despite the parameter name, the full affine matrix is applied, translation included.
        /// </summary>
        public Vector3 Multiply(Vector3 v, Matrix rotation)
        {
            float x = v.X * rotation.get_Columns(0).X + v.Y * rotation.get_Columns(0).Y + v.Z * rotation.get_Columns(0).Z + rotation.get_Columns(0).W;
            float y = v.X * rotation.get_Columns(1).X + v.Y * rotation.get_Columns(1).Y + v.Z * rotation.get_Columns(1).Z + rotation.get_Columns(1).W;
            float z = v.X * rotation.get_Columns(2).X + v.Y * rotation.get_Columns(2).Y + v.Z * rotation.get_Columns(2).Z + rotation.get_Columns(2).W;
            return new Vector3(x, y, z);
        }
        
        /// <summary>
        /// Replaces the orientation with a rotation of angle radians about angleAxis. EularSover
        /// rebuilds quaternion from AngleAxis and Angle, so this lasts only until the next Euler
        /// step.
        /// </summary>
        public void SetRotation(float angle, Vector3 angleAxis)
        {
            quaternion = Quaternion.RotationAxis(angleAxis, angle);
        }

        /// <summary>
        /// Composes a further rotation onto the current orientation. If quaternion still holds its
        /// all-zero default, the product stays zero.
        /// </summary>
        public void MultiplyRotation(float angle, Vector3 angleAxis)
        {
            quaternion = Quaternion.Multiply(quaternion,
                Quaternion.RotationAxis(angleAxis, angle));
        }

        #region OdeSolvers
        /// <summary>
        /// Explicit Euler step. Position moves with the old velocity, then velocity takes the
        /// acceleration evaluated at the new position. Example: with no constraints and Velocity
        /// (1,0,0), dt 0.1 moves Position by 0.1 on X and leaves Velocity unchanged.
        /// </summary>
        public void EularSover(float dt)
        {
            Position = Position + (dt * Velocity);
            Velocity = Velocity + (dt * SolveAccelerate(Position, Velocity, dt));
            Angle += AngularVelocity * dt;
            // A single wrap keeps Angle inside about ±2π as long as one step turns less than a
            // full circle. Example: 6.4 becomes 6.4 - 6.283 ≈ 0.117.
            if (Angle > 2 * Math.PI) 
            {
                Angle = (float)(Angle - 2 * Math.PI);
            }
            if (Angle < -2 * Math.PI)
            {
                Angle = (float)(Angle + 2 * Math.PI);
            }
            quaternion = Quaternion.RotationAxis(AngleAxis, Angle);
            // Evaluates the constraints a second time, now with the updated velocity. Accelerate
            // therefore reflects the state at the end of the step, not the value used for the
            // velocity update.
            Accelerate = SolveAccelerate(Position, Velocity, dt);
        }
        public void AddConstraint(Constraint constraint)
        {
            this.ConstraintList.Add(constraint);
        }
        // Midpoint Sover (RK2)
        public void MidPointSolver(float dt)
        {
            this.Position1 = this.Position;
            this.Velocity1 = this.Velocity;
            this.Accelerate1 = SolveAccelerate(Position1, Velocity1, 0.0f);
            this.Position2 = this.Position + (0.5f * Velocity1 * dt);
            this.Velocity2 = this.Velocity + (0.5f * Accelerate1 * dt);
            this.Accelerate2 = SolveAccelerate(Position2, Velocity2, dt / 2);
            // The full step starts from the original Position and Velocity. The stage fields only
            // supply the midpoint slopes.
            this.Position += Velocity2 * dt;
            this.Velocity += Accelerate2 * dt;
            this.Accelerate = Accelerate2; // update to the newest
        }

        //Runge Kutta 4(RK4)
        public void RungeKutta4(float dt)
        {
            Position1 = Position;
            Velocity1 = Velocity;
            Accelerate1 = SolveAccelerate(Position1, Velocity1, 0.0f);
            Position2 = Position + 0.5f * Velocity1 * dt;
            Velocity2 = Velocity + 0.5f * Accelerate1 * dt;
            Accelerate2 = SolveAccelerate(Position2, Velocity2, dt / 2);
            Position3 = Position + 0.5f * Velocity2 * dt;
            Velocity3 = Velocity + 0.5f * Accelerate2 * dt;
            Accelerate3 = SolveAccelerate(Position3, Velocity3, dt / 2);
            Position4 = Position + Velocity3 * dt;
            Velocity4 = Velocity + Accelerate3 * dt;
            Accelerate4 = SolveAccelerate(Position4, Velocity4, dt);
            // With constant velocity v, all four velocity stages equal v, so the weights sum to 6
            // and Position advances by exactly v·dt.
            Position = Position + (dt / 6) *
                (Velocity1 + 2 * Velocity2 + 2 * Velocity3 + Velocity4);
            Velocity = Velocity + (dt / 6) *
                (Accelerate1 + 2 * Accelerate2 + 2 * Accelerate3 + Accelerate4);
            // Stores the same weighted average that moved Velocity, so Accelerate matches the
            // acceleration actually applied over this step.
            Accelerate = (Accelerate1 + 2 * Accelerate2 + 2 * Accelerate3
                + Accelerate4) / 6;
        }
        #endregion

        // Function for accelerate
        public Vector3 SolveAccelerate(Vector3 position,
            Vector3 velocity, float dt)
        {
            Vector3 Acc = new Vector3(0, 0, 0);
            foreach (Constraint constraint in ConstraintList)
            {
                constraint.SolveConstraint(ref Acc, velocity, position);
            }
            return Acc;
        }
        /// <summary>
        /// A null file name leaves the matching view as it was, which is null if it was never set.
        /// The method returns true in every case, and the shader argument is not used.
        /// </summary>
        public bool SetTextures(Device device, Shader shader,
            string colorTextureFileName, string normalTextureFileName,
            TextureManager textureMgr)
        {
            // Color Texture
            if (colorTextureFileName != null)
            {
                colorTextureRV = new ShaderResourceView(device,
                    textureMgr.MatchTextures(device, colorTextureFileName));
            }
            if (normalTextureFileName != null)
            {
                normalTextureRV = new ShaderResourceView(device,
                    textureMgr.MatchTextures(device, normalTextureFileName));
            }
            return true;
        }
        /// <summary>
        /// Per-frame draw. It uploads the buffers, builds worldMatrix and normalMatrix, binds the
        /// textures, issues the draw through the shader, and finally refreshes the CPU-side world
        /// copies. Those copies are what SupportPoint and UpdateFaces users read, so they lag until
        /// the first Render.
        /// </summary>
        public void Render(Shader shader, Device device,
            Lighting lighting, Camera camera)
        {
            // Set The Vertices include right normals and binomals cool
            UpdateVertices(device);

            // Calculate 'local to world' matrix
            // Second to calculate the 3D Object in world Space
            Quaternion Rotation = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);
            // Scales about the origin, rotates by quaternion about the origin, then translates by
            // Position; the transform is applied in that order.
            worldMatrix = Matrix.Transformation(
                new Vector3(0.0f, 0.0f, 0.0f), Rotation, Scale,
                new Vector3(0.0f, 0.0f, 0.0f), quaternion, Position);
            // The inverse transpose keeps transformed normals perpendicular to surfaces even when
            // Scale differs between axes. A plain worldMatrix would skew them.
            normalMatrix = Matrix.Transpose(Matrix.Invert(worldMatrix));

            // The effect must declare resources named colorTexture and normalTexture, or these
            // lookups will not bind the views.
            shader.GetEffect().GetVariableByName("colorTexture").AsResource().SetResource(
                colorTextureRV);
            shader.GetEffect().GetVariableByName("normalTexture").AsResource().SetResource(
                normalTextureRV);
            // Set the shader parameters
            shader.Set3DModel(device, Position, Scale, quaternion, 1.0f);

            // vertexCount is the number of indices or vertices to draw: 36 for the cube, or the
            // index count after SetGeometry.
            shader.Render(device,lighting,camera,vertexCount);
            // Update
            UpdateFaces();
            UpdateVertices();
        }
        /* Flat Shader */
        public void createCube(Device device)
        {
            // Cube
            vertexCount = 36;
            Vertices = new Vertex[vertexCount];
            // The 12 face slots are allocated but left null. WorldPositionFace and WorldVertics
            // are set empty below, so UpdateFaces and UpdateVertices do nothing for a cube.
            PositionFace = new Face[12];
            // Front
            Vertices[0] = new Vertex(new float[] { -1, 1, -1, 0, 0, 0, 0, -1 });
            Vertices[1] = new Vertex(new float[] { 1, 1, -1, 1, 0, 0, 0, -1 });
            Vertices[2] = new Vertex(new float[] { -1, -1, -1, 0, 1, 0, 0, -1 });
            Vertices[3] = new Vertex(new float[] { -1, -1, -1, 0, 1, 0, 0, -1 });
            Vertices[4] = new Vertex(new float[] { 1, 1, -1, 1, 0, 0, 0, -1 });
            Vertices[5] = new Vertex(new float[] { 1, -1, -1, 1, 1, 0, 0, -1 });
            // Left
            Vertices[6] = new Vertex(new float[] { 1, 1, -1, 0, 0, 1, 0, 0 });
            Vertices[7] = new Vertex(new float[] { 1, 1, 1, 1, 0, 1, 0, 0 });
            Vertices[8] = new Vertex(new float[] { 1, -1, -1, 0, 1, 1, 0, 0 });
            Vertices[9] = new Vertex(new float[] { 1, -1, -1, 0, 1, 1, 0, 0 });
            Vertices[10] = new Vertex(new float[] { 1, 1, 1, 1, 0, 1, 0, 0 });
            Vertices[11] = new Vertex(new float[] { 1, -1, 1, 1, 1, 1, 0, 0 });
            //back
            Vertices[12] = new Vertex(new float[] { 1, 1, 1, 0, 0, 0, 0, 1 });
            Vertices[13] = new Vertex(new float[] { -1, 1, 1, 1, 0, 0, 0, 1 });
            Vertices[14] = new Vertex(new float[] { 1, -1, 1, 0, 1, 0, 0, 1 });
            Vertices[15] = new Vertex(new float[] { 1, -1, 1, 0, 1, 0, 0, 1 });
            Vertices[16] = new Vertex(new float[] { -1, 1, 1, 1, 0, 0, 0, 1 });
            Vertices[17] = new Vertex(new float[] { -1, -1, 1, 1, 1, 0, 0, 1 });
            
            // Right 
            Vertices[18] = new Vertex(new float[] { -1, 1, 1, 0, 0, -1, 0, 0 });
            Vertices[19] = new Vertex(new float[] { -1, 1, -1, 1, 0, -1, 0, 0 });
            Vertices[20] = new Vertex(new float[] { -1, -1, 1, 0, 1, -1, 0, 0 });
            Vertices[21] = new Vertex(new float[] { -1, -1, 1, 0, 1, -1, 0, 0 });
            Vertices[22] = new Vertex(new float[] { -1, 1, -1, 1, 0, -1, 0, 0 });
            Vertices[23] = new Vertex(new float[] { -1, -1, -1, 1, 1, -1, 0, 0 });
            // TOP
            Vertices[24] = new Vertex(new float[] { -1, 1, 1, 0, 0, 0, 1, 0 });
            Vertices[25] = new Vertex(new float[] { 1, 1, 1, 1, 0, 0, 1, 0 });
            Vertices[26] = new Vertex(new float[] { -1, 1, -1, 0, 1, 0, 1, 0 });
            Vertices[27] = new Vertex(new float[] { -1, 1, -1, 0, 1, 0, 1, 0 });
            Vertices[28] = new Vertex(new float[] { 1, 1, 1, 1, 0, 0, 1, 0 });
            Vertices[29] = new Vertex(new float[] { 1, 1, -1, 1, 1, 0, 1, 0 });

            // Bottom
            Vertices[30] = new Vertex(new float[] { -1, -1, -1, 0, 0, 0, -1, 0 });
            Vertices[31] = new Vertex(new float[] { 1, -1, -1, 1, 0, 0, -1, 0 });
            Vertices[32] = new Vertex(new float[] { -1, -1, 1, 0, 1, 0, -1, 0 });
            Vertices[33] = new Vertex(new float[] { -1, -1, 1, 0, 1, 0, -1, 0 });
            Vertices[34] = new Vertex(new float[] { 1, -1, -1, 1, 0, 0, -1, 0 });
            Vertices[35] = new Vertex(new float[] { 1, -1, 1, 1, 1, 0, -1, 0 });
            // Assigning fields through the foreach variable means Vertex is a reference type here,
            // so this clears the stored entries. Their normals are then filled in by
            // CalculateNormalTangentBinormal.
            foreach (Vertex v in Vertices)
            {
                v.binormal = new Vector3(0, 0, 0);
                v.tangent = new Vector3(0, 0, 0);
                v.normal = new Vector3(0, 0, 0);
            }
            WorldPositionFace = new Face[0]; 
            WorldVertics = new Vertex[0];
            CalculateNormalTangentBinormal();
            // 14 floats per vertex for 36 vertices gives 504 floats, or 2016 bytes at the 56-byte
            // stride.
            vertices = new float[14 * vertexCount];
            // load the vertex array and index array with data
            int index1 = 0;
            for (int i = 0; i < vertexCount; i++)
            {
                vertices[index1] = Vertices[i].pos.X;
                index1++;
                vertices[index1] = Vertices[i].pos.Y;
                index1++;
                vertices[index1] = Vertices[i].pos.Z;
                index1++;
                vertices[index1] = Vertices[i].tex.X;
                index1++;
                vertices[index1] = Vertices[i].tex.Y;
                index1++;
                vertices[index1] = Vertices[i].normal.X;
                index1++;
                vertices[index1] = Vertices[i].normal.Y;
                index1++;
                vertices[index1] = Vertices[i].normal.Z;
                index1++;
                vertices[index1] = Vertices[i].tangent.X;
                index1++;
                vertices[index1] = Vertices[i].tangent.Y;
                index1++;
                vertices[index1] = Vertices[i].tangent.Z;
                index1++;
                vertices[index1] = Vertices[i].binormal.X;
                index1++;
                vertices[index1] = Vertices[i].binormal.Y;
                index1++;
                vertices[index1] = Vertices[i].binormal.Z;
                index1++;
            }
            verticesPosition = new Vector3[vertexCount];
            for (int i = 0; i < vertexCount; i++)
            {
                verticesPosition[i] = Vertices[i].pos;
            }
            // Because every triangle has its own vertices, the index list is just 0, 1, 2 and so
            // on, one index per vertex.
            int indexCount = vertexCount;
            short[] indices = new short[indexCount];
            for (int i = 0; i < indexCount; i++)
            {
                indices[i] = (short)i;
            }

            // Fill the vertex array
            vertexSize = 1 * 14 * sizeof(float);
            SlimDX.DataStream vertexStream = new SlimDX.DataStream(vertexCount * vertexSize, true, true);
            vertexStream.WriteRange(this.vertices);
            vertexStream.Position = 0;
            // Create the vertex buffer
            // Creating the vertex buffer
            vertexBuffer = new Buffer(device, vertexStream,
                new BufferDescription()
                {
                    BindFlags = BindFlags.VertexBuffer,
                    CpuAccessFlags = CpuAccessFlags.None,
                    OptionFlags = ResourceOptionFlags.None,
                    SizeInBytes = (int)vertexStream.Length,
                    Usage = ResourceUsage.Default
                });
            // Release the vertex array
            vertexStream.Dispose();
            // Fill the index array
            SlimDX.DataStream indexStream = new SlimDX.DataStream(indexCount * sizeof(short), true, true);
            indexStream.WriteRange(indices);
            indexStream.Position = 0;
            // Create the index buffer
            Buffer indexBuffer = new Buffer(device, indexStream,
                new BufferDescription()
                {
                    BindFlags = BindFlags.IndexBuffer,
                    CpuAccessFlags = CpuAccessFlags.None,
                    OptionFlags = ResourceOptionFlags.None,
                    SizeInBytes = (int)indexStream.Length,
                    Usage = ResourceUsage.Default
                });
            // Release the index array. 
            indexStream.Dispose();
            // setting 
            this.Faces = indices;
            device.ImmediateContext.InputAssembler.PrimitiveTopology = SlimDX.Direct3D11.PrimitiveTopology.TriangleList;
            device.ImmediateContext.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(vertexBuffer, vertexSize, 0));
            device.ImmediateContext.InputAssembler.SetIndexBuffer(indexBuffer, SlimDX.DXGI.Format.R16_UInt, 0);
            this.vertexBuffer.Dispose();
            indexBuffer.Dispose();
        }

        /// <summary>
        /// Installs an indexed mesh. Radius comes from the current Scale, so Scale must already
        /// hold its final value; later Scale changes do not update Radius.
        /// </summary>
        public void SetGeometry(Vertex[] V, short[] faces,
            SlimDX.Direct3D11.Device device,
            Face[] positionFace)
        {
            // assigns the Vertex with index to the Object it's a sphere geometry
            this.Faces = faces;
            float maxRadius = 0;
            for (int i = 0; i < V.Length; i++)
            {
                // Squared length of each scaled vertex; the square root is taken once, after the
                // maximum is found. Example: a vertex at (1,0,0) with Scale 10 gives 100, so
                // Radius is 10.
                float localRadius = V[i].pos.X * Scale.X * V[i].pos.X * Scale.X +
                    V[i].pos.Y * Scale.Y * V[i].pos.Y * Scale.Y +
                    V[i].pos.Z * Scale.Z * V[i].pos.Z * Scale.Z;
                if (maxRadius < localRadius)
                {
                    maxRadius = localRadius;
                }
                
            }
            this.Radius = maxRadius;
            this.Radius =(float) Math.Sqrt(Radius);
            this.Vertices = V;
            this.WorldVertics = new Vertex[V.Length];
            for (int i = 0; i < WorldVertics.Length; i++)
            {
                WorldVertics[i] = new Vertex();
            }
            // The new array is replaced at once by the caller's array. The object then shares
            // positionFace, and later edits by the caller appear in collision tests.
            this.PositionFace = new Face[positionFace.Length];
            PositionFace = positionFace;
            this.WorldPositionFace = new Face[positionFace.Length];
            for (int i = 0; i < WorldPositionFace.Length; i++)
            {
                WorldPositionFace[i] = new Face();
            }
            // Transforms the faces with whatever worldMatrix holds now; Render refreshes them
            // again once a real world matrix exists.
            UpdateFaces();
            // The draw count is taken from the index count, not from the number of vertices.
            vertexCount = faces.Length;
            this.vertices = new float[14 * V.Length];
            // load the vertex array and index array with data
            int index1 = 0;
            // Same 14-float interleaved layout as createCube: position, texture coordinate,
            // normal, tangent, binormal.
            for (int i = 0; i < V.Length; i++)
            {
                vertices[index1] = V[i].pos.X;
                index1++;
                vertices[index1] = V[i].pos.Y;
                index1++;
                vertices[index1] = V[i].pos.Z;
                index1++;
                vertices[index1] = V[i].tex.X;
                index1++;
                vertices[index1] = V[i].tex.Y;
                index1++;
                vertices[index1] = V[i].normal.X;
                index1++;
                vertices[index1] = V[i].normal.Y;
                index1++;
                vertices[index1] = V[i].normal.Z;
                index1++;
                vertices[index1] = V[i].tangent.X;
                index1++;
                vertices[index1] = V[i].tangent.Y;
                index1++;
                vertices[index1] = V[i].tangent.Z;
                index1++;
                vertices[index1] = V[i].binormal.X;
                index1++;
                vertices[index1] = V[i].binormal.Y;
                index1++;
                vertices[index1] = V[i].binormal.Z;
                index1++;
            }
            // Fill the vertex array
            this.vertexSize = 1 * 14 * sizeof(float);
            SlimDX.DataStream vertexStream = new SlimDX.DataStream(this.vertices.Length * this.vertexSize, true, true);
            vertexStream.WriteRange(this.vertices);
            vertexStream.Position = 0;
            // Create the vertex buffer
            // Creating the vertex buffer
            this.vertexBuffer = new Buffer(device, vertexStream,
                new BufferDescription()
                {
                    BindFlags = BindFlags.VertexBuffer,
                    CpuAccessFlags = CpuAccessFlags.None,
                    OptionFlags = ResourceOptionFlags.None,
                    SizeInBytes = (int)vertexStream.Length,
                    Usage = ResourceUsage.Default
                });
            // Release the vertex array
            vertexStream.Dispose();
            // Fill the index array
            SlimDX.DataStream indexStream = new SlimDX.DataStream(faces.Length * sizeof(short), true, true);
            indexStream.WriteRange(faces);
            indexStream.Position = 0;
            // Create the index buffer
            Buffer indexBuffer = new Buffer(device, indexStream,
                new BufferDescription()
                {
                    BindFlags = BindFlags.IndexBuffer,
                    CpuAccessFlags = CpuAccessFlags.None,
                    OptionFlags = ResourceOptionFlags.None,
                    SizeInBytes = (int)indexStream.Length,
                    Usage = ResourceUsage.Default
                });
            // Release the index array. 
            indexStream.Dispose();
            device.ImmediateContext.InputAssembler.PrimitiveTopology = SlimDX.Direct3D11.PrimitiveTopology.TriangleList;
            device.ImmediateContext.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(vertexBuffer, vertexSize, 0));
            // The index buffer uses R16_UInt, so meshes whose indices exceed 32767 cannot be
            // described by the short array.
            device.ImmediateContext.InputAssembler.SetIndexBuffer(indexBuffer, SlimDX.DXGI.Format.R16_UInt, 0);
            this.vertexBuffer.Dispose();
            indexBuffer.Dispose();
        }

        /// <summary>
        /// Refreshes world positions with worldMatrix and unit world normals with normalMatrix.
        /// Vertices must hold at least as many entries as WorldVertics.
        /// </summary>
        public void UpdateVertices()
        {
            for (int i = 0; i < WorldVertics.Length; i++)
            {
                WorldVertics[i].pos = Multiply(Vertices[i].pos, worldMatrix);
                WorldVertics[i].normal = Vector3.Normalize(Vector3.TransformNormal(Vertices[i].normal, normalMatrix));
            }
        }

        /// <summary>
        /// Same transform for each face's three corners and its position. The face normal goes
        /// through normalMatrix and is re-normalised, because the inverse transpose does not keep
        /// unit length.
        /// </summary>
        public void UpdateFaces()
        {
            for (int i  = 0; i < WorldPositionFace.Length; i++)
            {
                WorldPositionFace[i].v1 = Multiply(PositionFace[i].v1, worldMatrix);
                WorldPositionFace[i].v2 = Multiply(PositionFace[i].v2, worldMatrix);
                WorldPositionFace[i].v3 = Multiply(PositionFace[i].v3, worldMatrix);
                WorldPositionFace[i].position = Multiply(PositionFace[i].position, worldMatrix);
                WorldPositionFace[i].normal = Vector3.Normalize(Vector3.TransformNormal(PositionFace[i].normal, normalMatrix));
            }
        }
        
        /// <summary>
        /// Rebuilds the GPU vertex and index buffers from the vertices array and Faces on every
        /// call, and binds them as a triangle list in slot 0. The stream size is vertexCount times
        /// the 56-byte stride.
        /// </summary>
        public void UpdateVertices(Device device)
        {
            SlimDX.DataStream vertexStream = new SlimDX.DataStream(vertexCount * vertexSize, true, true);
            vertexStream.WriteRange(this.vertices);
            vertexStream.Position = 0;
            // Create the vertex buffer
            // Creating the vertex buffer
           vertexBuffer = new Buffer(device, vertexStream,
               new BufferDescription()
                    {
                        BindFlags = BindFlags.VertexBuffer,
                        CpuAccessFlags = CpuAccessFlags.None,
                        OptionFlags = ResourceOptionFlags.None,
                        SizeInBytes = (int)vertexStream.Length,
                        Usage = ResourceUsage.Default
                    });
            // Release the vertex array
            vertexStream.Dispose();
            // Fill the index array
            SlimDX.DataStream indexStream = new SlimDX.DataStream(Faces.Length * sizeof(short), true, true);
            indexStream.WriteRange(Faces);
            indexStream.Position = 0;
            // Create the index buffer
            Buffer indexBuffer = new Buffer(device,indexStream,
                new BufferDescription()
                {
                    BindFlags = BindFlags.IndexBuffer,
                    CpuAccessFlags = CpuAccessFlags.None,
                    OptionFlags = ResourceOptionFlags.None,
                    SizeInBytes = (int)indexStream.Length,
                    Usage = ResourceUsage.Default
                });
            // Release the index array. 
            indexStream.Dispose() ;
            device.ImmediateContext.InputAssembler.PrimitiveTopology = SlimDX.Direct3D11.PrimitiveTopology.TriangleList;
            device.ImmediateContext.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(this.vertexBuffer, vertexSize, 0));
            device.ImmediateContext.InputAssembler.SetIndexBuffer(indexBuffer, SlimDX.DXGI.Format.R16_UInt, 0);
            this.vertexBuffer.Dispose();
            indexBuffer.Dispose();
        }

        /// <summary>
        /// Builds cube buffers from the vertices array without recomputing any geometry, so
        /// vertices must already hold 36 packed vertices. The literal 4 * 14 matches vertexSize.
        /// </summary>
        public void LoadModel(Device device)
        {
            // Set the number of vertices in the vertex array
            vertexCount = 36;
            // Set the number of indices in the index array
            int indexCount = vertexCount;
            // Create the index array
            short[] indices = new short[indexCount];
            // Load the index array with data
            for (int i = 0; i < indexCount; i++)
            {
                indices[i] = (short)i;
            }
            // Fill the vertex array
            SlimDX.DataStream vertexStream = new SlimDX.DataStream(vertexCount * 4 * 14, true, true);
            vertexStream.WriteRange(this.vertices);
            vertexStream.Position = 0;
            // Create the vertex buffer
            // Creating the vertex buffer
            Buffer vertexBuffer = new Buffer(device, vertexStream,
                new BufferDescription()
                {
                    BindFlags = BindFlags.VertexBuffer,
                    CpuAccessFlags = CpuAccessFlags.None,
                    OptionFlags = ResourceOptionFlags.None,
                    SizeInBytes = (int)vertexStream.Length,
                    Usage = ResourceUsage.Default
                });
            // Release the vertex array
            vertexStream.Dispose();
            // Fill the index array
            SlimDX.DataStream indexStream = new SlimDX.DataStream(indexCount * sizeof(short), true, true);
            indexStream.WriteRange(indices);
            indexStream.Position = 0;
            // Create the index buffer
            Buffer indexBuffer = new Buffer(device, indexStream,
                new BufferDescription()
                {
                    BindFlags = BindFlags.IndexBuffer,
                    CpuAccessFlags = CpuAccessFlags.None,
                    OptionFlags = ResourceOptionFlags.None,
                    SizeInBytes = (int)indexStream.Length,
                    Usage = ResourceUsage.Default
                });
            // Release the index array.
            indexStream.Dispose();
            device.ImmediateContext.InputAssembler.PrimitiveTopology = SlimDX.Direct3D11.PrimitiveTopology.TriangleList;
            device.ImmediateContext.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(vertexBuffer, 4 * 14, 0));
            device.ImmediateContext.InputAssembler.SetIndexBuffer(indexBuffer, SlimDX.DXGI.Format.R16_UInt, 0);
            vertexBuffer.Dispose();
            indexBuffer.Dispose();
        }

        /// <summary>
        /// Walks Vertices three at a time as one triangle each. It computes a single tangent,
        /// binormal and normal per triangle and writes them to all three vertices, which gives flat
        /// shading. Integer division drops any leftover one or two vertices.
        /// </summary>
        public void CalculateNormalTangentBinormal()
        {
            int faceCount = vertexCount / 3;
            int index = 0;
            for (int i = 0; i < faceCount; i++)
            {
                TempVertexType vertex1 = new TempVertexType();
                vertex1.x = Vertices[index].pos.X;
                vertex1.y = Vertices[index].pos.Y;
                vertex1.z = Vertices[index].pos.Z;
                vertex1.tu = Vertices[index].tex.X;
                vertex1.tv = Vertices[index].tex.Y;
                // The existing normals are copied into the temporaries, but
                // CalculateTangentBinormal uses only positions and texture coordinates.
                vertex1.nx = Vertices[index].normal.X;
                vertex1.ny = Vertices[index].normal.Y;
                vertex1.nz = Vertices[index].normal.Z;
                index++;
                TempVertexType vertex2 = new TempVertexType();
                vertex2.x = Vertices[index].pos.X;
                vertex2.y = Vertices[index].pos.Y;
                vertex2.z = Vertices[index].pos.Z;
                vertex2.tu = Vertices[index].tex.X;
                vertex2.tv = Vertices[index].tex.Y;
                vertex2.nx = Vertices[index].normal.X;
                vertex2.ny = Vertices[index].normal.Y;
                vertex2.nz = Vertices[index].normal.Z;
                index++;
                TempVertexType vertex3 = new TempVertexType();
                vertex3.x = Vertices[index].pos.X;
                vertex3.y = Vertices[index].pos.Y;
                vertex3.z = Vertices[index].pos.Z;
                vertex3.tu = Vertices[index].tex.X;
                vertex3.tv = Vertices[index].tex.Y;
                vertex3.nx = Vertices[index].normal.X;
                vertex3.ny = Vertices[index].normal.Y;
                vertex3.nz = Vertices[index].normal.Z;
                index++;
                // Calculate the tangent and binormal of that face
                Vector3 tangent = new Vector3(0, 0, 0);
                Vector3 binormal = new Vector3(0, 0, 0);
                Vector3 normal = new Vector3(0, 0, 0); 

                // Calculate the new tangent of the triangle
                CalculateTangentBinormal(vertex1, vertex2, vertex3, ref tangent, ref binormal);
                // The normal is derived from tangent and binormal, so its direction follows the
                // texture winding rather than the stored normal.
                CalculateNormal(tangent, binormal, ref normal);
                // Store the normal, tangent and binormal for this face back in the model structure.

                Vertices[index - 1].normal.X = normal.X;
                Vertices[index - 1].normal.Y = normal.Y;
                Vertices[index - 1].normal.Z = normal.Z;
                Vertices[index - 1].tangent.X = tangent.X;
                Vertices[index - 1].tangent.Y = tangent.Y;
                Vertices[index - 1].tangent.Z = tangent.Z;
                Vertices[index - 1].binormal.X = binormal.X;
                Vertices[index - 1].binormal.Y = binormal.Y;
                Vertices[index - 1].binormal.Z = binormal.Z;

                Vertices[index - 2].normal.X = normal.X;
                Vertices[index - 2].normal.Y = normal.Y;
                Vertices[index - 2].normal.Z = normal.Z;
                Vertices[index - 2].tangent.X = tangent.X;
                Vertices[index - 2].tangent.Y = tangent.Y;
                Vertices[index - 2].tangent.Z = tangent.Z;
                Vertices[index - 2].binormal.X = binormal.X;
                Vertices[index - 2].binormal.Y = binormal.Y;
                Vertices[index - 2].binormal.Z = binormal.Z;


                Vertices[index - 3].normal.X = normal.X;
                Vertices[index - 3].normal.Y = normal.Y;
                Vertices[index - 3].normal.Z = normal.Z;
                Vertices[index - 3].tangent.X = tangent.X;
                Vertices[index - 3].tangent.Y = tangent.Y;
                Vertices[index - 3].tangent.Z = tangent.Z;
                Vertices[index - 3].binormal.X = binormal.X;
                Vertices[index - 3].binormal.Y = binormal.Y;
                Vertices[index - 3].binormal.Z = binormal.Z;
            }
        }

        /// <summary>
        /// Solves the edge vectors against texture-coordinate differences for the directions of
        /// increasing u (tangent) and increasing v (binormal). Example: edges (2,0,0) and (0,-2,0)
        /// with uv deltas (1,0) and (0,1) give den 1, tangent (1,0,0) and binormal (0,-1,0).
        /// </summary>
        public void CalculateTangentBinormal(TempVertexType vertex1,
            TempVertexType vertex2, TempVertexType vertex3,
            ref Vector3 tangent, ref Vector3 binormal)
        {
            float[] vector1 = new float[3];
            float[] vector2 = new float[3];
            float[] tuVector = new float[2];
            float[] tvVector = new float[2];
            // Calculate the two vectors for this face
            vector1[0] = vertex2.x - vertex1.x;
            vector1[1] = vertex2.y - vertex1.y;
            vector1[2] = vertex2.z - vertex1.z;

            vector2[0] = vertex3.x - vertex1.x;
            vector2[1] = vertex3.y - vertex1.y;
            vector2[2] = vertex3.z - vertex1.z;

            // Calculate the tu and tv texture space
            tuVector[0] = vertex2.tu - vertex1.tu;
            tvVector[0] = vertex2.tv - vertex1.tv;

            tuVector[1] = vertex3.tu - vertex1.tu;
            tvVector[1] = vertex3.tv - vertex1.tv;
            // Calculate the denominator of the tangent/binormal equation
            float den = 1.0f / (tuVector[0] * tvVector[1] - tuVector[1] * tvVector[0]);
            // Calculate the cross product 
            tangent.X = (tvVector[1] * vector1[0] - tvVector[0] * vector2[0]) * den;
            tangent.Y = (tvVector[1] * vector1[1] - tvVector[0] * vector2[1]) * den;
            tangent.Z = (tvVector[1] * vector1[2] - tvVector[0] * vector2[2]) * den;

            binormal.X = (tuVector[0] * vector2[0] - tuVector[1] * vector1[0]) * den;
            binormal.Y = (tuVector[0] * vector2[1] - tuVector[1] * vector1[1]) * den;
            binormal.Z = (tuVector[0] * vector2[2] - tuVector[1] * vector1[2]) * den;
            // Normalize the tangent and binormal
            tangent.Normalize();
            binormal.Normalize();
        }

        /// <summary>
        /// Cross product tangent × binormal, scaled to unit length. Continuing the example, (1,0,0)
        /// × (0,-1,0) = (0,0,-1). Parallel or zero inputs give length 0, and the division then
        /// yields NaN components.
        /// </summary>
        public void CalculateNormal(Vector3 tangent, Vector3 binormal, ref Vector3 normal)
        {
            // Calculate the cross product of the tangent and binormal
            normal.X = tangent.Y * binormal.Z - tangent.Z * binormal.Y;
            normal.Y = tangent.Z * binormal.X - tangent.X * binormal.Z;
            normal.Z = tangent.X * binormal.Y - tangent.Y * binormal.X;

            // Calculate the length of the normal
            float length = (float)Math.Sqrt((normal.X * normal.X) + (normal.Y * normal.Y) + (normal.Z * normal.Z));

            // Normalize the normal and then store it
            normal.X = normal.X / length;
            normal.Y = normal.Y / length;
            normal.Z = normal.Z / length;
        }

        public void createSphere()
        {

        }
    }
}
