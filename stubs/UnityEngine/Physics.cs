// Plain stand-in for the Unity engine: box colliders, rigid bodies and their contacts, the camera and its rays.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal bool counted => enabled && gameObject.activeInHierarchy;

        // How deep two boxes (world position and scale, rotation ignored) overlap along one axis.
        internal float Overlap(Collider other, int axis) =>
            (Math.Abs(transform.localScale[axis]) + Math.Abs(other.transform.localScale[axis])) / 2
            - Math.Abs(transform.position[axis] - other.transform.position[axis]);
    }

    /// <summary>
    /// The box here is the object's localScale around its position, ignoring rotation and parent
    /// scale; Unity's box uses its size and center through the full world transform.
    /// </summary>
    public class BoxCollider : Collider
    {
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public enum ForceMode
    {
        Impulse,
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;

        // Mass 1: an impulse adds to the velocity.
        public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new();

        // The nearest collider the ray meets; rays run along +z, as the camera looks.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float nearest = float.MaxValue;
            foreach (var collider in Engine.Live<Collider>().Where(c => c.counted))
            {
                Vector3 position = collider.transform.position, size = collider.transform.localScale;
                float distance = position.z - Math.Abs(size.z) / 2 - ray.origin.z;
                if (Math.Abs(ray.origin.x - position.x) <= Math.Abs(size.x) / 2 && Math.Abs(ray.origin.y - position.y) <= Math.Abs(size.y) / 2
                    && distance + Math.Abs(size.z) >= 0 && distance < nearest)
                {
                    nearest = distance;
                    hitInfo.transform = collider.transform;
                }
            }
            return hitInfo.transform is not null;
        }

        // Gravity and motion, then the events of the pairs that start to overlap this frame.
        internal static void Step()
        {
            foreach (var body in Engine.Live<Rigidbody>())
            {
                body.velocity.y -= 9.81f * Time.deltaTime;
                body.transform.position += body.velocity * Time.deltaTime;
            }
            var colliders = Engine.Live<Collider>();
            var overlapping = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody bodyA = a.GetComponent<Rigidbody>(), bodyB = b.GetComponent<Rigidbody>();
                    if (!a.counted || !b.counted || (bodyA is null && bodyB is null) || Enumerable.Range(0, 3).Any(axis => a.Overlap(b, axis) <= 0))
                        continue;
                    if (touching.Contains((a, b)))
                    {
                        overlapping.Add((a, b));
                        continue;
                    }
                    if (a.isTrigger || b.isTrigger)
                    {
                        overlapping.Add((a, b));
                        Send(a, "OnTriggerEnter", b);
                        Send(b, "OnTriggerEnter", a);
                        continue;
                    }
                    if (bodyB is null)
                        PushOut(bodyA, a, b);
                    else if (bodyA is null)
                        PushOut(bodyB, b, a);
                    else
                        overlapping.Add((a, b));
                    // Only enter messages are sent; Unity also sends stay and exit messages.
                    Send(a, "OnCollisionEnter", new Collision { gameObject = b.gameObject });
                    Send(b, "OnCollisionEnter", new Collision { gameObject = a.gameObject });
                }
            touching = overlapping;
        }

        // Moves the body out along the axis of least overlap, so that the pair starts anew when they meet again;
        // it loses its velocity on that axis.
        static void PushOut(Rigidbody body, Collider mine, Collider other)
        {
            int axis = Enumerable.Range(0, 3).OrderBy(a => mine.Overlap(other, a)).First();
            var position = body.transform.position;
            position[axis] += Math.Sign(position[axis] - other.transform.position[axis]) * mine.Overlap(other, axis);
            body.transform.position = position;
            body.velocity[axis] = 0;
        }

        static void Send(Collider receiver, string message, object argument)
        {
            foreach (var behaviour in receiver.gameObject.components.OfType<MonoBehaviour>().ToList())
                behaviour.Call(message, argument);
        }
    }

    // Orthographic, looking along +z; screen pixels start bottom left.
    public class Camera : Component
    {
        public float orthographicSize;
        public int pixelWidth, pixelHeight;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float height = 2 * orthographicSize, width = height * pixelWidth / pixelHeight;
            var center = transform.position;
            return new Vector3(center.x + (position.x / pixelWidth - 0.5f) * width, center.y + (position.y / pixelHeight - 0.5f) * height, center.z + position.z);
        }

        public Ray ScreenPointToRay(Vector3 position) => new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), new Vector3(0, 0, 1));
    }
}
