// Stand-in for the Unity engine (UnityEngine): objects, game objects and their components, MonoBehaviour
// coroutines, Camera and Resources (nothing to load).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private bool destroyed;

        public string name { get; set; }

        /// <summary>A copy of the original; a game object is copied with all of its components.</summary>
        public static Object Instantiate(Object original)
        {
            GameObject go = original as GameObject;
            if (go != null)
                return go.Clone();
            Object clone = original.CloneShallow();
            clone.name = original.name + "(Clone)";
            return clone;
        }

        internal Object CloneShallow()
        {
            return (Object)MemberwiseClone();
        }

        /// <summary>
        /// Removes the object at once: a destroyed object then compares equal to null, a destroyed game object
        /// is no longer found by name, and a destroyed component leaves its game object.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if ((object)obj == null || obj.destroyed)
                return;
            obj.destroyed = true;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                GameObject.all.Remove(go);
                foreach (Component c in go.components)
                    c.destroyed = true;
                go.components.Clear();
            }
            Component component = obj as Component;
            if (component != null && component.gameObject != null)
                component.gameObject.components.Remove(component);
        }

        private static bool IsAlive(Object o)
        {
            return (object)o != null && !o.destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = (object)x == null;
            bool yNull = (object)y == null;
            if (xNull && yNull) return true;
            if (yNull) return !IsAlive(x);
            if (xNull) return !IsAlive(y);
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            return other is Object && this == (Object)other;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            all.Add(this);
        }

        public Transform transform { get { return GetComponent<Transform>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        /// <summary>The first live game object with this name, or null.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in all)
                if (go.name == name)
                    return go;
            return null;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            component.name = name;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in components)
                if (c is T)
                    return (T)c;
            return null;
        }

        /// <summary>The first component whose class has this name, or null.</summary>
        public Component GetComponent(string type)
        {
            foreach (Component c in components)
                if (c.GetType().Name == type)
                    return c;
            return null;
        }

        internal GameObject Clone()
        {
            GameObject copy = new GameObject(name + "(Clone)");
            copy.components.Clear();
            foreach (Component c in components)
            {
                Component cc = (Component)c.CloneShallow();
                cc.gameObject = copy;
                cc.name = copy.name;
                copy.components.Add(cc);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public Camera camera { get { return gameObject.camera; } }
    }

    public class Transform : Component
    {
    }

    public class Behaviour : Component
    {
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        /// <summary>Runs the routine up to its first yield now, and on from there each frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(this, routine);
            if (Step(coroutine))
                running.Add(coroutine);
            return coroutine;
        }

        /// <summary>
        /// Moves every running coroutine on by one step, once per frame. A coroutine that yielded a WWW or
        /// a web request waits until it is done; one whose object is destroyed stops.
        /// </summary>
        public static void AdvanceCoroutines()
        {
            foreach (Coroutine coroutine in running.ToArray())
            {
                object waitingOn = coroutine.routine.Current;
                if (waitingOn is WWW && !((WWW)waitingOn).isDone)
                    continue;
                if (waitingOn is AsyncOperation && !((AsyncOperation)waitingOn).isDone)
                    continue;
                if (coroutine.owner == null || !Step(coroutine))
                    running.Remove(coroutine);
            }
        }

        // False once the routine has finished or thrown (the exception goes to the log).
        private static bool Step(Coroutine coroutine)
        {
            try
            {
                return coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    /// <summary>Keeps its settings and renders nothing; its pixel size is the screen's.</summary>
    public sealed class Camera : Behaviour
    {
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; }
        public float pixelWidth { get { return Screen.width; } }
        public float pixelHeight { get { return Screen.height; } }
    }

    /// <summary>The build carries no resources, so nothing is found.</summary>
    public sealed class Resources
    {
        public static Object Load(string path)
        {
            return null;
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            return new Object[0];
        }
    }
}
