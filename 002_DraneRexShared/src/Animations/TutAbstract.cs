/*
 * Forms the base of the tutorial canvases. It lays out a header strip and a main panel that fade
 * in from half opacity, a rounded clipping layer spanning both, an optional darkening mask over
 * the whole canvas, and a pointing hand inside that layer. Start fades the hand in and attaches
 * the subclass's MoveHand to the hand's completion event, so each finished hand tween advances the
 * subclass's steps. Subclasses call ResetHand to repeat the demo. The cleanup overrides detach
 * MoveHand before passing control to the base canvas.
 */
using DraneRex.Shared.Helpers;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Interfaces;

/*
 * A class to show in tutorial how to do minigames. This fills as much of the canvas as is possible whilst allowing for
 * the native elements shown in GameScene. 
 */

namespace DraneRex.Shared.Animations {
	// TUTORIAL ABSTRACT CLASS
	public abstract class TutAbstract : AnimationCanvas, IAnimationCanvas {
		protected BitmapImage hand;
		protected ISprite gameLayer;
        
		protected PartRoundedRectangle BackgroundRect;
		protected PartRoundedRectangle BackgroundTipRect;

		protected PaintAttributes MainBgdPaintAttributes =
			ColorConfig.GetBlockPaintAttributes(ColorConfig.GameplayPanelBackground);

		protected PaintAttributes TipHeaderPaintAttributes =
			ColorConfig.GetBlockPaintAttributes(ColorConfig.GameplayTipTextBackground);

		protected PaintAttributes TouchedBgdPaintAttributes =
			ColorConfig.GetBlockPaintAttributes(ColorConfig.PanelTappedBackground);

//--- ABSTRACT METHODS ---------------------------------------------------------------------------------------------->

		protected abstract void ResetGameObjects();

		protected abstract void MoveHand(ISprite sender, SpriteSequenceEventEventArgs e);
		protected abstract void DeactivateDisplayObjects(ISprite Sender, SpriteSequenceEventEventArgs e);
		protected abstract void SequenceFinished(ISprite Sender, SpriteSequenceEventEventArgs e);
        
		
//--- CLASS INIT ---------------------------------------------------------------------------------------------------->
		
		public TutAbstract(
            CanvasConfig canvasConfig,
			NativeViewsOnCanvasDimensions nativeElements,
			bool isOverlay
		) : base(canvasConfig, nativeElements) {

			// Rect args			
			SprArgs RectangleArgs = new SprArgs() {
                X = WindowLeft, 
				Y = WindowTop + nativeElements.TextHeightInPanel, 
				W = WindowRight - WindowLeft, 
				H = WindowBottom - WindowTop - nativeElements.TextHeightInPanel, 
                Radius = CanvasProps.Dims.RADIUS_MAIN,
			};

			// The header takes the top TextHeightInPanel of the window and the panel takes the
			// rest: with WindowTop 100, WindowBottom 900 and a header height of 80, the header
			// covers Y 100 to 180 and the panel covers Y 180 to 900.
			SprArgs TipRectArgs = new SprArgs() {
                X = WindowLeft, 
				Y = WindowTop,
				W = WindowRight - WindowLeft, 
				H = nativeElements.TextHeightInPanel, 
                Radius = CanvasProps.Dims.RADIUS_MAIN,
			};

			// Display objects
			SprArgs gameboardArgs = new SprArgs() {
				X = WindowLeft,
				Y = WindowTop,
				W = WindowRight - WindowLeft,
				H = WindowBottom - WindowTop,
                Radius = CanvasProps.Dims.RADIUS_MAIN,
			};

			// Background rectangle for question
			BackgroundRect = new PartRoundedRectangle(
				RectangleArgs,
				MainBgdPaintAttributes,
				false, false,
				true, true
			);

			// Starts at half opacity and tweens to full over the fade-in duration.
			BackgroundRect.Alpha = 0.5f;

			BackgroundRect.CreateTween(new TweenArgs() {
				Duration = Durations.TWEEN_TIME_FADE_IN_MS,
				TweenValues = new TweenValues() { Alpha = 1f },
				TweenProperties = new TweenProperties() {
					Ease = EaseType.OUT_SINE,
				},
			});

			BackgroundTipRect = new PartRoundedRectangle(
				TipRectArgs,
				TipHeaderPaintAttributes,
				true, true,
				false, false
			);

			BackgroundTipRect.Alpha = 0.5f;

			BackgroundTipRect.CreateTween(new TweenArgs() {
				Duration = Durations.TWEEN_TIME_FADE_IN_MS,
				TweenValues = new TweenValues() { Alpha = 1f },
				TweenProperties = new TweenProperties() {
					Ease = EaseType.OUT_SINE,
				},
			});

			// Covers the whole window area, header included; the hand and the subclass word groups
			// are added to it.
			gameLayer = new RoundRectangleClip(gameboardArgs);
			
			// Mask
			if (isOverlay) {
				Rectangle FadeMask = new Rectangle(
					new SprArgs() {
						Alpha = 1f - ColorConfig.FadeMaskDarkenedAmount,
						X = CanvasLeft,
						Y = CanvasTop,
						W = CanvasWidth,
						H = CanvasHeight
					},
					ColorConfig.GetBlockPaintAttributes(ColorConfig.FadeMaskColor)
				);
				// Added before the panels and the game layer, so it comes first in the stage's
				// child order.
				stage.AddChild(FadeMask);
			}

			stage.AddChild(BackgroundRect);
			stage.AddChild(BackgroundTipRect);
			
			stage.AddChild(gameLayer);

			// Hand
			hand = CreateHand();
		}

