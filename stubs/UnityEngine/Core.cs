// Stand-in for Unity (not Unity): objects, components, behaviours and the frame loop, only the members that the
// game's scripts, the example and the tests call. Loop is the host's side: it runs frames as the engine would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        [NonSerialized] internal bool destroyed;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) => !a ? !b : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object o)
        {
            if (o) Loop.pending.Add(o);
        }

        // Clones the original's GameObject with all its components; references to the original's own parts point at the clone's.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var clone = new GameObject(source.name + "(Clone)") { tag = source.tag, layer = source.layer, activeSelf = source.activeSelf };
            var map = new Dictionary<Object, Object> { [source] = clone, [source.transform] = clone.transform };
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType());
                copy.gameObject = clone;
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                for (Type t = c.GetType(); t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Unity serializes a script's public fields; the stand-in's own components keep all their state.
                        if (f.IsNotSerialized || !f.IsPublic && t.Assembly != typeof(Object).Assembly) continue;
                        f.SetValue(map[c], Remap(f.GetValue(c), map));
                    }
                }
            }
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return (T)map[original];
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object own) ? own : o;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf = true;
        public Transform transform;
        [NonSerialized] internal bool inScene = true;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Loop.objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool inPlay => inScene && !destroyed && activeInHierarchy;
        public void SetActive(bool value) => activeSelf = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        /// <summary>
        /// An undefined tag gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Loop.objects.Where(g => g.tag == tag && g.inPlay).ToArray();
    }

    public class Component : Object
    {
        [field: NonSerialized] public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Transform parent;
        public Vector3 eulerAngles => rotation.eulerAngles;
        public void SetParent(Transform p) => parent = p;

        public void LookAt(Transform target)
        {
            Vector3 d = target.position - position;
            rotation = Quaternion.Euler(-MathF.Atan2(d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)) / Mathf.Deg2Rad, MathF.Atan2(d.x, d.z) / Mathf.Deg2Rad, 0);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;
        [NonSerialized] internal List<(int frame, int order, string method)> invokes = new List<(int, int, string)>();
        static int invokeOrder;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// The delay is rounded up to whole 0.02 s frames (0.5 s runs 25 frames on), where Unity
        /// times Invoke by game time.
        /// </summary>
        public void Invoke(string methodName, float time) =>
            invokes.Add((Loop.frame + (int)Math.Ceiling(time / Time.deltaTime - 0.001), invokeOrder++, methodName));

        // Calls a message (public or private) as the engine does: an exception is logged and the loop goes on.
        internal void Send(string method, params object[] args)
        {
            if (!methods.TryGetValue((GetType(), method), out MethodInfo m))
                methods[(GetType(), method)] = m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try { m?.Invoke(this, args); }
            catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    // The host's side of the engine: the objects of the scene, and the frame loop at a fixed step.
    public static class Loop
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pending = new List<Object>();
        internal static int frame;

        // Holds an object out of play, as a prefab asset; its clones are in play.
        public static GameObject Prefab(GameObject g)
        {
            g.inScene = false;
            objects.Remove(g);
            return g;
        }

        static List<GameObject> InPlay() => objects.Where(g => g.inPlay).ToList();
        static List<MonoBehaviour> Behaviours() => InPlay().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        /// <summary>
        /// Only Start, Update, OnTriggerStay and invoked methods are sent; Unity also sends
        /// messages such as Awake, OnEnable and LateUpdate, which this loop never calls.
        /// </summary>
        public static void Frame()
        {
            if (SceneManagement.SceneManager.loading != null) SceneManagement.SceneManager.Load();
            foreach (MonoBehaviour b in Behaviours())
                if (!b.started && b.enabled && b.gameObject.inPlay)
                {
                    b.started = true;
                    b.Send("Start");
                }
            var colliders = InPlay().SelectMany(g => g.components.OfType<Collider>()).ToList();
            var bodies = colliders.Select(c => c.GetComponent<Rigidbody>() != null).ToList();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Every overlapping pair with a Rigidbody on either side gets OnTriggerStay on
                    // both sides each frame, with no isTrigger check and no OnTriggerEnter or
                    // OnTriggerExit; Unity sends these only when one collider is a trigger.
                    if ((bodies[i] || bodies[j])
                        && (a.transform.position - b.transform.position).magnitude < a.radius + b.radius)
                    {
                        Trigger(a.gameObject, b);
                        Trigger(b.gameObject, a);
                    }
                }
            foreach (MonoBehaviour b in Behaviours())
                if (b.started && b.enabled && b.gameObject.inPlay) b.Send("Update");
            var due = Behaviours().SelectMany(b => b.invokes.Where(i => i.frame <= frame).Select(i => (b, i))).OrderBy(x => x.i.frame).ThenBy(x => x.i.order).ToList();
            foreach (var (b, i) in due)
            {
                b.invokes.Remove(i);
                b.Send(i.method);
            }
            var doomed = pending.ToList();
            pending.Clear();
            foreach (Object o in doomed) Drop(o);
            frame++;
        }

        static void Trigger(GameObject to, Collider other)
        {
            if (!to.inPlay || !other.gameObject.inPlay) return;
            foreach (MonoBehaviour b in to.components.OfType<MonoBehaviour>().ToList()) b.Send("OnTriggerStay", other);
        }

        internal static void Drop(Object o)
        {
            o.destroyed = true;
            if (o is MonoBehaviour b) b.invokes.Clear();
            if (o is Component c) c.gameObject.components.Remove(c);
            if (o is GameObject g)
            {
                objects.Remove(g);
                foreach (GameObject child in objects.Where(x => ReferenceEquals(x.transform.parent, g.transform)).ToList()) Drop(child);
                g.components.ToList().ForEach(Drop);
            }
        }
    }
}
