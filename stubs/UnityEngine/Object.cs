// A plain stand-in of the Unity engine for the scripts in src/ (see README): objects and components,
// with only the members that the scripts and the host call. Not the engine: no rendering, no sound.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        internal virtual bool Gone => false;

        static GameObject Owner(Object obj) => obj as GameObject ?? ((Component)obj).gameObject;

        /// <summary>The object leaves the scene at the end of the frame; until then it stays readable.</summary>
        public static void Destroy(Object obj) => Owner(obj).dying = true;

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = Owner(original);
            GameObject copy = new GameObject(source.name) { tag = source.tag };
            copy.components = source.components.Select(c => c.CopyTo(copy)).ToList();
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        static bool Dead(Object obj) => obj is null || obj.Gone;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || Dead(a) && Dead(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal List<Component> components = new List<Component>();
        internal bool dying, destroyed;

        internal override bool Gone => destroyed;

        /// <summary>Host: a new object goes into the scene being built; a prefab stays out of it.</summary>
        public GameObject(string name, bool prefab = false)
        {
            this.name = name;
            AddComponent<Transform>();
            if (!prefab) Engine.scene.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Host.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public static GameObject FindWithTag(string tag) => Engine.scene.FirstOrDefault(g => g.tag == tag);

        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        internal override bool Gone => gameObject.destroyed;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component CopyTo(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(this, routine);
            Engine.routines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in Engine.routines.Where(c => ReferenceEquals(c.owner, this)))
                coroutine.done = true;
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 forward => rotation * Vector3.forward;

        public void Translate(Vector3 translation) => position += rotation * translation;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
    }

    /// <summary>A box centred on its object.</summary>
    public class Collider : Component
    {
        /// <summary>Host.</summary>
        public Vector3 size = new Vector3(1, 1, 1);
    }

    /// <summary>The speakers' stand-in: Play, Stop and a change to silent or full volume print a line.</summary>
    public class AudioSource : Component
    {
        float level = 1;

        public float volume
        {
            get => level;
            set
            {
                float old = level;
                level = Mathf.Clamp(value, 0, 1);
                if (level != old && level % 1 == 0) Engine.Print(gameObject.name + " volume " + level);
            }
        }

        public void Play() => Engine.Print(gameObject.name + " plays");

        public void Stop() => Engine.Print(gameObject.name + " stops");
    }

    /// <summary>The screen's stand-in: a change of text prints it.</summary>
    public class GUIText : Component
    {
        string shown = string.Empty;

        public string text
        {
            get => shown;
            set
            {
                if (value != shown) Engine.Print(gameObject.name + ": " + value);
                shown = value;
            }
        }
    }

    /// <summary>A top-down view of an 800×600 screen, 20 pixels a unit, the camera's x,z at its centre.</summary>
    public class Camera : Component
    {
        public static Camera main => Engine.scene.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c is not null);

        public Vector3 WorldToScreenPoint(Vector3 position) =>
            new Vector3(400 + 20 * (position.x - transform.position.x), 300 + 20 * (position.z - transform.position.z), 0);
    }
}
