// Stand-in for SlimDX's math (SlimDX is Windows-only and not served here): row vectors, left-handed, as Direct3D uses them.
using System;

namespace SlimDX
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
    }

    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public static readonly Vector3 Zero = new Vector3(0, 0, 0);
        public static readonly Vector3 UnitZ = new Vector3(0, 0, 1);

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Vector3(Vector2 value, float z)
            : this(value.X, value.Y, z)
        {
        }

        public float Length()
        {
            return (float)Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        public void Normalize()
        {
            float length = Length();
            if (length == 0)
            {
                return;
            }
            X /= length;
            Y /= length;
            Z /= length;
        }

        public static float Dot(Vector3 a, Vector3 b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        public static void Cross(ref Vector3 a, ref Vector3 b, out Vector3 result)
        {
            result = Cross(a, b);
        }

        public static Vector3 Normalize(Vector3 v)
        {
            v.Normalize();
            return v;
        }

        public static Vector3 TransformNormal(Vector3 v, Matrix m)
        {
            return new Vector3(
                v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31,
                v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32,
                v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33);
        }

        public static Vector3 TransformCoordinate(Vector3 v, Matrix m)
        {
            float w = v.X * m.M14 + v.Y * m.M24 + v.Z * m.M34 + m.M44;
            return new Vector3(
                (v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + m.M41) / w,
                (v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + m.M42) / w,
                (v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + m.M43) / w);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Vector3 operator -(Vector3 a)
        {
            return new Vector3(-a.X, -a.Y, -a.Z);
        }

        public static Vector3 operator *(Vector3 a, float s)
        {
            return new Vector3(a.X * s, a.Y * s, a.Z * s);
        }

        public static Vector3 operator *(float s, Vector3 a)
        {
            return a * s;
        }

        public static Vector3 operator /(Vector3 a, float s)
        {
            return new Vector3(a.X / s, a.Y / s, a.Z / s);
        }
    }

    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public Vector4(Vector3 value, float w)
            : this(value.X, value.Y, value.Z, w)
        {
        }
    }

    public struct Quaternion
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Quaternion(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public static Quaternion RotationAxis(Vector3 axis, float angle)
        {
            axis.Normalize();
            float s = (float)Math.Sin(angle / 2);
            return new Quaternion(axis.X * s, axis.Y * s, axis.Z * s, (float)Math.Cos(angle / 2));
        }

        // The rotation left followed by the rotation right, as Direct3D composes them.
        public static Quaternion Multiply(Quaternion left, Quaternion right)
        {
            Quaternion a = right;
            Quaternion b = left;
            return new Quaternion(
                a.W * b.X + a.X * b.W + a.Y * b.Z - a.Z * b.Y,
                a.W * b.Y - a.X * b.Z + a.Y * b.W + a.Z * b.X,
                a.W * b.Z + a.X * b.Y - a.Y * b.X + a.Z * b.W,
                a.W * b.W - a.X * b.X - a.Y * b.Y - a.Z * b.Z);
        }
    }

    public struct Color4
    {
        public float Alpha;
        public float Red;
        public float Green;
        public float Blue;

        public Color4(float red, float green, float blue)
            : this(1.0f, red, green, blue)
        {
        }

        public Color4(float alpha, float red, float green, float blue)
        {
            Alpha = alpha;
            Red = red;
            Green = green;
            Blue = blue;
        }
    }

    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public static readonly Matrix Identity = new Matrix { M11 = 1, M22 = 1, M33 = 1, M44 = 1 };

        // Column i as (M1i, M2i, M3i, M4i); the callers name it by its accessor's name.
        public Vector4 get_Columns(int i)
        {
            switch (i)
            {
                case 0:
                    return new Vector4(M11, M21, M31, M41);
                case 1:
                    return new Vector4(M12, M22, M32, M42);
                case 2:
                    return new Vector4(M13, M23, M33, M43);
                case 3:
                    return new Vector4(M14, M24, M34, M44);
                default:
                    throw new ArgumentOutOfRangeException("i");
            }
        }

        private float[] ToArray()
        {
            return new[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 };
        }

        private static Matrix FromArray(float[] m)
        {
            return new Matrix
            {
                M11 = m[0], M12 = m[1], M13 = m[2], M14 = m[3],
                M21 = m[4], M22 = m[5], M23 = m[6], M24 = m[7],
                M31 = m[8], M32 = m[9], M33 = m[10], M34 = m[11],
                M41 = m[12], M42 = m[13], M43 = m[14], M44 = m[15]
            };
        }

        public static Matrix operator *(Matrix left, Matrix right)
        {
            float[] a = left.ToArray();
            float[] b = right.ToArray();
            float[] r = new float[16];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        r[i * 4 + j] += a[i * 4 + k] * b[k * 4 + j];
                    }
                }
            }
            return FromArray(r);
        }

        public static Matrix Multiply(Matrix left, Matrix right)
        {
            return left * right;
        }

        // Gauss-Jordan elimination with partial pivoting.
        public static void Invert(ref Matrix matrix, out Matrix result)
        {
            float[] m = matrix.ToArray();
            double[,] a = new double[4, 8];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    a[i, j] = m[i * 4 + j];
                }
                a[i, 4 + i] = 1;
            }
            for (int c = 0; c < 4; c++)
            {
                int pivot = c;
                for (int r = c + 1; r < 4; r++)
                {
                    if (Math.Abs(a[r, c]) > Math.Abs(a[pivot, c]))
                    {
                        pivot = r;
                    }
                }
                for (int j = 0; j < 8; j++)
                {
                    double t = a[c, j];
                    a[c, j] = a[pivot, j];
                    a[pivot, j] = t;
                }
                double p = a[c, c];
                for (int j = 0; j < 8; j++)
                {
                    a[c, j] /= p;
                }
                for (int r = 0; r < 4; r++)
                {
                    if (r != c)
                    {
                        double f = a[r, c];
                        for (int j = 0; j < 8; j++)
                        {
                            a[r, j] -= f * a[c, j];
                        }
                    }
                }
            }
            float[] inverse = new float[16];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    inverse[i * 4 + j] = (float)a[i, 4 + j];
                }
            }
            result = FromArray(inverse);
        }

        public static Matrix Invert(Matrix matrix)
        {
            Matrix result;
            Invert(ref matrix, out result);
            return result;
        }

        public static Matrix Transpose(Matrix matrix)
        {
            float[] m = matrix.ToArray();
            float[] transposed = new float[16];
            for (int i = 0; i < 16; i++)
            {
                transposed[i] = m[i % 4 * 4 + i / 4];
            }
            return FromArray(transposed);
        }

        public static Matrix Translation(float x, float y, float z)
        {
            Matrix m = Identity;
            m.M41 = x;
            m.M42 = y;
            m.M43 = z;
            return m;
        }

        public static Matrix Translation(Vector3 v)
        {
            return Translation(v.X, v.Y, v.Z);
        }

        /// <summary>
        /// Private here, like RotationQuaternion below, while SlimDX makes Matrix.Scaling and
        /// Matrix.RotationQuaternion public.
        /// </summary>
        private static Matrix Scaling(Vector3 v)
        {
            return new Matrix { M11 = v.X, M22 = v.Y, M33 = v.Z, M44 = 1 };
        }

        // A zero quaternion gives the identity.
        private static Matrix RotationQuaternion(Quaternion q)
        {
            Matrix m = Identity;
            m.M11 = 1 - 2 * (q.Y * q.Y + q.Z * q.Z);
            m.M12 = 2 * (q.X * q.Y + q.Z * q.W);
            m.M13 = 2 * (q.X * q.Z - q.Y * q.W);
            m.M21 = 2 * (q.X * q.Y - q.Z * q.W);
            m.M22 = 1 - 2 * (q.X * q.X + q.Z * q.Z);
            m.M23 = 2 * (q.Y * q.Z + q.X * q.W);
            m.M31 = 2 * (q.X * q.Z + q.Y * q.W);
            m.M32 = 2 * (q.Y * q.Z - q.X * q.W);
            m.M33 = 1 - 2 * (q.X * q.X + q.Y * q.Y);
            return m;
        }

        // Roll about Z, then pitch about X, then yaw about Y.
        public static Matrix RotationYawPitchRoll(float yaw, float pitch, float roll)
        {
            Quaternion q = Quaternion.Multiply(Quaternion.Multiply(
                Quaternion.RotationAxis(new Vector3(0, 0, 1), roll),
                Quaternion.RotationAxis(new Vector3(1, 0, 0), pitch)),
                Quaternion.RotationAxis(new Vector3(0, 1, 0), yaw));
            return RotationQuaternion(q);
        }

        public static Matrix Transformation(Vector3 scalingCenter, Quaternion scalingRotation, Vector3 scaling,
            Vector3 rotationCenter, Quaternion rotation, Vector3 translation)
        {
            Matrix scalingFrame = RotationQuaternion(scalingRotation);
            Matrix scalingFrameInverse;
            Invert(ref scalingFrame, out scalingFrameInverse);
            return Translation(-scalingCenter) * scalingFrameInverse * Scaling(scaling) * scalingFrame * Translation(scalingCenter)
                * Translation(-rotationCenter) * RotationQuaternion(rotation) * Translation(rotationCenter) * Translation(translation);
        }

        public static Matrix LookAtLH(Vector3 eye, Vector3 target, Vector3 up)
        {
            Vector3 zAxis = target - eye;
            zAxis.Normalize();
            Vector3 xAxis = Vector3.Cross(up, zAxis);
            xAxis.Normalize();
            Vector3 yAxis = Vector3.Cross(zAxis, xAxis);
            return new Matrix
            {
                M11 = xAxis.X, M12 = yAxis.X, M13 = zAxis.X,
                M21 = xAxis.Y, M22 = yAxis.Y, M23 = zAxis.Y,
                M31 = xAxis.Z, M32 = yAxis.Z, M33 = zAxis.Z,
                M41 = -Vector3.Dot(xAxis, eye), M42 = -Vector3.Dot(yAxis, eye), M43 = -Vector3.Dot(zAxis, eye), M44 = 1
            };
        }

        public static void LookAtLH(ref Vector3 eye, ref Vector3 target, ref Vector3 up, out Matrix result)
        {
            result = LookAtLH(eye, target, up);
        }

        public static Matrix PerspectiveFovLH(float fov, float aspect, float near, float far)
        {
            float yScale = (float)(1 / Math.Tan(fov / 2));
            return new Matrix
            {
                M11 = yScale / aspect,
                M22 = yScale,
                M33 = far / (far - near),
                M34 = 1,
                M43 = -near * far / (far - near)
            };
        }
    }
}
