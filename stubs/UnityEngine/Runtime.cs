// Stand-in for the Unity player loop: Awake at first activation, Start before the first Update, Update,
// coroutines, animation, LateUpdate, delayed Destroy; an exception in a script is logged, not thrown.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Runtime
    {
        class Routine
        {
            public MonoBehaviour owner;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public int readyFrame;
            public float wakeAt;
            public bool done;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool loading = true;

        // the scene is built: wake what is active in it
        public static void Loaded()
        {
            loading = false;
            foreach (GameObject go in objects.Where(go => go.transform.parent == null).ToList())
            {
                Wake(go);
            }
        }

        // a prefab: kept out of the scene, copied by Instantiate
        public static void MakeAsset(GameObject go)
        {
            objects.Remove(go);
            foreach (Transform child in go.transform.children)
            {
                MakeAsset(child.gameObject);
            }
        }

        public static void Frame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            // Triggers are checked once per frame, before Start and Update, unlike Unity, which
            // runs physics and OnTriggerStay on its fixed timestep, zero or more times a frame.
            Physics.Step();
            List<MonoBehaviour> behaviours = Behaviours();
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            Each(behaviours, "Update");
            foreach (Routine r in routines.ToList())
            {
                if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy)
                {
                    r.done = true;
                }
                else if (!r.done && r.readyFrame <= Time.frameCount && r.wakeAt <= Time.time)
                {
                    Advance(r);
                }
            }
            routines.RemoveAll(r => r.done);
            foreach (Animator animator in Object.FindObjectsOfType<Animator>())
            {
                animator.Step(Time.deltaTime);
            }
            Each(Behaviours(), "LateUpdate");
            foreach (var d in doomed.Where(d => d.at <= Time.time).ToList())
            {
                doomed.Remove(d);
                Remove(d.obj);
            }
        }

        // runs a piece of the host's input as the engine would: an exception is logged
        public static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static IEnumerable<GameObject> Active() => objects.Where(go => go.activeInHierarchy).ToList();

        static List<MonoBehaviour> Behaviours() => Object.FindObjectsOfType<MonoBehaviour>().ToList();

        static void Each(List<MonoBehaviour> behaviours, string method)
        {
            foreach (MonoBehaviour b in behaviours.Where(b => b.started && !b.destroyed && b.gameObject.activeInHierarchy))
            {
                Call(b, method);
            }
        }

        // SendMessage to every script on an object, or with no object to every active script
        internal static void Send(GameObject go, string method, params object[] args)
        {
            // A script without the method is passed over silently, unlike Unity's SendMessage,
            // which by default logs an error when no receiver is found.
            foreach (MonoBehaviour b in go?.components.OfType<MonoBehaviour>().ToList() ?? Behaviours())
            {
                Call(b, method, args);
            }
        }

        internal static void Broadcast(string method, params object[] args) => Send(null, method, args);

        internal static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
                }
                methods[(type, name)] = m;
            }
            return m;
        }

        internal static void Call(object target, string method, params object[] args)
        {
            MethodInfo m = Method(target.GetType(), method);
            if (m == null)
            {
                return;
            }
            ParameterInfo[] parameters = m.GetParameters();
            try
            {
                m.Invoke(target, args.Concat(parameters.Skip(args.Length).Select(p => p.DefaultValue)).ToArray());
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Wake(GameObject go)
        {
            if (loading || !go.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
            {
                b.awoken = true;
                // Only Awake is sent: OnEnable, which Unity calls right after Awake and again on
                // each reactivation, and OnDisable are never called here.
                Call(b, "Awake");
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                Wake(child.gameObject);
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            // Starts even for a script on an inactive object and runs it to its first yield at
            // once, whereas Unity refuses that with an error.
            var r = new Routine { owner = owner };
            r.stack.Push(routine);
            routines.Add(r);
            Advance(r);
        }

        // runs a coroutine to its next yield; a nested IEnumerator runs at once, and every yield resumes next frame at the earliest
        static void Advance(Routine r)
        {
            while (true)
            {
                bool more;
                try
                {
                    more = r.stack.Peek().MoveNext();
                }
                catch (Exception e)
                {
                    r.done = true;
                    Debug.LogException(e);
                    return;
                }
                if (!more)
                {
                    r.stack.Pop();
                    r.done = r.stack.Count == 0;
                    r.readyFrame = Time.frameCount + 1;
                    return;
                }
                object current = r.stack.Peek().Current;
                if (current is IEnumerator nested)
                {
                    r.stack.Push(nested);
                    continue;
                }
                r.wakeAt = current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
                r.readyFrame = Time.frameCount + 1;
                return;
            }
        }

        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, map);
            foreach (Component c in map.Values.OfType<Component>().ToList())
            {
                c.Cloned(map);
            }
            copy.transform.parent = null;
            copy.name = original.name + "(Clone)";
            Wake(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = (GameObject)original.Copy();
            copy.components = new List<Component>();
            map[original] = copy;
            foreach (Component c in original.components)
            {
                var k = (Component)c.Copy();
                k.gameObject = copy;
                if (k is MonoBehaviour b)
                {
                    b.awoken = b.started = false;
                }
                copy.components.Add(k);
                map[c] = k;
            }
            copy.transform = (Transform)map[original.transform];
            objects.Add(copy);
            foreach (Transform child in original.transform.children)
            {
                CopyTree(child.gameObject, map);
            }
            return copy;
        }

        internal static void Destroy(Object obj, float t)
        {
            doomed.Add((obj, Time.time + t));
        }

        static void Remove(Object obj)
        {
            if (obj is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            var go = (GameObject)obj;
            go.transform.parent?.children.Remove(go.transform);
            foreach (GameObject part in go.GetComponentsInChildren<Transform>().Select(t => t.gameObject).ToList())
            {
                // OnDestroy is never sent to the scripts of the removed objects, unlike Unity.
                part.destroyed = true;
                part.components.ForEach(k => k.destroyed = true);
                objects.Remove(part);
            }
        }
    }
}
