// Stand-in for the Unity engine's object model (namespace UnityEngine): objects, components,
// transforms and the attributes the game's scripts carry. Objects made with new GameObject are in
// the scene; an object under a prefab root (Host.Prefab) is not, and only runs once instantiated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string mName = "";

        public virtual string name { get { return mName; } set { mName = value; } }

        // An object tests false once destroyed.
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        // Copies the object with its children and the public and serialized fields of its
        // components, pointing references inside the copy at the copy, then wakes it.
        public static Object Instantiate(Object original)
        {
            GameObject source = original is GameObject ? (GameObject)original : ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = Clone(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component))
                CopyFields((Component)pair.Key, (Component)pair.Value, map);
            Host.Wake(copy);
            return map[original];
        }

        static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.mActive = source.mActive;
            copy.transform.SetParent(parent);
            map[source] = copy;
            foreach (Component c in source.components)
                map[c] = c is Transform ? copy.transform : copy.Attach((Component)Activator.CreateInstance(c.GetType()));
            foreach (Transform child in source.transform.children)
                Clone(child.gameObject, copy.transform, map);
            return copy;
        }

        static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (var field in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
                        continue;
                    object value = field.GetValue(source);
                    Object reference = value as Object;
                    if (reference != null && map.ContainsKey(reference))
                        value = map[reference];
                    // Reference values are shared with the original here, so a list field points
                    // at the same list in both; Unity's copy gets its own serialized list.
                    field.SetValue(copy, value);
                }
            }
            Animation animation = source as Animation;
            if (animation != null)
                foreach (AnimationState s in animation)
                    ((Animation)copy).AddClip(s.name, s.length).wrapMode = s.wrapMode;
        }

        /// <summary>
        /// Destruction takes effect at once in this stub, whereas Unity defers it to the end of the
        /// frame.
        /// </summary>
        public static void Destroy(Object o)
        {
            GameObject go = o as GameObject;
            if (go == null)
            {
                Component c = (Component)o;
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                return;
            }
            go.transform.SetParent(null);
            foreach (GameObject each in go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList())
            {
                each.destroyed = true;
                each.components.ForEach(c => c.destroyed = true);
                GameObject.all.Remove(each);
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool prefab;
        internal bool mActive = true;

        public string tag = "Untagged";
        public Transform transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            all.Add(this);
        }

        internal Component Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            return c;
        }

        internal bool InScene { get { return !destroyed && !transform.root.gameObject.prefab; } }

        // Becoming active wakes the components that have not been woken.
        public bool active
        {
            get { return mActive; }
            set { mActive = value; if (value) Host.Wake(this, false); }
        }

        public void SetActiveRecursively(bool state)
        {
            foreach (Transform t in GetComponentsInChildren<Transform>(true))
                t.gameObject.active = state;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null)
                    AddComponent(r.type);
            Component c = Attach((Component)Activator.CreateInstance(type));
            Host.Wake(this, false);
            return c;
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c)); }
        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }

        internal T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            List<T> found = new List<T>();
            if (includeInactive || active)
                found.AddRange(components.OfType<T>());
            foreach (Transform child in transform.children)
                found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
            return found.ToArray();
        }

        // Calls the method of that name on every component, with the value when it takes one.
        public void SendMessage(string methodName, object value)
        {
            if (Host.Send(this, methodName, value) == 0)
                Debug.LogError(string.Format("SendMessage {0} has no receiver!", methodName));
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An undefined tag gives an empty array here, unlike Unity, which throws.
            return all.Where(go => go.InScene && go.active && go.tag == tag).ToArray();
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            // Only a Renderer is added here; Unity's primitives also get a mesh filter and a
            // collider.
            go.AddComponent<Renderer>();
            return go;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
    }

    public class MonoBehaviour : Component
    {
        // Runs the routine to its first yield now, then a step each frame after Update.
        public void StartCoroutine(IEnumerator routine) { Host.StartCoroutine(this, routine); }

        public void StartCoroutine(string methodName)
        {
            StartCoroutine((IEnumerator)Host.Method(GetType(), methodName).Invoke(this, null));
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform mParent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal void SetParent(Transform p)
        {
            if (mParent != null)
                mParent.children.Remove(this);
            mParent = p;
            if (p != null)
                p.children.Add(this);
        }

        // Setting the parent keeps the world position and rotation.
        public Transform parent
        {
            get { return mParent; }
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                SetParent(value);
                position = p;
                rotation = r;
            }
        }

        public Transform root { get { return mParent == null ? this : mParent.root; } }

        public Vector3 lossyScale { get { return mParent == null ? localScale : Vector3.Scale(mParent.lossyScale, localScale); } }

        public Vector3 position
        {
            get { return mParent == null ? localPosition : mParent.TransformPoint(localPosition); }
            set
            {
                if (mParent == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 v = Quaternion.Inverse(mParent.rotation) * (value - mParent.position);
                Vector3 s = mParent.lossyScale;
                localPosition = new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get { return mParent == null ? localRotation : mParent.rotation * localRotation; }
            set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public void Rotate(float x, float y, float z) { localRotation = localRotation * Quaternion.Euler(x, y, z); }
        public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles.x, eulerAngles.y, eulerAngles.z); }
        public void Translate(Vector3 translation) { position = position + TransformDirection(translation); }

        /// <summary>
        /// Looks only at direct children by exact name here; Unity also accepts a path such as
        /// "a/b".
        /// </summary>
        public Transform Find(string name) { return children.FirstOrDefault(c => c.name == name); }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }

    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
}
