// Stand-in for the Unity engine's built-in components (namespace UnityEngine): animation,
// renderer, colliders and the others the game's scripts reach. Nothing is drawn or simulated:
// clips are named lengths of time, a trigger collider is a sphere, Move moves the object.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

    public class AnimationState
    {
        public string name;
        public float length;
        public WrapMode wrapMode;
        internal float startTime;

        // Seconds since the clip was last started.
        public float time { get { return Time.time - startTime; } }
    }

    public class Animation : Component, IEnumerable
    {
        List<AnimationState> states = new List<AnimationState>();
        AnimationState playing;

        // Host side: a blank clip of the given length.
        public AnimationState AddClip(string name, float length)
        {
            AnimationState s = new AnimationState { name = name, length = length };
            states.Add(s);
            return s;
        }

        public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }

        public IEnumerator GetEnumerator() { return states.GetEnumerator(); }

        // A clip in Once mode ends after its length; any other repeats.
        public bool isPlaying
        {
            get { return playing != null && (playing.wrapMode != WrapMode.Once || playing.time < playing.length); }
        }

        public bool IsPlaying(string name) { return isPlaying && playing.name == name; }

        public void CrossFade(string name)
        {
            if (IsPlaying(name))
                return;
            AnimationState s = this[name];
            if (s == null)
            {
                Debug.Log(string.Format("The animation state {0} could not be played because it couldn't be found!", name));
                return;
            }
            s.startTime = Time.time;
            playing = s;
        }

        public void Stop() { playing = null; }
    }

    public class Material : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
    }

    // A sphere of the given radius, scaled with the object; only triggers report overlaps.
    public class Collider : Component
    {
        public bool isTrigger;
        public float radius = 0.5f;
    }

    public class Collision { }

    public class Rigidbody : Component { }

    public class CharacterController : Component
    {
        public void Move(Vector3 motion) { transform.position = transform.position + motion; }
    }

    public class GUIText : Component { }

    public enum PrimitiveType { Cube = 3 }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }
}
