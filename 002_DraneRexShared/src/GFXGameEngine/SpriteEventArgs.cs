using System;

namespace DraneRex.Shared.GFXGameEngine
{
    /// <summary>
    /// Passed with SPRITE_SEQUENCE_COMPLETE, TIMER_FIRED and TIMER_STARTED; ID is the ID of the
    /// tween or timer that raised it, if it had one.
    /// </summary>
    public class SpriteSequenceEventEventArgs : EventArgs
    {
        public string ID { get; set; }
    }

    /// <summary>
    /// One touch in canvas coordinates. The window hands the same instance to every touchable
    /// sprite, top-most first, until a handler sets StopPropagation.
    /// </summary>
    public class SpriteTouchedEventArgs : EventArgs
    {
        public float X { get; set; }
        public float Y { get; set; }
        public SpriteTouchedEventType EventType { get; set; }
        public bool StopPropagation { get; set; }

        /// <summary>
        /// Long press time in ms, set by the platform from its view configuration.
        /// </summary>
        public static int LongPressTimeout;
    }
}
