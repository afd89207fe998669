/*
 * Builds a small closed mesh of six vertices and eight triangles, with per-face centre and
 * bounding radius and per-vertex normal, tangent, binormal and texture coordinate for normal
 * mapping. The constructor fills a per-triangle Face array and a flat index array from the
 * hard-coded tables. It then copies the positions into the vertex array, and only after that calls
 * CalculateNormalTangentBinormal, which needs those positions. That method derives a frame for
 * every triangle through CalculateTangentBinormal and CalculateNormal, adds the results into the
 * shared vertices, and finally re-orthonormalises each vertex's frame.
 */
using System;
using System.Linq;
using SlimDX;

namespace LittleBigTable
{
    class Bunny
    {
        /// <summary>
        /// The counts must agree with the tables below. The indices are three per triangle (8 × 3 =
        /// 24), and the vertex table holds three doubles per vertex (6 × 3 = 18).
        /// </summary>
        public const int BUNNY_NUM_TRIANGLES = 8;
        public const int BUNNY_NUM_VERTICES = 6;
        public const int BUNNY_NUM_INDICES = 24;
        public short[] faces;
        public Face[] PositionFace;
        public Vertex[] vertices;

        /// <summary>
        /// Row i lists the three vertex numbers of triangle i.
        /// </summary>
        private int[,] gIndicesBunny;
        /// <summary>
        /// Flat x, y, z triples, where vertex n starts at element n * 3.
        /// </summary>
        private double[] gVerticesBunny;

        /// <summary>
        /// The UV deltas are fixed at (1, 0) for the first edge and (0, 1) for the second rather
        /// than read from the mesh. So den is 1 / (1 * 1 - 0 * 0) = 1, and the tangent and binormal
        /// come out as the normalised edges vertex2 - vertex1 and vertex3 - vertex1.
        /// </summary>
        public void CalculateTangentBinormal(TempVertexType vertex1, TempVertexType vertex2, TempVertexType vertex3, ref Vector3 tangent, ref Vector3 binormal)
        {
            float[] vector1 = new float[3];
            float[] vector2 = new float[3];
            float[] tuVector = new float[2];
            float[] tvVector = new float[2];

            float den;

            // vertex1 - vertex0 그리고 vertext2 - vertex0 의 백터를 계산한다.
            vector1[0] = vertex2.x - vertex1.x;
            vector1[1] = vertex2.y - vertex1.y;
            vector1[2] = vertex2.z - vertex1.z;

            vector2[0] = vertex3.x - vertex1.x;
            vector2[1] = vertex3.y - vertex1.y;
            vector2[2] = vertex3.z - vertex1.z;

            // UV의 u 와v만 들어있는 tu,tv를 계산한다.
            tuVector[0] = 1.0f;
            tvVector[0] = 0.0f;

            tuVector[1] = 0.0f;
            tvVector[1] = 1.0f;

            den = 1.0f / (tuVector[0] * tvVector[1] - tuVector[1] * tvVector[0]);

            // tangent
            tangent.X = (tvVector[1] * vector1[0] - tvVector[0] * vector2[0]) * den;
            tangent.Y = (tvVector[1] * vector1[1] - tvVector[0] * vector2[1]) * den;
            tangent.Z = (tvVector[1] * vector1[2] - tvVector[0] * vector2[2]) * den;

            // binormal을 구한다.
            binormal.X = (tuVector[0] * vector2[0] - tuVector[1] * vector1[0]) * den;
            binormal.Y = (tuVector[0] * vector2[1] - tuVector[1] * vector1[1]) * den;
            binormal.Z = (tuVector[0] * vector2[2] - tuVector[1] * vector1[2]) * den;

            tangent.Normalize();
            binormal.Normalize();
        }

        /// <summary>
        /// The normal is tangent × binormal, so it follows the right-hand rule from the first edge
        /// to the second. If the edges are parallel, the length is zero and the division yields
        /// non-finite components.
        /// </summary>
        public void CalculateNormal(Vector3 tangent, Vector3 binormal, ref Vector3 normal)
        {
            normal.X = (tangent.Y * binormal.Z) - (tangent.Z * binormal.Y);
            normal.Y = (tangent.Z * binormal.X) - (tangent.X * binormal.Z);
            normal.Z = (tangent.X * binormal.Y) - (tangent.Y * binormal.X);

            float length = (float)System.Math.Sqrt((normal.X * normal.X) + (normal.Y * normal.Y) + (normal.Z * normal.Z));
            normal.X = normal.X / length;
            normal.Y = normal.Y / length;
            normal.Z = normal.Z / length;
        }


