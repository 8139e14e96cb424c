// Stand-in for the Unity engine (UnityEngine), which hosts the game's scripts and is not rebuilt here.
// It holds only the members that the scripts and the example call, with Unity's behaviour where the
// scripts depend on it. No physics, rendering or sound output: nothing moves but what the code or the
// host moves. Host.cs drives it frame by frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// As in Unity, a destroyed object compares equal to null.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return base.Equals(other); }
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// Copies a GameObject with its components and children, named NAME(Clone), at the root.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            GameObject copy = ((GameObject)original).Copy(null);
            copy.name = original.name + "(Clone)";
            return copy;
        }
        /// <summary>
        /// Takes a GameObject and its children out of the scene and stops their coroutines.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // Destruction happens at once here, so the object compares equal to null straight
            // after the call, while Unity delays it until after the current Update loop; only a
            // GameObject is accepted, so a component makes the cast throw where Unity would remove
            // just that component.
            GameObject go = (GameObject)obj;
            foreach (Transform child in go.transform.children.ToArray())
                Destroy(child.gameObject);
            go.transform.SetParent(null);
            foreach (Component c in go.components)
                c.destroyed = true;
            go.destroyed = true;
            Host.objects.Remove(go);
            Host.StopInactive();
        }
        internal Object Clone() { return (Object)MemberwiseClone(); }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf = true;
        internal List<Component> components = new List<Component>();
        public Transform transform { get; private set; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Host.objects.Add(this);
        }
        public bool activeInHierarchy
        {
            get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
        public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (!value)
                Host.StopInactive();
        }
        public T AddComponent<T>() where T : Component, new()
        {
            // No Awake or OnEnable runs when the component is added, unlike Unity, which calls
            // them during AddComponent on an active object; here Host.Step only calls Start.
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            return c;
        }
        public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() where T : Component { return components.OfType<T>().ToArray(); }
        /// <summary>
        /// Searches this object, then its active children depth first.
        /// </summary>
        public T GetComponentInChildren<T>() where T : Component
        {
            T found = GetComponent<T>();
            foreach (Transform child in transform.children)
                if (found == null && child.gameObject.activeInHierarchy)
                    found = child.gameObject.GetComponentInChildren<T>();
            return found;
        }
        public static GameObject Find(string name)
        {
            return Host.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }
        /// <summary>
        /// Calls the public or private method of that name on each MonoBehaviour of this object.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A method that no MonoBehaviour has is skipped silently here, while Unity's default
            // option logs an error when nothing receives the message.
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
                if (!destroyed)
                    Host.Call(mb, methodName, value);
        }
        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
            copy.transform.SetParent(parent);
            copy.transform.position = transform.position;
            copy.transform.localScale = transform.localScale;
            foreach (Component c in components.Where(c => !(c is Transform)))
            {
                // MemberwiseClone copies fields as they are, so a field referring to an object
                // inside the original hierarchy still refers to the original, while Unity's
                // Instantiate points such references at the matching copies.
                Component clone = (Component)c.Clone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour)
                    ((MonoBehaviour)clone).started = false;
                copy.components.Add(clone);
            }
            foreach (Transform child in transform.children)
                child.gameObject.Copy(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public Collider2D collider2D { get { return gameObject.collider2D; } }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() where T : Component { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>
        /// Runs the routine to its first yield at once; the host resumes it when its wait is over.
        /// </summary>
        public void StartCoroutine(System.Collections.IEnumerator routine)
        {
            Host.Resume(new Host.Routine { owner = this, body = routine });
        }
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        private Vector3 localPosition;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation = Quaternion.identity;

        public Vector3 position
        {
            // Only the parent's position is added; the parent's rotation and scale, which Unity
            // applies to a child's position, are ignored.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }
        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }
        /// <summary>
        /// Keeps the world position, as Unity does by default.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null)
                newParent.children.Add(this);
            position = world;
        }
        public Transform FindChild(string name) { return children.FirstOrDefault(c => c.gameObject.name == name); }
        public Transform GetChild(int index) { return children[index]; }
        public int childCount { get { return children.Count; } }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 up { get { return new Vector2(0, 1); } }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    }

    public struct Quaternion
    {
        public float w;
        public static Quaternion identity { get { return new Quaternion { w = 1 }; } }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    /// <summary>
    /// A box of the given size centred on its transform.
    /// </summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        /// <summary>
        /// The size is used as the world size, ignoring the transform's scale and the collider's
        /// offset, both of which Unity includes in bounds.
        /// </summary>
        public override Bounds bounds { get { return new Bounds(transform.position, new Vector3(size.x, size.y, 0)); } }
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public Vector2 relativeVelocity;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float rotation;
        public float mass = 1;

        /// <summary>
        /// A force applied for one physics step of 0.02 s.
        /// </summary>
        public void AddForce(Vector2 force)
        {
            velocity = velocity + force * (0.02f / mass);
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Empty bodies: triggers and parameters are neither stored nor acted on, unlike Unity's
        /// Animator, which drives its controller's states from them.
        /// </summary>
        public void SetTrigger(string name) { }
        public void ResetTrigger(string name) { }
        public void SetInteger(string name, int value) { }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying only follows these calls and stays true until Pause or Stop, while in Unity it
        /// also turns false when a clip that does not loop reaches its end.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                GameObject go = Host.objects.FirstOrDefault(o => o.tag == "MainCamera" && o.activeInHierarchy);
                return go == null ? null : go.GetComponent<Camera>();
            }
        }
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public static class Mathf
    {
        public static float Abs(float f) { return System.Math.Abs(f); }
        public static float Sign(float f) { return f >= 0 ? 1 : -1; }
        public static float Round(float f) { return (float)System.Math.Round(f); }
        public static int RoundToInt(float f) { return (int)System.Math.Round(f); }
        public static int FloorToInt(float f) { return (int)System.Math.Floor(f); }
    }

    public static class Random
    {
        private static System.Random random = new System.Random();
        /// <summary>
        /// The upper bound is excluded, as in Unity's integer Range.
        /// </summary>
        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
