using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using DraneRex.Droid.SetupScripts;

namespace DraneRex.Droid
{
    /// <summary>
    /// Tells the shared code when the whole app goes to the background and comes back, by counting
    /// the app's started activities: moving between its own screens starts the next one before the
    /// last one stops, so the count falls to 0 only when none is on screen.
    /// </summary>
    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        private int startedActivityCount = 0;

        public MainApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            RegisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityStarted(Activity activity)
        {
            // The resume is ignored at the first start, before loading has finished.
            if (++startedActivityCount == 1)
            {
                LoadingSetup.OnApplicationResumed();
            }
        }

        public void OnActivityStopped(Activity activity)
        {
            if (--startedActivityCount == 0)
            {
                LoadingSetup.OnApplicationSuspended();
            }
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState) { }

        public void OnActivityResumed(Activity activity) { }

        public void OnActivityPaused(Activity activity) { }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }

        public void OnActivityDestroyed(Activity activity) { }
    }
}
