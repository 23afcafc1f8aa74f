// Not a stand-in for an Android type: what a person does with the stand-in phone, for the console
// host (stubs/AndroidHost) and the tests alike. Each call runs on the calling thread, which becomes
// the main thread, and returns once the app has settled: the main queue has run, with the virtual
// clock following real time, until for a short while no view on screen has been animating, the
// thread pool has had no more work than before and nothing has come from another thread. Views are
// named by their id's name (the `Resource.Id` field); rows of lists are numbered from 1.
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using SkiaSharp;
using SkiaSharp.Views.Android;

namespace Android.Runtime
{
    public static partial class AndroidHost
    {
        /// <summary>Real milliseconds without a post from another thread after which the app counts
        /// as settled, and the most that settling waits.</summary>
        const int QuietMillis = 100, SettleMillis = 5000;

        /// <summary>Starts the app afresh (its activities, if any, are destroyed first) with the named
        /// activity class, or the one marked MainLauncher, from AppAssembly.</summary>
        public static void Launch(string activity = null)
        {
            Launch(activity == null ? AppAssembly.GetTypes().Single(t => t.GetCustomAttributes(typeof(ActivityAttribute), false).Cast<ActivityAttribute>().Any(a => a.MainLauncher)) : ActivityType(activity));
        }

        public static void Launch(Type activity)
        {
            UseThisThreadAsMain();
            AppAssembly = activity.Assembly;
            foreach (var running in Enumerable.Reverse(Activities.ToList()))
            {
                Remove(running);
            }
            StartActivity(null, new Intent(Application, activity), -1);
            Settle();
        }

        /// <summary>Starts the named activity on top, as `am start` does.</summary>
        public static void Start(string activity)
        {
            UseThisThreadAsMain();
            StartActivity(null, new Intent(Application, ActivityType(activity)), -1);
            Settle();
        }

        /// <summary>The back key: cancels the top cancelable dialog, otherwise goes to the activity.</summary>
        public static void Back()
        {
            UseThisThreadAsMain();
            var activity = CurrentActivity;
            var dialog = (activity as AppCompatActivity)?.SupportFragmentManager.Shown.LastOrDefault();
            if (dialog != null)
            {
                if (dialog.Cancelable)
                {
                    dialog.Cancel();
                }
            }
            else
            {
                activity?.OnBackPressed();
            }
            Settle();
        }

        /// <summary>The home key: the app goes to the background.</summary>
        public static void Home()
        {
            UseThisThreadAsMain();
            Post(() => CurrentActivity?.PerformStop());
            Settle();
        }

        /// <summary>Back to the app from the recent apps.</summary>
        public static void Resume()
        {
            UseThisThreadAsMain();
            Post(() => CurrentActivity?.PerformRestart());
            Settle();
        }

        /// <summary>A tap in the middle of the view (in row N of a list when row > 0), scrolled into
        /// view first; it goes to whatever is on top there.</summary>
        public static void Tap(string id, int row = 0)
        {
            var (window, x, y) = Locate(FindView(id, row), null, null);
            Gesture(window, new[] { (x, y) }, 0);
        }

        /// <summary>A tap at a point of the view, in its pixels.</summary>
        public static void Touch(string id, float x, float y)
        {
            var (window, wx, wy) = Locate(FindView(id), x, y);
            Gesture(window, new[] { (wx, wy) }, 0);
        }

        /// <summary>A finger put down at one point of the view and moved to another over about
        /// half a second.</summary>
        public static void Drag(string id, float x1, float y1, float x2, float y2)
        {
            var view = FindView(id);
            var (window, wx1, wy1) = Locate(view, x1, y1);
            var (_, wx2, wy2) = Locate(view, x2, y2);
            Gesture(window, new[] { (wx1, wy1), (wx2, wy2) }, 30);
        }

        /// <summary>Lets this much time pass, real and virtual, running the main thread meanwhile.</summary>
        public static void Wait(long millis)
        {
            UseThisThreadAsMain();
            Pass(millis, false);
        }

