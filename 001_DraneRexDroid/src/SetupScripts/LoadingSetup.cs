/*
 * Runs Android app start-up and resume handling. Static LoadDependencies places platform helpers
 * on ThisDevice, sets both database paths and registers service factories in ServiceContainer. An
 * instance's LoadApp queues ValuesSetup.Init on the main thread and awaits
 * CrossPlatformLoader.Init, relaying the loader's progress to its own UpdateMessage event. It then
 * sets the shared finished flag under a lock and raises LoadingComplete. That static flag is
 * shared by every instance and by the lifecycle handlers: instances created after loading skip the
 * start-up state, and resume refreshes screen and resource state only once loading has finished.
 */
using System;
using System.Threading.Tasks;
using Android.OS;
using DraneRex.Shared.ViewModels;
using DraneRex.Droid.Helpers;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;

using Xamarin.Essentials;

namespace DraneRex.Droid.SetupScripts
{
    public class LoadingSetup
    {
        /// <summary>
        /// Static, so shared by all instances. Written only at the end of LoadApp, and always under
        /// _loadingLock.
        /// </summary>
        private static bool _finishedLoading = false;
        public static bool FinishedLoading
        {
            get { lock (_loadingLock) { return _finishedLoading; } }
        }
        /// <summary>
        /// Set on suspend and cleared on a resume that acts, so only the first resume after a
        /// suspend does the refresh. Read and written without the lock.
        /// </summary>
        public static bool AppIsInTemporarySuspendedState = false;
        private static readonly object _loadingLock = new object();

        public bool IsAppStartUpSequence { get; set; } = true;

        public event EventHandler<CrossPlatformLoader.UpdateMessageEventArgs> UpdateMessage;
        public event EventHandler LoadingComplete;

        /// <summary>
        /// An instance created after an earlier LoadApp has finished starts out of the start-up
        /// sequence.
        /// </summary>
        public LoadingSetup()
        {
            if (FinishedLoading)
            {
                IsAppStartUpSequence = false;
            }
        }

        private void App_UpdateMessage(object sender, CrossPlatformLoader.UpdateMessageEventArgs e)
        {
            CreateMessageEvent(e.Message, e.Progress);
        }

        /// <summary>
        /// Posts to the main thread so UpdateMessage handlers can update the UI. The call returns
        /// before handlers run, and the event is read when the post runs, not when it is queued.
        /// </summary>
        private void CreateMessageEvent(string message, int progress = 0)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                var messageEventArgs = new CrossPlatformLoader.UpdateMessageEventArgs()
                {
                    Message = message,
                    Progress = progress
                };

                UpdateMessage?.Invoke(this, messageEventArgs);
            });
        }

        public static void LoadDependencies()
        {
            // install all platform depedent interface dependencies 
            ThisDevice.ResourceHelper = new ResourceHelper();

            ThisDevice.Screen = new Screen();

            // SDK version numbers at https://developer.android.com/guide/topics/manifest/uses-sdk-element
            ThisDevice.IsLowSpec = Build.VERSION.SdkInt > BuildVersionCodes.P ? false : true;

            // set up database interfaces
            DatabaseManager.SetDatabasePath(DataBaseType.CONTENT_DATA,
                System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), Shared.Config.MainConfig.CurrentContentDatabaseFilename));
            DatabaseManager.SetDatabasePath(DataBaseType.SAVE_DATA,
                System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), Shared.Config.MainConfig.CurrentUserDataDatabaseFilename));

            // Runs after both paths are set.
            DatabaseManager.InitiDictionary();

            // set up ServiceContainer interfaces
            ServiceContainer.Register<IFileAccessHelper>(() => new FileAccessHelper());
            ServiceContainer.Register<IAppSettingsHelper>(() => new AppSettingsInterface());
            ServiceContainer.Register<IFirebaseAnalyticsService>(() => new FirebaseAnalyticsService());
        }

        public async Task LoadApp()
        {
            // Important: needs to be done on main thread in case it's slow
            // invocation proper (but without task completion guarantee...
            // so make sure completion is done)
            MainThread.BeginInvokeOnMainThread(() => {
                ValuesSetup.Init();
                CreateMessageEvent("ValuesSetup.Init()", 5);
            });

            #region WATCHED
            CrossPlatformLoader crossPlatformLoader = new CrossPlatformLoader();
            // Subscribed only while Init is awaited, so loader messages after that no longer reach
            // this instance.
            crossPlatformLoader.UpdateMessage += App_UpdateMessage;
            await crossPlatformLoader.Init();
            crossPlatformLoader.UpdateMessage -= App_UpdateMessage;
            #endregion

            this.IsAppStartUpSequence = false;

            // Reports progress 90 once the loader is done.
            CreateMessageEvent("LOADING COMPLETE", 90);

            // Important again: flag should be set BEFORE firing event
            // as the event handler uses that internally... also, make
            // sure completion is done
            lock (_loadingLock) 
            {
                _finishedLoading = true;
            }

            // Queued after the flag is set, so handlers checking FinishedLoading see true. The
            // sender is null, not this instance.
            MainThread.BeginInvokeOnMainThread(() => { LoadingComplete?.Invoke(null, new EventArgs()); });
        }

        #region Lifecycle
        public static void OnApplicationSuspended()
        {
            CrossPlatformLoader.OnApplicationSuspended();

            AppIsInTemporarySuspendedState = true;
        }

        public static void OnApplicationResumed()
        {
            // Copies the flag under the lock, then tests the copy outside it. A resume before
            // loading has finished does nothing and leaves the suspended flag set.
            bool finishedLoading = false;
            lock (_loadingLock)
            {
                finishedLoading = _finishedLoading;
            }

            if (finishedLoading && AppIsInTemporarySuspendedState)
            {
                AppIsInTemporarySuspendedState = false;

                // Replaces Screen with a fresh instance and clears the resource helper's cache
                // before the loader's own resume handling.
                ThisDevice.Screen = new Screen();
                ThisDevice.ResourceHelper.ResetCache();

                CrossPlatformLoader.OnApplicationResumed();
            }
        }
        #endregion
    }
}
