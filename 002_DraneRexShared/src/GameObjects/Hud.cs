/*
 * Top bar holding a score indicator and, when the game loop includes a clock, a countdown clock to
 * its right. The clock is created first so the score indicator's width can leave room for it, and
 * the clock's TIME_OUT is re-raised as the bar's own TIME_OUT. When the countdown setting changes,
 * the clock is shown or hidden, stopped or started, and both widgets are laid out again.
 */
using System;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.ViewModels;

namespace DraneRex.Shared.GameObjects
{
	public class Hud : Sprite, ISprite
	{
		#region Member Variables
		protected ScoreIndicator scoreIndicator;
		protected CountDownClock countdownClock;

		private int _streakRequired;
		private bool _loopIncludesClock;
		private bool _isListeningMode;
		private CanvasProperties CanvasProps;
		#endregion Member Variables

		#region Constructors
		public Hud(CanvasProperties canvasProps, SprArgs args, int streakRequired, bool loopIncludesClock, bool isListeningMode) : base(args)
		{
			this.CanvasProps = canvasProps;
			this._streakRequired = streakRequired;
			this._loopIncludesClock = loopIncludesClock;
			this._isListeningMode = isListeningMode;

			// Order matters: CreateScoreIndicator reads countdownClock to size itself, and the
			// clock is then placed after the score's right edge plus the gap, e.g. right edge 200
			// and gap 10 give Left 210.
			this.countdownClock = this.CreateCountDownClock();
			this.scoreIndicator = this.CreateScoreIndicator();
			if (this.countdownClock != null)
			{
				this.countdownClock.Left = this.scoreIndicator.Right + canvasProps.Dims.COUNT_DOWN_CLOCK_AND_SCORE_INDICATOR_GAP;
			}
		}
		#endregion Constructors

		protected ScoreIndicator CreateScoreIndicator()
		{
			// Width is the bar width minus the clock's horizontal space, or the full width when
			// there is no clock.
			ScoreIndicator scoreIndicator = new ScoreIndicator(
				this.CanvasProps,
				new SprArgs
				{
					X = 0, 
					Y = 0,
					W = this.W - (this.countdownClock?.GetCurrentClockSpaceHorizontal(this.CanvasProps.Dims.COUNT_DOWN_CLOCK_AND_SCORE_INDICATOR_GAP) ?? 0),
					H = this.H
				}, 
				this._streakRequired);
			
			this.AddChild(scoreIndicator);
			return scoreIndicator;
		}

		protected CountDownClock CreateCountDownClock()
		{
			// Returns null when the loop has no clock; every other use of countdownClock in this
			// class checks for that.
			if (this._loopIncludesClock)
			{
				CountDownClock clock = new CountDownClock(this.CanvasProps, new SprArgs()
				{
					Right = this.W,
					Y = this.H + this.CanvasProps.Dims.COUNT_DOWN_CLOCK_Y_OFFSET,
					AnchorX = 1
				}, this._streakRequired, this._isListeningMode);
				this.AddChild(clock);
				clock.TIME_OUT += this._OnCountDownTimeOut;

				return clock;
			}
			return null;
		}

		public void SetScore(int newScore)
		{
			this.scoreIndicator.SetScore(newScore);
		}

		public void OnCountdownTimerEnabledChange(bool isGameAcive)
		{
			if (this.countdownClock != null)
			{
				// Visibility follows the setting; a disabled clock is stopped, while an enabled
				// one is started only if the game is active.
				this.countdownClock.IsVisible = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsCountdownTimerEnabled);
				if (!AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsCountdownTimerEnabled))
				{
					this.countdownClock.Stop();
				}
				else if (isGameAcive)
				{
					this.countdownClock.Start();
				}

				// Re-lays out with the clock's current space so the score indicator widens or
				// narrows and the clock keeps its gap.
				this.scoreIndicator.ResetWidth(this.W - this.countdownClock.GetCurrentClockSpaceHorizontal(this.CanvasProps.Dims.COUNT_DOWN_CLOCK_AND_SCORE_INDICATOR_GAP));
				this.countdownClock.Left = this.scoreIndicator.Right + this.CanvasProps.Dims.COUNT_DOWN_CLOCK_AND_SCORE_INDICATOR_GAP;
			}
		}

		public void OnGameSpeedChange() => this.countdownClock?.OnGameSpeedChange();
		private void _OnCountDownTimeOut(object sender, EventArgs args) => this.TIME_OUT?.Invoke(sender, args);

		#region Count Down Clock
		public void ResetTimer(int? wordCount = null) => this.countdownClock?.ResetTimer(wordCount);
		public void StartTimer() => this.countdownClock?.Start();
		public void StopTimer() => this.countdownClock?.Stop();
		#endregion Count Down Clock

		#region Pooling and Destruction
		// Memory ----------------------------------------------------------------------------
		public override void Destroy()
		{
			// Detaches the forwarder before the base destroy.
			if (this.countdownClock != null) { this.countdownClock.TIME_OUT -= this._OnCountDownTimeOut; }
			base.Destroy();
		}
		#endregion Pooling and Destruction

		#region Events
		public event EventHandler TIME_OUT;
		#endregion Events
	}
}