		/// <summary>
		/// On the first call it builds the hand inside gameLayer, which must already exist; on
		/// later calls it repositions and reshows the existing hand. In both cases alpha is zeroed
		/// so BeginSequence can fade it in.
		/// </summary>
		protected BitmapImage CreateHand() {
			if (hand != null) {
				hand.X = ContentCenterX;
				hand.Bottom = ContentBottom - CanvasProps.Dims.PADDING_MAIN;
				hand.IsVisible = true;
			}
			else {
				SprArgs handargs = new SprArgs() {
					X = ContentCenterX,
					Bottom = WindowBottom - CanvasProps.Dims.PADDING_MAIN,
					H = CanvasProps.Dims.HAND_HEIGHT,
					AnchorX = 0.3f,
				};

				hand = new BitmapImage(handargs, "game_hand");
				gameLayer?.AddChild(hand);
				// The creation args place the hand against WindowBottom, then it is re-pinned to
				// ContentBottom without padding; the reuse branch uses ContentBottom minus
				// padding.
				hand.Bottom = ContentBottom;
			}

			hand.Alpha = 0f;
			
			return hand;
		}

		private void BeginSequence() {
			hand.CreateTween(new TweenArgs() {
				TweenValues = new TweenValues() { Alpha = 1f },
				Duration = Durations.TWEEN_TIME_FADE_IN_MS,
				TweenProperties = new TweenProperties() {
					Ease = EaseType.OUT_SINE,
				}
			});

			// Each call adds another subscription, so MoveHand must be detached before the next
			// ResetHand, or it runs twice per completed tween.
			hand.SPRITE_SEQUENCE_COMPLETE += MoveHand;
		}

		protected void FadeOutHand() {
			hand.CreateTween(new TweenArgs() {
				TweenValues = new TweenValues() { Alpha = 0f },
				Duration = Durations.TWEEN_TIME_FADE_OUT_MS,
				TweenProperties = new TweenProperties() {
					Ease = EaseType.OUT_SINE,
				}
			});
		}

		protected void ResetHand() {
			hand = CreateHand();
			// Brought in front of any word group added to gameLayer since the hand was created.
			hand.ToFront();
			BeginSequence();
		}

//--- ANIMATION SEQUENCE -------------------------------------------------------------------------------------------->

		public override void Start() {
			base.Start();
			BeginSequence();
		}

		public override void Resume() {
			base.Resume();
			// Restores the normal panel paint in case the last touch seen was a touch-down.
			BackgroundRect.PaintProperties = MainBgdPaintAttributes;
		}

		public override void OnBackgroundTouched(SpriteTouchedEventType touchType) {
			base.OnBackgroundTouched(touchType);
			// Any touch type other than TOUCH_DOWN restores the main paint.
			this.BackgroundRect.PaintProperties = (touchType == SpriteTouchedEventType.TOUCH_DOWN)
				? this.TouchedBgdPaintAttributes
				: this.MainBgdPaintAttributes;
		}

//--- CLEANUP ------------------------------------------------------------------------------------------------------->

		public override void PrepareToDestroy() {
			// Detached before base teardown, so a hand tween finishing late does not step the
			// subclass sequence.
			hand.SPRITE_SEQUENCE_COMPLETE -= MoveHand;

			base.PrepareToDestroy();
		}

		public override void Destroy() {
			hand.SPRITE_SEQUENCE_COMPLETE -= MoveHand;

			base.Destroy();
		}

		public override void FadeOut() {
			hand.SPRITE_SEQUENCE_COMPLETE -= MoveHand;
			base.FadeOut();
		}
	}
}
