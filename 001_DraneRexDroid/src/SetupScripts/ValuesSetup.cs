/*
 * Copies platform resource values into shared static game configuration. Colors go into
 * ColorConfig; dimensions, integers and floats go into GameDims, Durations, CanvasDims and a fade
 * amount, each looked up through ResourceHelper by a literal integer ID. The platform long-press
 * timeout goes into SpriteTouchedEventArgs. Init runs SetUpColors and then SetUpDimensions at most
 * once per process after a successful pass. LoadingSetup.LoadApp calls it from a main-thread post.
 * Once Init has finished, shared engine code can read these static fields without touching the
 * platform.
 */
using DraneRex.Droid.Helpers;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;

using Android.Views;

namespace DraneRex.Droid.SetupScripts
{
    public class ValuesSetup
    {
        /// <summary>
        /// Static and set only after both setup steps return. If either throws, it stays false and
        /// the next Init repeats both steps from the start.
        /// </summary>
        private static bool _isCopied = false;

        /// <summary>
        /// Each assignment fetches one color through ResourceHelper.GetSKColor and stores it in a
        /// ColorConfig field. Calling this directly repeats the copy without touching _isCopied.
        /// </summary>
        public static void SetUpColors()
        {
            ColorConfig.GameplayPanelBackground = ResourceHelper.GetSKColor(2131034373);
            ColorConfig.GameplayTipTextBackground = ResourceHelper.GetSKColor(2131034941);

            // Screen, panel and tapped-panel backgrounds.
            ColorConfig.MainScreenBackground = ResourceHelper.GetSKColor(2131034722);
            ColorConfig.GamePanelBackground = ResourceHelper.GetSKColor(2131034370);
            ColorConfig.PanelTappedBackground = ResourceHelper.GetSKColor(2131034887);

            ColorConfig.TextGameMain = ResourceHelper.GetSKColor(2131034920);

            // Each text element of the level-complete display has its own color field.
            ColorConfig.TextLevelCompleteNextUnit = ResourceHelper.GetSKColor(2131034923);
            ColorConfig.TextLevelCompleteAchievement = ResourceHelper.GetSKColor(2131034921);
            ColorConfig.TextLevelCompletePercentTicker = ResourceHelper.GetSKColor(2131034924);
            ColorConfig.TextLevelCompleteTime = ResourceHelper.GetSKColor(2131034925);
            ColorConfig.TextLevelCompleteWellDone = ResourceHelper.GetSKColor(2131034927);
            ColorConfig.TextLevelCompleteYouHaveCompleted = ResourceHelper.GetSKColor(2131034928);
            ColorConfig.TextLevelCompleteChapter = ResourceHelper.GetSKColor(2131034922);
            ColorConfig.TextLevelCompleteUnit = ResourceHelper.GetSKColor(2131034926);

            ColorConfig.TextOnTrophy = ResourceHelper.GetSKColor(2131034930);

            ColorConfig.LevelCompleteTickColor = ResourceHelper.GetSKColor(2131034394);
            ColorConfig.LevelCompleteBlankStarColor = ResourceHelper.GetSKColor(2131034393);
            ColorConfig.TextUnitListen = ResourceHelper.GetSKColor(2131034929);

            // Game objects A to D use a Fill, Stroke and Mask triple. The same triple repeats for
            // choice, correct, incorrect, unfocused and both tutorial kinds, and correct also gets
            // a Highlighted color.
            ColorConfig.GameObjectAFill = ResourceHelper.GetSKColor(2131034338);
            ColorConfig.GameObjectAStroke = ResourceHelper.GetSKColor(2131034340);
            ColorConfig.GameObjectAMask = ResourceHelper.GetSKColor(2131034339);

            ColorConfig.GameObjectBFill = ResourceHelper.GetSKColor(2131034341);
            ColorConfig.GameObjectBStroke = ResourceHelper.GetSKColor(2131034343);
            ColorConfig.GameObjectBMask = ResourceHelper.GetSKColor(2131034342);

            ColorConfig.GameObjectCFill = ResourceHelper.GetSKColor(2131034344);
            ColorConfig.GameObjectCStroke = ResourceHelper.GetSKColor(2131034346);
            ColorConfig.GameObjectCMask = ResourceHelper.GetSKColor(2131034345);

            ColorConfig.GameObjectDFill = ResourceHelper.GetSKColor(2131034354);
            ColorConfig.GameObjectDStroke = ResourceHelper.GetSKColor(2131034356);
            ColorConfig.GameObjectDMask = ResourceHelper.GetSKColor(2131034355);

            ColorConfig.GameObjectChoiceFill = ResourceHelper.GetSKColor(2131034347);
            ColorConfig.GameObjectChoiceStroke = ResourceHelper.GetSKColor(2131034349);
            ColorConfig.GameObjectChoiceMask = ResourceHelper.GetSKColor(2131034348);

            ColorConfig.GameObjectCorrectHighlighted = ResourceHelper.GetSKColor(2131034351);
            ColorConfig.GameObjectCorrectFill = ResourceHelper.GetSKColor(2131034350);
            ColorConfig.GameObjectCorrectStroke = ResourceHelper.GetSKColor(2131034353);
            ColorConfig.GameObjectCorrectMask = ResourceHelper.GetSKColor(2131034352);

            ColorConfig.GameObjectIncorrectFill = ResourceHelper.GetSKColor(2131034357);
            ColorConfig.GameObjectIncorrectStroke = ResourceHelper.GetSKColor(2131034359);
            ColorConfig.GameObjectIncorrectMask = ResourceHelper.GetSKColor(2131034358);

            ColorConfig.GameObjectUnfocusedFill = ResourceHelper.GetSKColor(2131034366);
            ColorConfig.GameObjectUnfocusedStroke = ResourceHelper.GetSKColor(2131034368);
            ColorConfig.GameObjectUnfocusedMask = ResourceHelper.GetSKColor(2131034367);

            ColorConfig.GameObjectTutChoiceFill = ResourceHelper.GetSKColor(2131034360);
            ColorConfig.GameObjectTutChoiceStroke = ResourceHelper.GetSKColor(2131034362);
            ColorConfig.GameObjectTutChoiceMask = ResourceHelper.GetSKColor(2131034361);

            ColorConfig.GameObjectTutObjectFill = ResourceHelper.GetSKColor(2131034363);
            ColorConfig.GameObjectTutObjectStroke = ResourceHelper.GetSKColor(2131034365);
            ColorConfig.GameObjectTutObjectMask = ResourceHelper.GetSKColor(2131034364);

            // Single colors for vocab picture fill, link line, score indicator, its background and
            // the game boundary.
            ColorConfig.GameObjectVocabPictureFill = ResourceHelper.GetSKColor(2131034369);
            ColorConfig.GameLinkLine = ResourceHelper.GetSKColor(2131034337);
            ColorConfig.GameScoreIndicatorBackground = ResourceHelper.GetSKColor(2131034372);
            ColorConfig.GameScoreIndicator = ResourceHelper.GetSKColor(2131034371);
            ColorConfig.GameBoundary = ResourceHelper.GetSKColor(2131034336);

            // Three value-scale levels: proceed, warn and danger.
            ColorConfig.ValueScaleProceed = ResourceHelper.GetSKColor(2131034947);
            ColorConfig.ValueScaleWarn = ResourceHelper.GetSKColor(2131034948);
            ColorConfig.ValueScaleDanger = ResourceHelper.GetSKColor(2131034946);

            // Runs after every assignment above, so the groups it sets up can use the loaded
            // colors.
            ColorConfig.SetUpColorGroups();
        }

