using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;

namespace DraneRex.Shared.GameLoops
{
    /// <summary>
    /// Raises TimerComplete once when the learner has not answered within the gameplay-tutorial
    /// delay, so the loop can show the gameplay tutorial. It never runs once the gameplay is
    /// understood. Each arming builds a new one-shot frame timer, as Sprite.CreateTimer does.
    /// </summary>
    public class GameplayTutorialTimer
    {
        public event FrameTimer.FrameTimerEventHandler TimerComplete;

        private FrameTimer timer;
        private bool _isGameplayUnderstood;

        public GameplayTutorialTimer(bool isGameplayUnderstood)
        {
            _isGameplayUnderstood = isGameplayUnderstood;
            Reset(Durations.TIMER_GAMEPLAY_TUTORIAL_TIMER);
        }

        /// <summary>
        /// Re-arms the timer from the start, unless the gameplay is understood.
        /// </summary>
        public void Reset(float durationMs)
        {
            Destroy();
            if (_isGameplayUnderstood)
                return;

            timer = new FrameTimer(new FrameTimerArgs() { Duration = durationMs });
            timer.TimerComplete += _OnTimerComplete;
            timer.Start();
        }

        private void _OnTimerComplete(FrameTimerEventArgs args)
        {
            Destroy();
            TimerComplete?.Invoke(args);
        }

        public void Pause()
        {
            timer?.Pause();
        }

        public void Resume()
        {
            timer?.Resume();
        }

        public void Destroy()
        {
            if (timer != null)
            {
                timer.TimerComplete -= _OnTimerComplete;
                timer.Destroy();
                timer = null;
            }
        }

        /// <summary>
        /// Disarms the timer for good.
        /// </summary>
        public void UserHasWorkedOutGameplay()
        {
            _isGameplayUnderstood = true;
            Destroy();
        }
    }
}
