using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.GameConfig;

namespace DraneRex.Shared.GameObjects
{
    public static class SpriteExtensions
    {
        /// <summary>
        /// Fades the sprite in over animation over the next duration milleseconds.
        /// </summary>
        /// <returns>A handle to the newly created <see cref="GFXGameEngine.Tween"/></returns>
        /// <param name="spr">Spr.</param>
        public static Tween FadeIn(this ISprite spr) 
        {
            // Alpha is forced to 0 first, so the fade always starts from fully transparent even if
            // the sprite was already visible.
            spr.Alpha = 0;
            return spr.CreateTween(new TweenArgs { Target = spr, TweenValues = new TweenValues { Alpha = 1 }, Duration = Durations.TWEEN_TIME_FADE_IN_MS, TweenProperties = new TweenProperties { Ease = EaseType.OUT_SINE } });
        }

        public static Tween MakeAppear(this ISprite spr)
        {
            // The current scale is the target, so set the final scale before calling; the pop-in
            // starts 100 ms late and overshoots slightly.
            float toScale = spr.Scale;
            spr.Scale = 0;

            return spr.CreateTween(new TweenArgs { Target = spr, TweenValues = new TweenValues { Scale = toScale }, Duration = 300, TweenProperties = new TweenProperties { Ease = EaseType.OUT_BACK, Delay = 100 } });
        }

        /// <summary>
        /// Fades the sprite out over animation over the next duration milleseconds.
        /// </summary>
        /// <returns>A handle to the newly created <see cref="GFXGameEngine.Tween"/></returns>
        /// <param name="spr">Spr.</param>
        public static Tween FadeOut(this ISprite spr)
        {
            // Starts from the current alpha, with no reset beforehand.
            return spr.CreateTween(new TweenArgs { Target = spr, TweenValues = new TweenValues { Alpha = 0 }, Duration = Durations.TWEEN_TIME_FADE_OUT_MS, TweenProperties = new TweenProperties { Ease = EaseType.OUT_SINE } });
        }
    }
}
