// Stand-in for the Unity engine (UnityEngine): its objects and components as far as the game calls
// them, and the frame loop that a host drives with Engine.Frame. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Copies a GameObject with its children and components; the copy's fields that referred to
        /// parts of the original refer to the copy's own parts.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var clones = new List<Component>();
            // Only a GameObject can be copied here, and a component throws InvalidCastException.
            // Unity copies that component's GameObject and returns the copied component.
            GameObject copy = ((GameObject)(Object)original).Copy(null, map, clones);
            copy.name = original.name + "(Clone)";
            foreach (Component part in clones)
                for (Type type = part.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(part) is object value && map.TryGetValue(value, out object mine))
                            field.SetValue(part, mine);
            copy.Wake();
            return (T)(Object)copy;
        }

        public static void Destroy(Object obj, float t = 0)
        {
            Engine.doomed.Add((obj, t));
        }

        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public Transform transform { get; }

        /// <param name="components">At most the transform's type, for UI objects that carry a RectTransform.</param>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = Attach((Transform)Activator.CreateInstance(components.Length > 0 ? components[0] : typeof(Transform)));
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            if (value)
            {
                Wake();
                return;
            }
            // Its coroutines stop and its colliders leave every contact.
            Engine.routines.RemoveAll(r => !r.owner.gameObject.activeInHierarchy);
            Engine.contacts.RemoveWhere(c => !c.Item1.gameObject.activeInHierarchy || !c.Item2.gameObject.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T part = Attach(new T());
            Wake();
            return part;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        T Attach<T>(T part) where T : Component
        {
            part.gameObject = this;
            components.Add(part);
            return part;
        }

        // Awake runs once per component: at the first frame for what the scene holds, later as soon as
        // the object is active.
        internal void Wake()
        {
            if (!Engine.loaded || !activeInHierarchy) return;
            foreach (Component part in components.ToList().Where(c => !c.awoken))
            {
                part.awoken = true;
                Engine.Send(part, "Awake");
            }
            foreach (Transform child in transform.children.ToList()) child.gameObject.Wake();
        }

        internal GameObject Copy(Transform parent, Dictionary<object, object> map, List<Component> clones)
        {
            var copy = new GameObject(name) { active = active };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.parent = parent;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            foreach (Component part in components.Where(c => c != transform))
            {
                Component clone = copy.Attach(part.Clone());
                map[part] = clone;
                clones.Add(clone);
            }
            foreach (Transform child in transform.children) child.gameObject.Copy(copy.transform, map, clones);
            return copy;
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal Component Clone()
        {
            // MemberwiseClone copies every field, private ones too, and shares lists and arrays
            // with the original. Unity's Instantiate copies serialized fields only and gives the
            // copy its own lists.
            var clone = (Component)MemberwiseClone();
            clone.awoken = clone.started = false;
            return clone;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine at once up to its first yield; the loop resumes it.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            var r = new Engine.Routine { owner = this, body = routine };
            if (r.Next()) Engine.routines.Add(r);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;

        public Transform parent
        {
            get => _parent;
            set
            {
                // The local position is kept, so the world position shifts. Unity's parent setter
                // keeps the world position instead.
                _parent?.children.Remove(this);
                _parent = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            // The parent's scale is ignored here, where Unity scales the local position by it.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        // Nothing is rotated, so local and world axes agree.
        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += translation;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class Camera : Behaviour
    {
        public static Camera main;

        public Camera()
        {
            main = this;
        }

        /// <summary>
        /// The screen lies on the ground ahead: its bottom edge at the camera's z, its top edge 30
        /// units ahead, 16 units wide around the camera's x. The ray comes straight down.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 c = transform.position;
            return new Ray(new Vector3(c.x + (pos.x / Screen.width - 0.5f) * 16, c.y + 10, c.z + pos.y / Screen.height * 30), Vector3.down);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
    }

    public class Sprite : Object { }
    public class Texture : Object { }
    public class AudioClip : Object { }
    public class RuntimeAnimatorController : Object { }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public bool flipX;
        public Sprite sprite;
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        public RuntimeAnimatorController runtimeAnimatorController;

        /// <summary>The state that Play last started.</summary>
        public string state { get; private set; }

        public void Play(string stateName)
        {
            state = stateName;
        }
    }

    // The device has no speaker here: a source only keeps what it was told.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public float pitch = 1;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Unlike Unity, isPlaying stays true after a clip that does not loop has ended.
        /// PlayOneShot plays nothing here.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    /// <summary>The host's side of the engine: runs one frame of the given step.</summary>
    public static class Engine
    {
        internal class Routine
        {
            internal MonoBehaviour owner;
            internal IEnumerator body;
            internal float wait;

            internal bool Next()
            {
                if (!body.MoveNext()) return false;
                // Every yield other than WaitForSeconds resumes at the next frame, a nested
                // IEnumerator included. Unity waits for a nested coroutine to finish first.
                wait = body.Current is WaitForSeconds w ? w.seconds : 0;
                return true;
            }
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<(Object obj, float time)> doomed = new List<(Object, float)>();
        internal static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static bool loaded;

        /// <summary>Forgets the scene, for a host that builds a new one.</summary>
        public static void Reset()
        {
            objects.Clear();
            routines.Clear();
            doomed.Clear();
            contacts.Clear();
            DG.Tweening.Tweener.running.Clear();
            loaded = false;
            Time.timeScale = 1;
        }

        public static void Frame(float step)
        {
            if (!loaded)
            {
                loaded = true;
                foreach (GameObject o in objects.ToList()) o.Wake();
            }
            Time.deltaTime = step * Time.timeScale;
            List<Routine> waiting = routines.ToList();

            foreach (Behaviour b in Live().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (Behaviour b in Live())
                if (b.enabled && b.gameObject.activeInHierarchy) Send(b, "Update");

            foreach (Routine r in waiting)
                if (routines.Contains(r) && (r.wait -= Time.deltaTime) <= 0 && !r.Next()) routines.Remove(r);

            Collide();
            DG.Tweening.Tweener.Advance(Time.deltaTime);

            var due = doomed.Select(d => (d.obj, d.time - Time.deltaTime)).ToList();
            doomed.Clear();
            foreach (var d in due)
            {
                // Only a GameObject leaves the scene when due. A destroyed component stays, where
                // Unity removes it.
                if (d.Item2 > 0) doomed.Add(d);
                else if (d.obj is GameObject go) Forget(go);
            }
        }

        static List<Behaviour> Live()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Behaviour>()).Where(b => b.enabled).ToList();
        }

        // OnCollisionEnter on both sides when two enabled sphere colliders begin to overlap.
        static void Collide()
        {
            // Unity sends OnCollisionEnter only where a Rigidbody takes part; here any two
            // overlapping sphere colliders touch.
            List<SphereCollider> bodies = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<SphereCollider>()).Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < bodies.Count; i++)
                for (int j = i + 1; j < bodies.Count; j++)
                {
                    SphereCollider a = bodies[i], b = bodies[j];
                    float reach = a.radius + b.radius;
                    if ((a.transform.position - b.transform.position).sqrMagnitude >= reach * reach) continue;
                    now.Add((a, b));
                    // An earlier contact of this frame may have deactivated either: no message then.
                    if (contacts.Contains((a, b)) || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
                    foreach (Component part in a.gameObject.components.ToList()) Send(part, "OnCollisionEnter", new Collision { collider = b });
                    foreach (Component part in b.gameObject.components.ToList()) Send(part, "OnCollisionEnter", new Collision { collider = a });
                }
            contacts = now;
        }

        static void Forget(GameObject go)
        {
            go.SetActive(false);
            // No OnDestroy or OnDisable is sent. A forgotten object's references do not compare
            // equal to null as Unity's do.
            objects.Remove(go);
            foreach (Transform child in go.transform.children) Forget(child.gameObject);
        }

        // Message methods are private in the game's scripts, so they are found by name.
        internal static void Send(Component part, string message, params object[] args)
        {
            if (!messages.TryGetValue((part.GetType(), message), out MethodInfo method))
                messages[(part.GetType(), message)] = method = part.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // Unlike Unity, a Start or Awake that returns IEnumerator is not run as a coroutine.
            // The method must also take exactly the arguments sent, while Unity accepts an
            // OnCollisionEnter with none.
            method?.Invoke(part, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }
}
