// Not a stand-in for an Android type: the place where a host plugs the stand-in Android API into a
// running app. It holds the app (assembly, project folder, its Application), the fixed phone screen,
// the activity back stack, the attached windows and the main thread's looper: a queue on a virtual
// clock in milliseconds, which any thread may post to, and the SynchronizationContext and
// MainThread dispatcher that post there. Starting an activity, finishing one and showing a dialog
// are posted here, as Android does, and run when the host calls RunPending or Advance. What a person
// does with the phone is in AndroidHost.Person.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using SkiaSharp;
using SkiaSharp.Views.Android;

namespace Android.Runtime
{
    public static partial class AndroidHost
    {
        // The one fixed phone screen: 1080x1920 px at density 2.625 (420 dpi) with a 24dp status bar.
        public const int ScreenWidthPixels = 1080;
        public const int ScreenHeightPixels = 1920;
        public const float Density = 2.625f;
        public const int StatusBarHeightPixels = 63;

        static Assembly appAssembly;
        // The app project's folder: Resources/, Assets/ and Properties/AndroidManifest.xml.
        static readonly string appRoot = AppContext.BaseDirectory;
        static Resources resources;
        static Application application;
        static readonly List<(long Due, long Seq, Action Action)> queue = new List<(long, long, Action)>();
        static readonly AutoResetEvent posted = new AutoResetEvent(false);
        static readonly Looper looper = new Looper();
        static long seq, postsFromOtherThreads;
        static bool traversalScheduled;

        /// <summary>The app's assembly, where its generated Resource class is found. When it is not set,
        /// the loaded assemblies are searched for a Resource class with nested Layout and Id classes.</summary>
        public static Assembly AppAssembly
        {
            get => appAssembly;
            set
            {
                if (appAssembly != value)
                {
                    appAssembly = value;
                    resources = null;
                    application = null;
                }
            }
        }

        /// <summary>The phone's locales, as LocaleListCompat.ToLanguageTags gives them.</summary>
        public static string Locales { get; set; } = "en-US";

        public static int MainThreadId { get; set; } = Thread.CurrentThread.ManagedThreadId;

        public static Resources Resources => resources ??= new Resources(new ResourceTable(appAssembly, appRoot));

        /// <summary>The app's Application: its own subclass in AppAssembly if it declares one (made and
        /// created on first use, before any activity), otherwise a plain one.</summary>
        public static Application Application
        {
            get => application ?? CreateApplication();
            set => application = value;
        }

        /// <summary>The back stack, the top activity last.</summary>
        public static List<Activity> Activities { get; } = new List<Activity>();

        public static Activity CurrentActivity => Activities.Count > 0 ? Activities[Activities.Count - 1] : null;

        /// <summary>The windows on screen (activities' and dialogs'), bottom first.</summary>
        public static List<Window> Windows { get; } = new List<Window>();

        /// <summary>Milliseconds on the main thread's virtual clock.</summary>
        public static long Now { get; private set; }

        public static bool IsMainThread => Thread.CurrentThread.ManagedThreadId == MainThreadId;

        /// <summary>From any thread.</summary>
        public static void Post(Action action, long delayMillis = 0)
        {
            lock (queue)
            {
                queue.Add((Now + Math.Max(0, delayMillis), seq++, action));
            }
            if (!IsMainThread)
            {
                Interlocked.Increment(ref postsFromOtherThreads);
            }
            posted.Set();
        }

        /// <summary>In line on the main thread, otherwise posted to it.</summary>
        public static void RunOnMainThread(Action action)
        {
            if (IsMainThread)
            {
                action();
            }
            else
            {
                Post(action);
            }
        }

        /// <summary>Makes the calling thread the main thread: awaits on it, RunOnUiThread and
        /// MainThread.BeginInvokeOnMainThread from other threads come back through the queue.</summary>
        public static void UseThisThreadAsMain()
        {
            MainThreadId = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(looper);
            Xamarin.Essentials.MainThread.Dispatcher = RunOnMainThread;
        }

        /// <summary>Runs what is due now, including what that posts.</summary>
        public static void RunPending() => Advance(0);

