// Stand-in for the Unity engine's player loop (namespace UnityEngine), with Time, Debug and
// Application. The host drives it a frame at a time: Frame() runs Start, Update, the coroutines,
// the trigger overlaps and the GUI passes of every active object in the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        // Draws in the editor's scene view only, which this stand-in has not.
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Application
    {
        /// <summary>
        /// This stub returns a fixed version string; Unity reports the version of the engine
        /// actually running.
        /// </summary>
        public static string unityVersion { get { return "3.5.7f6"; } }
    }

    public static class Host
    {
        public class Drawn
        {
            public string text;
            public Rect rect;
            public Color color;
            public override string ToString() { return string.Format("{0} {1} {2}", rect, color, text); }
        }

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public int frame;
        }

        /// <summary>
        /// Every Frame advances Time.time and deltaTime by this fixed 0.02 s; in Unity, deltaTime
        /// is the real time since the previous frame.
        /// </summary>
        const float step = 0.02f;
        // What the last repaint pass drew, in order.
        public static List<Drawn> drawn = new List<Drawn>();
        static List<Routine> routines = new List<Routine>();
        static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();
        static Vector2? click;
        static int frameCount;

        // A prefab template: neither it nor anything parented under it is in the scene.
        public static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name);
            go.prefab = true;
            return go;
        }

        // The mouse is released at this point in the next frame.
        public static void Click(float x, float y) { click = new Vector2(x, y); }

        public static void Reset()
        {
            GameObject.all.ToList().ForEach(Object.Destroy);
            routines.Clear();
            touching.Clear();
            drawn.Clear();
            click = null;
            Time.time = 0;
        }

        public static void Frame()
        {
            frameCount++;
            Time.deltaTime = step;
            Time.time += step;
            foreach (Component c in Live().Where(c => !c.started))
            {
                c.started = true;
                Call(c, "Start");
            }
            foreach (Component c in Live())
                Call(c, "Update");
            foreach (Routine r in routines.ToList())
            {
                // Each routine is resumed once a frame whatever it yielded, so a WaitForSeconds
                // does not delay it as in Unity; an inactive owner only pauses it here, whereas
                // Unity stops a deactivated object's coroutines.
                if (!r.owner || r.frame == frameCount || !r.owner.gameObject.active)
                    continue;
                if (!Resume(r))
                    routines.Remove(r);
            }
            Triggers();
            foreach (EventType type in click == null ? new[] { EventType.Layout, EventType.Repaint } : new[] { EventType.Layout, EventType.MouseUp, EventType.Repaint })
            {
                Event.current = new Event { type = type, mousePosition = click ?? new Vector2() };
                if (type == EventType.Repaint)
                    drawn.Clear();
                foreach (Component c in Live())
                    Call(c, "OnGUI");
            }
            click = null;
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Frame();
        }

        static List<Component> Live()
        {
            return GameObject.all.Where(go => go.InScene && go.active).SelectMany(go => go.components.ToList()).Where(c => c.awoken).ToList();
        }

        internal static void Wake(GameObject go, bool children = true)
        {
            if (!go.InScene || !go.active)
                return;
            foreach (Component c in go.components.Where(c => !c.awoken).ToList())
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            if (children)
                foreach (Transform child in go.transform.children.ToList())
                    Wake(child.gameObject);
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps)
        {
            Routine r = new Routine { owner = owner, steps = steps, frame = frameCount };
            if (Resume(r))
                routines.Add(r);
        }

        static bool Resume(Routine r)
        {
            try
            {
                return r.steps.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
        }

        // Trigger spheres of different objects that begin to overlap tell both objects.
        static void Triggers()
        {
            List<Collider> triggers = Live().OfType<Collider>().Where(c => c.isTrigger).ToList();
            HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
            foreach (Collider a in triggers)
                foreach (Collider b in triggers)
                {
                    // Only spheres of trigger colliders are tested here, with no Rigidbody needed
                    // and no OnTriggerExit or OnTriggerStay sent; Unity uses the real collider
                    // shapes, requires a Rigidbody on one side, and sends those messages too.
                    if (a.gameObject == b.gameObject || Vector3.Distance(a.transform.position, b.transform.position) > a.radius * a.transform.lossyScale.x + b.radius * b.transform.lossyScale.x)
                        continue;
                    Tuple<Collider, Collider> pair = Tuple.Create(a, b);
                    now.Add(pair);
                    if (!touching.Contains(pair))
                        Send(a.gameObject, "OnTriggerEnter", b);
                }
            touching = now;
        }

        internal static MethodInfo Method(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                MethodInfo m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
                if (m != null)
                    return m;
            }
            return null;
        }

        // Calls the method on each component that has it; returns how many had it.
        internal static int Send(GameObject go, string name, object value)
        {
            int count = 0;
            foreach (Component c in go.components.ToList())
                if (Call(c, name, value))
                    count++;
            return count;
        }

        static bool Call(Component c, string name, object value = null)
        {
            MethodInfo m = Method(c.GetType(), name);
            if (m == null)
                return false;
            try
            {
                m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
            return true;
        }
    }
}
