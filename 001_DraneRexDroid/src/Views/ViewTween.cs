/*
 * Plays a tween animation loaded from a resource on one view. The view is made visible first, and
 * an optional visibility is applied when the animation ends. Each Tween call clears and disposes
 * any previous animation before starting a new one, so one instance runs one animation at a time.
 * A nested listener forwards start, repeat, cancel and end to this object's events, with the view
 * as sender; on end it applies the stored visibility and then calls Destroy.
 */
using Android.Content;
using Android.Views;
using Android.Views.Animations;

namespace DraneRex.Droid.Views
{
    public class ViewTween
    {
        Animation animation = null;
        /// <summary>
        /// Visibility applied at the end of the animation; null leaves the view visible.
        /// </summary>
        ViewStates? PostTweenViewState;
        View view = null;
        Context context = null;

        public event ViewTweenEventHandler AnimationEnd = null;
        public event ViewTweenEventHandler AnimationStart = null;
        public event ViewTweenEventHandler AnimationRepeat = null;
        public event ViewTweenEventHandler AnimationCancel = null;

        public ViewTween(Context context, View view)
        {
            this.view = view;
            this.context = context;
        }

        public void Tween(int tweenResourceId, ViewStates? postTweenViewState = null)
        {
            Tween(tweenResourceId, 0, postTweenViewState);
        }

        public void Tween(int tweenResourceId, long startOffset, ViewStates? postTweenViewState = null)
        {
            // Clearing the view first also stops an animation that was started on it elsewhere.
            view.ClearAnimation();
            Destroy();

            // The view is shown up front so the animation can be seen; any end state comes from
            // postTweenViewState.
            view.Visibility = ViewStates.Visible;
            PostTweenViewState = postTweenViewState;
            animation = AnimationUtils.LoadAnimation(context, tweenResourceId);

            if (animation != null)
            {
                animation.SetAnimationListener(new OnAnimationEvent(view, this));

                // Zero or negative offsets keep the offset defined in the resource.
                if (startOffset > 0)
                {
                    animation.StartOffset = startOffset;
                }
                view.StartAnimation(animation);
            }
        }

        public void Destroy()
        {
            if (animation != null)
            {
                view.ClearAnimation();
                // Disposing releases the animation's Java peer, and the null marks that no
                // animation is running.
                animation.Dispose();
                animation = null;
            }
        }

        /// <summary>
        /// Keeps the tween rather than a copy of its state, so PostTweenViewState is read when the
        /// animation ends.
        /// </summary>
        class OnAnimationEvent : Java.Lang.Object, Animation.IAnimationListener
        {
            private View v = null;
            private ViewTween tween = null;

            public OnAnimationEvent(View view, ViewTween tween)
            {
                v = view;
                this.tween = tween;
            }

            public void OnAnimationEnd(Animation animation)
            {
                if (tween.PostTweenViewState.HasValue)
                {
                    v.Visibility = tween.PostTweenViewState.Value;
                }
                // End handlers run before Destroy, which clears whatever animation the tween holds
                // at that moment.
                tween.AnimationEnd?.Invoke(v, tween);
                tween.Destroy();
            }

            public void OnAnimationCancel(Animation animation)
            {
                // Cancel only raises the event; visibility and the stored animation are left as
                // they are.
                tween.AnimationCancel?.Invoke(v, tween);
            }

            public void OnAnimationRepeat(Animation animation)
            {
                tween.AnimationRepeat?.Invoke(v, tween);
            }

            public void OnAnimationStart(Animation animation)
            {
                tween.AnimationStart?.Invoke(v, tween);
            }
        }
    }
}
