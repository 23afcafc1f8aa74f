// Stand-in for the application side of Android.App: the [Application] attribute, Application's
// constructors and OnCreate, and its activity-lifecycle callbacks (Application.IActivityLifecycleCallbacks,
// RegisterActivityLifecycleCallbacks). DispatchActivityLifecycle is for the activity lifecycle to call
// as an activity is created, started, resumed, paused, stopped and destroyed, in Android's order.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
    }

    public partial class Application
    {
        readonly List<IActivityLifecycleCallbacks> lifecycleCallbacks = new List<IActivityLifecycleCallbacks>();

        public Application() { }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer) { }

        /// <summary>Called once, before any activity of the app is created.</summary>
        public virtual void OnCreate() { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => lifecycleCallbacks.Add(callback);

        internal void DispatchActivityLifecycle(Action<IActivityLifecycleCallbacks> call)
        {
            foreach (var callback in lifecycleCallbacks.ToArray())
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
}
