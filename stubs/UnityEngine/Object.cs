// Stand-in for Unity's object model: Object, GameObject, Component, Transform, Behaviour and
// MonoBehaviour, with the lifecycle and lookup rules the game's scripts rely on (see Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        internal void Check()
        {
            if (destroyed)
                throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
        }

        public string name
        {
            get { Check(); return this is Component c ? c.owner.objectName : objectName; }
            set { Check(); if (this is Component c) c.owner.objectName = value; else objectName = value; }
        }

        internal string RawName => this is Component c ? c.owner.objectName : objectName;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => RawName + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Instantiate(original, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Instantiate(original, parent, null);
        /// <summary>
        /// The rotation argument is ignored in this stub, while Unity gives the clone that
        /// rotation; the position is still passed on.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Instantiate(original, null, position);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Instantiate(original, parent, position);
        public static Object Instantiate(Object original) => Engine.Instantiate(original, null, null);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (obj != null) Engine.QueueDestroy(obj, t); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target is Component c ? c.gameObject : (GameObject)target;
            // Any object is marked by way of its root in this stub, unlike Unity, which keeps only
            // root objects and warns for a child; a target that is neither a Component nor a
            // GameObject fails the cast.
            go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Find<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool activeFlag = true, isPrefab, keepOnLoad;
        internal readonly long serial;
        string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            serial = Engine.NextSerial();
            tr = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            tr.owner = this;
            this.components.Add(tr);
            Engine.Register(this);
            foreach (var t in components.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(t);
        }

        public Transform transform { get { Check(); return tr; } }
        public GameObject gameObject { get { Check(); return this; } }
        /// <summary>
        /// Any string is taken as a tag in this stub, unlike Unity, which throws for a tag that is
        /// not defined in the project.
        /// </summary>
        public string tag { get { Check(); return tagName; } set { Check(); tagName = value; } }
        public bool CompareTag(string t) => tag == t;
        public bool activeSelf { get { Check(); return activeFlag; } }
        public bool activeInHierarchy { get { Check(); return ActiveInHierarchy; } }
        internal bool ActiveInHierarchy => activeFlag && (tr.parentTr == null || tr.parentTr.owner.ActiveInHierarchy);

        public void SetActive(bool value)
        {
            Check();
            if (activeFlag == value) return;
            bool was = ActiveInHierarchy;
            activeFlag = value;
            if (!was && ActiveInHierarchy) Engine.Activated(this);
            else if (was && !ActiveInHierarchy) Engine.Deactivated(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            Check();
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() { Check(); return (T)(object)components.FirstOrDefault(c => c is T && !c.destroyed); }
        public Component GetComponent(Type type) { Check(); return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T[] GetComponents<T>() { Check(); return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() => transform.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => transform.GetComponentsInChildren<T>();

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.SceneObjects().Where(g => g.ActiveInHierarchy && g.tagName == tag).ToArray();
        /// <summary>
        /// Only an exact name is matched in this stub, unlike Unity, where a name containing '/' is
        /// followed as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Engine.SceneObjects().FirstOrDefault(g => g.ActiveInHierarchy && g.RawName == name);
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { Check(); return owner; } }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        /// <summary>
        /// The calling object's own components are searched even when that object is inactive,
        /// unlike Unity, which returns a component only from an active object.
        /// </summary>
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>Searches this object, then each child whose own active flag (and those between) is on.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            void Walk(Transform t, bool top)
            {
                if (!top && !t.owner.activeFlag) return;
                found.AddRange(t.owner.components.Where(c => !c.destroyed).OfType<T>());
                foreach (var child in t.children) Walk(child, false);
            }
            Walk(transform, true);
            return found.ToArray();
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTr;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 local;

        public Transform parent { get { Check(); return parentTr; } set => SetParent(value); }
        public Transform root { get { var t = this; while (t.parent != null) t = t.parent; return t; } }
        public int childCount { get { Check(); return children.Count; } }
        public Vector3 localPosition { get { Check(); return local; } set { Check(); local = value; } }
        public Vector3 position
        {
            // World position here is just the sum of local positions up the parent chain, unlike
            // Unity, which also applies each parent's rotation and scale.
            get { Check(); return parentTr == null ? local : parentTr.position + local; }
            set { Check(); local = parentTr == null ? value : value - parentTr.position; }
        }
        /// <summary>
        /// Rotation is always identity and setting it does nothing in this stub, while Unity stores
        /// and applies it.
        /// </summary>
        public Quaternion rotation { get => Quaternion.identity; set { } }
        public Quaternion localRotation { get => Quaternion.identity; set { } }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform GetChild(int index) { Check(); return children[index]; }
        /// <summary>
        /// A root object always gives 0 in this stub, while Unity gives its index among the scene's
        /// root objects; the two methods below likewise leave root objects unmoved.
        /// </summary>
        public int GetSiblingIndex() => parentTr == null ? 0 : parentTr.children.IndexOf(this);
        public void SetAsLastSibling() { Check(); if (parentTr != null) { parentTr.children.Remove(this); parentTr.children.Add(this); } }
        public void SetAsFirstSibling() { Check(); if (parentTr != null) { parentTr.children.Remove(this); parentTr.children.Insert(0, this); } }

        /// <summary>Finds a child by name, or a descendant by a path of names separated by '/'; inactive ones too.</summary>
        public Transform Find(string path)
        {
            Check();
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.RawName == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Check();
            var world = position;
            bool was = owner.ActiveInHierarchy;
            parentTr?.children.Remove(this);
            parentTr = p;
            p?.children.Add(this);
            if (worldPositionStays) position = world;
            if (p != null && p.owner.isPrefab) Engine.MarkPrefab(owner);
            bool now = owner.ActiveInHierarchy;
            if (!was && now) Engine.Activated(owner);
            else if (was && !now) Engine.Deactivated(owner);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set { if (isEnabled == value) return; isEnabled = value; if (value) Engine.Enabled(this); }
        }
        public bool isActiveAndEnabled => isEnabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) Engine.StopCoroutines(this, routine.routine); }
        public void StopAllCoroutines() => Engine.StopCoroutines(this, null);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Engine.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
        public bool IsInvoking() => Engine.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
}
