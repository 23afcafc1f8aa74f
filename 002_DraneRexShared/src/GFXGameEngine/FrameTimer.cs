using System;

namespace DraneRex.Shared.GFXGameEngine
{
    public class FrameTimerArgs
    {
        /// <summary>
        /// Time in ms between fires.
        /// </summary>
        public float Duration { get; set; }
        /// <summary>
        /// Number of fires; -1 fires until cancelled.
        /// </summary>
        public int Repeat { get; set; } = 1;
        public string ID { get; set; }
    }

    public class FrameTimerEventArgs : EventArgs
    {
        public string ID { get; set; }
    }

    /// <summary>
    /// A timer on the logic frames: TimerStarted on Start, TimerFired each time Duration ms have
    /// passed, Repeat times, and TimerComplete after the last fire.
    /// </summary>
    public class FrameTimer
    {
        public delegate void FrameTimerEventHandler(FrameTimerEventArgs args);

        public event FrameTimerEventHandler TimerComplete;
        public event FrameTimerEventHandler TimerFired;
        public event FrameTimerEventHandler TimerStarted;

        private readonly FrameTimerArgs _args;
        private readonly FrameTimerEventArgs _eventArgs;
        private float _elapsed;
        private int _fireCount;
        private bool _isRunning;
        private bool _isPaused;

        public FrameTimer(FrameTimerArgs args)
        {
            _args = args;
            _eventArgs = new FrameTimerEventArgs { ID = args.ID };
        }

        public void Start()
        {
            _elapsed = 0;
            _fireCount = 0;
            _isRunning = true;
            LogicFrameController.OnLogicFrame += _OnLogicFrame;
            TimerStarted?.Invoke(_eventArgs);
        }

        public void Pause()
        {
            _isPaused = true;
        }

        public void Resume()
        {
            _isPaused = false;
        }

        public void Destroy()
        {
            _Stop();
            TimerComplete = null;
            TimerFired = null;
            TimerStarted = null;
        }

        /// <summary>
        /// Ends the timer where it would have ended, without raising the fires that are left.
        /// </summary>
        public void ToFinalPosition()
        {
            _fireCount = _args.Repeat;
            _Stop();
        }

        /// <summary>
        /// A long frame can hold several fires; a Duration of 0 fires once a frame.
        /// </summary>
        private void _OnLogicFrame(float frameTime)
        {
            if (!_isRunning || _isPaused)
                return;

            _elapsed += frameTime;
            if (_elapsed < _args.Duration)
                return;

            int fires = _args.Duration > 0 ? (int)(_elapsed / _args.Duration) : 1;
            _elapsed = _args.Duration > 0 ? _elapsed - fires * _args.Duration : 0;

            for (int i = 0; i < fires && _isRunning; i++)
            {
                _fireCount++;
                TimerFired?.Invoke(_eventArgs);

                if (_args.Repeat >= 0 && _fireCount >= _args.Repeat && _isRunning)
                {
                    _Stop();
                    TimerComplete?.Invoke(_eventArgs);
                }
            }
        }

        private void _Stop()
        {
            _isRunning = false;
            LogicFrameController.OnLogicFrame -= _OnLogicFrame;
        }
    }
}
