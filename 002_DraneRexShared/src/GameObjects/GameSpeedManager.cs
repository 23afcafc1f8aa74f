using DraneRex.Shared.Config;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.ViewModels;
using static System.Math;

namespace DraneRex.Shared.GameObjects
{
    /// <summary>
    /// Speed of the Smash lines and of the Vocab grow picture. SMASH speed is px per target logic
    /// frame; GROW speed is picture scale per 16 ms and goes negative while the picture rebounds,
    /// and a GROW rebound takes the picture back by half a scale.
    /// At the user's default speed and no streak the whole travel takes TRAVEL_TIME_MS (a whole
    /// picture scale takes GROW_TRAVEL_TIME_MS); each
    /// correct answer adds to the speed until the streak is complete, a wrong answer drops it
    /// back. Rebound, last-chance bonus and off-screen speed-up are short timed effects, counted
    /// down on the logic frames while the game runs.
    /// </summary>
    public class GameSpeedManager
    {
        const float TRAVEL_TIME_MS = 20000f;
        const float GROW_FRAME_TIME_MS = 16f;
        /// <summary>
        /// The picture keeps its scale from one picture to the next, so six right answers in a
        /// row, one every 4 s, grow the half-size first picture by 0.34 and leave it in its frame.
        /// </summary>
        const float GROW_TRAVEL_TIME_MS = 100000f;
        const float STREAK_COMPLETE_MULTIPLIER = 2f;

        /// <summary>
        /// Timed effects, as multipliers of the base speed; a negative one moves back.
        /// </summary>
        const float OFF_SCREEN_MULTIPLIER = 6f;
        const float OFF_SCREEN_TIME_MS = 50f;
        const float REBOUND_MULTIPLIER = -8f;
        const float REBOUND_TIME_MS = 500f;
        /// <summary>
        /// Back to the half size the picture starts at, so after a hit six right answers in a row,
        /// one every 4 s, again fit before the frame.
        /// </summary>
        const float GROW_REBOUND_MULTIPLIER = -100f;
        const float LAST_CHANCE_MULTIPLIER = -4f;
        const float LAST_CHANCE_TIME_MS = 500f;

        private GameSpeedMode mode;
        private float travelDistance;
        private int streakRequired;
        private int _streak;
        private float _baseSpeed;
        private float _offScreenTimeLeft;
        private float _reboundTimeLeft;
        private float _lastChanceTimeLeft;
        private bool _logicFrameEnabled = false;

        public GameSpeedManager(GameSpeedMode mode, float travelDistance, int streakRequired)
        {
            this.mode = mode;
            this.travelDistance = travelDistance;
            this.streakRequired = streakRequired;
            OnGameSpeedUpdated();
            _EnableLogicFrame(true);
        }

        /// <summary>
        /// A rebound wins over a last-chance bonus, which wins over the off-screen speed-up.
        /// </summary>
        public float CurrentGameSpeed
        {
            get
            {
                if (_reboundTimeLeft > 0)
                    return _baseSpeed * (mode == GameSpeedMode.SMASH ? REBOUND_MULTIPLIER : GROW_REBOUND_MULTIPLIER);
                if (_lastChanceTimeLeft > 0)
                    return _baseSpeed * LAST_CHANCE_MULTIPLIER;
                if (_offScreenTimeLeft > 0)
                    return _baseSpeed * OFF_SCREEN_MULTIPLIER;
                return _baseSpeed * (1 + (STREAK_COMPLETE_MULTIPLIER - 1) * Min(_streak, streakRequired) / streakRequired);
            }
        }

        /// <summary>
        /// Called on every frame the condition holds, so the speed-up lasts until shortly after.
        /// </summary>
        public void SetOffScreen()
        {
            _offScreenTimeLeft = OFF_SCREEN_TIME_MS;
        }

        public void SetCorrect()
        {
            _streak++;
        }

        public void SetIncorrect()
        {
            _streak = 0;
        }

        /// <summary>
        /// A hit at the last moment pushes the play back for a moment instead of speeding it up.
        /// </summary>
        public void SetLastChanceBonus()
        {
            _lastChanceTimeLeft = LAST_CHANCE_TIME_MS;
        }

        /// <summary>
        /// Crossing the boundary loses the streak and sends the play back at once, so the next
        /// frame is already moving away from the boundary.
        /// </summary>
        public void SetBoundaryRebound()
        {
            _streak = 0;
            _reboundTimeLeft = REBOUND_TIME_MS;
        }

        /// <summary>
        /// Re-reads the user's speed setting: the default gives 1x, each point away from it 1%
        /// more or less (0 gives 0.5x, 100 gives 1.5x). GROW travels one whole picture scale.
        /// </summary>
        public void OnGameSpeedUpdated()
        {
            float userSpeed = 1f + (AppDataViewModel.GetIntegerSetting(AppOptionEnum.IntGameSpeed) - MainConfig.DefaultUserGameSpeed) * 0.01f;
            if (mode == GameSpeedMode.SMASH)
                _baseSpeed = userSpeed * travelDistance * LogicFrameController.TargetFrameTime / TRAVEL_TIME_MS;
            else
                _baseSpeed = userSpeed * GROW_FRAME_TIME_MS / GROW_TRAVEL_TIME_MS;
        }

        private void _CountDownEffects(float frameTime)
        {
            _offScreenTimeLeft = Max(0, _offScreenTimeLeft - frameTime);
            _reboundTimeLeft = Max(0, _reboundTimeLeft - frameTime);
            _lastChanceTimeLeft = Max(0, _lastChanceTimeLeft - frameTime);
        }

        /// <summary>
        /// The flag keeps the countdown from being subscribed twice.
        /// </summary>
        private void _EnableLogicFrame(bool enable)
        {
            if (enable && !_logicFrameEnabled)
            {
                LogicFrameController.OnLogicFrame += _CountDownEffects;
                _logicFrameEnabled = true;
            }
            else if (!enable && _logicFrameEnabled)
            {
                LogicFrameController.OnLogicFrame -= _CountDownEffects;
                _logicFrameEnabled = false;
            }
        }

        public void OnPause()
        {
            _EnableLogicFrame(false);
        }

        public void OnResume()
        {
            _EnableLogicFrame(true);
        }

        public void Destroy()
        {
            _EnableLogicFrame(false);
        }
    }
}
