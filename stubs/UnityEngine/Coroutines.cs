// Stand-in for the Unity engine (UnityEngine): coroutines and what they can yield - null (next
// frame), WaitForSeconds (scaled game time), WaitForEndOfFrame, another Coroutine, a nested
// IEnumerator, or an AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Returned by Application.LoadLevelAsync; done once the scene has loaded.</summary>
    public sealed class AsyncOperation : YieldInstruction
    {
        internal bool done;

        /// <summary>
        /// Only isDone is kept in this stub. Unity's AsyncOperation also reports progress and
        /// priority, and has allowSceneActivation.
        /// </summary>
        public bool isDone => done;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait
        {
            NextFrame,
            Seconds,
            EndOfFrame,
            Routine,
            Operation
        }

        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal Wait wait;
        internal double resumeAt;
        internal int yieldFrame;
        internal Coroutine awaited;
        internal AsyncOperation operation;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop() => done = true;
    }

    internal static class Coroutines
    {
        private static List<Coroutine> running = new List<Coroutine>();

        /// <summary>Runs the routine at once up to its first yield, then keeps it for the frames.</summary>
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            running.Add(c);
            Step(c);
            return c;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running)
            {
                if (ReferenceEquals(c.owner, owner))
                {
                    c.done = true;
                }
            }
        }

        internal static void Reset() => running = new List<Coroutine>();

        /// <summary>Resumes the coroutines whose wait is over: after Update, or at the end of the frame.</summary>
        internal static void Resume(bool endOfFrame)
        {
            if (running.Count == 0)
            {
                return;
            }
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done)
                {
                    continue;
                }
                if (c.owner.destroyed)
                {
                    c.done = true;
                    continue;
                }
                if (Ready(c, endOfFrame))
                {
                    Step(c);
                }
            }
            running.RemoveAll(c => c.done);
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c.wait == Coroutine.Wait.EndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame || c.yieldFrame >= Engine.frameCount)
            {
                return false;
            }
            switch (c.wait)
            {
                case Coroutine.Wait.Seconds:
                    return Engine.time >= c.resumeAt - 1e-9;
                case Coroutine.Wait.Routine:
                    return c.awaited.done;
                case Coroutine.Wait.Operation:
                    return c.operation.done;
                default:
                    return true;
            }
        }

        private static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0)
                {
                    c.done = true;
                    return;
                }
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    return;
                }
                if (c.done)
                {
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                IEnumerator nested = yielded as IEnumerator;
                if (nested != null)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.yieldFrame = Engine.frameCount;
                c.wait = Coroutine.Wait.NextFrame;
                if (yielded is WaitForSeconds)
                {
                    c.wait = Coroutine.Wait.Seconds;
                    c.resumeAt = Engine.time + ((WaitForSeconds)yielded).seconds;
                }
                else if (yielded is WaitForEndOfFrame)
                {
                    c.wait = Coroutine.Wait.EndOfFrame;
                }
                else if (yielded is Coroutine)
                {
                    c.wait = Coroutine.Wait.Routine;
                    c.awaited = (Coroutine)yielded;
                }
                else if (yielded is AsyncOperation)
                {
                    c.wait = Coroutine.Wait.Operation;
                    c.operation = (AsyncOperation)yielded;
                }
                return;
            }
        }
    }
}
