/*
 * Shows a two-digit countdown that turns amber at half and red at a quarter of its start time, and
 * raises TIME_OUT at zero. Start subscribes CountDown to LogicFrameController.OnLogicFrame, Stop
 * and OnPause unsubscribe it, and OnResume resubscribes a clock that was running. The constructor
 * sets only the shown text, so the counting state stays zero until ResetTimer is given a count.
 */
using System;
using SkiaSharp;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.ViewModels;

namespace DraneRex.Shared.GameObjects
{
    public class CountDownClock : TextObject, ISprite
    {
        double _countDownTime = 0;
        /// <summary>
        /// Whole seconds shown; it lags the fractional time by up to a second, so 8.95 remaining
        /// still shows 9.
        /// </summary>
        int _currentDisplayTime = 0;
        int _currentInitialTime = 0;
        /// <summary>
        /// Kept so OnGameSpeedChange can recompute the start time for the same count.
        /// </summary>
        int _currentQCount = 0;
        bool _isActive = false;
        
        SKColor colorGreen;
    SKColor colorRed;
    SKColor colorAmber;

        public event EventHandler TIME_OUT;
        bool _isListeningMode;
        CanvasProperties CanvasProps;

        const double _timeBaseline = 3.4f;
        const double _wordMultiplier = 2.7f;
        const double _speedMultiplierBaseline = 3.0f;
        const double _listeningMultiplier = 1.3f;

        public CountDownClock(CanvasProperties canvasProps, SprArgs args, int streakRequired, bool isListeningMode) : base(args, canvasProps.Font.CountDownClockGreen, _FormatTime(_CalculateTime(streakRequired, isListeningMode)))
        {
            CanvasProps = canvasProps;
            colorGreen = ColorConfig.ValueScaleProceed;
            colorRed = ColorConfig.ValueScaleDanger;
            colorAmber = ColorConfig.ValueScaleWarn;

            IsVisible = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsCountdownTimerEnabled);
            _isListeningMode = isListeningMode;
        }

        public void ResetTimer(int? qCount = null)
        {
            // A null count keeps the previous start time and count, so ResetTimer() restarts the
            // same duration; a count recomputes it under the current speed setting.
            _currentInitialTime = qCount != null ? _CalculateTime((int)qCount, _isListeningMode) : _currentInitialTime;
            _currentQCount = (int)(qCount != null ? qCount : _currentQCount);
            _countDownTime = (float)_currentInitialTime;
            _currentDisplayTime = _currentInitialTime;
            PaintProperties.SetFillColor(colorGreen);
            TextValue = _FormatTime(_currentInitialTime);
        }

        /// <summary>
        /// Start time in whole seconds is 3.4 + (1.5 − speed/100) × (count × 2.7, times 1.3 when
        /// listening, + 3), rounded up. At speed 100 with 3 questions that gives 3.4 + 0.5 × 11.1 =
        /// 8.95, so 9, or 11 when listening. At speed 150 the factor is 0 and every count gives 4.
        /// </summary>
        static int _CalculateTime(int qCount, bool isListeningMode)
        {
            double _speedMultiplier = AppDataViewModel.GetIntegerSetting(AppOptionEnum.IntGameSpeed) * 0.01;
            double time = _timeBaseline + (1.5 - _speedMultiplier) * ((isListeningMode ? _listeningMultiplier : 1) * (float)qCount * _wordMultiplier + _speedMultiplierBaseline);
            return (int)Math.Ceiling(time);
        }

        /// <summary>
        /// Returns the margin plus the width of "00", or 0 with the setting off; measuring "00"
        /// keeps the width independent of the digits shown.
        /// </summary>
        public float GetCurrentClockSpaceHorizontal(float clockMarginLeft)
        {
            SKRect bounds = new SKRect();
            PaintProperties.Fill.MeasureText(_FormatTime(0), ref bounds);

            if (!AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsCountdownTimerEnabled))
            {
                return 0;
            }
            else { 
            return clockMarginLeft + bounds.Width;
            }
        }

        static string _FormatTime(int time)
        {
            return time.ToString("00");
        }

        /// <summary>
        /// Shifts remaining and shown time by the change in start time, clamped to between 1 and
        /// the new start. For example, a start of 9 becoming 12 gives diff −3, so 4 seconds left
        /// becomes 7.
        /// </summary>
        public void OnGameSpeedChange()
        {
            int oldInitialTime = _currentInitialTime;
            _currentInitialTime = _CalculateTime(_currentQCount, _isListeningMode);
            int diff = oldInitialTime - _currentInitialTime;
            _countDownTime = Math.Clamp(_countDownTime - diff, 1, _currentInitialTime);
            _currentDisplayTime = Math.Clamp(_currentDisplayTime - diff, 1, _currentInitialTime);
            TextValue = _FormatTime(_currentDisplayTime);
        }

        private void CountDown(float frameTime)
        {
            _countDownTime -= frameTime * 0.001;
            // The shown second ticks only once the fractional time falls a full second below it: a
            // shown 9 becomes 8 when the remaining time drops under 8.
            if (_countDownTime < _currentDisplayTime - 1)
            {
                if (!AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsCountdownTimerEnabled))
                {
                    Stop();
                    IsVisible = false;
                    return;
                }
                else
                {

                _currentDisplayTime = Math.Clamp(_currentDisplayTime - 1, 0, _currentInitialTime);

                    // Thresholds are fractions of the start time. With 9 seconds, 2 or less is red
                    // (≤2.25) and 3 or 4 is amber (≤4.5).
                    if (_currentDisplayTime <= 0.25f * _currentInitialTime)
                    {
                        PaintProperties.SetFillColor(colorRed);
                    }
                    else if (_currentDisplayTime <= 0.5f * _currentInitialTime)
                    {
                        PaintProperties.SetFillColor(colorAmber);
                    }

                    TextValue = _FormatTime(_currentDisplayTime);
                }
                
                // Unsubscribes before raising TIME_OUT, so the event fires once per run.
                if (_currentDisplayTime <= 0)
                {
                    Stop();
                    TIME_OUT?.Invoke(this, new EventArgs());
                }
            }
        }

        public void Start()
        {
            if (!_isActive && AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsCountdownTimerEnabled))
            {
                _isActive = true;
                IsVisible = true;
                _EnableLogicFrame(true);
            }
        }

        public void Stop()
        {
            _isActive = false;
            _EnableLogicFrame(false);
        }

        /// <summary>
        /// Tracks the subscription apart from _isActive: a paused clock stays active but
        /// unsubscribed, which is what lets OnResume restart it.
        /// </summary>
        bool _logicFrameEnabled = false;
        private void _EnableLogicFrame(bool enable)
        {
            if (enable && !_logicFrameEnabled)
            {
                LogicFrameController.OnLogicFrame += CountDown;
                _logicFrameEnabled = true;
            }
            else if (!enable && _logicFrameEnabled)
            {
                LogicFrameController.OnLogicFrame -= CountDown;
                _logicFrameEnabled = false;
            }
        }

        public override void OnResume()
        {
            if (_isActive && AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsCountdownTimerEnabled))
            {
                _EnableLogicFrame(true);
            }
            base.OnResume();
        }

        public override void OnPause()
        {
            base.OnPause();
            _EnableLogicFrame(false);
        }
    }
}
