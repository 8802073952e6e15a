// Stand-in for Microsoft XNA Framework 1.0: the math types the game calls. Unlike the rest of the
// stand-in these compute for real, with XNA's conventions (row vectors, right-handed matrices).
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Two-component vector.
    /// </summary>
    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// Three-component vector; X, Y and Z are its only instance fields.
    /// </summary>
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3 Zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 UnitX { get { return new Vector3(1, 0, 0); } }
        public static Vector3 UnitY { get { return new Vector3(0, 1, 0); } }
        public static Vector3 UnitZ { get { return new Vector3(0, 0, 1); } }
        public static Vector3 Up { get { return new Vector3(0, 1, 0); } }

        public float Length()
        {
            return (float)Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        /// <summary>
        /// Scales this vector to unit length, in place.
        /// </summary>
        public void Normalize()
        {
            float fInvLength = 1.0f / Length();
            X *= fInvLength;
            Y *= fInvLength;
            Z *= fInvLength;
        }

        public static Vector3 Normalize(Vector3 value)
        {
            value.Normalize();
            return value;
        }

        public static float Dot(Vector3 value1, Vector3 value2)
        {
            return value1.X * value2.X + value1.Y * value2.Y + value1.Z * value2.Z;
        }

        public static Vector3 Cross(Vector3 vector1, Vector3 vector2)
        {
            return new Vector3(vector1.Y * vector2.Z - vector1.Z * vector2.Y,
                               vector1.Z * vector2.X - vector1.X * vector2.Z,
                               vector1.X * vector2.Y - vector1.Y * vector2.X);
        }

        /// <summary>
        /// The position as a row vector (w = 1) times the matrix.
        /// </summary>
        public static Vector3 Transform(Vector3 position, Matrix matrix)
        {
            return new Vector3(position.X * matrix.M11 + position.Y * matrix.M21 + position.Z * matrix.M31 + matrix.M41,
                               position.X * matrix.M12 + position.Y * matrix.M22 + position.Z * matrix.M32 + matrix.M42,
                               position.X * matrix.M13 + position.Y * matrix.M23 + position.Z * matrix.M33 + matrix.M43);
        }

        public static Vector3 Min(Vector3 value1, Vector3 value2)
        {
            return new Vector3(Math.Min(value1.X, value2.X), Math.Min(value1.Y, value2.Y), Math.Min(value1.Z, value2.Z));
        }

        public static Vector3 Max(Vector3 value1, Vector3 value2)
        {
            return new Vector3(Math.Max(value1.X, value2.X), Math.Max(value1.Y, value2.Y), Math.Max(value1.Z, value2.Z));
        }

        public static float Distance(Vector3 value1, Vector3 value2)
        {
            return (value1 - value2).Length();
        }

        public static Vector3 Lerp(Vector3 value1, Vector3 value2, float amount)
        {
            return value1 + (value2 - value1) * amount;
        }

        public static Vector3 operator +(Vector3 value1, Vector3 value2)
        {
            return new Vector3(value1.X + value2.X, value1.Y + value2.Y, value1.Z + value2.Z);
        }

        public static Vector3 operator -(Vector3 value1, Vector3 value2)
        {
            return new Vector3(value1.X - value2.X, value1.Y - value2.Y, value1.Z - value2.Z);
        }

        public static Vector3 operator -(Vector3 value)
        {
            return new Vector3(-value.X, -value.Y, -value.Z);
        }

        public static Vector3 operator *(Vector3 value, float scaleFactor)
        {
            return new Vector3(value.X * scaleFactor, value.Y * scaleFactor, value.Z * scaleFactor);
        }

        public static Vector3 operator *(float scaleFactor, Vector3 value)
        {
            return value * scaleFactor;
        }
    }

    /// <summary>
    /// Four-component vector (the game keeps colours with alpha in it).
    /// </summary>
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

        public static Vector4 Lerp(Vector4 value1, Vector4 value2, float amount)
        {
            return new Vector4(value1.X + (value2.X - value1.X) * amount,
                               value1.Y + (value2.Y - value1.Y) * amount,
                               value1.Z + (value2.Z - value1.Z) * amount,
                               value1.W + (value2.W - value1.W) * amount);
        }
    }

    /// <summary>
    /// 4x4 matrix for row vectors (the translation is in M41, M42, M43), right-handed.
    /// </summary>
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public static Matrix Identity
        {
            get
            {
                Matrix result = new Matrix();
                result.M11 = result.M22 = result.M33 = result.M44 = 1;
                return result;
            }
        }

        public static Matrix CreateTranslation(float xPosition, float yPosition, float zPosition)
        {
            Matrix result = Identity;
            result.M41 = xPosition;
            result.M42 = yPosition;
            result.M43 = zPosition;
            return result;
        }

        public static Matrix CreateTranslation(Vector3 position)
        {
            return CreateTranslation(position.X, position.Y, position.Z);
        }

        public static Matrix CreateScale(float xScale, float yScale, float zScale)
        {
            Matrix result = Identity;
            result.M11 = xScale;
            result.M22 = yScale;
            result.M33 = zScale;
            return result;
        }

        public static Matrix CreateRotationY(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            Matrix result = Identity;
            result.M11 = c;
            result.M13 = -s;
            result.M31 = s;
            result.M33 = c;
            return result;
        }

        public static Matrix CreateRotationZ(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            Matrix result = Identity;
            result.M11 = c;
            result.M12 = s;
            result.M21 = -s;
            result.M22 = c;
            return result;
        }

        /// <summary>
        /// Rotation by angle radians around the (unit) axis, counter-clockwise looking down the axis.
        /// </summary>
        public static Matrix CreateFromAxisAngle(Vector3 axis, float angle)
        {
            float x = axis.X, y = axis.Y, z = axis.Z;
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle), t = 1 - c;
            Matrix result = Identity;
            result.M11 = t * x * x + c;
            result.M12 = t * x * y + s * z;
            result.M13 = t * x * z - s * y;
            result.M21 = t * x * y - s * z;
            result.M22 = t * y * y + c;
            result.M23 = t * y * z + s * x;
            result.M31 = t * x * z + s * y;
            result.M32 = t * y * z - s * x;
            result.M33 = t * z * z + c;
            return result;
        }

        /// <summary>
        /// Right-handed view matrix: the camera looks down its -Z axis.
        /// </summary>
        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            Vector3 vZ = Vector3.Normalize(cameraPosition - cameraTarget);
            Vector3 vX = Vector3.Normalize(Vector3.Cross(cameraUpVector, vZ));
            Vector3 vY = Vector3.Cross(vZ, vX);
            Matrix result = Identity;
            result.M11 = vX.X; result.M12 = vY.X; result.M13 = vZ.X;
            result.M21 = vX.Y; result.M22 = vY.Y; result.M23 = vZ.Y;
            result.M31 = vX.Z; result.M32 = vY.Z; result.M33 = vZ.Z;
            result.M41 = -Vector3.Dot(vX, cameraPosition);
            result.M42 = -Vector3.Dot(vY, cameraPosition);
            result.M43 = -Vector3.Dot(vZ, cameraPosition);
            return result;
        }

        /// <summary>
        /// Right-handed perspective projection; depth goes from 0 at the near plane to 1 at the far plane.
        /// </summary>
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            // No argument is checked here, unlike XNA, which throws ArgumentOutOfRangeException
            // for a field of view outside (0, π), for a near or far distance of zero or less, and
            // for a near distance not below the far one. This stub builds a matrix from such
            // values anyway, and a zero field of view or equal distances put infinities or NaN in
            // it.
            float fYScale = 1.0f / (float)Math.Tan(fieldOfView * 0.5f);
            Matrix result = new Matrix();
            result.M11 = fYScale / aspectRatio;
            result.M22 = fYScale;
            result.M33 = farPlaneDistance / (nearPlaneDistance - farPlaneDistance);
            result.M34 = -1;
            result.M43 = nearPlaneDistance * farPlaneDistance / (nearPlaneDistance - farPlaneDistance);
            return result;
        }

        /// <summary>
        /// Inverse by cofactors (adjugate over determinant).
        /// </summary>
        public static Matrix Invert(Matrix matrix)
        {
            float a = matrix.M11, b = matrix.M12, c = matrix.M13, d = matrix.M14;
            float e = matrix.M21, f = matrix.M22, g = matrix.M23, h = matrix.M24;
            float i = matrix.M31, j = matrix.M32, k = matrix.M33, l = matrix.M34;
            float m = matrix.M41, n = matrix.M42, o = matrix.M43, p = matrix.M44;

            // 2x2 minors of the lower two rows, then of rows 2 and 4, then of rows 2 and 3.
            float kp = k * p - l * o, jp = j * p - l * n, jo = j * o - k * n;
            float ip = i * p - l * m, io = i * o - k * m, iN = i * n - j * m;
            float gp = g * p - h * o, fp = f * p - h * n, fo = f * o - g * n;
            float ep = e * p - h * m, eo = e * o - g * m, en = e * n - f * m;
            float gl = g * l - h * k, fl = f * l - h * j, fk = f * k - g * j;
            float el = e * l - h * i, ek = e * k - g * i, ej = e * j - f * i;

            float c11 = f * kp - g * jp + h * jo;
            float c12 = -(e * kp - g * ip + h * io);
            float c13 = e * jp - f * ip + h * iN;
            float c14 = -(e * jo - f * io + g * iN);
            float fInvDet = 1.0f / (a * c11 + b * c12 + c * c13 + d * c14);

            Matrix result;
            result.M11 = c11 * fInvDet;
            result.M21 = c12 * fInvDet;
            result.M31 = c13 * fInvDet;
            result.M41 = c14 * fInvDet;
            result.M12 = -(b * kp - c * jp + d * jo) * fInvDet;
            result.M22 = (a * kp - c * ip + d * io) * fInvDet;
            result.M32 = -(a * jp - b * ip + d * iN) * fInvDet;
            result.M42 = (a * jo - b * io + c * iN) * fInvDet;
            result.M13 = (b * gp - c * fp + d * fo) * fInvDet;
            result.M23 = -(a * gp - c * ep + d * eo) * fInvDet;
            result.M33 = (a * fp - b * ep + d * en) * fInvDet;
            result.M43 = -(a * fo - b * eo + c * en) * fInvDet;
            result.M14 = -(b * gl - c * fl + d * fk) * fInvDet;
            result.M24 = (a * gl - c * el + d * ek) * fInvDet;
            result.M34 = -(a * fl - b * el + d * ej) * fInvDet;
            result.M44 = (a * fk - b * ek + c * ej) * fInvDet;
            return result;
        }

        public static Matrix operator *(Matrix matrix1, Matrix matrix2)
        {
            Matrix a = matrix1, b = matrix2, r;
            r.M11 = a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41;
            r.M12 = a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42;
            r.M13 = a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43;
            r.M14 = a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44;
            r.M21 = a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41;
            r.M22 = a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42;
            r.M23 = a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43;
            r.M24 = a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44;
            r.M31 = a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41;
            r.M32 = a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42;
            r.M33 = a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43;
            r.M34 = a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44;
            r.M41 = a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41;
            r.M42 = a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42;
            r.M43 = a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43;
            r.M44 = a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44;
            return r;
        }
    }

    /// <summary>
    /// Plane with Dot(Normal, point) + D = 0 for its points.
    /// </summary>
    public struct Plane
    {
        public Vector3 Normal;
        public float D;

        /// <summary>
        /// The plane through three points; the normal is Cross(point2 - point1, point3 - point1), normalized.
        /// </summary>
        public Plane(Vector3 point1, Vector3 point2, Vector3 point3)
        {
            Normal = Vector3.Normalize(Vector3.Cross(point2 - point1, point3 - point1));
            D = -Vector3.Dot(Normal, point1);
        }
    }

    /// <summary>
    /// Sphere given by its center and radius.
    /// </summary>
    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;

        public BoundingSphere(Vector3 center, float radius)
        {
            Center = center;
            Radius = radius;
        }
    }

    /// <summary>
    /// Integer rectangle: top-left corner and size, in pixels.
    /// </summary>
    public struct Rectangle
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }

    /// <summary>
    /// Float constants and helpers.
    /// </summary>
    public static class MathHelper
    {
        public const float Pi = (float)Math.PI;
        public const float PiOver2 = (float)(Math.PI / 2.0);

        public static float ToRadians(float degrees)
        {
            return degrees * (Pi / 180.0f);
        }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : (value > max ? max : value);
        }
    }
}

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Packed 32-bit ARGB colour; the game only names White and Black.
    /// </summary>
    public struct Color
    {
        private uint m_packedValue;

        private Color(uint pPackedValue)
        {
            m_packedValue = pPackedValue;
        }

        public static Color White { get { return new Color(0xFFFFFFFF); } }
        public static Color Black { get { return new Color(0xFF000000); } }
    }
}
