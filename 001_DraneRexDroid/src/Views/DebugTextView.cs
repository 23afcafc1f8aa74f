using System;
using System.Text;
using System.Threading;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using DraneRex.Shared.Config;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.ViewModels;
using Xamarin.Essentials;

namespace DraneRex.Droid.Views
{
    /// <summary>
    /// On-screen debug text for the menu screens. While resumed it refreshes once a second: memory
    /// in use and the last engine message when MainConfig.Debug.IsDebugStatsShown is set, and the
    /// loader's debug log when IsOnScreenDebugLoggerEnabled is set. The screens show it only when
    /// one of those flags is set, and they call Resume and Pause either way, so a hidden view does
    /// not refresh.
    /// </summary>
    public class DebugTextView : TextView
    {
        private const int UpdateIntervalMs = 1000;
        private Timer updateTimer;

        public DebugTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void Resume()
        {
            if (Visibility != ViewStates.Visible)
            {
                return;
            }
            updateTimer?.Dispose();
            updateTimer = new Timer(_ => MainThread.BeginInvokeOnMainThread(UpdateText), null, 0, UpdateIntervalMs);
        }

        public void Pause()
        {
            updateTimer?.Dispose();
            updateTimer = null;
        }

        private void UpdateText()
        {
            var text = new StringBuilder();

            if (MainConfig.Debug.IsDebugStatsShown)
            {
                text.AppendLine($"Mem: {GC.GetTotalMemory(false) / 1048576f:n3}M {DebugText.LastMessage}");
            }
            if (MainConfig.Debug.IsOnScreenDebugLoggerEnabled)
            {
                text.Append(CrossPlatformLoader.DebugText);
            }

            Text = text.ToString();
        }
    }
}
