/*
 * Tests single game objects outside a running game: the speed manager, a corrections group judging
 * dropped words, word cards reused with new text, a dimmed paint, the tutorial's fade completion,
 * the card grid, word positions in a passage box, and the gameplay tutorial timer. They run in the
 * "App" collection because they read and write app settings and use the colour setup. Most build
 * their objects on a plain canvas from Props. Where frames matter, a test either runs them by hand
 * under the logic lock or starts the logic thread and waits in real time.
 */
using DraneRex.Shared.Animations;
using DraneRex.Shared.Audio;
using DraneRex.Shared.Config;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GameLoops;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.TextToSpeech;
using DraneRex.Shared.ViewModels;
using SkiaSharp;
using Xunit;

namespace DraneRex.Tests
{
    [Collection("App")]
    public class GameObjectTests
    {
        /// <summary>
        /// Smallest concrete Card, built with null as the first base argument, so the grid test can
        /// count and place cards without content.
        /// </summary>
        class PlainCard : Card { public PlainCard(SprArgs args) : base(null, args) { } }

        /// <summary>
        /// Colour groups are set up first, before any object is built with these properties.
        /// </summary>
        static CanvasProperties Props()
        {
            ColorConfig.SetUpColorGroups();
            var size = new Size2D(344, 600);
            return new CanvasProperties(new TouchableCanvasWindow(new CanvasConfig(size, size, new MinMax(1f, 2f), new Margin2D(), new Margin2D())));
        }

        /// <summary>
        /// The first correctCount phrases form the sentence and the rest are the wrong words. The
        /// same array is passed twice.
        /// </summary>
        static QuestionModelGrammar Question(string[] phrases, int correctCount, int optionIndex) =>
            new QuestionModelGrammar(1, 0, 1, optionIndex, ConversationLineType.NONE, correctCount, phrases.Length - correctCount, phrases, phrases, null, "", "", "");

        [Fact]
        public void SpeedRisesOnCorrectAndFallsOnIncorrect()
        {
            // Resets the speed setting to its default so the speeds below do not depend on what
            // earlier tests set.
            AppDataViewModel.SetIntegerSetting(AppOptionEnum.IntGameSpeed, MainConfig.DefaultUserGameSpeed);
            var speed = new GameSpeedManager(GameSpeedMode.SMASH, 600, 5);
            float start = speed.CurrentGameSpeed;
            speed.SetCorrect();
            float afterCorrect = speed.CurrentGameSpeed;
            speed.SetIncorrect();
            speed.Destroy();
            // Speed starts positive, rises after a correct answer and falls again after an
            // incorrect one.
            Assert.True(start > 0 && afterCorrect > start && speed.CurrentGameSpeed < afterCorrect);

            // Vocab grow: the picture starts at half its frame and keeps its scale from picture to
            // picture; a streak of six right answers, one every 4 s, leaves it under the frame.
            var grow = new GameSpeedManager(GameSpeedMode.GROW, 300, 6);
            float scale = 0.5f;
            void SixRightAnswersAt4s()
            {
                for (int answer = 0; answer < 6; answer++)
                {
                    // One answer every 4 s is 4000/16 = 250 frames of 16 ms, each adding the
                    // current per-frame speed to the scale.
                    scale += grow.CurrentGameSpeed * 4000 / 16;
                    grow.SetCorrect();
                }
            }
            SixRightAnswersAt4s();
            // Six answers grow the picture by at least 0.1 from 0.5 but keep it under the frame at
            // 1.
            Assert.InRange(scale, 0.6f, 1f);

            // The picture grows on to its frame; as in the loop, each frame at the frame rebounds
            // it, and after the rebound six right answers at 4 s each again leave it under the frame.
            bool rebounded = false;
            // Loops until the rebound has happened and the speed is no longer negative.
            while (!rebounded || grow.CurrentGameSpeed < 0)
            {
                if (scale >= 1f)
                {
                    grow.SetBoundaryRebound();
                    rebounded = true;
                }
                // The clamp keeps the scale between 0.2 and 1.1 on every step.
                scale = Math.Clamp(scale + grow.CurrentGameSpeed, 0.2f, 1.1f);
                // Each step also runs a 16 ms logic frame, matching the step size the scale
                // arithmetic assumes.
                LogicFrameController.RunLogicFrame(16);
            }
            SixRightAnswersAt4s();
            grow.Destroy();
            // After the rebound the same streak may shrink the picture but must not take it past
            // the frame.
            Assert.InRange(scale, 0.2f, 1f);
        }

