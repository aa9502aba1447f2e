// Stand-in for Unity: the scene objects (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform) with the members that the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Copies the whole hierarchy into the current scene; the root is named "(Clone)".
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Copy(original, null);
            copy.name = original.name + "(Clone)";
            // The rotation argument is ignored and the copy's turn is reset to zero, unlike Unity,
            // which gives the clone that rotation.
            copy.transform.angle = 0f;
            copy.transform.position = position;
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(original.name);
            copy.tag = original.tag;
            copy.activeSelf = original.activeSelf;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.angle = original.transform.angle;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.Attach(parent);
            foreach (Component component in original.components.Skip(1))
            {
                Component clone = component.Copy();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (Transform child in original.transform)
            {
                Copy(child.gameObject, copy.transform);
            }
            return copy;
        }

        public static void Destroy(GameObject obj, float t = 0f)
        {
            Engine.DestroyLater(obj, t);
        }

        public static void DontDestroyOnLoad(GameObject target)
        {
            target.kept = true;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        internal bool inScene;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // Awake is not called here; Engine.Frame calls it on a later frame, unlike Unity,
            // which calls Awake during AddComponent on an active object.
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        /// <summary>
        /// The first component of type T or of a subclass of it.
        /// </summary>
        public T GetComponent<T>() where T : class
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            // Only the flag changes; no OnEnable or OnDisable is called, unlike Unity, which calls
            // them on the object's scripts.
            activeSelf = value;
        }

        /// <summary>
        /// The first active object of that name in the scene or among those kept over loads.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public string tag
        {
            get { return gameObject.tag; }
        }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// A copy with the same field values, for Instantiate.
        /// </summary>
        internal virtual Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    /// <summary>
    /// Awake, Start and Update are found by name on the subclass and called by Engine.Frame.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        internal override Component Copy()
        {
            MonoBehaviour copy = (MonoBehaviour)base.Copy();
            copy.awoken = false;
            copy.started = false;
            return copy;
        }
    }

    /// <summary>
    /// Turns about z only. A child's world position is its parent's position plus the parent's
    /// turn and scale applied to the child's local position, all the way up.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        internal Vector3 localPosition;
        internal float angle;
        internal Transform parent;
        readonly List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
            set { localPosition = parent == null ? value : parent.InverseTransformPoint(value); }
        }

        internal Vector3 lossyScale
        {
            get
            {
                Vector3 above = parent == null ? new Vector3(1f, 1f, 1f) : parent.lossyScale;
                return new Vector3(above.x * localScale.x, above.y * localScale.y, above.z * localScale.z);
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void Rotate(Vector3 eulers)
        {
            // Only the z part of eulers is added and x and y are ignored, unlike Unity, which
            // turns about all three axes.
            angle += eulers.z;
        }

        public void Translate(Vector3 translation)
        {
            // Moves along world axes, ignoring the object's turn, unlike Unity, whose
            // Translate(Vector3) moves along the object's own axes by default.
            position = position + translation;
        }

        /// <summary>
        /// Keeps the world position, as Unity does by default.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            Attach(newParent);
            position = world;
        }

        internal void Attach(Transform newParent)
        {
            if (parent != null)
            {
                parent.children.Remove(this);
            }
            parent = newParent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        Vector3 TransformPoint(Vector3 local)
        {
            Vector3 scaled = new Vector3(local.x * localScale.x, local.y * localScale.y, local.z * localScale.z);
            Vector3 point = Turn(scaled, angle) + localPosition;
            return parent == null ? point : parent.TransformPoint(point);
        }

        Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 point = Turn((parent == null ? world : parent.InverseTransformPoint(world)) - localPosition, -angle);
            return new Vector3(point.x / localScale.x, point.y / localScale.y, point.z / localScale.z);
        }

        static Vector3 Turn(Vector3 v, float degrees)
        {
            double radians = degrees * Math.PI / 180.0;
            double cos = Math.Cos(radians);
            double sin = Math.Sin(radians);
            return new Vector3((float)(v.x * cos - v.y * sin), (float)(v.x * sin + v.y * cos), v.z);
        }
    }
}
