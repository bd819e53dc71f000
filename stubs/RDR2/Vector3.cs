// Stand-in for the game's script library: a point or direction in the world.
using System;

namespace RDR2.Math
{
    public struct Vector3
    {
        private static readonly Random random = new Random();

        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float Length => (float)System.Math.Sqrt(X * X + Y * Y + Z * Z);
        public Vector3 Normalized => Length == 0f ? this : this * (1f / Length);

        public float DistanceTo(Vector3 other)
        {
            return (this + other * -1f).Length;
        }

        /// <summary>
        /// A point at the given distance from this one, in a random direction on the ground plane.
        /// </summary>
        public Vector3 Around(float distance)
        {
            double angle = random.NextDouble() * 2 * System.Math.PI;
            return this + new Vector3((float)System.Math.Cos(angle) * distance, (float)System.Math.Sin(angle) * distance, 0f);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vector3 operator *(Vector3 v, float f)
        {
            return new Vector3(v.X * f, v.Y * f, v.Z * f);
        }

        public override string ToString()
        {
            return string.Format("({0:0.##}, {1:0.##}, {2:0.##})", X, Y, Z);
        }
    }
}
