// Stands in for the Unity engine (UnityEngine.dll) so that the game's scripts build and run without Unity.
// It is not a rebuild: only the types and members that src/ calls, with plain working behaviour, and Host,
// the host's side, which runs the frames.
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
        /// Takes a GameObject out of the scene: it is deactivated and no longer found.
        /// </summary>
        public static void Destroy(Object obj)
        {
            var gameObject = (GameObject)obj;
            gameObject.SetActive(false);
            GameObject.all.Remove(gameObject);
        }

        /// <summary>
        /// There is one scene only, so every object is kept already.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public string tag = "Untagged";

        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            active = value;
            if (wasActive != activeInHierarchy)
            {
                ActiveChanged(!wasActive);
            }
        }

        private void ActiveChanged(bool nowActive)
        {
            foreach (Behaviour behaviour in components.OfType<Behaviour>().ToList())
            {
                behaviour.ActiveChanged(nowActive);
            }
            foreach (Transform child in transform.children.ToList())
            {
                if (child.gameObject.active)
                {
                    child.gameObject.ActiveChanged(nowActive);
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Adds the components that the type requires first; Awake and OnEnable run at once when the object is active.
        /// </summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!components.Any(required.m_Type0.IsInstanceOfType))
                {
                    AddComponent(required.m_Type0);
                }
            }
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy && component is Behaviour behaviour)
            {
                behaviour.ActiveChanged(true);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Searches this object first, then its children depth first.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            foreach (Transform child in transform.children)
            {
                if (found == null)
                {
                    found = child.gameObject.GetComponentInChildren<T>();
                }
            }
            return found;
        }

        /// <summary>
        /// The first active object at that path: "A/B" is an object B whose parent is A.
        /// </summary>
        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            return all.FirstOrDefault(o => o.activeInHierarchy && o.IsAt(path, path.Length - 1));
        }

        private bool IsAt(string[] path, int last)
        {
            return this.name == path[last]
                && (last == 0 || transform.parent != null && transform.parent.gameObject.IsAt(path, last - 1));
        }

        /// <summary>
        /// Calls the method of that name on every behaviour of this object that has one, as a contact or a click.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Behaviour behaviour in components.OfType<Behaviour>().ToList())
            {
                behaviour.Send(methodName, value);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public string tag
        {
            get { return gameObject.tag; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;
        private bool awoken;
        internal bool started;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (awoken && gameObject.activeInHierarchy)
                {
                    Send(value ? "OnEnable" : "OnDisable");
                }
            }
        }

        /// <summary>
        /// Awake when the object is first active, then OnEnable or OnDisable; deactivating stops the coroutines.
        /// </summary>
        internal void ActiveChanged(bool nowActive)
        {
            if (nowActive && !awoken)
            {
                awoken = true;
                Send("Awake");
            }
            if (isEnabled)
            {
                Send(nowActive ? "OnEnable" : "OnDisable");
            }
            if (!nowActive)
            {
                Host.coroutines.RemoveAll(c => c.owner == this);
            }
        }

        /// <summary>
        /// Calls one of Unity's messages by reflection; as in Unity, an exception is logged and play goes on.
        /// </summary>
        internal void Send(string message, object value = null)
        {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Runs the routine to its first yield at once; Host.Frame resumes it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            if (coroutine.Step())
            {
                Host.coroutines.Add(coroutine);
            }
            return coroutine;
        }
    }

    /// <summary>
    /// Position is kept in world space; a child does not move with its parent.
    /// </summary>
    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position { get; set; }

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }
    }

    public class RectTransform : Transform
    {
        public Rect rect { get; set; }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        private object waitingFor;
        private int frame;
        private double resumeAt;

        /// <summary>
        /// Goes on to the next yield; false once the routine has ended or thrown (the exception is logged).
        /// </summary>
        internal bool Step()
        {
            try
            {
                if (!routine.MoveNext())
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
                return false;
            }
            frame = Host.frameCount;
            waitingFor = routine.Current;
            resumeAt = waitingFor is WaitForSeconds wait ? Host.time + wait.seconds : 0;
            return true;
        }

        /// <summary>
        /// Not in the frame that it yielded in; after WaitForSeconds once that time has passed, after an
        /// AsyncOperation once it is done.
        /// </summary>
        internal bool Ready()
        {
            return Host.frameCount > frame && Host.time >= resumeAt && !(waitingFor is AsyncOperation operation && !operation.isDone);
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

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    /// <summary>
    /// The host's side, not Unity API: runs frames as the engine does, lists what is active, and unloads the scene.
    /// </summary>
    public static class Host
    {
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int frameCount;
        internal static double time;

        /// <summary>
        /// One frame: Start before a behaviour's first Update, then Update, then the coroutines that may go on.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            frameCount++;
            time += deltaTime;
            Time.deltaTime = deltaTime;
            List<Behaviour> behaviours = Running();
            foreach (Behaviour behaviour in behaviours.Where(b => !b.started))
            {
                if (Runs(behaviour))
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
            }
            foreach (Behaviour behaviour in behaviours.Where(Runs))
            {
                behaviour.Send("Update");
            }
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutines.Contains(coroutine) && coroutine.Ready() && !coroutine.Step())
                {
                    coroutines.Remove(coroutine);
                }
            }
        }

        /// <summary>
        /// Disables every running behaviour, as unloading a scene does, and forgets every object.
        /// </summary>
        public static void Unload()
        {
            foreach (Behaviour behaviour in Running())
            {
                behaviour.Send("OnDisable");
            }
            GameObject.all.Clear();
            coroutines.Clear();
        }

        /// <summary>
        /// The components of type T on every active object, in the order the objects were made.
        /// </summary>
        public static T[] Active<T>()
        {
            return GameObject.all.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
        }

        private static List<Behaviour> Running()
        {
            return Active<Behaviour>().Where(Runs).ToList();
        }

        private static bool Runs(Behaviour behaviour)
        {
            return behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }
}