        /// <summary>Waits until the condition holds, at most the timeout; whether it came to hold.</summary>
        public static bool WaitUntil(Func<bool> condition, long timeoutMillis = 10000)
        {
            UseThisThreadAsMain();
            for (var clock = Stopwatch.StartNew(); !condition(); Pass(20, false))
            {
                if (clock.ElapsedMilliseconds > timeoutMillis)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>The canvas view's current frame, saved as PNG.</summary>
        public static void Shot(string id, string file)
        {
            UseThisThreadAsMain();
            var view = FindView(id) as SKGLTextureView ?? throw new ArgumentException($"{id} is not a canvas");
            using (var image = DrawFrame(view) ?? throw new ArgumentException($"{id} has no surface"))
            using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
            using (var stream = File.Create(file))
            {
                data.SaveTo(stream);
            }
        }

        /// <summary>What is on screen: the top activity, then its open dialogs, each with its visible
        /// views, one a line: id name (or -), class, text and state; list rows numbered.</summary>
        public static string Screen()
        {
            var text = new StringBuilder();
            if (CurrentActivity?.IsVisible != true)
            {
                text.Append(CurrentActivity == null ? "home screen\n" : $"home screen ({CurrentActivity.GetType().Name} in the background)\n");
            }
            foreach (var (title, window) in ShownWindows())
            {
                text.Append(title).Append('\n');
                Describe(window.DecorView, text, "  ");
            }
            return text.ToString();
        }

        /// <summary>The visible view with this id name, in the top window that has one; with row > 0,
        /// the one inside that row of a list.</summary>
        public static View FindView(string id, int row = 0)
        {
            UseThisThreadAsMain();
            return Enumerable.Reverse(ShownWindows()).Select(w => Find(w.Window.DecorView, id, row)).FirstOrDefault(v => v != null)
                ?? throw new ArgumentException(row > 0 ? $"no {id} in row {row} on screen" : $"no {id} on screen");
        }

        static Type ActivityType(string name)
        {
            return AppAssembly.GetTypes().FirstOrDefault(t => t.IsSubclassOf(typeof(Activity)) && (string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase) || t.FullName == name))
                ?? throw new ArgumentException($"no activity {name}");
        }

        /// <summary>The top activity's window and its dialogs' windows, bottom first, while it is on screen.</summary>
        static List<(string Title, Window Window)> ShownWindows()
        {
            var shown = new List<(string, Window)>();
            var activity = CurrentActivity;
            if (activity?.IsVisible == true)
            {
                shown.Add((activity.GetType().Name, activity.Window));
                if (activity is AppCompatActivity compat)
                {
                    shown.AddRange(compat.SupportFragmentManager.Shown.Where(d => d.Dialog != null).Select(d => ("dialog " + d.GetType().Name, d.Dialog.Window)));
                }
            }
            return shown;
        }

        static View Find(View view, string id, int row)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                return null;
            }
            if (row == 0 && NameOf(view.Id) == id)
            {
                return view;
            }
            if (view is RecyclerView list && row > 0)
            {
                var item = list.Children.Where(c => c.Visibility == ViewStates.Visible).ElementAtOrDefault(row - 1);
                return item == null ? null : Find(item, id, 0);
            }
            return (view as ViewGroup)?.Children.Select(c => Find(c, id, row)).FirstOrDefault(v => v != null);
        }

