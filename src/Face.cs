/*
 * Plain data holder for a triangle's three corners with a position, normal and radius.
 */
using SlimDX;
namespace LittleBigTable
{
    public class Face
    {
        public Vector3 v1;
        public Vector3 v2;
        public Vector3 v3;
        public Vector3 position;
        public Vector3 normal;
        public float radius;
    }
}
