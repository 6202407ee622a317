// Stand-in for Unity (not Unity): vectors and maths, sphere colliders, raycasts, the camera and the mouse.
// There is no rigid-body simulation: a Rigidbody only marks its object for trigger messages and keeps what is set.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : default;
        public void Set(float x, float y, float z) => this = new Vector3(x, y, z);
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    // Kept as the Euler angles it was made from (degrees, 0 to 360).
    public struct Quaternion
    {
        Vector3 euler;
        public static Quaternion identity => default;
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { euler = new Vector3(Wrap(x), Wrap(y), Wrap(z)) };
        public Vector3 eulerAngles => euler;
        static float Wrap(float a) => (a % 360 + 360) % 360;
    }

    public static class Mathf
    {
        public const float PI = MathF.PI;
        public const float Deg2Rad = PI / 180;
        public const float Infinity = float.PositiveInfinity;
        public static float Cos(float f) => MathF.Cos(f);
        public static float Sin(float f) => MathF.Sin(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static void InitState(int seed) => random = new System.Random(seed);
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Time
    {
        /// <summary>
        /// Every frame is 0.02 s here, so Time.time is frames × 0.02, where Unity's deltaTime
        /// varies from frame to frame.
        /// </summary>
        public const float deltaTime = 0.02f;
        public static float time => Loop.frame * deltaTime;
    }

    public struct Color
    {
        public float r, g, b;
        public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; }
        public static Color red => new Color(1, 0, 0);
        public static Color yellow => new Color(1, 0.92f, 0.016f);
        public static Color blue => new Color(0, 0, 1);
    }

    public static class Debug
    {
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public class Collider : Component
    {
        public float radius;
    }

    public class SphereCollider : Collider { }

    public enum ForceMode { Force, Impulse }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;
        /// <summary>
        /// The force is added straight to velocity whatever the mode, where Unity divides by mass
        /// and, for Force, scales by the time step; nothing here moves the object by its velocity.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        // The nearest collider in play, on a layer in the mask, that the ray enters (not one it starts inside).
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit { distance = maxDistance };
            foreach (Collider c in Loop.objects.Where(g => g.inPlay && (layerMask & 1 << g.layer) != 0).SelectMany(g => g.components.OfType<Collider>()))
            {
                Vector3 o = ray.origin - c.transform.position;
                float b = Vector3.Dot(o, ray.direction), inside = Vector3.Dot(o, o) - c.radius * c.radius, d = b * b - inside;
                if (inside <= 0 || d < 0) continue;
                float t = -b - MathF.Sqrt(d);
                if (t >= 0 && t <= hit.distance) hit = new RaycastHit { collider = c, distance = t };
            }
            return hit.collider != null;
        }
    }

    // Looks straight down: the screen point (x, y) is the world point (x, z = y) under the camera.
    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
        public Ray ScreenPointToRay(Vector3 p) => new Ray(new Vector3(p.x, transform.position.y, p.y), new Vector3(0, -1, 0));
    }

    // The host sets what the mouse does for each frame.
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool leftButtonDown;
        public static bool GetMouseButtonDown(int button) => button == 0 && leftButtonDown;
    }
}
