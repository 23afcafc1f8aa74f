/*
 * Builds a touchable canvas window that owns a CanvasProperties object bound to itself. When
 * native views sit on the canvas and ask for it, the window also paints background-coloured mask
 * rectangles around the window area. The properties object is created first because the mask sizes
 * read its dimensions. The masks go onto the stage during construction, so they are added before
 * any child that a derived constructor adds.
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

namespace DraneRex.Shared.GameLoops
{
    public class ConfiguredCanvasWindow : TouchableCanvasWindow
    {
        private CanvasProperties _canvasProperties;
        protected CanvasProperties CanvasProps
        {
            get { return _canvasProperties; }
        }

        public ConfiguredCanvasWindow(CanvasConfig canvasConfig, NativeViewsOnCanvasDimensions nativeElements = null) : base(canvasConfig)
        {
            // This must come before CreateBackgroundMasks, whose rectangle sizes read
            // CanvasProps.Dims.
            _canvasProperties = new CanvasProperties(this);
           
            if(nativeElements != null)
            {
                if(nativeElements.RequiresBackgroundMasks)
                {
                    CreateBackgroundMasks(nativeElements);
                }
            }
        }

        void CreateBackgroundMasks(NativeViewsOnCanvasDimensions nativeElements)
        {
            // Runs from the canvas top down past the window top by RADIUS_MAIN, so the strip
            // overlaps the window's rounded corners; for example, CanvasTop 0, WindowTop 100 and
            // radius 20 give a height of 120.
            Rectangle topMask = new Rectangle(new SprArgs()
            {
                X = WindowLeft,
                Y = CanvasTop,
                W = (WindowRight - WindowLeft),
                H = (WindowTop - CanvasTop + CanvasProps.Dims.RADIUS_MAIN)
            },
            ColorConfig.GetBlockPaintAttributes(ColorConfig.MainScreenBackground));
            stage.AddChild(topMask);

            // Mirrors the top mask: it starts RADIUS_MAIN above WindowBottom and runs down to
            // CanvasBottom, again overlapping the rounded corners.
            Rectangle bottomMask = new Rectangle(new SprArgs()
            {
                X = WindowLeft,
                Y = WindowBottom - CanvasProps.Dims.RADIUS_MAIN,
                W = (WindowRight - WindowLeft),
                H = ((CanvasBottom - WindowBottom) + CanvasProps.Dims.RADIUS_MAIN)
            },
            ColorConfig.GetBlockPaintAttributes(ColorConfig.MainScreenBackground));
            stage.AddChild(bottomMask);

            // Side masks are needed only when the window is inset horizontally; each is
            // MARGIN_HORIZONTAL_SCREEN wide and the full canvas height, and the right one starts
            // at WindowRight.
            if (CanvasLeft != WindowLeft)
            {
                Rectangle leftMask = new Rectangle(new SprArgs()
                {
                    X = CanvasLeft,
                    Y = CanvasTop,
                    W = CanvasProps.Dims.MARGIN_HORIZONTAL_SCREEN,
                    H = CanvasHeight
                },
                ColorConfig.GetBlockPaintAttributes(ColorConfig.MainScreenBackground));
                stage.AddChild(leftMask);

                Rectangle rightMask = new Rectangle(new SprArgs()
                {
                    X = WindowRight,
                    Y = CanvasTop,
                    W = CanvasProps.Dims.MARGIN_HORIZONTAL_SCREEN,
                    H = CanvasHeight
                },
                ColorConfig.GetBlockPaintAttributes(ColorConfig.MainScreenBackground));
                stage.AddChild(rightMask);
            }
        }
    }
}
