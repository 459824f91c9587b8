// A plain stand-in for the Unity engine and TextMeshPro, not the engine: only the types and members that
// src/ calls, plus the few that the host drives (Engine.Frame, Engine.scenes, Engine.Prefab, Input.Set,
// Application.isPlaying). Spheres are the only colliders, the ground is the plane y = 0, and nothing is
// drawn: Debug lines, text changes and scene loads are printed instead.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Only tests for null; Unity also treats a destroyed object as false.
        /// </summary>
        public static implicit operator bool(Object obj) => obj != null;

        public override string ToString() => name;

        /// <summary>
        /// Components are copied with MemberwiseClone, so a behaviour copied after its Start keeps
        /// started set and never gets Start in this stub, whereas in Unity every clone runs its own
        /// Start.
        /// </summary>
        public static GameObject Instantiate(GameObject original) => original.Copy(null);
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public GameObject gameObject => this;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        internal T Get<T>() where T : class => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Throws MissingComponentException when the component is absent, where Unity's
        /// GetComponent returns null.
        /// </summary>
        public T GetComponent<T>() where T : class =>
            Get<T>() ?? throw new MissingComponentException("There is no " + typeof(T).Name + " attached to " + name);

        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>
        /// A tag that no object carries gives null here; Unity instead throws for a tag that is not
        /// defined in its tag list.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.Find(o => o.tag == tag);

        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.FindAll(o => o.tag == tag).ToArray();

        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(name) { tag = tag };
            copy.transform.SetParent(parent);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            copy.transform.localScale = transform.localScale;
            foreach (Component component in components.Where(c => !(c is Transform)))
            {
                Component clone = component.Clone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public string tag => gameObject.tag;

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>
        /// Returns nothing, unlike Unity's Coroutine. A yield of anything but WaitForSeconds is due
        /// at once, so a routine started in Update resumes later in the same frame, where Unity
        /// waits for the next frame.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(routine);

        internal void Send(string message, params object[] args)
        {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(this, method.GetParameters().Length == 0 ? null : args);
        }
    }

    public class Transform : Component
    {
        public Transform parent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);

        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
        }

        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string part in path.Split('/'))
            {
                found = found?.children.Find(c => c.gameObject.name == part);
            }
            return found;
        }
    }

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
        public static Vector3 forward => new Vector3(0, 0, 1);

        public float magnitude => MathF.Sqrt(Dot(this, this));

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public override bool Equals(object other) => other is Vector3 v && this == v;

        public override int GetHashCode() => 0;
    }

    public struct Vector4
    {
        public float x, y, z, w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        // Degrees, applied about z, then x, then y.
        public static Quaternion Euler(float x, float y, float z) => Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z);

        static Quaternion Axis(float x, float y, float z, float degrees)
        {
            float half = degrees * MathF.PI / 360f;
            float sin = MathF.Sin(half);
            return new Quaternion(x * sin, y * sin, z * sin, MathF.Cos(half));
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 axis = new Vector3(q.x, q.y, q.z);
            Vector3 t = Vector3.Cross(axis, v) * 2;
            return v + t * q.w + Vector3.Cross(axis, t);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1);
        public static Color red => new Color(1, 0, 0);
        public static Color cyan => new Color(0, 1, 1);

        public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;

        public static float Sin(float f) => MathF.Sin(f);
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed) => generator = new System.Random(seed);

        public static float Range(float min, float max) => min + (max - min) * (float)generator.NextDouble();

        public static int Range(int min, int max) => generator.Next(min, max);

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 point;
                do
                {
                    point = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                }
                while (point.magnitude > 1);
                return point;
            }
        }
    }

    public static class Time
    {
        internal static double now;
        public static float deltaTime = 0.02f;

        public static float time => (float)now;
    }

    public enum KeyCode
    {
        Escape,
    }

    public static class Input
    {
        static bool[] held = new bool[4], before = new bool[4];
        static float mouseX, mouseY;

        /// <summary>Host: what is held in this frame (left, right, middle, Escape) and the mouse axes.</summary>
        public static void Set(bool[] buttons, float x, float y)
        {
            before = held;
            held = buttons;
            mouseX = x;
            mouseY = y;
        }

        public static bool GetMouseButton(int button) => held[button];

        public static bool GetMouseButtonDown(int button) => held[button] && !before[button];

        /// <summary>
        /// Ignores the key argument and always reads slot 3, the Escape slot, while Unity checks
        /// the key it is given.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) => before[3] && !held[3];

        /// <summary>
        /// An unknown axis gives 0 here; Unity throws an ArgumentException for an axis that is not
        /// set up.
        /// </summary>
        public static float GetAxisRaw(string axis) => axis == "Mouse X" ? mouseX : axis == "Mouse Y" ? mouseY : 0;
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined,
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);

        /// <summary>
        /// Empty body: nothing is drawn, while Unity draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 direction, Color color, float duration)
        {
        }
    }

    public static class Gizmos
    {
        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public static class Application
    {
        public static bool isPlaying = true;

        /// <summary>
        /// Only clears isPlaying, which the host's loops read, instead of closing the player.
        /// </summary>
        public static void Quit() => isPlaying = false;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class MissingComponentException : Exception
    {
        public MissingComponentException(string message) : base(message)
        {
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public float drag;
        public bool isKinematic;
        public bool useGravity = true;
        public bool detectCollisions = true;

        /// <summary>
        /// Changes velocity at once by force / mass × deltaTime, where Unity applies the force at
        /// the next physics step.
        /// </summary>
        public void AddForce(Vector3 force) => velocity += force / mass * Time.deltaTime;

        public void Sleep() => velocity = Vector3.zero;

        public void WakeUp()
        {
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public float radius = 0.5f;
    }

    public class Collision
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();

        public static void IgnoreCollision(Collider a, Collider b)
        {
            ignored.Add((a, b));
            ignored.Add((b, a));
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = Mathf.Infinity)
        {
            hit = new RaycastHit();
            Vector3 unit = direction / direction.magnitude;
            float nearest = maxDistance;
            foreach (Collider collider in Engine.Colliders())
            {
                Vector3 toCenter = collider.transform.position - origin;
                float along = Vector3.Dot(toCenter, unit);
                float apart = Vector3.Dot(toCenter, toCenter) - along * along;
                float distance = along - MathF.Sqrt(collider.radius * collider.radius - apart);
                if (toCenter.magnitude > collider.radius && distance >= 0 && distance <= nearest)
                {
                    nearest = distance;
                    hit.transform = collider.transform;
                }
            }
            return hit.transform != null;
        }
    }

    public class Animator : Component
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        public float speed = 1;

        /// <summary>
        /// Any name is stored, and an unset one reads as false or 0; Unity warns about parameters
        /// that the controller lacks.
        /// </summary>
        public void SetBool(string name, bool value) => bools[name] = value;

        public bool GetBool(string name) => bools.GetValueOrDefault(name);

        public void SetFloat(string name, float value) => floats[name] = value;

        public float GetFloat(string name) => floats.GetValueOrDefault(name);
    }

    public class Material
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color color) => colors[name] = color;

        public Color GetColor(string name) => colors.GetValueOrDefault(name);
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    /// <summary>The host's part of the engine: the build's scenes, prefabs and the frame step.</summary>
    public static class Engine
    {
        public static List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static List<GameObject> objects = new List<GameObject>();
        internal static string activeScene;
        internal static int pendingScene = -1;
        static List<(double due, IEnumerator routine)> waiting = new List<(double, IEnumerator)>();
        static Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>();

        /// <summary>Takes an object and its children out of the scene: it lives on as a prefab.</summary>
        public static GameObject Prefab(GameObject prefab)
        {
            objects.Remove(prefab);
            prefab.transform.children.ForEach(c => Prefab(c.gameObject));
            return prefab;
        }

        internal static void Resume(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                waiting.Add((Time.now + ((routine.Current as WaitForSeconds)?.seconds ?? 0), routine));
            }
        }

        /// <summary>The components of type T in the scene, as they are now.</summary>
        internal static List<T> All<T>() => objects.SelectMany(o => o.components.OfType<T>()).ToList();

        internal static List<Collider> Colliders() => All<Collider>().FindAll(c => c.enabled);

        /// <summary>Tells the behaviours of both objects that the pair of colliders touches.</summary>
        static void Touch(Collider a, Collider b, string message)
        {
            foreach ((Collider self, Collider other) in new[] { (a, b), (b, a) })
            {
                object argument = message.StartsWith("OnTrigger") ? other : new Collision { gameObject = other.gameObject };
                self.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(m => m.Send(message, argument));
            }
        }

        static int Depth(Transform transform) => transform.parent == null ? 0 : 1 + Depth(transform.parent);

        /// <summary>Host: plays one frame of Time.deltaTime.</summary>
        public static void Frame()
        {
            float step = Time.deltaTime;
            foreach (MonoBehaviour behaviour in All<MonoBehaviour>().Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            // FixedUpdate runs once a frame with the same step as Update, while Unity may run it
            // zero or several times a frame at its own fixed step.
            All<MonoBehaviour>().ForEach(b => b.Send("FixedUpdate"));

            // Bodies move from where they were, so a parent's motion does not carry them.
            List<Rigidbody> bodies = All<Rigidbody>().Where(b => !b.isKinematic).OrderBy(b => Depth(b.transform)).ToList();
            List<Vector3> starts = bodies.Select(b => b.transform.position).ToList();
            for (int i = 0; i < bodies.Count; i++)
            {
                Rigidbody body = bodies[i];
                if (body.useGravity)
                {
                    body.velocity.y -= 9.81f * step;
                }
                body.velocity *= MathF.Max(0, 1 - body.drag * step);
                Vector3 moved = starts[i] + body.velocity * step;
                if (moved.y < 0)
                {
                    moved.y = 0;
                    body.velocity.y = MathF.Max(0, body.velocity.y);
                }
                body.transform.position = moved;
            }
            foreach (AI.NavMeshAgent agent in All<AI.NavMeshAgent>())
            {
                agent.Walk(step);
            }

            // Contacts only trigger messages: colliders never push bodies apart, and only the
            // ground plane stops motion, unlike Unity's solver.
            List<Collider> colliders = Colliders().Where(c => c.gameObject.Get<Rigidbody>()?.detectCollisions ?? true).ToList();
            Dictionary<(Collider, Collider), bool> now = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (a.gameObject != b.gameObject && !Physics.ignored.Contains((a, b))
                        && Vector3.Distance(a.transform.position, b.transform.position) < a.radius + b.radius)
                    {
                        now[(a, b)] = a.isTrigger || b.isTrigger;
                    }
                }
            }
            // No OnCollisionEnter is ever sent, and trigger messages need no Rigidbody on either
            // object, both unlike Unity.
            foreach (((Collider a, Collider b), bool trigger) in now)
            {
                if (trigger && !touching.ContainsKey((a, b)))
                {
                    Touch(a, b, "OnTriggerEnter");
                }
                Touch(a, b, trigger ? "OnTriggerStay" : "OnCollisionStay");
            }
            foreach (((Collider a, Collider b), bool trigger) in touching.Where(p => !now.ContainsKey(p.Key)))
            {
                Touch(a, b, trigger ? "OnTriggerExit" : "OnCollisionExit");
            }
            touching = now;

            All<MonoBehaviour>().ForEach(b => b.Send("Update"));
            foreach ((double due, IEnumerator routine) in waiting.Where(w => w.due <= Time.now + 1e-6).ToList())
            {
                waiting.Remove((due, routine));
                Resume(routine);
            }
            LoadPending();
            Time.now += step;
        }

        /// <summary>Host: builds the scene that LoadScene asked for, in place of the old one.</summary>
        public static void LoadPending()
        {
            if (pendingScene < 0)
            {
                return;
            }
            objects.Clear();
            waiting.Clear();
            touching.Clear();
            Physics.ignored.Clear();
            int index = pendingScene;
            pendingScene = -1;
            activeScene = scenes[index].name;
            Console.WriteLine("Scene " + index + " loaded: " + activeScene);
            scenes[index].build();
        }
    }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        /// <summary>The walkable mesh is the plane y = 0.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // areaMask is ignored.
            hit = new NavMeshHit { position = new Vector3(sourcePosition.x, 0, sourcePosition.z) };
            return MathF.Abs(sourcePosition.y) <= maxDistance;
        }
    }

    public class NavMeshAgent : Component
    {
        public float speed = 3.5f;
        Vector3 destination;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        public float remainingDistance => Vector3.Distance(transform.position, destination);

        /// <summary>
        /// Walks in a straight line at a fixed speed, with no acceleration or obstacles;
        /// remainingDistance is a straight-line distance, where Unity follows the baked path.
        /// </summary>
        internal void Walk(float step)
        {
            Vector3 way = destination - transform.position;
            transform.position = way.magnitude <= speed * step ? destination : transform.position + way * (speed * step / way.magnitude);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;

        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        string shown;

        /// <summary>Nothing is drawn: a change of the text is printed.</summary>
        public string text
        {
            get => shown;
            set
            {
                if (value != shown)
                {
                    Console.WriteLine(gameObject.name + ": " + value);
                }
                shown = value;
            }
        }
    }
}