        /// <summary>
        /// Dimensions come as precise-pixel floats from GetDimensionInPrecisePixels; durations come
        /// through GetInteger and scale values through GetFloat.
        /// </summary>
        public static void SetUpDimensions()
        {
            GameDims.PaddingHorizontal = ResourceHelper.GetDimensionInPrecisePixels(2131100358);
            GameDims.PaddingVertical = ResourceHelper.GetDimensionInPrecisePixels(2131100364);
            GameDims.MarginHorizontalScreen = ResourceHelper.GetDimensionInPrecisePixels(2131100093);
            GameDims.MarginVerticalScreen = ResourceHelper.GetDimensionInPrecisePixels(2131100096);
            GameDims.CardRadius = ResourceHelper.GetDimensionInPrecisePixels(2131100380);

            // Height of the in-game next button.
            GameDims.ButtonHeightNextInGame = ResourceHelper.GetDimensionInPrecisePixels(2131099876);

            GameDims.TopIconHeight = ResourceHelper.GetDimensionInPrecisePixels(2131100333);

            // Radius of each score indicator and the gap between them.
            GameDims.ScoreIndicatorRadius = ResourceHelper.GetDimensionInPrecisePixels(2131100393);
            GameDims.ScoreIndicatorGap = ResourceHelper.GetDimensionInPrecisePixels(2131100392);

            // Countdown clock sizes: its gap to the score indicators, its vertical offset and its
            // font height.
            GameDims.CountdownClockAndScoreIndicatorGap = ResourceHelper.GetDimensionInPrecisePixels(2131099779);
            GameDims.CountdownClockYOffset = ResourceHelper.GetDimensionInPrecisePixels(2131099789);
            GameDims.CountdownClockFontHeight = ResourceHelper.GetDimensionInPrecisePixels(2131099788);

            // Fade-in and fade-out tween durations, in milliseconds going by the field names.
            Durations.TWEEN_TIME_FADE_IN_MS = ResourceHelper.GetInteger(2131361886);
            Durations.TWEEN_TIME_FADE_OUT_MS = ResourceHelper.GetInteger(2131361887);

            // Stored inverted: a resource value of 0.3 gives a darkened amount of 0.7, and 0 gives
            // 1.
            ColorConfig.FadeMaskDarkenedAmount = 1f - ResourceHelper.GetFloat(2131099844);

            // Standard canvas sizes for game, unit-complete and chapter-complete screens. Each
            // Size2D is built from two float resources.
            CanvasDims.StandardDimensionsGame = new Size2D(ResourceHelper.GetFloat(2131100408), ResourceHelper.GetFloat(2131100407));
            CanvasDims.StandardDimensionsUnitComplete = new Size2D(ResourceHelper.GetFloat(2131099651), ResourceHelper.GetFloat(2131099650));
            CanvasDims.StandardDimensionsChapterComplete = new Size2D(ResourceHelper.GetFloat(2131099649), ResourceHelper.GetFloat(2131099648));
            // Read once and used as the first component of both the default and the wide tutorial
            // sizes. Only the second component differs between those two, while the tall size
            // reads both its own values.
            var tutWidthToClamp = ResourceHelper.GetFloat(2131100410);
            CanvasDims.StandardDimensionsTutDefault = new Size2D(tutWidthToClamp, ResourceHelper.GetFloat(2131100409));
            CanvasDims.StandardDimensionsTutWide = new Size2D(tutWidthToClamp, ResourceHelper.GetFloat(2131100413));
            CanvasDims.StandardDimensionsTutTall = new Size2D(ResourceHelper.GetFloat(2131100412), ResourceHelper.GetFloat(2131100411));

            // Copies the platform's long-press timeout, in milliseconds, into the shared touch
            // event arguments.
            SpriteTouchedEventArgs.LongPressTimeout = ViewConfiguration.LongPressTimeout;
        }

        /// <summary>
        /// Called from LoadingSetup.LoadApp on the main thread; later calls do nothing once a pass
        /// has completed.
        /// </summary>
        public static void Init()
        {
            if (!_isCopied)
            {
                // Colors are set before dimensions, so ColorConfig's fade amount is written after
                // SetUpColorGroups has run.
                SetUpColors();
                SetUpDimensions();

                _isCopied = true;
            }
        }
    }
}
