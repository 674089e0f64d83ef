// A plain stand-in for the Unity engine and its TextMeshPro text, which can't be had here. It holds only
// what the game's scripts call, written from those calls, and the engine's own part: the frame loop in
// Engine.Step. It draws nothing and has no sound device; the host sets the input and reads the scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3 normalized
        {
            get
            {
                float length = MathF.Sqrt(x * x + y * y + z * z);
                return length == 0 ? new Vector3(0, 0, 0) : (1 / length) * this;
            }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(float d, Vector3 a) => new Vector3(d * a.x, d * a.y, d * a.z);
    }

    /// <summary>A rotation. Nothing is drawn, so no object keeps one.</summary>
    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
        public static Quaternion Euler(float x, float y, float z) => identity;
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1;
        }
    }

    public static class Mathf
    {
        public static float Sin(float f) => MathF.Sin(f);
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
    }

    /// <summary>Input as the host sets it: axes by name and the mouse's place on the screen.</summary>
    public static class Input
    {
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition { get; set; }

        public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
    }

    public class Object
    {
        /// <summary>Copies the object with its children and its components' field values; the copy is awake on return.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = original.Copy(null);
            copy.transform.position = position;
            copy.SetActive(true);
            Engine.Wake();
            return copy;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(GameObject obj) => Engine.destroyed.Add(obj);
    }

    public class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string tag) => this.tag == tag;
        public void SetActive(bool value) => active = value;
        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        internal void Send(string message, object argument)
        {
            foreach (Component component in components.Where(c => c.awoken))
            {
                component.Call(message, argument);
            }
        }

        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(name) { tag = tag, active = active };
            copy.transform.parent = parent;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            foreach (Component component in components)
            {
                component.CopyTo(copy);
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
        internal bool awoken;
        internal bool started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);

        internal void CopyTo(GameObject target)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = target;
            copy.awoken = false;
            copy.started = false;
            target.components.Add(copy);
        }

        /// <summary>Calls the message's method, private ones too, where the component has one.</summary>
        internal void Call(string message, params object[] arguments)
        {
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, arguments);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>Off, a collider touches nothing and a MonoBehaviour gets no Start, FixedUpdate or Update; its contact messages still come.</summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal Vector3 localPosition;
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        /// <summary>Setting it keeps the place in the world.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public Transform Find(string name) => children.FirstOrDefault(child => child.gameObject.name == name);
    }

    /// <summary>An orthographic camera on an 800×600 screen, 100 pixels a unit, the screen's centre on the camera.</summary>
    public class Camera : Component
    {
        public static Camera main => Engine.objects.Where(o => o.activeInHierarchy && o.CompareTag("MainCamera"))
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return transform.position + new Vector3((position.x - 400) / 100, (position.y - 300) / 100, position.z);
        }
    }

    public class AudioSource : Component
    {
        /// <summary>There is no sound device: the play is written to standard output.</summary>
        public void Play() => Console.WriteLine("sound " + gameObject.name);
    }

    /// <summary>A blank placeholder for art, known by its name.</summary>
    public class Sprite : Object
    {
        public readonly string name;

        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = new Color(1, 1, 1);
        public Sprite sprite;
    }

    public class Rigidbody2D : Component
    {
        public bool simulated = true;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    /// <summary>The engine's own part: the scene's objects and the frame loop.</summary>
    public static class Engine
    {
        public const float FIXED_STEP = 0.02f;
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly HashSet<GameObject> destroyed = new HashSet<GameObject>();
        private static HashSet<(CircleCollider2D, CircleCollider2D)> touching = new HashSet<(CircleCollider2D, CircleCollider2D)>();
        private static double time;
        private static int fixedSteps;

        /// <summary>Empties the scene, as loading a new one does.</summary>
        public static void Clear()
        {
            objects.Clear();
            destroyed.Clear();
            touching.Clear();
            time = 0;
            fixedSteps = 0;
        }

        /// <summary>
        /// One frame: Awake for what was added since the last one; the fixed steps that fall in it, each
        /// followed by its contacts; Update; then the frame's Destroys. Start comes before a component's first
        /// FixedUpdate or Update.
        /// </summary>
        public static void Step(float seconds)
        {
            Wake();
            time += seconds;
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = FIXED_STEP;
            while ((fixedSteps + 1) * (double)FIXED_STEP <= time + 1e-6)
            {
                fixedSteps++;
                Send("FixedUpdate");
                Contacts();
            }
            Time.deltaTime = seconds;
            Send("Update");
            foreach (GameObject obj in destroyed)
            {
                obj.transform.parent = null;
                Remove(obj);
            }
            destroyed.Clear();
        }

        internal static void Wake()
        {
            foreach (Component component in Live().Where(c => !c.awoken))
            {
                component.awoken = true;
                component.Call("Awake");
            }
        }

        private static IEnumerable<Component> Live()
        {
            return objects.ToList().Where(o => o.activeInHierarchy).SelectMany(o => o.components.ToList());
        }

        private static void Send(string message)
        {
            foreach (Component component in Live().Where(c => c.awoken && (c as MonoBehaviour)?.enabled != false))
            {
                if (!component.started)
                {
                    component.started = true;
                    component.Call("Start");
                }
                component.Call(message);
            }
        }

        /// <summary>Sends the enter messages for circle colliders that began to overlap in this step.</summary>
        private static void Contacts()
        {
            List<CircleCollider2D> colliders = objects
                .Where(o => o.activeInHierarchy && o.GetComponent<Rigidbody2D>()?.simulated != false)
                .SelectMany(o => o.components.OfType<CircleCollider2D>()).Where(c => c.enabled).ToList();
            HashSet<(CircleCollider2D, CircleCollider2D)> now = new HashSet<(CircleCollider2D, CircleCollider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    CircleCollider2D a = colliders[i];
                    CircleCollider2D b = colliders[j];
                    Vector3 apart = a.transform.position - b.transform.position;
                    float reach = a.radius + b.radius;
                    if (apart.x * apart.x + apart.y * apart.y >= reach * reach)
                    {
                        continue;
                    }
                    now.Add((a, b));
                    if (touching.Contains((a, b)))
                    {
                        continue;
                    }
                    if (a.isTrigger || b.isTrigger)
                    {
                        a.gameObject.Send("OnTriggerEnter2D", b);
                        b.gameObject.Send("OnTriggerEnter2D", a);
                    }
                    else
                    {
                        a.gameObject.Send("OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                        b.gameObject.Send("OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
                    }
                }
            }
            touching = now;
        }

        private static void Remove(GameObject obj)
        {
            objects.Remove(obj);
            foreach (Transform child in obj.transform.children)
            {
                Remove(child.gameObject);
            }
        }
    }
}

namespace TMPro
{
    public class TextMeshPro : UnityEngine.Component
    {
        /// <summary>The shown text, for the host to read.</summary>
        public string text;
        public UnityEngine.Color color;

        public void SetText(string text) => this.text = text;
    }
}
