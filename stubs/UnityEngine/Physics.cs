// Stand-in for Unity's input, cameras and physics, done plainly: nothing is drawn and bodies do not
// collide, but forces move bodies, joints tie them, raycasts pick colliders and triggers report.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None, Return, Escape, D, F11 }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly bool[] held = new bool[3];
        static readonly bool[] down = new bool[3];
        static float wheel;

        /// <summary>
        /// In screen pixels; the host sets it.
        /// </summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetMouseButton(int button) { return held[button]; }
        public static bool GetMouseButtonDown(int button) { return down[button]; }
        /// <summary>
        /// Only Fire1, read as the left mouse button, and the scroll-wheel axis are known here; any
        /// other name gives false or 0, where Unity throws for a button or axis not set up in its
        /// input manager.
        /// </summary>
        public static bool GetButtonDown(string buttonName) { return buttonName == "Fire1" && down[0]; }
        public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? wheel : 0f; }

        /// <summary>
        /// The host's part: the key goes down for the next frame.
        /// </summary>
        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        /// <summary>
        /// The host's part: a button pressed now is down on the next frame and held until released.
        /// </summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            down[button] = pressed && !held[button];
            held[button] = pressed;
        }

        /// <summary>
        /// The host's part: the wheel turn of the next frame.
        /// </summary>
        public static void SetWheel(float value) { wheel = value; }

        internal static void EndFrame()
        {
            keysDown.Clear();
            Array.Clear(down, 0, down.Length);
            wheel = 0f;
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Transform transform;
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public struct Bounds
    {
        public Vector3 min, max;
        public bool Intersects(Bounds b)
        {
            return min.x <= b.max.x && b.min.x <= max.x && min.y <= b.max.y && b.min.y <= max.y
                && min.z <= b.max.z && b.min.z <= max.z;
        }
    }

    public class Collision { }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The screen size is fixed here, while Unity's camera takes it from the window or render
        /// target.
        /// </summary>
        public const int pixelWidth = 1280;
        public const int pixelHeight = 720;

        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;

        /// <summary>
        /// The active camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.ActiveObjects())
                {
                    if (go.tag == "MainCamera")
                    {
                        var cam = go.GetComponent<Camera>();
                        if (cam != null && cam.enabled)
                        {
                            return cam;
                        }
                    }
                }
                return null;
            }
        }

        float Aspect => (float)pixelWidth / pixelHeight;
        float TanHalf => (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        /// <summary>
        /// The screen point in the camera's own frame: perspective per unit of depth, orthographic
        /// in world units.
        /// </summary>
        Vector3 ViewOffset(Vector3 screen)
        {
            float nx = screen.x / pixelWidth * 2f - 1f;
            float ny = screen.y / pixelHeight * 2f - 1f;
            float half = orthographic ? orthographicSize : TanHalf;
            return new Vector3(nx * half * Aspect, ny * half, 0f);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 offset = ViewOffset(position);
            if (orthographic)
            {
                return new Ray(transform.position + transform.rotation * offset, transform.rotation * Vector3.forward);
            }
            return new Ray(transform.position, transform.rotation * new Vector3(offset.x, offset.y, 1f));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 offset = ViewOffset(position);
            Vector3 local = orthographic
                ? new Vector3(offset.x, offset.y, position.z)
                : new Vector3(offset.x * position.z, offset.y * position.z, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float depth = orthographic ? 1f : local.z;
            float half = orthographic ? orthographicSize : TanHalf;
            float nx = local.x / (depth * half * Aspect);
            float ny = local.y / (depth * half);
            return new Vector3((nx + 1f) * 0.5f * pixelWidth, (ny + 1f) * 0.5f * pixelHeight, local.z);
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public bool useGravity = true;
        [NonSerialized] public Vector3 velocity;
        [NonSerialized] public Vector3 angularVelocity;
        [NonSerialized] internal Vector3 momentum;
        [NonSerialized] internal Vector3 torque;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            momentum += Physics.Momentum(force, mode, mass);
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddForce(new Vector3(x, y, z), mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            this.torque += Physics.Momentum(torque, mode, mass);
        }

        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddTorque(new Vector3(x, y, z), mode);
        }

        /// <summary>
        /// Sets the transform at once; Unity moves the body to the target during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rotation) { transform.rotation = rotation; }

        /// <summary>
        /// A body starts at rest each time its object becomes active.
        /// </summary>
        internal override void OnEngineEnable()
        {
            velocity = angularVelocity = momentum = torque = Vector3.zero;
        }
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
    }

    public class ConfigurableJoint : Joint { }

    public class Collider : Component
    {
        static int nextId;
        [NonSerialized] internal readonly int id = nextId++;

        public bool enabled = true;
        public bool isTrigger;

        /// <summary>
        /// The collider's own Rigidbody, or a parent's.
        /// </summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }

        public virtual Bounds bounds => new Bounds { min = transform.position, max = transform.position };
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// The box aligned with the axes around the turned and scaled box.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                var b = new Bounds
                {
                    min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue),
                    max = new Vector3(float.MinValue, float.MinValue, float.MinValue)
                };
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3(
                        center.x + ((i & 1) == 0 ? -0.5f : 0.5f) * size.x,
                        center.y + ((i & 2) == 0 ? -0.5f : 0.5f) * size.y,
                        center.z + ((i & 4) == 0 ? -0.5f : 0.5f) * size.z);
                    Vector3 p = transform.TransformPoint(corner);
                    b.min = new Vector3(Math.Min(b.min.x, p.x), Math.Min(b.min.y, p.y), Math.Min(b.min.z, p.z));
                    b.max = new Vector3(Math.Max(b.max.x, p.x), Math.Max(b.max.y, p.y), Math.Max(b.max.z, p.z));
                }
                return b;
            }
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 2;

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        static Dictionary<(int, int), (Collider, Collider)> contacts = new Dictionary<(int, int), (Collider, Collider)>();

        internal static void ResetContacts() { contacts.Clear(); }

        /// <summary>
        /// Forces gather on the body until the next physics step, each counted over one step.
        /// </summary>
        internal static Vector3 Momentum(Vector3 v, ForceMode mode, float mass)
        {
            switch (mode)
            {
                case ForceMode.Acceleration: return v * (mass * Time.fixedDeltaTime);
                case ForceMode.Impulse: return v;
                case ForceMode.VelocityChange: return v * mass;
                default: return v * Time.fixedDeltaTime;
            }
        }

        static bool Live(Component c)
        {
            return !c.destroyed && c.gameObject.activeInHierarchy && !c.gameObject.IsPrefab;
        }

        static List<T> All<T>() where T : Component
        {
            var list = new List<T>();
            foreach (var go in Engine.ActiveObjects())
            {
                foreach (var c in go.components)
                {
                    if (c is T t && !(c is Collider col && !col.enabled))
                    {
                        list.Add(t);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// The nearest enabled collider that the ray meets; layer 2 (Ignore Raycast) is passed over.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            foreach (var col in All<Collider>())
            {
                if (col.gameObject.layer == IgnoreRaycastLayer)
                {
                    continue;
                }
                // Tests the axis-aligned bounds, so a turned box also catches rays through the
                // empty corners of those bounds; Unity tests the collider's own shape.
                float t = Enter(ray, col.bounds);
                if (t >= 0f && t < best)
                {
                    best = t;
                    hitInfo = new RaycastHit { transform = col.transform, collider = col, point = ray.origin + ray.direction * t, distance = t };
                }
            }
            return hitInfo.collider != null;
        }

        /// <summary>
        /// Distance along the ray to where it enters the box, or -1.
        /// </summary>
        static float Enter(Ray ray, Bounds b)
        {
            float tMin = 0f, tMax = float.MaxValue;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { b.min.x, b.min.y, b.min.z };
            float[] hi = { b.max.x, b.max.y, b.max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        return -1f;
                    }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            // A ray starting inside a box hits it at distance 0, where Unity's raycast does not
            // detect colliders that contain its origin.
            return tMin <= tMax ? tMin : -1f;
        }

        /// <summary>
        /// Moves the bodies, with tied bodies moving as one, then reports trigger contacts.
        /// </summary>
        internal static void Step(float dt)
        {
            var bodies = All<Rigidbody>();
            var root = new Dictionary<Rigidbody, Rigidbody>();
            foreach (var rb in bodies)
            {
                root[rb] = rb;
            }
            Rigidbody Find(Rigidbody rb) { return root[rb] == rb ? rb : (root[rb] = Find(root[rb])); }
            foreach (var joint in All<Joint>())
            {
                var own = joint.gameObject.GetComponent<Rigidbody>();
                if (own != null && joint.connectedBody != null && root.ContainsKey(own) && root.ContainsKey(joint.connectedBody))
                {
                    root[Find(own)] = Find(joint.connectedBody);
                }
            }

            var groups = new Dictionary<Rigidbody, List<Rigidbody>>();
            foreach (var rb in bodies)
            {
                var r = Find(rb);
                if (!groups.ContainsKey(r))
                {
                    groups[r] = new List<Rigidbody>();
                }
                groups[r].Add(rb);
            }
            foreach (var group in groups.Values)
            {
                float mass = 0f;
                Vector3 momentum = Vector3.zero;
                foreach (var rb in group)
                {
                    mass += rb.mass;
                    momentum += rb.velocity * rb.mass + rb.momentum + (rb.useGravity ? gravity * (rb.mass * dt) : Vector3.zero);
                }
                Vector3 velocity = mass > 0f ? momentum / mass : Vector3.zero;
                foreach (var rb in group)
                {
                    rb.velocity = velocity;
                    rb.momentum = Vector3.zero;
                    rb.transform.position += velocity * dt;
                    // Only a lone body turns; bodies tied by a joint move together without
                    // rotating, unlike Unity, where jointed bodies still rotate.
                    if (group.Count == 1)
                    {
                        // Torque is divided by the mass alone; Unity divides by the body's inertia
                        // tensor.
                        rb.angularVelocity += rb.torque / rb.mass;
                        rb.transform.rotation = Quaternion.Euler(rb.angularVelocity * (Mathf.Rad2Deg * dt)) * rb.transform.rotation;
                    }
                    rb.torque = Vector3.zero;
                }
            }

            Triggers();
        }

        static void Triggers()
        {
            var colliders = All<Collider>();
            var bounds = colliders.ConvertAll(c => c.bounds);
            var bodies = colliders.ConvertAll(c => c.attachedRigidbody);
            var now = new Dictionary<(int, int), (Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger)
                    {
                        continue;
                    }
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if ((ra == null && rb == null) || ra == rb)
                    {
                        continue;
                    }
                    // Overlap is judged by the same axis-aligned bounds, not by the colliders'
                    // shapes as in Unity.
                    if (bounds[i].Intersects(bounds[j]))
                    {
                        now[(Math.Min(a.id, b.id), Math.Max(a.id, b.id))] = (a, b);
                    }
                }
            }
            var before = contacts;
            contacts = now;
            foreach (var pair in now)
            {
                Report(before.ContainsKey(pair.Key) ? "OnTriggerStay" : "OnTriggerEnter", pair.Value);
            }
            foreach (var pair in before)
            {
                (Collider a, Collider b) = pair.Value;
                if (!now.ContainsKey(pair.Key) && Live(a) && Live(b) && a.enabled && b.enabled)
                {
                    Report("OnTriggerExit", pair.Value);
                }
            }
        }

        static void Report(string message, (Collider a, Collider b) pair)
        {
            Tell(pair.a, message, pair.b);
            Tell(pair.b, message, pair.a);
        }

        static void Tell(Collider self, string message, Collider other)
        {
            if (!Live(self))
            {
                return;
            }
            foreach (var c in self.gameObject.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Engine.Call(mb, message, other);
                }
            }
        }
    }
}
