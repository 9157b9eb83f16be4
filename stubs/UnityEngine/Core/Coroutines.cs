// Stand-in for the Unity engine (UnityEngine.Coroutine and the yield instructions): coroutines step once a frame
// and honour null, WaitForSeconds, WaitForSecondsRealtime, WaitForEndOfFrame, WaitForFixedUpdate, WWW,
// AsyncOperation, Coroutine, nested IEnumerators and CustomYieldInstruction.keepWaiting.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Coroutine scheduling: Start refuses an owner whose object is missing, inactive or destroyed;
    /// otherwise it adds a new Coroutine to the shared running list and runs it at once up to its
    /// first yield. Step drives the enumerator on top of the coroutine's stack, pushing a yielded
    /// IEnumerator and popping one that ends, and Await turns each other yielded value into a wait
    /// kind with its frame, time, coroutine or operation. Pump, called with a phase, resumes listed
    /// coroutines that are neither done nor running and whose wait Ready finds over. Finish, which
    /// the Stop overloads call for matching coroutines, marks one done, drops it from the list and
    /// steps at once the idle coroutines waiting on it.
    /// </summary>
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, NextFrame, Seconds, FixedUpdate, EndOfFrame, Coroutine, AsyncOperation }

        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly string m_MethodName;
        internal readonly List<IEnumerator> m_Stack = new List<IEnumerator>();
        internal Wait m_Wait;
        internal int m_WaitFrame;
        internal float m_WaitUntil;
        internal Coroutine m_WaitCoroutine;
        internal AsyncOperation m_WaitOperation;
        internal bool m_Done;
        internal bool m_Running;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_MethodName = methodName;
            m_Stack.Add(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    // A yield instruction that keeps its coroutine waiting while keepWaiting is true (checked once a frame).
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_WaitUntil;

        public WaitForSecondsRealtime(float time)
        {
            m_WaitUntil = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_WaitUntil; } }
    }

    // The engine's coroutine scheduler.
    internal static class Coroutines
    {
        private static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static void Reset()
        {
            s_Running.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if ((object)owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy || owner.m_Destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(owner, routine, methodName);
            s_Running.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_Owner == (object)owner && c.m_Routine == routine) Finish(c);
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine coroutine)
        {
            if (coroutine != null && coroutine.m_Owner == (object)owner) Finish(coroutine);
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_Owner == (object)owner && c.m_MethodName == methodName) Finish(c);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_Owner == (object)owner) Finish(c);
            }
        }

        internal static void StopAllOn(GameObject go)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_Owner.m_GameObject == (object)go) Finish(c);
            }
        }

        private static void Finish(Coroutine coroutine)
        {
            if (coroutine.m_Done) return;
            coroutine.m_Done = true;
            s_Running.Remove(coroutine);
            // a coroutine waiting for this one goes on in the same frame
            foreach (Coroutine waiter in s_Running.ToArray())
            {
                if (waiter.m_Wait == Coroutine.Wait.Coroutine && waiter.m_WaitCoroutine == coroutine && !waiter.m_Done && !waiter.m_Running)
                {
                    Step(waiter);
                }
            }
        }

        // Resumes the coroutines waiting in the given phase whose wait is over.
        internal static void Pump(Coroutine.Wait phase)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_Done || c.m_Running) continue;
                if (Ready(c, phase)) Step(c);
            }
        }

        private static bool Ready(Coroutine c, Coroutine.Wait phase)
        {
            switch (c.m_Wait)
            {
                case Coroutine.Wait.NextFrame:
                    return phase == Coroutine.Wait.NextFrame && Time.frameCount > c.m_WaitFrame;
                case Coroutine.Wait.Seconds:
                    return phase == Coroutine.Wait.NextFrame && Time.frameCount > c.m_WaitFrame && Time.time >= c.m_WaitUntil;
                case Coroutine.Wait.AsyncOperation:
                    return phase == Coroutine.Wait.NextFrame && c.m_WaitOperation.isDone;
                case Coroutine.Wait.FixedUpdate:
                    return phase == Coroutine.Wait.FixedUpdate;
                case Coroutine.Wait.EndOfFrame:
                    return phase == Coroutine.Wait.EndOfFrame;
                case Coroutine.Wait.Coroutine:
                    return c.m_WaitCoroutine.m_Done;
                default:
                    return false;
            }
        }

        // Runs the coroutine until its next yield and records what it waits for.
        private static void Step(Coroutine c)
        {
            c.m_Running = true;
            try
            {
                while (!c.m_Done)
                {
                    if ((object)c.m_Owner.m_GameObject == null || c.m_Owner.m_Destroyed)
                    {
                        break;
                    }
                    IEnumerator top = c.m_Stack[c.m_Stack.Count - 1];
                    bool more;
                    Engine.s_ScriptDepth++;
                    try
                    {
                        more = top.MoveNext();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        break;
                    }
                    finally
                    {
                        Engine.s_ScriptDepth--;
                    }
                    if (c.m_Done) return;
                    if (!more)
                    {
                        c.m_Stack.RemoveAt(c.m_Stack.Count - 1);
                        if (c.m_Stack.Count == 0) break;
                        continue;
                    }
                    if (Await(c, top.Current)) return;
                }
            }
            finally
            {
                c.m_Running = false;
            }
            Finish(c);
        }

        // Sets up the wait for a yielded value; false means the coroutine goes on at once.
        private static bool Await(Coroutine c, object yielded)
        {
            c.m_WaitFrame = Time.frameCount;
            c.m_WaitCoroutine = null;
            c.m_WaitOperation = null;
            var seconds = yielded as WaitForSeconds;
            if (seconds != null)
            {
                c.m_Wait = Coroutine.Wait.Seconds;
                c.m_WaitUntil = Time.time + seconds.m_Seconds;
                return true;
            }
            if (yielded is WaitForEndOfFrame)
            {
                c.m_Wait = Coroutine.Wait.EndOfFrame;
                return true;
            }
            if (yielded is WaitForFixedUpdate)
            {
                c.m_Wait = Coroutine.Wait.FixedUpdate;
                return true;
            }
            var other = yielded as Coroutine;
            if (other != null)
            {
                if (other.m_Done) return false;
                c.m_Wait = Coroutine.Wait.Coroutine;
                c.m_WaitCoroutine = other;
                return true;
            }
            var operation = yielded as AsyncOperation;
            if (operation != null)
            {
                if (operation.isDone) return false;
                c.m_Wait = Coroutine.Wait.AsyncOperation;
                c.m_WaitOperation = operation;
                return true;
            }
            var nested = yielded as IEnumerator;
            if (nested != null && !c.m_Stack.Contains(nested))
            {
                // a nested routine (or a CustomYieldInstruction such as WWW) starts at once
                c.m_Stack.Add(nested);
                return false;
            }
            c.m_Wait = Coroutine.Wait.NextFrame;
            return true;
        }
    }
}
