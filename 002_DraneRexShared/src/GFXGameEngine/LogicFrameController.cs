using System;
using System.Diagnostics;
using System.Threading;
using DraneRex.Shared.Config;

namespace DraneRex.Shared.GFXGameEngine
{
    /// <summary>
    /// The game logic clock: a background thread that runs MainConfig.LogicFps frames a second.
    /// Each frame, under lockLogicForMultiThreads, raises OnLogicFrame (game logic, tweens and
    /// timers) and then buffers the draw commands of every canvas window.
    /// </summary>
    public static class LogicFrameController
    {
        public static event LogicFrameEventHandler OnLogicFrame;

        /// <summary>
        /// Canvas windows buffer their stage here, after the logic of the frame.
        /// </summary>
        internal static event BufferFrameEventHandler OnBufferFrame;

        /// <summary>
        /// Frame time in ms at the target rate.
        /// </summary>
        public static readonly float TargetFrameTime = 1000f / MainConfig.LogicFps;

        /// <summary>
        /// Held while a frame runs; other threads take it to change the sprites or windows safely.
        /// </summary>
        public static readonly object lockLogicForMultiThreads = new object();

        public static bool IsRunning { get; private set; }
        public static int LogicFrameCount { get; private set; }

        /// <summary>
        /// Durations in ms of the last frame: whole, logic part and buffer part.
        /// </summary>
        public static double LastLogicFrameDuration;
        public static double LastCalcFrameDuration;
        public static double LastBufferFrameDuration;

        private static bool _isStarted;
        /// <summary>
        /// A thread runs only while this still has the value it started with, so a stopped thread
        /// ends even when a new one has started meanwhile.
        /// </summary>
        private static volatile int _threadGeneration;

        public static void Start()
        {
            _isStarted = true;
            _StartThread();
        }

        public static void Stop()
        {
            IsRunning = false;
            _threadGeneration++;
        }

        /// <summary>
        /// Restarts the clock after Stop, if it had been started.
        /// </summary>
        public static void OnApplicationResumed()
        {
            if (_isStarted)
                _StartThread();
        }

        /// <summary>
        /// Runs one frame of frameTime ms; the clock thread calls this for each frame.
        /// </summary>
        public static void RunLogicFrame(float frameTime)
        {
            lock (lockLogicForMultiThreads)
            {
                long frameStart = Stopwatch.GetTimestamp();
                OnLogicFrame?.Invoke(frameTime);

                long calcEnd = Stopwatch.GetTimestamp();
                OnBufferFrame?.Invoke();

                long bufferEnd = Stopwatch.GetTimestamp();
                LastCalcFrameDuration = Stopwatch.GetElapsedTime(frameStart, calcEnd).TotalMilliseconds;
                LastBufferFrameDuration = Stopwatch.GetElapsedTime(calcEnd, bufferEnd).TotalMilliseconds;
                LastLogicFrameDuration = Stopwatch.GetElapsedTime(frameStart, bufferEnd).TotalMilliseconds;
                LogicFrameCount++;
            }
        }

        private static void _StartThread()
        {
            if (IsRunning)
                return;

            IsRunning = true;
            int generation = ++_threadGeneration;
            new Thread(() => _RunFrames(generation)) { IsBackground = true, Name = "LogicFrameController" }.Start();
        }

        /// <summary>
        /// Frames are due every TargetFrameTime; a late frame is not caught up. Unless the debug
        /// setting turns it off, a frame after a stall counts as at most two target frames.
        /// </summary>
        private static void _RunFrames(int generation)
        {
            Stopwatch clock = Stopwatch.StartNew();
            double lastFrameAt = 0;
            double nextFrameAt = TargetFrameTime;

            while (generation == _threadGeneration)
            {
                double now = clock.Elapsed.TotalMilliseconds;
                if (now < nextFrameAt)
                {
                    Thread.Sleep(TimeSpan.FromMilliseconds(nextFrameAt - now));
                    continue;
                }

                float frameTime = (float)(now - lastFrameAt);
                lastFrameAt = now;
                if (!MainConfig.Debug.IsDisableFrameTimeCapping)
                    frameTime = Math.Min(frameTime, 2f * TargetFrameTime);

                RunLogicFrame(frameTime);
                nextFrameAt = Math.Max(nextFrameAt + TargetFrameTime, clock.Elapsed.TotalMilliseconds);
            }
        }
    }
}