        [Fact]
        public void CorrectionsGroupAcceptsTheRightWordAndRejectsTheWrongOne()
        {
            // Speech is turned off so building the group does not depend on earlier settings.
            AppDataViewModel.SetStringSetting(AppOptionEnum.StrSelectedTTSLocale, "US");
            AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsTextToSpeechEnabled, false);
            var group = new GroupCorrections(Props(), new SprArgs { W = 344, H = 500 },
                Question(new[] { "She", "goes", "to school.", "go", "going" }, 3, 1), 0, ObjectUseMode.GAME, false);
            int right = 0, wrong = 0;
            group.CorrectAnswer += s => right++;
            group.IncorrectAnswer += s => wrong++;
            // Word options are grandchildren of the group, so both levels are flattened.
            var options = group.Children.SelectMany(x => x.Children).OfType<CardWordOption>().ToList();

            // The wrong word shown in the sentence is not offered again.
            Assert.Equal(new[] { "goes", "going" }, options.Select(c => c.WrittenTextValue).OrderBy(x => x));
            Drop(group, options.Single(c => !c.IsTargetWord));
            // A wrong drop raises IncorrectAnswer only.
            Assert.Equal((0, 1), (right, wrong));
            Drop(group, options.Single(c => c.IsTargetWord));
            Assert.Equal((1, 1), (right, wrong));
        }

        /// <summary>
        /// Acts like a finger releasing a dragged card: the card is centred over the gap mask in
        /// global coordinates, then a TOUCH_UP is passed to the group's DragAndDrop.
        /// </summary>
        static void Drop(GroupCorrections group, CardWordOption card)
        {
            var mask = group.SentenceInBox.GetCurrentMask().GlobalBounds;
            // The card is marked as focused before the release, as it would be during a real drag.
            card.IsFocus = true;
            card.SetPositionGlobal(mask.MidX - card.W / 2, mask.MidY - card.H / 2);
            group.DragAndDrop(card, new SpriteTouchedEventArgs { EventType = SpriteTouchedEventType.TOUCH_UP });
        }

        [Fact]
        public void ReusedWordCardShowsItsNextWordAtFullSize()
        {
            var props = Props();
            var args = new SprArgs { W = 80, H = 48 };
            // Reference text height for a short word that fits the card at full size.
            float fullHeight = new CardWordOption(props, args, "am", "am", new CardConfiguration(CardColorMode.CHOICE), GrammarWordBoxType.FIXED_WIDTH, true)
                .Children.OfType<TextRenderedAsBitmap>().Single().H;
            var card = new CardWordOption(props, args, "unfortunately", "unfortunately", new CardConfiguration(CardColorMode.CHOICE), GrammarWordBoxType.FIXED_WIDTH, true);
            // A long word in an 80 px card has its text shrunk to fit.
            Assert.True(card.Children.OfType<TextRenderedAsBitmap>().Single().H < fullHeight);

            card.Reset(props, args, "am", "am", GrammarWordBoxType.FIXED_WIDTH, false);

            // Reset with a short word returns the text to full height instead of keeping the
            // shrunken size.
            Assert.Equal(fullHeight, card.Children.OfType<TextRenderedAsBitmap>().Single().H);
        }

        [Fact]
        public void DimmedSingleColourPaintKeepsItsColour()
        {
            var paint = new BitmapMaskPaint(new SKColor(200, 100, 0)) { Brightness = 0.5f };
            using var white = new SKBitmap(1, 1);
            white.Erase(SKColors.White);
            using var drawn = new SKBitmap(1, 1);
            using (var canvas = new SKCanvas(drawn))
                canvas.DrawBitmap(white, 0, 0, paint);

            // Brightness 0.5 halves each colour channel of (200, 100, 0) drawn over a white pixel
            // and leaves the hue, giving (100, 50, 0).
            Assert.Equal(new SKColor(100, 50, 0), drawn.GetPixel(0, 0));
        }

