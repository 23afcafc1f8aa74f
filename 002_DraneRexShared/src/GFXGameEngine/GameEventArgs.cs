using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.GFXCanvasDrawing;


namespace DraneRex.Shared.GFXGameEngine
{
    #region [ EVENTS ] - log frame, touch start, moved, up, sequence complete

    /// <summary>
    /// FrameTime is the time of the logic frame being processed.
    /// </summary>
    public delegate void LogicFrameEventHandler(float FrameTime);

    #region [ TOUCH EVENTS ]
    /// <summary>
    /// Defines the event handlers for touch event types
    /// </summary>
    public delegate void SpriteTouchedEventHandler(ISprite sender, SpriteTouchedEventArgs args);

    /// <summary>
    /// Defines the types of touch that can be assigned to sprite touch events
    /// </summary>
    public enum SpriteTouchedEventType
    {
        TOUCH_DOWN,
        TOUCH_MOVED,
        TOUCH_UP
    }
    #endregion

    #region [ SEQUENCE EVENTS ]

    /// <summary>
    /// Sprite events fired when a tween or timer sequence completes or fires.
    /// </summary>
    public delegate void SpriteSequenceEventHandler(ISprite sender, SpriteSequenceEventEventArgs e);
    #endregion

    /// <summary>
    /// Called to trigger a frame update for when a frame update cycle has finished
    /// </summary>
    public delegate void BufferFrameEventHandler();

    /// <summary>
    /// Easing curves for tweens; named presets live in Eases.
    /// </summary>
    public enum EaseType
    {
        LINEAR,
        IN_SINE,
        IN_BACK,
        OUT_SINE,
        OUT_BACK,
        OUT_ELASTIC,
        OUT_BOUNCE,
        IN_OUT_SINE,
        IN_OUT_BACK,
        OUT_BACK_BIG,
    }

    /// <summary>
    /// How a grammar word box is sized.
    /// </summary>
    public enum GrammarWordBoxType
    {
        FIXED_WIDTH,
        MIN_WIDTH,
        BOUNDED_WIDTH,
        MASK,
    }
    #endregion
}
