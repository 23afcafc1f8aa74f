using System;

namespace DraneRex.Shared.Helpers
{
    public static class MathHelper
    {
        /// <summary>
        /// Unlike Math.Clamp this does not throw when min is above max; min wins then.
        /// </summary>
        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        /// <summary>
        /// Steps round a range: one above max gives min and one below min gives max, e.g.
        /// LoopIterator(i + 1, 0, count - 1).
        /// </summary>
        public static int LoopIterator(int value, int min, int max)
        {
            return value > max ? min : (value < min ? max : value);
        }

        /// <summary>
        /// Wraps any distance into the range, e.g. a rotation of 370 into 0..360 gives 10.
        /// </summary>
        public static float LoopIterator(float value, float min, float max)
        {
            float range = max - min;
            float offset = (value - min) % range;
            return (offset < 0 ? offset + range : offset) + min;
        }

        public static int RandomNext(int maxExclusive)
        {
            return Random.Shared.Next(maxExclusive);
        }

        /// <summary>
        /// Both bounds are included.
        /// </summary>
        public static int GetRandomNumber(int min, int max)
        {
            return Random.Shared.Next(min, max + 1);
        }
    }
}
