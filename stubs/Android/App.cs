// Stand-in for Android.App (Activity, Application with its activity-lifecycle callbacks, Dialog,
// Result, ActivityAttribute). The lifecycle is driven by AndroidHost: starting and finishing are
// posted, the window is attached (its views get OnAttachedToWindow) when the activity first resumes,
// and it is on screen from its resume to its stop. Activity's own OnCreate, OnStart... tell the
// Application's callbacks, as the real ones do when a subclass calls base.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0, Ok = -1,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    public class Application : Context
    {
        readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

        public Application() { }

        /// <summary>
        /// Both arguments are ignored in this stub, whereas in Xamarin.Android this constructor
        /// wraps an existing Java object from its handle.
        /// </summary>
        protected Application(IntPtr javaReference, JniHandleOwnership transfer) { }

        /// <summary>The application context, shared by the whole app.</summary>
        public static Context Context => AndroidHost.Application;

        /// <summary>Called once, before any activity is created.</summary>
        public virtual void OnCreate() { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => callbacks.Add(callback);

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            foreach (var callback in callbacks.ToArray())
            {
                call(callback);
            }
        }

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityStarted(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityStopped(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityDestroyed(Activity activity);
        }
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        public Dialog(Context context)
        {
            Window = new Window(context, true);
        }

        public Window Window { get; }
    }

    public class Activity : Context
    {
        bool started, resumed, destroyed;

        public Activity()
        {
            Window = new Window(this, false);
        }

        public Intent Intent { get; set; }

        public Window Window { get; }

        public bool IsFinishing { get; private set; }

        /// <summary>On screen: from its resume to its stop.</summary>
        internal bool IsVisible { get; private set; }

        internal Activity Caller { get; set; }
        internal int RequestCode { get; set; } = -1;
        internal Result ResultCode { get; private set; } = Result.Canceled;
        internal Intent ResultData { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) => AndroidHost.Application.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        protected virtual void OnStart() => AndroidHost.Application.Dispatch(c => c.OnActivityStarted(this));
        protected virtual void OnRestart() { }
        protected virtual void OnResume() => AndroidHost.Application.Dispatch(c => c.OnActivityResumed(this));
        protected virtual void OnPause() => AndroidHost.Application.Dispatch(c => c.OnActivityPaused(this));
        protected virtual void OnStop() => AndroidHost.Application.Dispatch(c => c.OnActivityStopped(this));
        protected virtual void OnDestroy() => AndroidHost.Application.Dispatch(c => c.OnActivityDestroyed(this));
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

        public virtual void OnBackPressed() => Finish();

        public void SetContentView(int layoutResID)
        {
            var content = Window.Content;
            content.RemoveAllViews();
            LayoutInflater.From(this).Inflate(layoutResID, content, true);
        }

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public override void StartActivity(Intent intent) => AndroidHost.StartActivity(this, intent, -1);

        public void StartActivityForResult(Intent intent, int requestCode) => AndroidHost.StartActivity(this, intent, requestCode);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public void Finish()
        {
            IsFinishing = true;
            AndroidHost.Finish(this);
        }

        /// <summary>In line on the main thread, otherwise posted to it.</summary>
        public void RunOnUiThread(Action action) => AndroidHost.RunOnMainThread(action);

        /// <summary>
        /// The saved state is always null here, so an activity is never recreated from a saved
        /// bundle, whereas Android passes the saved bundle to OnCreate when it recreates an
        /// activity.
        /// </summary>
        internal void PerformCreate() => OnCreate(null);

        /// <summary>Start, the result of an activity that this one started for a result and that has
        /// just finished, then resume; the window is attached on the first resume.</summary>
        internal void PerformStartAndResume(Activity finished = null)
        {
            if (!started)
            {
                started = true;
                OnStart();
            }
            if (finished != null && finished.Caller == this && finished.RequestCode >= 0)
            {
                OnActivityResult(finished.RequestCode, finished.ResultCode, finished.ResultData);
            }
            if (!resumed)
            {
                resumed = true;
                OnResume();
            }
            Window.Attach();
            IsVisible = true;
        }

        internal void PerformRestart(Activity finished = null)
        {
            if (!started)
            {
                OnRestart();
            }
            PerformStartAndResume(finished);
        }

        internal void PerformPause()
        {
            if (resumed)
            {
                resumed = false;
                OnPause();
            }
        }

        internal void PerformStop()
        {
            PerformPause();
            if (started)
            {
                started = false;
                IsVisible = false;
                OnStop();
                if (!IsFinishing)
                {
                    // Callbacks get a new, empty Bundle, whereas on Android the bundle passed to
                    // OnActivitySaveInstanceState carries the state the activity has saved into
                    // it.
                    AndroidHost.Application.Dispatch(c => c.OnActivitySaveInstanceState(this, new Bundle()));
                }
            }
        }

        internal void PerformDestroy()
        {
            PerformStop();
            if (!destroyed)
            {
                destroyed = true;
                IsFinishing = true;
                OnDestroy();
                (this as AndroidX.AppCompat.App.AppCompatActivity)?.SupportFragmentManager.DismissAll();
                Window.Detach();
            }
        }
    }
}
