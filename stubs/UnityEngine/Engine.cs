// Stand-in of the Unity engine (UnityEngine): the player loop. The host and the tests step frames
// with Engine.Step(); nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitFor;
        internal int yieldFrame;
        internal bool done;
    }

    public static class Time
    {
        /// <summary>Fixed game time of one frame, in seconds.</summary>
        public static float deltaTime { get { return 1f / 30f; } }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> routines = new List<Coroutine>();
        private static readonly List<KeyValuePair<float, Action>> invokes = new List<KeyValuePair<float, Action>>();

        /// <summary>
        /// One frame: Start of new behaviours, Update, coroutines, due Invokes, animators, the end of the
        /// frame (WaitForEndOfFrame), then OnGUI.
        /// </summary>
        public static void Step()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour b in Live())
            {
                if (b.started) continue;
                b.started = true;
                Call(b, "Start");
            }
            // No FixedUpdate or LateUpdate is ever called, unlike in Unity.
            foreach (MonoBehaviour b in Live()) Call(b, "Update");
            foreach (Coroutine c in routines.ToArray())
            {
                if (!c.done && !(c.waitFor is WaitForEndOfFrame) && Ready(c)) Advance(c);
            }
            foreach (KeyValuePair<float, Action> due in invokes.Where(p => p.Key <= Time.time).ToArray())
            {
                invokes.Remove(due);
                due.Value();
            }
            foreach (Animator a in objects.Where(p => p.activeInHierarchy).SelectMany(p => p.components.OfType<Animator>()).ToArray())
            {
                if (a.enabled) a.Advance(Time.deltaTime);
            }
            foreach (Coroutine c in routines.ToArray())
            {
                if (!c.done && c.waitFor is WaitForEndOfFrame) Advance(c);
            }
            routines.RemoveAll(p => p.done);
            // OnGUI runs once per frame, whereas Unity calls it once per GUI event, several times
            // a frame.
            foreach (MonoBehaviour b in Live()) Call(b, "OnGUI");
            GUILayout.EndOnGUI();
        }

        /// <summary>Coroutines still running and Invokes still due: the host's measure of started work.</summary>
        public static int Running { get { return routines.Count(p => !p.done) + invokes.Count; } }

        /// <summary>Destroys every object of the scene and drops pending coroutines, invokes and app calls.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.Where(p => p.transform.parent == null).ToArray()) Object.Destroy(go);
            routines.Clear();
            invokes.Clear();
            AndroidJavaObject.Calls.Clear();
        }

        private static MonoBehaviour[] Live()
        {
            return objects.Where(p => p.activeInHierarchy)
                .SelectMany(p => p.components.OfType<MonoBehaviour>())
                .Where(p => p.enabled && !p.destroyed).ToArray();
        }

        private static void Call(Component c, string method)
        {
            MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (m == null) return;
            try
            {
                m.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }

        internal static void Awake(Component c)
        {
            if (c.awoken) return;
            c.awoken = true;
            Call(c, "Awake");
        }

        internal static void Destroyed(Component c)
        {
            // OnDestroy is called even for a component that was never awoken, whereas Unity calls
            // it only on objects that were active before.
            if (!c.destroyed) Call(c, "OnDestroy");
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine() { owner = owner, routine = routine };
            routines.Add(c);
            Advance(c);
            return c;
        }

        internal static void Invoke(MonoBehaviour owner, string methodName, float time)
        {
            invokes.Add(new KeyValuePair<float, Action>(Time.time + time, () => { if (owner) Call(owner, methodName); }));
        }

        private static bool Ready(Coroutine c)
        {
            if (c.waitFor == null) return Time.frameCount > c.yieldFrame;
            Coroutine child = c.waitFor as Coroutine;
            if (child != null) return child.done;
            WWW www = c.waitFor as WWW;
            if (www != null) return www.isDone;
            return true;
        }

        /// <summary>Runs the routine to its next yield; an exception is logged and ends it.</summary>
        private static void Advance(Coroutine c)
        {
            // A coroutine ends only when its owner is destroyed, not when its game object is
            // deactivated, unlike Unity, which stops coroutines then.
            if (!c.owner)
            {
                c.done = true;
                return;
            }
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.done = true;
                    return;
                }
                c.waitFor = c.routine.Current;
                c.yieldFrame = Time.frameCount;
                IEnumerator nested = c.waitFor as IEnumerator;
                if (nested != null) c.waitFor = StartCoroutine(c.owner, nested);
            }
            catch (Exception e)
            {
                Debug.Log(e);
                c.done = true;
            }
        }
    }
}