        [Fact]
        public void GameplayTutorialSignalsItsEndOnceTheFadeHasRun()
        {
            lock (LogicFrameController.lockLogicForMultiThreads)
            {
                var size = new Size2D(344, 600);
                var tutorial = new AnimationCanvas(new CanvasConfig(size, size, new MinMax(1f, 2f), new Margin2D(), new Margin2D()));
                int completions = 0;
                tutorial.ON_ANIMATION_COMPLETE += (s, e) => completions++;

                // FadeOut alone raises no completion; a single frame as long as the fade-out tween
                // raises it exactly once.
                tutorial.FadeOut();
                Assert.Equal(0, completions);
                LogicFrameController.RunLogicFrame(Durations.TWEEN_TIME_FADE_OUT_MS);
                Assert.Equal(1, completions);
                tutorial.Destroy();
            }
        }

        [Fact]
        public void CardGridFillsRowsFromTheGridOrigin()
        {
            var parent = new Sprite();
            var cards = new List<Card>();
            // Five cards on a 3×2 grid fill it row by row: X = 10 + col·100, Y = 20 + row·50, so
            // the fifth card starts the third row at (10, 120) and the last slot stays empty.
            GameObjectHelper.CreateCardGrid(Props(), new CardGridArgs
            {
                CreateCard = (args, vocab, mode) => new PlainCard(args),
                Vocab = Enumerable.Range(0, 5).Select(i => new QuestionModelVocabCard()).ToList(),
                Grid = new CardGridDimensions { X = 10, Y = 20, AdvanceX = 100, AdvanceY = 50, CardWidth = 90, CardHeight = 40, RowCount = 3, ColCount = 2 },
                CardGroup = cards,
                Parent = parent
            });
            Assert.Equal(new[] { (10f, 20f), (110f, 20f), (10f, 70f), (110f, 70f), (10f, 120f) }, cards.Select(c => (c.X, c.Y)));
            // Cards are also added to the parent in creation order.
            Assert.Equal(cards, parent.Children.Cast<Card>());
        }

        [Fact]
        public void WordCardsLandInSentenceOrderInsideTheBox()
        {
            var props = Props();
            string[] words = { "I", "like", "green", "apples." };
            var box = new PassageBoxSetCorrect(props, new SprArgs { W = 344, H = 48 }, new CardConfiguration(CardColorMode.CORRECT), Question(words, 4, 3));
            List<Card> cards = words.Select((w, i) => (Card)new CardWordLink(props, new SprArgs { X = 50 * i, Y = 300, W = 344, H = 48 }, w, w, new CardConfiguration(CardColorMode.CHOICE), i)).ToList();

            // Computes each card's destination; each card's centre must lie inside the box, and
            // cards must run left to right on one line.
            var points = GameObjectHelper.CalculateIndividualDestinationWordPositionsRelativeToPassageBox(props, cards, box, 0, 0, 344, 500, AlignmentHorizontal.LEFT, AlignmentVertical.TOP);

            for (int i = 0; i < cards.Count; i++)
            {
                cards[i].SetPosition(points[i].X, points[i].Y);
                Assert.InRange(cards[i].CenterX, box.Left, box.Right);
                Assert.InRange(cards[i].CenterY, box.Top, box.Bottom);
                if (i > 0)
                    Assert.True(cards[i].CenterX > cards[i - 1].CenterX && cards[i].Y == cards[i - 1].Y);
            }
        }

        [Fact]
        public void GameplayTutorialTimerFiresOnceAndNeverWhenGameplayIsUnderstood()
        {
            // Starts the logic thread, because these timers run in real time while the test sleeps
            // instead of being driven frame by frame.
            LogicFrameController.Start();
            var fired = new int[3];
            var timers = new[] { new GameplayTutorialTimer(false), new GameplayTutorialTimer(true), new GameplayTutorialTimer(false) };
            for (int i = 0; i < timers.Length; i++)
            {
                // Copies the index so each handler counts its own timer.
                int n = i;
                // Handlers run on the logic thread, so counts are incremented atomically.
                timers[i].TimerComplete += a => Interlocked.Increment(ref fired[n]);
                timers[i].Reset(50);
            }
            timers[2].UserHasWorkedOutGameplay();
            Thread.Sleep(600);
            // Only the first timer fires, and only once. The second was built with true, and the
            // third was told the user worked out the gameplay.
            Assert.Equal(new[] { 1, 0, 0 }, fired);
        }
    }
}
