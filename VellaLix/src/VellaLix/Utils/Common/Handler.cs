using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using log4net;

namespace VellaLix.Utils.Common
{
    /// <summary>
    /// One named worker thread with a queue of actions. Actions run one at a time, in the order of
    /// their due time (posting order for equal times). removeAction finds queued actions by
    /// delegate equality, so a new delegate made from the same method and target matches.
    /// </summary>
    public class Handler
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(Handler));

        private class Item
        {
            public Action action;
            public long dueTime;
        }

        private readonly object mLock = new object();
        private readonly List<Item> mQueue = new List<Item>();
        private readonly Stopwatch mClock = Stopwatch.StartNew();
        private readonly Thread mThread;
        private volatile bool mQuit = false;

        public Handler(string threadName)
        {
            mThread = new Thread(loop);
            mThread.Name = threadName;
            mThread.IsBackground = true;
            mThread.Start();
        }

        public void postAction(Action action)
        {
            postActionDelay(action, 0);
        }

        /// <summary>
        /// Runs the action after delayMs milliseconds.
        /// </summary>
        public void postActionDelay(Action action, long delayMs)
        {
            if (action == null)
                return;
            enqueue(action, delayMs);
        }

        private bool enqueue(Action action, long delayMs)
        {
            lock (mLock)
            {
                if (mQuit)
                    return false;
                Item item = new Item();
                item.action = action;
                item.dueTime = mClock.ElapsedMilliseconds + (delayMs > 0 ? delayMs : 0);
                int i = mQueue.Count;
                while (i > 0 && mQueue[i - 1].dueTime > item.dueTime)
                    i--;
                mQueue.Insert(i, item);
                Monitor.PulseAll(mLock);
                return true;
            }
        }

        /// <summary>
        /// Removes every queued (not yet running) action equal to the given delegate.
        /// </summary>
        public void removeAction(Action action)
        {
            if (action == null)
                return;
            lock (mLock)
            {
                mQueue.RemoveAll(item => item.action.Equals(action));
            }
        }

        /// <summary>
        /// Runs the action on the handler thread and returns when it has run. Called on the
        /// handler thread itself, it runs the action at once.
        /// </summary>
        public void sendAction(Action action)
        {
            if (action == null)
                return;
            if (Thread.CurrentThread == mThread)
            {
                run(action);
                return;
            }
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                bool queued = enqueue(() =>
                {
                    try { run(action); }
                    finally { done.Set(); }
                }, 0);
                if (!queued)
                {
                    log.Warn("sendAction after shutdown of " + mThread.Name);
                    return;
                }
                // Shutdown drops the queue; the caller stops waiting once the thread has ended.
                while (!done.WaitOne(100))
                {
                    if (mQuit && !mThread.IsAlive)
                        return;
                }
            }
        }

        /// <summary>
        /// Drops the queued actions and stops the thread after the running action has finished.
        /// </summary>
        public void shutdown()
        {
            lock (mLock)
            {
                mQuit = true;
                mQueue.Clear();
                Monitor.PulseAll(mLock);
            }
            if (Thread.CurrentThread != mThread)
            {
                mThread.Join(5000);
            }
        }

        private void loop()
        {
            while (true)
            {
                Action action = null;
                lock (mLock)
                {
                    while (action == null)
                    {
                        if (mQuit)
                            return;
                        if (mQueue.Count == 0)
                        {
                            Monitor.Wait(mLock);
                            continue;
                        }
                        long wait = mQueue[0].dueTime - mClock.ElapsedMilliseconds;
                        if (wait > 0)
                        {
                            Monitor.Wait(mLock, (int)Math.Min(wait, int.MaxValue));
                            continue;
                        }
                        action = mQueue[0].action;
                        mQueue.RemoveAt(0);
                    }
                }
                run(action);
            }
        }

        private void run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                log.Error("action on " + mThread.Name + " failed: " + e);
            }
        }
    }
}