        static void Describe(View view, StringBuilder text, string indent)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                return;
            }
            var parts = new List<string> { NameOf(view.Id) ?? "-", view.GetType().Name };
            if (view is TextView textView && textView.Text.Length > 0)
            {
                parts.Add("\"" + textView.Text.Replace("\n", "\\n") + "\"");
            }
            if (view is CompoundButton button)
            {
                parts.Add(button.Checked ? "checked" : "unchecked");
            }
            if (view is ProgressBar bar)
            {
                parts.Add($"progress {bar.Progress}/{bar.Max}");
            }
            if (view is ImageView image && image.Drawable != null && NameOf(image.Drawable.ResourceId) is string drawable)
            {
                parts.Add("@drawable/" + drawable);
            }
            if (view is SKGLTextureView)
            {
                parts.Add($"{view.Width}x{view.Height}");
            }
            if (!view.Enabled)
            {
                parts.Add("disabled");
            }
            if (parts[0] != "-" || parts.Count > 2)
            {
                text.Append(indent).Append(string.Join(" ", parts)).Append('\n');
            }
            int row = 0;
            foreach (var child in (view as ViewGroup)?.Children ?? Enumerable.Empty<View>())
            {
                if (view is RecyclerView && child.Visibility == ViewStates.Visible)
                {
                    text.Append(indent).Append($"  row {++row}\n");
                    Describe(child, text, indent + "    ");
                }
                else
                {
                    Describe(child, text, indent);
                }
            }
        }

        static string NameOf(int id)
        {
            try
            {
                return id > 0 ? Resources.Table.NameOf(id).Name : null;
            }
            catch (Content.Res.Resources.NotFoundException)
            {
                return null;
            }
        }

        /// <summary>Scrolls the view's lists and scroll views to show it, then gives its window and the
        /// point (the middle, or x, y of the view) in the window's pixels. Only the top window takes touches.</summary>
        static (Window Window, float X, float Y) Locate(View view, float? x, float? y)
        {
            for (var scroller = view.Parent; scroller != null; scroller = scroller.Parent)
            {
                if (scroller is ScrollView || scroller is RecyclerView)
                {
                    float top = Position(view, scroller).Y, bottom = top + Math.Min(view.Height, scroller.Height);
                    int content = scroller.Children.Select(c => c.Bottom).DefaultIfEmpty(0).Max() + scroller.PaddingBottom;
                    int scroll = scroller.ScrollY + (int)(top < 0 ? top : Math.Max(0, bottom - scroller.Height));
                    scroller.ScrollY = Math.Clamp(scroll, 0, Math.Max(0, content - scroller.Height));
                }
            }
            var root = view;
            while (root.Parent != null)
            {
                root = root.Parent;
            }
            var windows = ShownWindows();
            var window = windows.Last().Window;
            if (window.DecorView != root)
            {
                throw new ArgumentException($"{NameOf(view.Id)} is behind {windows.Last().Title}");
            }
            var (left, topInWindow) = Position(view, null);
            float wx = left + (x ?? view.Width / 2f), wy = topInWindow + (y ?? view.Height / 2f);
            if (wx < 0 || wy < 0 || wx >= root.Width || wy >= root.Height)
            {
                throw new ArgumentException($"{NameOf(view.Id)} is off the screen");
            }
            return (window, wx, wy);
        }

        /// <summary>Where the view's top left is within an ancestor (or its window), scrolling counted.</summary>
        static (float X, float Y) Position(View view, View ancestor)
        {
            float x = 0, y = 0;
            for (var v = view; v != ancestor && v.Parent != null; v = v.Parent)
            {
                x += v.Left;
                y += v.GetY() - v.Parent.ScrollY;
            }
            return (x, y);
        }

        /// <summary>Down at the first point, a Move toward the last point every frame for the given
        /// number of frames, and Up at the last; then the app settles.</summary>
        static void Gesture(Window window, (float X, float Y)[] points, int moves)
        {
            UseThisThreadAsMain();
            var (x1, y1) = points[0];
            var (x2, y2) = points[points.Length - 1];
            long down = Now;
            window.DecorView.DispatchTouchEvent(MotionEvent.Obtain(down, Now, MotionEventActions.Down, x1, y1, 0));
            for (int i = 1; i <= moves; i++)
            {
                Pass(SKGLTextureView.FrameMillis, false);
                window.DecorView.DispatchTouchEvent(MotionEvent.Obtain(down, Now, MotionEventActions.Move, x1 + (x2 - x1) * i / moves, y1 + (y2 - y1) * i / moves, 0));
            }
            window.DecorView.DispatchTouchEvent(MotionEvent.Obtain(down, Now, MotionEventActions.Up, x2, y2, 0));
            Settle();
        }

        static void Settle() => Pass(SettleMillis, true);

        static bool Animating(View view) => view.Animation != null || (view as ViewGroup)?.Children.Any(Animating) == true;

        /// <summary>Pool threads at work (Task.Run, async database calls, a test runner's own).</summary>
        static int BusyPoolThreads()
        {
            ThreadPool.GetAvailableThreads(out int available, out _);
            ThreadPool.GetMaxThreads(out int max, out _);
            return max - available;
        }

        /// <summary>Runs the main queue for up to the given real time, the virtual clock following it;
        /// when untilQuiet, it stops once for QuietMillis no view on screen has been animating, the
        /// thread pool has had no more work than when it began and nothing has been posted from
        /// another thread.</summary>
        static void Pass(long millis, bool untilQuiet)
        {
            var clock = Stopwatch.StartNew();
            long start = Now, posts = -1, quietFrom = 0;
            int busyBefore = BusyPoolThreads();
            while (true)
            {
                long elapsed = Math.Min(clock.ElapsedMilliseconds, millis);
                Advance(start + elapsed - Now);
                if (Interlocked.Read(ref postsFromOtherThreads) != posts || BusyPoolThreads() > busyBefore || ThreadPool.PendingWorkItemCount > 0 || (untilQuiet && ShownWindows().Any(w => Animating(w.Window.DecorView))))
                {
                    posts = Interlocked.Read(ref postsFromOtherThreads);
                    quietFrom = elapsed;
                }
                if (elapsed >= millis || (untilQuiet && elapsed - quietFrom >= QuietMillis))
                {
                    return;
                }
                long next;
                lock (queue)
                {
                    next = queue.Count == 0 ? long.MaxValue : queue.Min(i => i.Due) - Now;
                }
                posted.WaitOne((int)Math.Clamp(Math.Min(next, millis - elapsed), 1, QuietMillis));
            }
        }
    }
}
