// Stand-in for UnityEngine's Coroutine, yield instructions and AsyncOperation (the engine is not rebuilt): EngineLoop resumes each coroutine when its yield is satisfied.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string name;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal bool eof;
        internal int frame;
        internal float until;
        internal Func<bool> ready;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// Unlike Unity's, this does not implement IEnumerator, so code cannot step it with MoveNext;
    /// the engine loop polls keepWaiting instead.
    /// </summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    /// <summary>
    /// Has no completed event or priority, unlike Unity's.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        private bool done;
        private float prog;

        public virtual bool isDone => done;

        public virtual float progress => prog;

        public bool allowSceneActivation { get; set; } = true;

        protected internal void SetProgress(float value) => prog = value;

        protected internal void SetDone()
        {
            done = true;
            prog = 1f;
        }
    }
}
