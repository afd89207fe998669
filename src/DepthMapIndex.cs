/*
 * Pairs a sort key with a list position and a shape type.
 */
using System;


namespace LittleBigTable
{
    class DepthMapIndex
    {
        public float Depth;

        public int Index;

        public ShapeType Type;
    }
}
