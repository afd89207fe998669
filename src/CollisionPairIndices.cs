/*
 * Pairs two objects by index and computes support points of their Minkowski difference B − A.
 * SupportFunction takes A's farthest point against Direction and B's farthest point along it,
 * keeps both in p1 and p2, and returns p2 − p1.
 */
using SlimDX;
using SlimDX.D3DCompiler;

namespace LittleBigTable
{
    public class CollisionPairIndices
    {
        public int index1, index2;
        public Vector3 p1, p2;
        public ZD3DObject a;
        public ZD3DObject b;
        public CollisionPairIndices(int id1, int id2, ZD3DObject a1, ZD3DObject b1)
        {
            this.index1 = id1;
            this.index2 = id2;
            this.a = a1;
            this.b = b1;
        }

        public Vector3 SupportFunction(Vector3 Direction)
        {
            p1 = a.SupportPoint(-Direction);
            p2 = b.SupportPoint(Direction);

            return p2 - p1;

        }
    }
}
