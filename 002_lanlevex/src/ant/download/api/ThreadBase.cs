/*
 * Base for a worker that runs a loop on its own thread. Start launches OnRun, which calls
 * OnStartup, then calls OnThreadLoop repeatedly until ExitThread is set, and finally OnShutdown.
 * Stop sets ExitThread and blocks until the thread has ended. The flags shared between caller and
 * worker are read and written through properties that lock a private object. Subclasses override
 * the three hooks and may use _lock and _exitEvent.
 */
using System;
using System.Linq;
using System.Threading;

namespace ant.download.api
{
    public class ThreadBase
    {
        public delegate void LogDebugDelegate(string debug);
        protected Thread _thread;
        private object _internalLock = new object();
        /// <summary>
        /// This class never locks on it; it is there for subclasses.
        /// </summary>
        protected object _lock = new object();

        /// <summary>
        /// Milliseconds to sleep after each loop pass that returns true.
        /// </summary>
        private int _sleepTime = 10;

        /// <summary>
        /// Set each time ExitThread becomes true, so a subclass waiting on it can wake early
        /// instead of sleeping through its wait.
        /// </summary>
        protected AutoResetEvent _exitEvent = new AutoResetEvent(false);

        public static void Sleep(int ms)
        {
            Thread.Sleep(ms);
        }

        protected bool _isReady;
        protected bool _exitThread;
        /// <summary>
        /// Is the thread ready
        /// </summary>
        /// <remarks>The thread is only really ready when the OnStartup has completed</remarks>
        public virtual bool IsReady
        {
            get
            {
                lock (_internalLock)
                {
                    return _isReady;
                }
            }
            set
            {
                lock (_internalLock)
                {
                    _isReady = value;
                }
            }
        }

        protected int Interval
        {
            get
            {
                lock (_internalLock)
                {
                    return _sleepTime;
                }
            }
            set
            {
                lock (_internalLock)
                {
                    _sleepTime = value;
                }
            }
        }

        protected ThreadBase.LogDebugDelegate _onDebug;

        private bool _hasError;
        public bool HasError
        {
            get
            {
                lock (_internalLock)
                {
                    return _hasError;
                }
            }
            set
            {
                lock (_internalLock)
                {
                    _hasError = value;
                }
            }
        }

        /// <summary>
        /// Does nothing until SetDebugCallback has supplied a callback.
        /// </summary>
        protected void LogDebug(string debug)
        {
            if (_onDebug != null)
            {
                _onDebug(debug);
            }
        }

        public virtual void SetDebugCallback(ThreadBase.LogDebugDelegate onDebug)
        {
            _onDebug = onDebug;
        }


        public void Start()
        {
            // A thread that has already finished does not count as running, so a stopped worker
            // can be started again.
            if (IsRunning)
                throw new Exception("Thread already running");

            // Cleared before the new thread starts so that a flag left over from an earlier Stop
            // does not end the loop at once.
            ExitThread = false;

            _thread = new Thread(OnRun);
            _thread.Start();
        }

        public bool ExitThread
        {
            get
            {
                lock (_internalLock)
                {
                    return _exitThread;
                }
            }
            set
            {
                lock (_internalLock)
                {
                    _exitThread = value;
                    if (value == true)
                    {
                        _exitEvent.Set();
                    }
                }
            }
        }

        public void Stop()
        {
            Stop(false);
        }

        public void Abort()
        {
            _thread.Abort();
        }

        public void Stop(bool abort)
        {
            // The thread exists but has already ended, so only the references are reset.
            if (_thread != null && !_thread.IsAlive)
            {
                _thread = null;
                _isReady = false;
                return;
            }

            if (_thread == null || !_thread.IsAlive)
                return;

            if (abort)
            {
                _thread.Abort();
            }

            // Setting this also signals _exitEvent, so a subclass waiting on that event can
            // return.
            ExitThread = true;


            // Polls every 100 ms, so Stop blocks the caller for as long as the current
            // OnThreadLoop call takes to return.
            while (_thread != null && _thread.IsAlive)
            {
                Thread.Sleep(100);
            }

            _thread = null;

            _isReady = false;
        }

        protected virtual bool OnStartup()
        {
            // Overrides that don't call this base method must set IsReady themselves.
            IsReady = true;
            return true;
        }

        protected virtual bool OnShutdown()
        {
            return true;
        }

        public virtual bool IsRunning
        {
            get { return (_thread != null && _thread.IsAlive); }
        }

        protected virtual bool OnThreadLoop()
        {
            return true;
        }

        protected virtual void OnRun()
        {
            // When startup fails the loop and OnShutdown are both skipped.
            if (OnStartup() != true)
                return;
            try
            {
                while (ExitThread != true)
                {
                    // A false return loops again at once with no sleep, so a subclass can keep
                    // working while work is waiting.
                    if (OnThreadLoop() == true)
                        Thread.Sleep(_sleepTime);
                }
            }
            catch (ThreadInterruptedException)
            {
                //Don't wory about exceptions from this, just proceed with the shutdown
            }
            // If OnShutdown returns false, IsReady stays true.
            if (OnShutdown() != true)
                return;

            IsReady = false;
        }
    }
}
