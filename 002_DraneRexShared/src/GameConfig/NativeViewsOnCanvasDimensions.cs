/*
 * Computes Margin2D margins and paddings and y positions around a canvas from panel sizes and
 * spacing fixed at construction. The in-game tutorial methods also take the screen size, canvas
 * size and a page ratio, and the OK button and instructions positions reuse the canvas margin
 * calculation. StatusBarHeight is not set by the constructor and stays 0 until something assigns
 * it.
 */
using System;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;
using SkiaSharp;
using DraneRex.Shared.Config;

namespace DraneRex.Shared.GameConfig
{
    public class NativeViewsOnCanvasDimensions
    {
        public float ButtonSizeInPanel;
        public float TextHeightInPanel;
        public float VerticalPadding;
        public float HorizontalPadding;
        public float VerticalMargin;
        public float HorizontalMargin;
        public float HudIconAreaHeightWithMargins;
        public bool RequiresBackgroundMasks;
        public SprArgs HudArgs;
        public int StatusBarHeight;

        public NativeViewsOnCanvasDimensions(float buttonSizeInPanel, float hudIconAreaHeightWithMargins, float textHeightInPanel, float horizontalPadding, float verticalPadding, float? horizontalMargin = null, float? verticalMargin = null)
        {
            ButtonSizeInPanel = buttonSizeInPanel;
            HudIconAreaHeightWithMargins = hudIconAreaHeightWithMargins;
            TextHeightInPanel = textHeightInPanel;
            HorizontalPadding = horizontalPadding;
            VerticalPadding = verticalPadding;
            HorizontalMargin = horizontalMargin ?? HorizontalPadding;
            // A margin that is not given falls back to the matching padding, so padding 8 with no
            // margin gives a margin of 8.
            VerticalMargin = verticalMargin ?? verticalPadding;
        }

        public Margin2D InGameGameplayTutorialCanvasMargins(float screenWidthPx, float screenHeightPx, Size2D canvasSize, float pageRatio)
        {
            float statusBarAndOtherHeights = screenHeightPx - canvasSize.H - StatusBarHeight;
            // This is the space left after taking from the canvas height the page, whose height is
            // the width inside the horizontal margins times pageRatio, and the text and button
            // paddings.
            float textAndButtonHeights = canvasSize.H - (screenWidthPx - HorizontalMargin * 2f) * pageRatio - GameplayTutorialTextPaddingTop() - GameplayTutorialButtonPaddingBottom();
            float ha = 0.5f * textAndButtonHeights;
            // Half the leftover goes above and half below, then each side shifts by half the other
            // heights and the status bar. With screen 1000, canvas 900, status bar 20 and leftover
            // 112, top is 56+40-10=86 and bottom is 56-40+10=26, which again sum to the leftover.
            float top = ha + statusBarAndOtherHeights * 0.5f - StatusBarHeight * 0.5f;
            float bottom = ha - statusBarAndOtherHeights * 0.5f + StatusBarHeight * 0.5f;
            // A negative side is set to 0 and its deficit is taken from the other side, with a
            // floor of 0. Top plus bottom is therefore the leftover, or 0 when the leftover is
            // negative.
            if (top < 0)
            {
                bottom = Math.Max(0f, bottom + top);
                top = 0;
            }
            else if (bottom < 0)
            {
                top = Math.Max(0f, top + bottom);
                bottom = 0;
            }
            return new Margin2D(HorizontalMargin, top, HorizontalMargin, bottom);
        }

        public Margin2D GameMargins()
        {
            // The top margin reserves the HUD icon area, and there is no bottom margin.
            return new Margin2D(HorizontalMargin, HudIconAreaHeightWithMargins, HorizontalMargin, 0f);
        }

        public Margin2D ProgressCompleteMargins()
        {
            return new Margin2D(HorizontalMargin, VerticalMargin, HorizontalMargin, 0f);
        }

        public Margin2D StandardPadding()
        {
            return new Margin2D(HorizontalPadding, VerticalPadding, HorizontalPadding, VerticalPadding);
        }

        public Margin2D GameplayTutorialCanvasPadding()
        {
            return new Margin2D(HorizontalPadding, GameplayTutorialTextPaddingTop(), HorizontalPadding, GameplayTutorialButtonPaddingBottom());
        }

        public float GameplayTutorialButtonPaddingBottom()
        {
            return ButtonPaddingBottom(ButtonSizeInPanel, VerticalPadding);
        }

        public float GameplayTutorialTextPaddingTop()
        {
            return TutorialTextPaddingTop(TextHeightInPanel, VerticalPadding);
        }

        public static float ButtonPaddingBottom(float buttonSizeInPanel, float verticalMargin)
        {
            // Always reserves one margin above and one below the button, so size 40 with margin 8
            // gives 56.
            return buttonSizeInPanel + 2f * verticalMargin;
        }

        public static float TutorialTextPaddingTop(float textHeightInPanel, float verticalMargin)
        {
            // Padding is added only when there is text: height 0 gives 0, and height 20 with
            // margin 8 gives 36.
            return textHeightInPanel + (textHeightInPanel > 0 ? 2f * verticalMargin : 0);
        }

        public float InGameGameplayTutorialNativeOKButtonY(float screenWidthPx, float screenHeightPx, Size2D canvasSize, float pageRatio)
        {
            // Places the button's top its own size plus one VerticalPadding above the canvas's
            // bottom margin, using the same margins the canvas layout computes.
            return canvasSize.H - InGameGameplayTutorialCanvasMargins(screenWidthPx, screenHeightPx, canvasSize, pageRatio).Bottom - ButtonSizeInPanel - VerticalPadding;
        }

        public float InGameGameplayTutorialInstructionsY(float screenWidthPx, float screenHeightPx, Size2D canvasSize, float pageRatio)
        {
            return InGameGameplayTutorialCanvasMargins(screenWidthPx, screenHeightPx, canvasSize, pageRatio).Top;
        }
    }
}
