// Plain stand-in for the Unity engine: objects, components, the frame loop, coroutines and scenes.
using System;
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

        public static implicit operator bool(Object obj) => obj is not null && !obj.destroyed;

        /// <summary>
        /// Only GameObjects are removed when the time comes, so a component given here stays
        /// attached in this stub, while Unity removes it.
        /// </summary>
        public static void Destroy(Object obj, float t = 0) => Engine.doomed.Add((obj, Engine.now + t));

        // Copies a prefab's hierarchy into the scene; references inside it point at the copies.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copies = new Dictionary<Object, Object>();
            // A component passed as original becomes null here and Copy throws, unlike Unity,
            // which copies the component's whole GameObject.
            var copy = Copy(original as GameObject, null, copies);
            foreach (var component in copies.Values.OfType<Component>())
                for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        field.SetValue(component, Remap(field.GetValue(component), copies));
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.AwakeAll();
            return copy as T;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(original.name) { tag = original.tag, active = original.active };
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.SetParent(parent);
            Engine.scene.Add(copy);
            foreach (var component in original.components.Skip(1))
            {
                // A shallow clone, so list fields stay shared with the prefab, whereas Unity gives
                // the copy its own serialized lists.
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
                copies[component] = clone;
            }
            foreach (var child in original.transform.children)
                Copy(child.gameObject, copy.transform, copies);
            return copy;
        }

        static object Remap(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object obj && copies.TryGetValue(obj, out var copy))
                return copy;
            if (value is Object[] array)
            {
                var mapped = (Object[])array.Clone();
                for (int i = 0; i < mapped.Length; i++)
                    mapped[i] = (Object)Remap(mapped[i], copies);
                return mapped;
            }
            return value;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new();
        internal bool active = true;

        // Objects made while the host builds a scene belong to it; others are prefab assets.
        public GameObject(string name)
        {
            this.name = name;
            components.Add(transform = new Transform { gameObject = this });
            if (Engine.building)
                Engine.scene.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// No OnEnable or OnDisable is sent here, unlike Unity.
        /// </summary>
        public void SetActive(bool value)
        {
            bool waking = value && !active;
            active = value;
            if (waking)
                Engine.AwakeAll();
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        /// <summary>
        /// A tag that is not defined gives no objects in this stub, while Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.scene.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) => Engine.Run(new Engine.Routine { owner = this, steps = routine });
        public static void print(object message) => Console.WriteLine(message);

        internal void Call(string method, params object[] args) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
    }

    public class Transform : Component
    {
        internal Transform parent;
        internal readonly List<Transform> children = new();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 position
        {
            get => parent is null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent is null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent is null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void Translate(Vector3 translation) => position += rotation * translation;
        public void Rotate(Vector3 eulers) => localRotation *= Quaternion.Euler(eulers.x, eulers.y, eulers.z);

        /// <summary>
        /// The local values are kept, so the world position moves, while Unity's SetParent(parent)
        /// keeps the world position.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    // What Unity's player loop does, run by the host one frame at a time.
    public static class Engine
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public double at;
            public int frame;
        }

        internal static readonly List<GameObject> scene = new();
        internal static readonly List<(Object obj, double at)> doomed = new();
        static readonly List<Routine> routines = new();
        internal static bool building, running;
        internal static double now, levelStart;
        static int frame;

        // The scene's objects that are active, in creation order: what the host draws.
        public static IEnumerable<GameObject> Objects => scene.Where(o => o.activeInHierarchy);

        internal static List<T> Live<T>() => Objects.SelectMany(o => o.components.OfType<T>()).ToList();

        static List<MonoBehaviour> Behaviours() => scene.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        internal static void AwakeAll()
        {
            foreach (var behaviour in Behaviours())
                if (!behaviour.awoken && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.awoken = true;
                    behaviour.Call("Awake");
                }
        }

        // Runs a coroutine up to its next yield and notes when it goes on.
        internal static void Run(Routine routine)
        {
            routines.Remove(routine);
            if (!routine.steps.MoveNext())
                return;
            routine.at = routine.steps.Current is WaitForSeconds wait ? now + wait.seconds : now;
            routine.frame = frame;
            routines.Add(routine);
        }

        // One frame of 1/60 s: physics, mouse events, Start and Update, coroutines, then destroys and a scene load.
        public static void Frame()
        {
            running = true;
            frame++;
            // A fixed step of 1/60 s times timeScale, where Unity measures real frame time.
            Time.deltaTime = Time.timeScale / 60;
            now += Time.deltaTime;
            Physics.Step();
            if (Input.GetMouseButtonUp(0) && Input.pressed && Input.pressed.activeInHierarchy)
                foreach (var behaviour in Input.pressed.components.OfType<MonoBehaviour>().ToList())
                    behaviour.Call("OnMouseUp");
            foreach (var behaviour in Behaviours())
            {
                if (!behaviour.awoken || !behaviour.gameObject.activeInHierarchy)
                    continue;
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
                behaviour.Call("Update");
            }
            foreach (var routine in routines.ToList())
            {
                if (!routine.owner.gameObject || !routine.owner.gameObject.activeInHierarchy)
                    routines.Remove(routine);
                else if (routine.frame < frame && now + 1e-6 >= routine.at)
                    Run(routine);
            }
            foreach (var death in doomed.Where(d => d.at <= now + 1e-6).ToList())
            {
                doomed.Remove(death);
                if (death.obj is GameObject gameObject)
                {
                    gameObject.transform.SetParent(null);
                    Remove(gameObject);
                }
            }
            running = false;
            Input.EndFrame();
            LoadPendingScene();
        }

        static void Remove(GameObject gameObject)
        {
            gameObject.destroyed = true;
            scene.Remove(gameObject);
            foreach (var child in gameObject.transform.children)
                Remove(child.gameObject);
        }

        internal static void LoadPendingScene()
        {
            if (SceneManager.pending is not string name)
                return;
            SceneManager.pending = null;
            foreach (var gameObject in scene)
                gameObject.destroyed = true;
            scene.Clear();
            routines.Clear();
            doomed.Clear();
            levelStart = now;
            SceneManager.active = name;
            building = true;
            SceneManager.builders[name]();
            building = false;
            AwakeAll();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        // The host registers a builder for each scene, which makes its objects.
        public static readonly Dictionary<string, Action> builders = new();
        internal static string active, pending;

        public static Scene GetActiveScene() => new Scene { name = active };

        // At the end of the frame; at once when no frame is running.
        public static void LoadScene(string sceneName)
        {
            pending = sceneName;
            if (!Engine.running)
                Engine.LoadPendingScene();
        }
    }
}
