// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Transform, Behaviour, MonoBehaviour). No scene or prefab file is read: missing art is a blank
// placeholder. On a blank GameObject GetComponent<T>() adds a blank T once, the public reference
// fields of a blank component are blank child objects (arrays keep their declared length), and
// transform.FindChild(name) gives that child.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject;
            // Anything but a GameObject comes back as the same object here, whereas Unity clones
            // it; a GameObject's clone keeps none of its components or children.
            if (source == null) return original;
            // A clone of a prefab is a blank placeholder with the prefab's name.
            return new GameObject(source.name + "(Clone)") { blank = true };
        }

        public static void Destroy(Object obj)
        {
            GameObject go = obj as GameObject;
            // Destroying a component does nothing here, whereas Unity removes it, and a GameObject
            // goes at once rather than at the end of the frame.
            if (go == null) return;
            go.destroyed = true;
            go.SetActive(false);
            while (go.transform.childCount > 0) Destroy(go.transform.GetChild(0).gameObject);
            go.transform.parent = null;
            lock (GameObject.all) GameObject.all.Remove(go);
        }

        public override string ToString() { return name; }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        readonly List<Component> components = new List<Component>();
        internal bool blank, destroyed;
        bool active = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform();
            transform.Attach(this);
            lock (all) all.Add(this);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        /// <summary>
        /// No OnEnable or OnDisable runs here, unlike Unity.
        /// </summary>
        public void SetActive(bool value) { active = value; }

        // Every live object, for the start to show what is on screen.
        public static List<GameObject> All() { lock (all) return new List<GameObject>(all); }

        public static GameObject Find(string name)
        {
            return All().Find(g => g.name == name && g.activeInHierarchy);
        }

        public T GetComponent<T>() where T : Component
        {
            lock (components)
            {
                foreach (Component c in components)
                    if (c is T) return (T)c;
            }
            return blank ? (T)AddComponent(typeof(T)) : null;
        }

        // Unlike GetComponent, never adds a blank component.
        public bool TryGetComponent<T>(out T component) where T : Component
        {
            lock (components) component = (T)components.Find(c => c is T);
            return component != null;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.Attach(this);
            if (blank) FillBlank(c);
            lock (components) components.Add(c);
            MonoBehaviour b = c as MonoBehaviour;
            // Awake runs at once even when the object is inactive, whereas Unity waits until it
            // becomes active.
            if (b != null) FrameLoop.Register(b);
            return c;
        }

        static void FillBlank(Component c)
        {
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
                Array array = f.GetValue(c) as Array;
                if (array != null)
                {
                    for (int i = 0; i < array.Length; i++)
                        if (array.GetValue(i) == null) array.SetValue(BlankChild(c.gameObject, f.Name + i, f.FieldType.GetElementType()), i);
                }
                else if (f.GetValue(c) == null)
                {
                    object child = BlankChild(c.gameObject, f.Name, f.FieldType);
                    if (child != null) f.SetValue(c, child);
                }
            }
        }

        static object BlankChild(GameObject owner, string name, Type type)
        {
            if (type != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)) return null;
            GameObject child = new GameObject(name) { blank = true };
            child.transform.parent = owner.transform;
            if (type == typeof(GameObject)) return child;
            if (type == typeof(Transform)) return child.transform;
            return child.AddComponent(type);
        }
    }

    public class Component : Object
    {
        GameObject owner;
        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
        internal void Attach(GameObject go) { owner = go; }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform != null) lock (parentTransform.children) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null) lock (value.children) value.children.Add(this);
            }
        }

        public int childCount { get { lock (children) return children.Count; } }
        public Transform GetChild(int index) { lock (children) return children[index]; }

        public Transform FindChild(string name)
        {
            lock (children)
            {
                Transform found = children.Find(t => t.gameObject.name == name);
                if (found != null || !gameObject.blank) return found;
            }
            GameObject child = new GameObject(name) { blank = true };
            child.transform.parent = this;
            return child.transform;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return FrameLoop.StartCoroutine(this, routine); }
    }
}
