// Stand-in for Android.App (Activity, Application, Dialog, Result, ActivityAttribute). The lifecycle
// is driven by AndroidHost: starting and finishing are posted, and the window is attached (its views
// get OnAttachedToWindow) when the activity first resumes.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0, Ok = -1, FirstUser = 1,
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

    public partial class Application : Context
    {
        /// <summary>The application context, shared by the whole app.</summary>
        public static Context Context => AndroidHost.Application;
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

        internal Activity Caller { get; set; }
        internal int RequestCode { get; set; } = -1;
        internal Result ResultCode { get; private set; } = Result.Canceled;
        internal Intent ResultData { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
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
        public void RunOnUiThread(Action action)
        {
            if (AndroidHost.IsMainThread)
            {
                action();
            }
            else
            {
                AndroidHost.Post(action);
            }
        }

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
                OnStop();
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