        /// <summary>
        /// The normal and tangent of each triangle are summed into all three of its corners. The
        /// binormal is overwritten, so only the last triangle's value survives until the final loop
        /// rebuilds it. Texture coordinates are also overwritten per triangle, so a shared vertex
        /// keeps the coordinate set by the last triangle that uses it.
        /// </summary>
        public void CalculateNormalTangentBinormal()
        {
            int i, j, k;
            TempVertexType v1, v2, v3;
            Vector3 normal = new Vector3(0.0f, 0.0f, 0.0f);

            Vector3 tangent = new Vector3(0.0f, 0.0f, 0.0f);
            Vector3 binormal = new Vector3(0.0f, 0.0f, 0.0f);

            v1 = new TempVertexType();
            v2 = new TempVertexType();
            v3 = new TempVertexType();

            // 실제 노멀맵을 사용하기 위한 계산
            for (i = 0, j = BUNNY_NUM_TRIANGLES, k = 0; i < j; i++)
            {
                // calculate normal

                v1.x = vertices[gIndicesBunny[i,0]].pos.X;
                v1.y = vertices[gIndicesBunny[i, 0]].pos.Y;
                v1.z = vertices[gIndicesBunny[i, 0]].pos.Z;

                v2.x = vertices[gIndicesBunny[i, 1]].pos.X;
                v2.y = vertices[gIndicesBunny[i, 1]].pos.Y;
                v2.z = vertices[gIndicesBunny[i, 1]].pos.Z;


                v3.x = vertices[gIndicesBunny[i, 2]].pos.X;
                v3.y = vertices[gIndicesBunny[i, 2]].pos.Y;
                v3.z = vertices[gIndicesBunny[i, 2]].pos.Z;

                CalculateTangentBinormal(v1, v2, v3, ref tangent, ref binormal);
                CalculateNormal(tangent, binormal, ref normal);

                vertices[gIndicesBunny[i,0]].normal += normal;
                vertices[gIndicesBunny[i, 0]].tangent += tangent;
                vertices[gIndicesBunny[i, 0]].binormal = binormal;

                vertices[gIndicesBunny[i, 1]].normal += normal;
                vertices[gIndicesBunny[i, 1]].tangent += tangent;
                vertices[gIndicesBunny[i, 1]].binormal = binormal;

                vertices[gIndicesBunny[i, 2]].normal += normal;
                vertices[gIndicesBunny[i, 2]].tangent += tangent;
                vertices[gIndicesBunny[i, 2]].binormal = binormal;

                // Face normals stay per triangle and are not averaged.
                PositionFace[i].normal = normal;

                vertices[gIndicesBunny[i, 0]].tex = new Vector2(0.0f, 0.0f);
                vertices[gIndicesBunny[i, 1]].tex = new Vector2(0.5f, 0.0f);
                vertices[gIndicesBunny[i, 2]].tex = new Vector2(0.0f, 0.5f);
            }
            // 공유된 버텍스는 네 면의 평균을 쓰고, binormal은 normal과 tangent로 다시 구한다.
            foreach (Vertex v in vertices)
            {
                // Normalising the accumulated sum turns it into the average direction of the faces
                // around the vertex.
                v.normal.Normalize();
                // Removes the component of the tangent along the normal so the two are
                // perpendicular before normalising.
                v.tangent = v.tangent - Vector3.Dot(v.normal, v.tangent) * v.normal;
                v.tangent.Normalize();
                v.binormal = Vector3.Cross(v.normal, v.tangent);
            }
        }

