/*
 * Maps a score onto one of the eight CORRECT_HIT sound clips. GetCorrectHitSound scales a 16-point
 * score into eight steps, and for any other maximum it counts back from maxScore.
 * GetLinkingHitSound works from the gap between count and score. Both are pure functions of their
 * two integers, and each falls back to one fixed clip for values outside its cases.
 */
using System;

using DraneRex.Shared.Helpers;

using DraneRex.Shared.Interfaces;
using DraneRex.Shared.ViewModels;
using DraneRex.Shared.Config;

namespace DraneRex.Shared.Audio
{
    public static class AudioHelper
    {
        /// <summary>
        /// When maxScore is 16, two points share one clip. Score 3 gives ceil(1.5) = 2, so
        /// CORRECT_HIT_2, and score 16 gives 8. Score 0, negative scores and scores of 15 or more
        /// all reach the default and get CORRECT_HIT_8.
        /// </summary>
        public static SoundClip GetCorrectHitSound(int score, int maxScore)
        {
            if (maxScore == 16)
            {
                var ns = Math.Ceiling(score * 0.5);

                switch (ns)
                {
                    case 1: return SoundClip.CORRECT_HIT_1;
                    case 2: return SoundClip.CORRECT_HIT_2;
                    case 3: return SoundClip.CORRECT_HIT_3;
                    case 4: return SoundClip.CORRECT_HIT_4;
                    case 5: return SoundClip.CORRECT_HIT_5;
                    case 6: return SoundClip.CORRECT_HIT_6;
                    case 7: return SoundClip.CORRECT_HIT_7;
                    default: return SoundClip.CORRECT_HIT_8;
                }
            }
            else
            {
                // For any other maxScore, the last eight points map one-to-one onto clips 1 to 8.
                // With maxScore 10, score 5 gives 8 - 10 + 5 = 3, so CORRECT_HIT_3, and score 10
                // gives 8. The sum goes through MathHelper.Clamp with bounds 1 and 8, and any
                // value that is not a whole number from 1 to 7 takes the default CORRECT_HIT_8.
                float ns = MathHelper.Clamp(8 - maxScore + score, 1f, 8f);

                switch (ns)
                {
                    case 1: return SoundClip.CORRECT_HIT_1;
                    case 2: return SoundClip.CORRECT_HIT_2;
                    case 3: return SoundClip.CORRECT_HIT_3;
                    case 4: return SoundClip.CORRECT_HIT_4;
                    case 5: return SoundClip.CORRECT_HIT_5;
                    case 6: return SoundClip.CORRECT_HIT_6;
                    case 7: return SoundClip.CORRECT_HIT_7;
                    default: return SoundClip.CORRECT_HIT_8;
                }
            }
        }

        /// <summary>
        /// Below 6 items, a gap (count - score) of 0 gives CORRECT_HIT_5, and each extra step down
        /// the gap lowers the clip by one, reaching CORRECT_HIT_1 at 4. A gap above 4, or a
        /// negative gap, also gets CORRECT_HIT_1.
        /// </summary>
        public static SoundClip GetLinkingHitSound(int score, int count)
        {
            if (count < 6)
            {
                switch (count - score)
                {
                    case 0: return SoundClip.CORRECT_HIT_5;
                    case 1: return SoundClip.CORRECT_HIT_4;
                    case 2: return SoundClip.CORRECT_HIT_3;
                    case 3: return SoundClip.CORRECT_HIT_2;
                    case 4: return SoundClip.CORRECT_HIT_1;
                    default: return SoundClip.CORRECT_HIT_1;
                }
            }
            else
            {
                // From 6 items up the gap wraps every eight: count 10 and score 1 give 9 % 8 = 1,
                // so CORRECT_HIT_7. C# % keeps the sign of the dividend, so a score above count
                // gives a negative remainder and the default CORRECT_HIT_1.
                switch ((count - score) % 8)
                {
                    case 0: return SoundClip.CORRECT_HIT_8;
                    case 1: return SoundClip.CORRECT_HIT_7;
                    case 2: return SoundClip.CORRECT_HIT_6;
                    case 3: return SoundClip.CORRECT_HIT_5;
                    case 4: return SoundClip.CORRECT_HIT_4;
                    case 5: return SoundClip.CORRECT_HIT_3;
                    case 6: return SoundClip.CORRECT_HIT_2;
                    case 7: return SoundClip.CORRECT_HIT_1;
                    default: return SoundClip.CORRECT_HIT_1;
                }
            }
        }
    }
}
