/*
 * Shows a trophy image that starts at three times its size and tweens down to normal scale, with
 * an optional caption drawn on it. Start makes it visible, runs that tween on the cup and arms a
 * one-shot timer whose handler plays the trophy sound and then detaches itself. When the cup
 * reports its sequence complete, the trophy is marked finished, a reflecting tween toward 1.05
 * scale begins, and ON_ANIMATION_COMPLETE is raised. Pause and Stop only detach these handlers.
 * Resume replays the whole stamp, sound included, unless it already finished.
 */
using DraneRex.Shared.Audio;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Interfaces;

namespace DraneRex.Shared.Animations {
	class TrophySequence : AnimationSequenceItem {

		private BitmapImage cup;
		public string trophyLabel;
		public string trophyImage;
		private CanvasProperties canvasProps;
		/// <summary>
		/// Set once the stamp tween completes; Resume checks it so a finished trophy is not stamped
		/// again.
		/// </summary>
		private bool _finished = false;

		//--- CONSTRUCT --------------------------------------------------------------------------------------------->

		public TrophySequence(CanvasProperties canvasProps, SprArgs args, string trophyName, string trophyText)
		: base(canvasProps, args) {
			this.trophyImage = trophyName;
			this.trophyLabel = trophyText;
			
			this.canvasProps = canvasProps;

			cup = new BitmapImage(new SprArgs() {
				X = 0f,
				Y = 0f,
				W = W,
				Scale = 3f,
				AnchorX = 0.5f,
				AnchorY = 0f,
				ScaleAnchorX = 0.5f,
				ScaleAnchorY = 0.5f,
			}, trophyImage);

			AddChild(cup);
			
			if(trophyText != null && trophyText.Length > 0) {

				// The caption paint is derived from the cup height, so the cup must be built
				// before it.
				PaintAttributes paintAttributes = canvasProps.Font.LevelCompleteTrophyText(cup.H);

				// Centred horizontally and placed at 42% of the cup height: a 200 by 300 cup puts
				// the caption centre at (100, 126).
				TextRenderedAsBitmap trophyText2 = new TextRenderedAsBitmap(
					new SprArgs() {
						X = cup.W * 0.5f,
						Y = cup.H * 0.42f,
						AnchorX = 0.5f,
						AnchorY = 0.5f,
					}, paintAttributes,
					trophyLabel, cup.W, true
				);
				cup.AddChild(trophyText2);
			}
			
			// The sequence takes the cup's size, and the cup, anchored at its horizontal middle,
			// is then moved to the centre of that width.
			args.H = cup.H;
			args.W = cup.W;
			SetValues(args);
			cup.X = W * 0.5f;
		}
		
		//--- METHODS ----------------------------------------------------------------------------------------------->

		// Calculate the height:width ratio
		public static float HeightRatio(CanvasProperties canvasProps, string trophyImageName) {
			// Reads only the bitmap's dimensions: an image 200 wide and 300 high gives 1.5.
			ThisDevice.ResourceHelper.GetBitmapDimensionsWithoutLoading(trophyImageName, out float w, out float h);
			return h / w;
		}

		// Animation
		private void _StartSequence(ISprite sender) {
			this.IsVisible = true;
			
			cup.CreateTween(new TweenArgs() {
				Duration = Durations.TWEEN_TIME_TROPHY_STAMP_TIME,
				TweenValues = new TweenValues() { Scale = 1f },
				TweenProperties = new TweenProperties() {
					Ease = EaseType.IN_SINE,
				}
			});

			// OnSequenceComplete, Stop, Pause and Destroy detach this handler again.
			cup.SPRITE_SEQUENCE_COMPLETE += OnSequenceComplete;
			
			this.CreateTimer(new FrameTimerArgs() {
				Repeat = 1,
				Duration = Durations.TIMER_TROPHY_AUDIO_DELAY,
			});
			this.TIMER_FIRED += PlayAudioSound;
		}

		private void _StartJiggleSequence(ISprite sender) {
			cup.CreateTween(new TweenArgs() {
				Duration = Durations.TWEEN_TIME_ACHIEVEMENT_THROB,
				TweenValues = new TweenValues() { Scale = 1.05f },
				TweenProperties = new TweenProperties() {
					Ease = EaseType.IN_OUT_SINE,
					Reflect = true,
					Repeat = -1,
				}
			});
		}


		private void PlayAudioSound(ISprite sender, SpriteSequenceEventEventArgs e) {
			AudioSFXPlayer.PlayAudio(SoundClip.LEVEL_COMPLETE_TROPHY);
			sender.TIMER_FIRED -= PlayAudioSound;
		}

		private void OnSequenceComplete(ISprite sender, SpriteSequenceEventEventArgs e) {
			_finished = true;
			// Detached before the next tween starts on the same cup, so that tween's completion
			// cannot run this handler again.
			cup.SPRITE_SEQUENCE_COMPLETE -= OnSequenceComplete;
			_StartJiggleSequence(sender);
			if(ON_ANIMATION_COMPLETE != null) ON_ANIMATION_COMPLETE(this, e);
		}

		//--- INHERITED --------------------------------------------------------------------------------------------->

		// Kill
		public override void Destroy() {
			TIMER_FIRED -= PlayAudioSound;
			cup.SPRITE_SEQUENCE_COMPLETE -= OnSequenceComplete;
			
			base.Destroy();
		}

		// Start Overide
		public override event SpriteSequenceEventHandler ON_ANIMATION_COMPLETE;

		public override void Start() {
			this._StartSequence(this);
		}

		// Stop Overide
		public override void Stop() {
			TIMER_FIRED -= PlayAudioSound;
			cup.SPRITE_SEQUENCE_COMPLETE -= OnSequenceComplete;
		}

		// Pause Overide
		public override void Pause() {
			TIMER_FIRED -= PlayAudioSound;
			cup.SPRITE_SEQUENCE_COMPLETE -= OnSequenceComplete;
		}

		// Resume or start from beginning if animation had finished
		public override void Resume() {
			if (!_finished) {
				this._StartSequence(this);
			}
		}
	}
}
