/*
 * Draws a boundary line in the game-boundary colour and can flash it in the incorrect colour for
 * one timed sequence. SetIncorrectColor swaps the paint and subscribes to the line's own
 * sequence-complete event; when that event fires, the handler unsubscribes itself and restores the
 * boundary colour.
 */
using DraneRex.Shared.Audio;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXCanvasDrawing;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Models;
using DraneRex.Shared.ViewModels;
using SkiaSharp;
using Drawing = System.Drawing;

namespace DraneRex.Shared.GameObjects
{
    public class ThresholdLine : LinePath, ISprite
    {
        CanvasProperties CanvasProps;

        public ThresholdLine(CanvasProperties canvasProps, SprArgs args) : base(args, ColorConfig.GetLinePaintAttributes(ColorConfig.GameBoundary, canvasProps.Dims.BOUNDARY_SMASH_LINE_STROKE_WIDTH))
        {
            CanvasProps = canvasProps;
        }

        public void ReadyToResetColors(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            sender.SPRITE_SEQUENCE_COMPLETE -= ReadyToResetColors;
            ColorConfigExtensions.ResetLinePaintAttributes(PaintProperties, ColorConfig.GameBoundary);
        }

        public FrameTimer SetIncorrectColor()
        {
            ColorConfigExtensions.ResetLinePaintAttributes(PaintProperties, CardColorMode.INCORRECT);
            SPRITE_SEQUENCE_COMPLETE += ReadyToResetColors;
            // The colour stays incorrect until SPRITE_SEQUENCE_COMPLETE fires, and the timer with
            // a Duration of 200 is handed back to the caller.
            return CreateTimer(new FrameTimerArgs() { Duration = 200 });
        }

        protected override void _ClearSubscriberList()
        {
            // Removes the reset handler when subscribers are cleared, so a pending colour reset is
            // dropped along with them.
            SPRITE_SEQUENCE_COMPLETE -= ReadyToResetColors;
            base._ClearSubscriberList();
        }
    }
}
