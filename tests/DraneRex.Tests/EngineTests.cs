/*
 * Tests the engine layer: tweens, repeating frame timers, touch dispatch over the stage, and how a
 * TouchableCanvasWindow lays out its window and content. Tweens and timers run only when a test
 * calls LogicFrameController.RunLogicFrame with elapsed milliseconds, so the tests control time
 * exactly. The touch and layout tests build a window through a small subclass that exposes its
 * stage. Each window is destroyed at the end of its test.
 */
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using Xunit;

namespace DraneRex.Tests
{
    // Frames are run by hand under the logic lock, so a running logic thread cannot add frames.
    public class EngineTests
    {
        /// <summary>
        /// Subclass whose only job is to expose the window's inherited stage, so tests can add
        /// sprites to it directly.
        /// </summary>
        class TestWindow : TouchableCanvasWindow
        {
            public TestWindow(CanvasConfig config) : base(config) { }
            public ISprite Stage => stage;
        }

        /// <summary>
        /// Only margins and padding vary between tests; both sizes and the aspect range stay the
        /// same, which the layout arithmetic below depends on.
        /// </summary>
        static CanvasConfig Config(Margin2D margins, Margin2D padding) =>
            new CanvasConfig(new Size2D(400, 1000), new Size2D(344, 524), new MinMax(0.8f, 1.2f), margins, padding);

        [Fact]
        public void TweenMovesSpriteWithItsEaseAndCompletes()
        {
            lock (LogicFrameController.lockLogicForMultiThreads)
            {
                var sprite = new Sprite(new SprArgs { W = 10, H = 10 });
                string completedId = null;
                sprite.SPRITE_SEQUENCE_COMPLETE += (s, e) => completedId = e.ID;
                sprite.CreateTween(new TweenArgs { ID = "move", Duration = 100, TweenValues = new TweenValues { X = 100 }, TweenProperties = new TweenProperties { Ease = EaseType.OUT_SINE } });

                LogicFrameController.RunLogicFrame(50);
                // OUT_SINE at half the duration gives sin(π/2 · 0.5) = sin(π/4) ≈ 0.7071, so X ≈
                // 70.71 after 50 of 100 ms.
                Assert.Equal(100 * MathF.Sin(MathF.PI / 4), sprite.X, 3);
                // Mid-tween no completion is raised yet.
                Assert.Null(completedId);

                LogicFrameController.RunLogicFrame(50);
                // The second 50 ms frame reaches the full duration, so X lands exactly on its end
                // value and the completion carries the tween's ID.
                Assert.Equal(100, sprite.X);
                Assert.Equal("move", completedId);

                // A tween given another sprite as its target moves that sprite.
                var target = new Sprite(new SprArgs { W = 10, H = 10 });
                sprite.CreateTween(new TweenArgs { Target = target, Duration = 100, TweenValues = new TweenValues { Y = 40 } });
                LogicFrameController.RunLogicFrame(100);
                Assert.Equal(40, target.Y);
                // The sprite that owns the tween does not move.
                Assert.Equal(0, sprite.Y);
            }
        }

        [Fact]
        public void RepeatingTimerFiresItsCountThenCompletes()
        {
            lock (LogicFrameController.lockLogicForMultiThreads)
            {
                var sprite = new Sprite();
                int fired = 0, firedAtComplete = -1;
                sprite.TIMER_FIRED += (s, e) => fired++;
                sprite.SPRITE_SEQUENCE_COMPLETE += (s, e) => firedAtComplete = fired;
                // Eight 60 ms frames cover 480 ms, past the three 100 ms firings, so any extra
                // firing after the repeat count would show up in the count.
                sprite.CreateTimer(new FrameTimerArgs { Duration = 100, Repeat = 3 });

                for (int i = 0; i < 8; i++)
                    LogicFrameController.RunLogicFrame(60);

                Assert.Equal(3, fired);
                // Completion was recorded after the third firing had already been counted.
                Assert.Equal(3, firedAtComplete);
            }
        }

        [Fact]
        public void TouchReachesTopMostSpriteAndStopsWhereStopPropagationIsSet()
        {
            var window = new TestWindow(Config(new Margin2D(), new Margin2D()));
            var hits = new List<ISprite>();
            // Records a sprite only when the touch lies inside it, then stops propagation so no
            // later sprite receives the event.
            SpriteTouchedEventHandler handler = (s, e) =>
            {
                if (s.TouchHitTest(e))
                {
                    hits.Add(s);
                    e.StopPropagation = true;
                }
            };
            // The touch at (50, 50) lies inside both below and above; above was added later, so it
            // is top-most and is reached first. elsewhere fails the hit test.
            var below = new Sprite(new SprArgs { W = 100, H = 100 });
            var above = new Sprite(new SprArgs { X = 20, Y = 20, W = 100, H = 100 });
            var elsewhere = new Sprite(new SprArgs { X = 300, W = 50, H = 50 });
            foreach (var sprite in new[] { below, above, elsewhere })
            {
                sprite.AddTouchEventListener(handler, true);
                window.Stage.AddChild(sprite);
            }

            // OnTouch returns whether the touch was handled.
            bool handled = window.OnTouch(null, new SpriteTouchedEventArgs { X = 50, Y = 50, EventType = SpriteTouchedEventType.TOUCH_DOWN });

            Assert.True(handled);
            Assert.Equal(new List<ISprite> { above }, hits);
            window.Destroy();
        }

        [Fact]
        public void ContentFollowsAspectRatioMarginsAndPadding()
        {
            // Margins left 10, top 50, right 10, bottom 0; padding left 5, top 6, right 7, bottom
            // 8.
            var window = new TestWindow(Config(new Margin2D(10, 50, 10, 0), new Margin2D(5, 6, 7, 8)));

            // The window takes the largest allowed aspect: height/width = 1.2 · 524/344 ≈ 1.828.
            Assert.Equal(1.2f * 524 / 344, window.WindowHeight / window.WindowWidth, 4);
            // Width 380 gives height ≈ 694.6, which is centred in the 950 px left under the top
            // margin: top ≈ 50 + 127.7.
            Assert.Equal(50 + (950 - window.WindowHeight) / 2, window.WindowTop, 3);
            Assert.Equal(15, window.ContentLeft);
            // 380 − 5 − 7 = 368.
            Assert.Equal(368, window.ContentWidth);
            Assert.Equal(window.WindowTop + 6, window.ContentTop);
            Assert.Equal(window.WindowBottom - 8, window.ContentBottom, 3);
            // Scale is window width over the 344 design width, ≈ 1.105.
            Assert.Equal(380f / 344, window.CanvasScale, 4);
            window.Destroy();
        }
    }
}