        public Bunny()
        {
            faces = new short[BUNNY_NUM_INDICES];
            PositionFace = new Face[BUNNY_NUM_TRIANGLES];
            for (int i = 0; i < BUNNY_NUM_TRIANGLES; i++)
                PositionFace[i] = new Face();
            // Allocate memory for the vertex and index arrays.
            vertices = new Vertex[BUNNY_NUM_VERTICES];
            for (int i = 0; i < BUNNY_NUM_VERTICES; i++)
                vertices[i] = new Vertex();


            gVerticesBunny = new double[]
                    {
                      1.0,  1.0, 0.0,
                      1.0, -1.0, 0.0,
                     -1.0, -1.0, 0.0,
                     -1.0,  1.0, 0.0,
                      0.0,  0.0, 1.0,
                      0.0,  0.0, -1.0,

                    };

            gIndicesBunny = new int[,] { 
                      {1, 2, 5}, {5, 2, 3}, {5, 3, 0}, {5, 0, 1},
                     {1, 0, 4}, {0, 3, 4}, {4, 3, 2}, {2, 1, 4},
                       
                    };




            // // Set the index array.

            int iv = 0;
            int faceIndex = 0;
            // Each pass consumes three index slots, so the loop runs 24 / 3 = 8 times, once per
            // row of gIndicesBunny.
            while(iv< faces.Length)
            {
                    // Each corner reads its vertex's triple at element index * 3 + 0, 1 and 2. For
                    // example, vertex 5 reads elements 15 to 17, giving (0, 0, -1).
                    PositionFace[faceIndex].v1 = new Vector3((float)gVerticesBunny[gIndicesBunny[faceIndex,0]*3+0],
                                                                    (float)gVerticesBunny[gIndicesBunny[faceIndex, 0] * 3 + 1],
                                                                    (float)gVerticesBunny[gIndicesBunny[faceIndex, 0] * 3 + 2]);


                    PositionFace[faceIndex].v2 = new Vector3((float)gVerticesBunny[gIndicesBunny[faceIndex, 1] * 3 + 0],
                                                                    (float)gVerticesBunny[gIndicesBunny[faceIndex, 1] * 3 + 1],
                                                                    (float)gVerticesBunny[gIndicesBunny[faceIndex, 1] * 3 + 2]);

                    PositionFace[faceIndex].v3 = new Vector3((float)gVerticesBunny[gIndicesBunny[faceIndex, 2] * 3 + 0],
                                                                   (float)gVerticesBunny[gIndicesBunny[faceIndex, 2] * 3 + 1],
                                                                   (float)gVerticesBunny[gIndicesBunny[faceIndex, 2] * 3 + 2]);

                    // The radius is the largest distance from the centroid to a corner. For face
                    // {1, 2, 5}, corners (1, -1, 0), (-1, -1, 0) and (0, 0, -1) give centroid (0,
                    // -2/3, -1/3) and radius √(11/9) ≈ 1.106, reached at the first two corners.
                    PositionFace[faceIndex].position =
                        (PositionFace[faceIndex].v1 + PositionFace[faceIndex].v2 + PositionFace[faceIndex].v3) / 3f;
                    Vector3 PositionCenter = PositionFace[faceIndex].v1 - PositionFace[faceIndex].position;
                    Vector3 PositionCenter2 = PositionFace[faceIndex].v2 - PositionFace[faceIndex].position;
                    Vector3 PositionCenter3 = PositionFace[faceIndex].v3 - PositionFace[faceIndex].position;
                    PositionFace[faceIndex].radius = (float)System.Math.Max(PositionCenter.Length(),
                        System.Math.Max(PositionCenter2.Length(), PositionCenter3.Length()));


                    // The cast to short fits every index here, since the largest is 5.
                    faces[iv] = (short)gIndicesBunny[faceIndex, 0];
                    iv++;
                    faces[iv] = (short)gIndicesBunny[faceIndex, 1];
                    iv++;
                    faces[iv] = (short)gIndicesBunny[faceIndex, 2];
                    iv++;

                    faceIndex++;
            }

            // 큐브의 버택스 갯수만큼 버택스 버퍼를 채워준다.
            iv = 0;
            // Walks the flat table in order, so vertex n gets elements 3n to 3n + 2.
            for (int vertexIndex = 0; vertexIndex < vertices.Length; vertexIndex++)
            {
                vertices[vertexIndex].pos.X = (float)gVerticesBunny[iv];
                iv++;
                vertices[vertexIndex].pos.Y = (float)gVerticesBunny[iv];
                iv++;
                vertices[vertexIndex].pos.Z = (float)gVerticesBunny[iv];
                iv++;
                
            }

            // Must come after the vertex positions above are set, because it reads them through
            // gIndicesBunny.
            CalculateNormalTangentBinormal();
        }

        


    }
}
