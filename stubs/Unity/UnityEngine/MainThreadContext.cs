// Stand-in for the Unity engine (not Unity's code): as Unity's UnitySynchronizationContext, the continuations of async code
// started in the player loop (an `await` in Start, say) run on the main thread within a later frame, not on a worker thread.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    internal sealed class MainThreadContext : SynchronizationContext
    {
        // A fresh start of the player drops what an earlier world still had waiting.
        internal static MainThreadContext Current { get; private set; } = new MainThreadContext();

        readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
        public override SynchronizationContext CreateCopy() => this;

        // Runs what was posted before this call; what those post in turn runs in the next frame.
        internal void Run()
        {
            for (int count = queue.Count; count > 0 && queue.TryDequeue(out var work); count--)
            {
                try { work.callback(work.state); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void Reset() => Current = new MainThreadContext();
    }
}