        /// <summary>Moves the clock on, running what falls due in order.</summary>
        public static void Advance(long millis)
        {
            long end = Now + Math.Max(0, millis);

            while (true)
            {
                (long Due, long Seq, Action Action) next;
                lock (queue)
                {
                    if (queue.Count == 0)
                    {
                        break;
                    }
                    next = queue.OrderBy(i => i.Due).ThenBy(i => i.Seq).First();
                    if (next.Due > end)
                    {
                        break;
                    }
                    queue.Remove(next);
                }
                Now = Math.Max(Now, next.Due);
                next.Action();
            }
            Now = end;
        }

        /// <summary>Raises PaintSurface on the view's raster surface and returns the frame.</summary>
        public static SKImage DrawFrame(SKGLTextureView view) => view.DrawFrame()?.Snapshot();

        /// <summary>The first Application subclass in the app's assembly, made through the constructor
        /// that Xamarin.Android uses (or a parameterless one), then created. As on a phone, the app's
        /// private files folder (Personal) exists before it runs.</summary>
        static Application CreateApplication()
        {
            Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
            var type = appAssembly?.GetTypes().FirstOrDefault(t => t.IsSubclassOf(typeof(Application)) && !t.IsAbstract);
            if (type == null)
            {
                return application = new Application();
            }
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, new[] { typeof(IntPtr), typeof(JniHandleOwnership) });
            application = (Application)(ctor != null ? ctor.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }) : Activator.CreateInstance(type, true));
            application.OnCreate();
            return application;
        }

        internal static void StartActivity(Activity caller, Intent intent, int requestCode)
        {
            if (intent.ActivityType == null)
            {
                // What leaves the app (a browser, a store page, a settings screen) is printed.
                Console.WriteLine($"intent: {intent.Action} {intent.Data}");
                return;
            }
            Post(() => Launch(caller, intent, requestCode));
        }

        static void Launch(Activity caller, Intent intent, int requestCode)
        {
            var previous = CurrentActivity;
            var existing = Activities.LastOrDefault(a => a.GetType() == intent.ActivityType && !a.IsFinishing);
            bool clearTop = (intent.Flags & ActivityFlags.ClearTop) != 0, singleTop = (intent.Flags & ActivityFlags.SingleTop) != 0;

            if (existing != null && clearTop)
            {
                // Those above it go; it stays only with SingleTop, otherwise it is made anew.
                foreach (var above in Activities.Skip(Activities.IndexOf(existing) + 1).Reverse().ToList())
                {
                    Remove(above);
                }
                if (singleTop)
                {
                    existing.PerformRestart();
                    return;
                }
                Remove(existing);
            }
            else if (existing != null && ((intent.Flags & ActivityFlags.ReorderToFront) != 0 || (existing == previous && singleTop)))
            {
                if (existing != previous)
                {
                    previous.PerformPause();
                    Activities.Remove(existing);
                    Activities.Add(existing);
                    existing.PerformRestart();
                    previous.PerformStop();
                }
                return;
            }

            previous = CurrentActivity;
            previous?.PerformPause();
            var activity = (Activity)Activator.CreateInstance(intent.ActivityType);
            activity.Intent = intent;
            activity.Caller = caller;
            activity.RequestCode = requestCode;
            Activities.Add(activity);
            activity.PerformCreate();
            activity.PerformStartAndResume();
            previous?.PerformStop();
        }

        internal static void Finish(Activity activity)
        {
            Post(() =>
            {
                if (activity == CurrentActivity)
                {
                    activity.PerformPause();
                    Activities.Remove(activity);
                    CurrentActivity?.PerformRestart(activity);
                }
                Remove(activity);
            });
        }

        /// <summary>Off the stack, through whatever of pause, stop and destroy it has not had.</summary>
        static void Remove(Activity activity)
        {
            Activities.Remove(activity);
            activity.PerformDestroy();
        }

        sealed class Looper : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => AndroidHost.Post(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>A layout pass on every window, posted once however often layout is requested.</summary>
        internal static void ScheduleTraversal()
        {
            if (!traversalScheduled)
            {
                traversalScheduled = true;
                Post(() =>
                {
                    traversalScheduled = false;
                    foreach (var window in Windows.ToList())
                    {
                        window.LayOut();
                    }
                });
            }
        }
    }
}
