/*
 * Counts a text label up from 0% to a target percent in steps driven by a repeating frame timer,
 * and raises ON_ANIMATION_COMPLETE when it reaches the target.
 */
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.ViewModels;

namespace DraneRex.Shared.Animations {
    class PercentTicker : TextObject, IAnimationSequenceItem, ISprite {        
        public event SpriteSequenceEventHandler ON_ANIMATION_COMPLETE;
        public event SpriteSequenceEventHandler ON_ANIMATION_TRIGGER_POINT;

        private int _tickedPercent;
        private int _repeatCount;
        private int _percent;
        private int _numberOfRepeatsAlready;

        public PercentTicker(CanvasProperties canvasProps, SprArgs args, int percent) : base(args, canvasProps.Font.LevelCompletePercentTicker, "0%") {
            _percent = percent;
            // For example, 90% gives 22 ticks of 20 ms. Below 4% this uses a single tick, so the division
            // in IncrementTicker always has a non-zero divisor.
            _repeatCount = _percent / 4 > 0 ? _percent / 4 : 1;
            IsVisible = false;
        }

        private void IncrementTicker(ISprite sender, SpriteSequenceEventEventArgs e) {
            _numberOfRepeatsAlready++;
            // Multiplying before dividing keeps the integer steps from truncating to zero: with
            // 90% and 22 ticks, tick 1 shows 4% and tick 11 shows 45%.
            _tickedPercent = _percent*_numberOfRepeatsAlready / _repeatCount;
            // The last tick is forced to exactly _percent, but ON_ANIMATION_COMPLETE subscribers
            // run before TextValue shows that value.
            if(_numberOfRepeatsAlready >= _repeatCount) {
                _tickedPercent = _percent;
                ON_ANIMATION_COMPLETE?.Invoke(this, e);
                TIMER_FIRED -= IncrementTicker;
            }
            TextValue = _tickedPercent.ToString() + "%";
        }

        public override void Destroy() {
            TIMER_FIRED -= IncrementTicker;
            base.Destroy();
        }

        public void Start() {
            IsVisible = true;
            CreateTimer(new FrameTimerArgs() { Repeat = _repeatCount, Duration = Durations.TIMER_PERCENT_TICKER });
            TIMER_FIRED += IncrementTicker;
        }

        public void Stop() {
            TIMER_FIRED -= IncrementTicker;
        }

        /// <summary>
        /// Only the handler is detached; _numberOfRepeatsAlready is kept, so Resume carries on
        /// counting from the value already shown.
        /// </summary>
        public void Pause() {
            TIMER_FIRED -= IncrementTicker;
        }

        public void Resume() {
            TIMER_FIRED += IncrementTicker;
        }
    }
}
