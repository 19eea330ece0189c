// Plain stand-in for the Unity engine: vectors, rotations, maths, chance and time.
using System;
using Numerics = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 left => new Vector3(-1, 0, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        /// <summary>
        /// Any axis other than 0 or 1 reads z here, and the setter writes z, unlike Unity, whose
        /// indexer throws for an index outside 0 to 2.
        /// </summary>
        internal float this[int axis]
        {
            get => axis == 0 ? x : axis == 1 ? y : z;
            set
            {
                if (axis == 0) x = value;
                else if (axis == 1) y = value;
                else z = value;
            }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Quaternion
    {
        Numerics.Quaternion value;

        public static Quaternion identity => new Quaternion { value = Numerics.Quaternion.Identity };

        // Degrees, turned about z, then x, then y.
        public static Quaternion Euler(float x, float y, float z) =>
            new Quaternion { value = Numerics.Quaternion.CreateFromYawPitchRoll(y * MathF.PI / 180, x * MathF.PI / 180, z * MathF.PI / 180) };

        public static Quaternion Inverse(Quaternion rotation) => new Quaternion { value = Numerics.Quaternion.Inverse(rotation.value) };

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion { value = a.value * b.value };

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            var turned = Numerics.Vector3.Transform(new Numerics.Vector3(point.x, point.y, point.z), rotation.value);
            return new Vector3(turned.X, turned.Y, turned.Z);
        }
    }

    public static class Mathf
    {
        public static float Sign(float f) => f >= 0 ? 1 : -1;

        /// <summary>
        /// A negative t leaves a negative remainder here, so the result can fall outside 0 to
        /// length, unlike Unity, which first wraps t into 0 to 2·length.
        /// </summary>
        public static float PingPong(float t, float length) => length - Math.Abs(t % (2 * length) - length);

        public static float SmoothStep(float from, float to, float t)
        {
            t = Math.Clamp(t, 0, 1);
            return from + (to - from) * t * t * (3 - 2 * t);
        }

        // A critically damped spring towards the target, settling in about smoothTime.
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
        {
            // There is no maxSpeed and no clamp against passing the target, both of which Unity's
            // SmoothDamp has.
            float omega = 2 / Math.Max(smoothTime, 0.0001f), t = Time.deltaTime, decay = MathF.Exp(-omega * t);
            float offset = current - target, drift = currentVelocity + omega * offset;
            currentVelocity = (currentVelocity - omega * drift * t) * decay;
            return target + (offset + drift * t) * decay;
        }
    }

    public static class Random
    {
        static readonly System.Random generator = new();

        public static int Range(int min, int max) => generator.Next(min, max);
        public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; internal set; }
        public static float time => (float)Engine.now;
        public static float timeSinceLevelLoad => (float)(Engine.now - Engine.levelStart);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }
}
