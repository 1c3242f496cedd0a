// Stand-in for the Unity engine's object model: objects, game objects, components, transforms,
// and the frame loop that the host steps (Awake, Start, Update, physics, LateUpdate, Invoke,
// delayed Destroy, scene loads).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b) { return a ? (object)a == b : !b; }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return base.Equals(o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// Clones the hierarchy; references from the copied components into it point at the copies.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, null, map);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            var copies = map.Values.OfType<Component>().Where(c => !(c is Transform)).ToList();
            foreach (Component c in copies)
            {
                for (System.Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object mapped))
                        {
                            f.SetValue(c, mapped);
                        }
                    }
                }
            }
            foreach (MonoBehaviour b in copies.OfType<MonoBehaviour>())
            {
                b.Call("Awake");
            }
            return copy;
        }

        private static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag, layer = original.layer, activeSelf = original.activeSelf };
            copy.transform.SetParent(parent);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localEulerAngles = original.transform.localEulerAngles;
            copy.transform.localScale = original.transform.localScale;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components.Skip(1))
            {
                Component k = c.Copy();
                k.gameObject = copy;
                copy.components.Add(k);
                map[c] = k;
            }
            foreach (Transform child in original.transform)
            {
                Copy(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        public static void Destroy(GameObject obj, float t = 0.0f)
        {
            Engine.destroys.Add((obj, Time.time + t));
        }

        public static void DontDestroyOnLoad(GameObject target)
        {
            target.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.roots.ToList().SelectMany(r => r.GetComponentsInChildren<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf = true;
        internal bool dontDestroy;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Engine.roots.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            // Only the flag changes in this stub; Unity also calls OnEnable or OnDisable on the
            // object's behaviours.
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            (c as MonoBehaviour)?.Call("Awake");
            return c;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Components of this active object and of its active children, depth first.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            if (!activeSelf)
            {
                return new T[0];
            }
            return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
            {
                // A method that no behaviour has is skipped silently here, while Unity's
                // SendMessage by default logs an error when nothing receives it.
                b.Call(methodName, value);
            }
        }

        internal void Remove()
        {
            destroyed = true;
            components.ForEach(c => c.destroyed = true);
            transform.children.ToList().ForEach(c => c.gameObject.Remove());
            transform.SetParent(null);
            Engine.roots.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add((this, methodName, Time.time + time));
        }

        internal void Call(string methodName, object value = null)
        {
            MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
        }
    }

    /// <summary>
    /// Position and rotation are the local ones added to the parent's; scale stays local.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition, localEulerAngles;
        public Vector3 localScale = Vector3.one;
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }

        public Vector3 position
        {
            // Unity rotates and scales the local position by the parent before adding it. This
            // stub only adds the two, so children of rotated or scaled parents land elsewhere.
            get { return parent ? parent.position + localPosition : localPosition; }
            set { localPosition = parent ? value - parent.position : value; }
        }

        public Vector3 eulerAngles
        {
            get { return parent ? parent.eulerAngles + localEulerAngles : localEulerAngles; }
            set { localEulerAngles = parent ? value - parent.eulerAngles : value; }
        }

        public Quaternion rotation
        {
            get { return Quaternion.Euler(eulerAngles); }
            set { eulerAngles = value.eulerAngles; }
        }

        /// <summary>
        /// Keeps the world position; a null parent makes it a root of the scene.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            if (parent)
            {
                parent.children.Remove(this);
            }
            Engine.roots.Remove(gameObject);
            parent = newParent;
            if (parent)
            {
                parent.children.Add(this);
            }
            else
            {
                Engine.roots.Add(gameObject);
            }
            // Only the world position is restored here. Unity's SetParent also keeps world
            // rotation and scale, whereas this leaves the local angles and scale untouched.
            position = world;
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    /// <summary>
    /// The frame loop that the host steps.
    /// </summary>
    public static class Engine
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<(MonoBehaviour, string, float)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static List<(GameObject, float)> destroys = new List<(GameObject, float)>();

        /// <summary>
        /// Ends every object and timer, as a fresh start of the program.
        /// </summary>
        public static void Reset()
        {
            roots.ToList().ForEach(r => r.Remove());
            invokes.Clear();
            destroys.Clear();
            Time.time = 0.0f;
            Time.timeScale = 1.0f;
            PlayerPrefs.values.Clear();
            Input.mouseHeld = false;
            Input.EndFrame();
        }

        public static void Step(float dt)
        {
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            var behaviours = Object.FindObjectsOfType<MonoBehaviour>();
            Run(behaviours.Where(b => !b.started), b => { b.started = true; b.Call("Start"); });
            Run(behaviours, b => b.Call("Update"));
            // Physics here is only gravity and velocity, integrated once per step after Update,
            // with no collisions or FixedUpdate. This differs from Unity's fixed-timestep physics,
            // which runs before Update.
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>().Where(r => !r.isKinematic && r.awake))
            {
                body.velocity += new Vector2(0, -9.81f) * body.gravityScale * Time.deltaTime;
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
            }
            Run(behaviours, b => b.Call("LateUpdate"));
            foreach (var (b, method, due) in invokes.Where(i => i.Item3 <= Time.time).ToList())
            {
                invokes.Remove((b, method, due));
                if (b)
                {
                    b.Call(method);
                }
            }
            foreach (var (obj, due) in destroys.Where(d => d.Item2 <= Time.time).ToList())
            {
                destroys.Remove((obj, due));
                if (obj)
                {
                    obj.Remove();
                }
            }
            Input.EndFrame();
            if (SceneManager.pending != null)
            {
                string scene = SceneManager.pending;
                SceneManager.pending = null;
                roots.Where(r => !r.dontDestroy).ToList().ForEach(r => r.Remove());
                SceneManager.sceneBuilder(scene);
            }
        }

        private static void Run(IEnumerable<MonoBehaviour> behaviours, System.Action<MonoBehaviour> call)
        {
            foreach (MonoBehaviour b in behaviours.ToList())
            {
                if (b && b.enabled && b.gameObject.activeInHierarchy)
                {
                    call(b);
                }
            }
        }
    }
}
