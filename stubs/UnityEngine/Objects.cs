// Stand-in of the Unity engine (UnityEngine): the object model (objects, game objects, components).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        /// <summary>A destroyed object compares equal to null and is false as a bool.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }

        public override bool Equals(object other) { return ReferenceEquals(this, other); }

        public override int GetHashCode() { return base.GetHashCode(); }

        public static void Destroy(Object obj)
        {
            // The object is destroyed at once, whereas Unity defers destruction to the end of the
            // frame.
            if (!obj) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                go.transform.parent = null;
                go.DestroyTree();
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                c.gameObject.components.Remove(c);
                Engine.Destroyed(c);
            }
            obj.destroyed = true;
        }

        /// <summary>Copies a game object with its children and components; meshes and materials stay shared.</summary>
        public static Object Instantiate(Object original)
        {
            GameObject go = original as GameObject;
            if (go != null) return go.Clone(null, true);
            // Any other object, such as a Material, throws InvalidCastException here, whereas
            // Unity copies it.
            Component c = (Component)original;
            return c.gameObject.Clone(null, true).components[c.gameObject.components.IndexOf(c)];
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool activeSelf = true;
        internal bool inScene;

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            Transform t = new Transform();
            t.gameObject = this;
            components.Add(t);
            if (inScene) Engine.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public bool activeInHierarchy
        {
            get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // No OnEnable or OnDisable is called on the components, as it would be in Unity; an
            // activation here only runs Awake on components not yet awoken.
            activeSelf = value;
            if (activeInHierarchy) Awaken();
        }

        private void Awaken()
        {
            foreach (Component c in components.ToArray()) Engine.Awake(c);
            foreach (Transform child in transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) child.gameObject.Awaken();
            }
        }

        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(p => p.name == name && p.activeInHierarchy);
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        /// <summary>This object's components of type T, then its children's, depth first.</summary>
        public T[] GetComponentsInChildren<T>() where T : Component
        {
            // Components on inactive children are included, whereas Unity by default skips
            // inactive game objects; the same holds for GetComponentInChildren.
            List<T> found = new List<T>(components.OfType<T>());
            foreach (Transform child in transform.children)
            {
                found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            }
            return found.ToArray();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy) Engine.Awake(c);
            return c;
        }

        /// <summary>Calls the method of that name on every behaviour of this object that has one.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray())
            {
                MethodInfo m = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                // A missing method is skipped silently, unlike Unity, whose default options log an
                // error when no component receives the message.
                if (m == null) continue;
                m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { value });
            }
        }

        internal GameObject Clone(Transform parent, bool inScene)
        {
            GameObject copy = new GameObject(parent == null ? name + "(Clone)" : name, inScene);
            copy.activeSelf = activeSelf;
            copy.transform.position = transform.position;
            copy.transform.parent = parent;
            foreach (Component c in components.Skip(1))
            {
                Component cc = c.CloneFor(copy);
                copy.components.Add(cc);
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Clone(copy.transform, inScene);
            }
            if (parent == null && copy.activeInHierarchy) copy.Awaken();
            return copy;
        }

        internal void DestroyTree()
        {
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyTree();
            foreach (Component c in components) { Engine.Destroyed(c); c.destroyed = true; }
            destroyed = true;
            Engine.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }

        internal bool awoken;
        internal bool started;

        internal virtual Component CloneFor(GameObject go)
        {
            Component c = (Component)MemberwiseClone();
            c.gameObject = go;
            c.awoken = false;
            c.started = false;
            return c;
        }
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        /// <summary>
        /// Position is stored as a plain value: moving or reparenting a parent changes no child's
        /// position, unlike Unity, where position is in world space.
        /// </summary>
        public Vector3 position { get; set; }

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform != null) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null) value.children.Add(this);
            }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        /// <summary>The direct child of that name, or null.</summary>
        public Transform FindChild(string name)
        {
            return children.FirstOrDefault(p => p.name == name);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        /// <summary>Calls the method of that name after the given seconds of game time.</summary>
        public void Invoke(string methodName, float time)
        {
            Engine.Invoke(this, methodName, time);
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;

        public Material sharedMaterial { get; set; }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
        internal string state;
    }

    /// <summary>Keeps the state played on each layer; its normalized time rises by one each second of game time.</summary>
    public class Animator : Behaviour
    {
        private Dictionary<int, AnimatorStateInfo> layers = new Dictionary<int, AnimatorStateInfo>();

        public void Play(string stateName, int layer, float normalizedTime)
        {
            // Any state name is accepted, whereas Unity warns about a state that does not exist.
            layers[layer] = new AnimatorStateInfo() { state = stateName, normalizedTime = normalizedTime };
        }

        /// <summary>Nothing is animated, so a layer's weight changes nothing.</summary>
        public void SetLayerWeight(int layerIndex, float weight) { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info;
            layers.TryGetValue(layerIndex, out info);
            return info;
        }

        internal void Advance(float deltaTime)
        {
            foreach (int layer in layers.Keys.ToArray())
            {
                AnimatorStateInfo info = layers[layer];
                info.normalizedTime += deltaTime;
                layers[layer] = info;
            }
        }

        internal override Component CloneFor(GameObject go)
        {
            Animator a = (Animator)base.CloneFor(go);
            a.layers = new Dictionary<int, AnimatorStateInfo>(layers);
            return a;
        }
    }
}
