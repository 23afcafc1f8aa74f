// Stand-in for Android.Views.Animations. An animation changes nothing on screen; it keeps Android's
// timing: its listener hears start on the next main-thread turn after the start offset, and end once
// the duration has passed on AndroidHost's clock, or on the next turn when the animation is cleared.
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object
    {
        IAnimationListener listener;
        bool started, ended;

        public long Duration { get; set; }

        public long StartOffset { get; set; }

        public void SetAnimationListener(IAnimationListener listener) => this.listener = listener;

        internal void Start(View view)
        {
            started = ended = false;
            AndroidHost.Post(() =>
            {
                if (view.Animation == this && !started)
                {
                    started = true;
                    listener?.OnAnimationStart(this);
                    AndroidHost.Post(() =>
                    {
                        if (view.Animation == this)
                        {
                            view.Animation = null;
                            End(view);
                        }
                    }, Duration);
                }
            }, StartOffset);
        }

        internal void End(View view)
        {
            if (started && !ended)
            {
                ended = true;
                listener?.OnAnimationEnd(this);
            }
        }

        public interface IAnimationListener
        {
            void OnAnimationStart(Animation animation);
            void OnAnimationEnd(Animation animation);
            void OnAnimationRepeat(Animation animation);
        }
    }

    public static class AnimationUtils
    {
        /// <summary>Reads the anim XML for its timing: the root's start offset and the longest child
        /// (offset plus duration).</summary>
        public static Animation LoadAnimation(Context context, int id)
        {
            var root = context.Resources.GetXml(id);
            long Ms(System.Xml.Linq.XElement e, string name) => long.TryParse((string)e.Attribute(Attrs.Android + name), out long v) ? v : 0;
            return new Animation
            {
                StartOffset = Ms(root, "startOffset"),
                Duration = root.DescendantsAndSelf().Max(e => (e == root ? 0 : Ms(e, "startOffset")) + Ms(e, "duration")),
            };
        }
    }
}
