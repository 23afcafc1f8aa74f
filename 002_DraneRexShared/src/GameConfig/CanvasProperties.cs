/*
 * Bundles what a game screen needs from its canvas window: dimensions built from the window, its
 * scale, fonts sized from those dimensions, and the window itself.
 */
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Config;

namespace DraneRex.Shared.GameConfig
{
    public class CanvasProperties
    {
        public GameDims Dims;
        public float CanvasScale;
        public TouchableCanvasWindow Window;
        public GameFonts Font;

        public CanvasProperties(TouchableCanvasWindow canvasWindow)
        {
            // Dims must exist before Font, since GameFonts is built from it.
            Dims = new GameDims(canvasWindow);
            CanvasScale = canvasWindow.CanvasScale;
            Font = new GameFonts(Dims);
            Window = canvasWindow;
        }
    }
}
