// Stand-ins for the host's automation helpers: the STA invoker runs calls on the thread that
// created it, the automation flag marks automation calls, the reentrancy lock serialises tool
// automation.
using System;
using System.Threading;

namespace torneTec.Common.Automation
{
    /// <summary>Runs calls on the thread that created the invoker.</summary>
    public class STAInvoker
    {
        /// <summary>A call with a result.</summary>
        public delegate TResult STACallWrapper<TResult>();

        /// <summary>A call with a result and one argument.</summary>
        public delegate TResult STACallWrapper<TResult, T1>(T1 arg1);

        /// <summary>A call with a result and two arguments.</summary>
        public delegate TResult STACallWrapper<TResult, T1, T2>(T1 arg1, T2 arg2);

        /// <summary>A call with one argument.</summary>
        public delegate void STACallWrapperVoid<T1>(T1 arg1);

        /// <summary>A call with two arguments.</summary>
        public delegate void STACallWrapperVoid<T1, T2>(T1 arg1, T2 arg2);

        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private readonly int threadId = Thread.CurrentThread.ManagedThreadId;

        /// <summary>Gets whether the caller is on another thread that can be marshalled to.</summary>
        public bool InvokeRequired => context != null && Thread.CurrentThread.ManagedThreadId != threadId;

        /// <summary>Runs the call on the invoker's thread.</summary>
        public TResult Call<TResult>(STACallWrapper<TResult> call) => Send(() => call());

        /// <summary>Runs the call on the invoker's thread.</summary>
        public TResult Call<TResult, T1>(STACallWrapper<TResult, T1> call, T1 arg1) => Send(() => call(arg1));

        /// <summary>Runs the call on the invoker's thread.</summary>
        public TResult Call<TResult, T1, T2>(STACallWrapper<TResult, T1, T2> call, T1 arg1, T2 arg2) => Send(() => call(arg1, arg2));

        /// <summary>Runs the call on the invoker's thread.</summary>
        public void Call<T1>(STACallWrapperVoid<T1> call, T1 arg1) => Send(() => { call(arg1); return 0; });

        /// <summary>Runs the call on the invoker's thread.</summary>
        public void Call<T1, T2>(STACallWrapperVoid<T1, T2> call, T1 arg1, T2 arg2) => Send(() => { call(arg1, arg2); return 0; });

        private TResult Send<TResult>(Func<TResult> call)
        {
            TResult result = default(TResult);
            Exception error = null;
            context.Send(_ =>
            {
                try { result = call(); } catch (Exception ex) { error = ex; }
            }, null);
            if (error != null)
            {
                throw error;
            }
            return result;
        }
    }

    /// <summary>Marks the running code as called by automation.</summary>
    public sealed class AutomationFlag : IDisposable
    {
        [ThreadStatic]
        private static int depth;

        /// <summary>Sets the flag.</summary>
        public AutomationFlag()
        {
            depth++;
        }

        /// <summary>Gets whether an automation call runs on this thread.</summary>
        public static bool IsSet => depth > 0;

        /// <summary>Gets or sets whether an automation call runs on this thread; setting it true opens one level, false closes one.</summary>
        public static bool IsAutomated
        {
            get
            {
                return depth > 0;
            }
            set
            {
                if (value)
                {
                    depth++;
                }
                else if (depth > 0)
                {
                    depth--;
                }
            }
        }

        /// <summary>Clears the flag.</summary>
        public void Dispose()
        {
            depth--;
        }
    }
}

namespace torneTec.ControlDesk.ReentrancyLib.Sync
{
    /// <summary>The lock of tool automation; reentrant on one thread.</summary>
    public static class ReentrancyLock
    {
        private static readonly object Sync = new object();

        private sealed class Holder : IDisposable
        {
            public Holder()
            {
                Monitor.Enter(Sync);
            }

            public void Dispose()
            {
                Monitor.Exit(Sync);
            }
        }

        /// <summary>Takes the lock until the result is disposed.</summary>
        public static IDisposable GetToolautomationLock()
        {
            return new Holder();
        }
    }
}
