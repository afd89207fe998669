/*
 * Intersects grows a simplex of support points, newest last. After each addition DoSimplex hands
 * two points to Line or three to Triangle, or checks four with Outside before calling Triangle.
 * Each of these shrinks the shared list in place to the feature nearest the origin and sets, by
 * ref, the next search direction. The answer is true once a tetrahedron encloses the origin or the
 * direction shrinks to zero. It is false once a support point fails to pass the origin or
 * maxIterations runs out.
 */
using System;
using System.Collections.Generic;
using SlimDX;

namespace LittleBigTable
{
    // Gilbert-Johnson-Keerthi: whether the origin lies in the Minkowski difference that support describes.
    public class GJK
    {
        public bool Intersects(Func<Vector3, Vector3> support, int maxIterations)
        {
            List<Vector3> simplex = new List<Vector3>();
            simplex.Add(support(new Vector3(1, 0, 0)));
            Vector3 direction = -simplex[0];
            for (int i = 0; i < maxIterations; i++)
            {
                // The direction is zero when, for instance, the origin lies on segment ab, where
                // Line's cross products vanish; that case counts as touching.
                if (direction.Length() < 1e-6f)
                {
                    return true;
                }
                Vector3 a = support(direction);
                // The farthest point toward the origin does not pass it, so the difference cannot
                // contain the origin; a dot of exactly 0 keeps searching.
                if (Vector3.Dot(a, direction) < 0)
                {
                    return false;
                }
                simplex.Add(a);
                if (DoSimplex(simplex, ref direction))
                {
                    return true;
                }
            }
            // Reached when the iterations run out, including maxIterations 0, where even
            // overlapping shapes give false.
            return false;
        }

        // The newest point is last; keeps the feature nearest the origin and points direction at it.
        private bool DoSimplex(List<Vector3> simplex, ref Vector3 direction)
        {
            Vector3 a = simplex[simplex.Count - 1];
            if (simplex.Count == 2)
            {
                Line(simplex, simplex[0], a, ref direction);
                return false;
            }
            if (simplex.Count == 3)
            {
                Triangle(simplex, simplex[1], simplex[0], a, ref direction);
                return false;
            }
            // Face bcd is not tested because the direction that found a pointed from that face
            // toward the origin.
            Vector3 b = simplex[2], c = simplex[1], d = simplex[0];
            if (Outside(a, b, c, d))
            {
                Triangle(simplex, b, c, a, ref direction);
            }
            else if (Outside(a, c, d, b))
            {
                Triangle(simplex, c, d, a, ref direction);
            }
            else if (Outside(a, d, b, c))
            {
                Triangle(simplex, d, b, a, ref direction);
            }
            else
            {
                return true;
            }
            return false;
        }

        // Whether the origin lies beyond face abc, on the side away from the fourth point.
        private static bool Outside(Vector3 a, Vector3 b, Vector3 c, Vector3 other)
        {
            // Orienting the normal by other means callers need not keep any winding; an origin
            // exactly on the plane counts as inside.
            Vector3 normal = Vector3.Cross(b - a, c - a);
            if (Vector3.Dot(normal, other - a) > 0)
            {
                normal = -normal;
            }
            return Vector3.Dot(normal, -a) > 0;
        }

        private static void Line(List<Vector3> simplex, Vector3 b, Vector3 a, ref Vector3 direction)
        {
            Vector3 ab = b - a;
            Vector3 ao = -a;
            simplex.Clear();
            if (Vector3.Dot(ab, ao) > 0)
            {
                simplex.Add(b);
                simplex.Add(a);
                // This direction is perpendicular to ab and points toward the origin: for a = (-1,
                // 1, 0) and b = (1, 1, 0), ab × ao = (0, 0, -2), and that × ab = (0, -4, 0).
                direction = Vector3.Cross(Vector3.Cross(ab, ao), ab);
            }
            else
            {
                simplex.Add(a);
                direction = ao;
            }
        }

        private static void Triangle(List<Vector3> simplex, Vector3 b, Vector3 c, Vector3 a, ref Vector3 direction)
        {
            Vector3 ab = b - a;
            Vector3 ac = c - a;
            Vector3 ao = -a;
            Vector3 abc = Vector3.Cross(ab, ac);
            // The origin lies outside edge ac. If it is also ahead of a along ac, edge ca is kept
            // and searched perpendicular to it; otherwise Line chooses between edge ab and a
            // alone.
            if (Vector3.Dot(Vector3.Cross(abc, ac), ao) > 0)
            {
                if (Vector3.Dot(ac, ao) > 0)
                {
                    simplex.Clear();
                    simplex.Add(c);
                    simplex.Add(a);
                    direction = Vector3.Cross(Vector3.Cross(ac, ao), ac);
                }
                else
                {
                    Line(simplex, b, a, ref direction);
                }
            }
            else if (Vector3.Dot(Vector3.Cross(ab, abc), ao) > 0)
            {
                Line(simplex, b, a, ref direction);
            }
            else
            {
                simplex.Clear();
                simplex.Add(c);
                simplex.Add(b);
                simplex.Add(a);
                // The origin is above or below the face; with the origin in the plane the dot is
                // 0, so -abc is used.
                direction = Vector3.Dot(abc, ao) > 0 ? abc : -abc;
            }
        }
    }
}
