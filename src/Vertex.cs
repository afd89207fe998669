/*
 * Holds one vertex. The array constructor reads position from ptn[0..2], texture coordinates from
 * ptn[3..4] and the normal from ptn[5..7], and leaves tangent and binormal zero.
 */
using SlimDX;
namespace LittleBigTable
{
    public class Vertex
    {
        public Vector3 pos;
        public Vector2 tex;
        public Vector3 normal;
        public Vector3 tangent;
        public Vector3 binormal;
        public Vertex(float[] ptn)
        {
            pos.X = ptn[0];
            pos.Y = ptn[1];
            pos.Z = ptn[2];
            tex.X = ptn[3];
            tex.Y = ptn[4];
            normal.X = ptn[5];
            normal.Y = ptn[6];
            normal.Z = ptn[7];
        }

        public Vertex()
        {
        }
    }
}
