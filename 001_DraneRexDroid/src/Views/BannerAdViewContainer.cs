/*
 * Hosts one banner ad view inside a frame layout. The first RefreshAdView call made while banners
 * are enabled creates the ad view through AdManager, and later calls only resume it. When no ad
 * view can be created, or banners are disabled, SetAsNoBannerDisplayed removes the ad and shrinks
 * the container to a small fixed footprint height. Pause, Resume and Destroy pass the host's
 * lifecycle on to the ad view, and Destroy clears the field so the next refresh builds a new view.
 */
using System;
using Android.Content;
using Android.Gms.Ads;
using Android.Runtime;
using DraneRex.Droid.Helpers;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace DraneRex.Droid.Views
{
    public class BannerAdViewContainer : FrameLayout
    {
        /// <summary>
        /// Null until an ad view has been created and added; Destroy sets it back to null.
        /// </summary>
        private AdView bannerAdView = null;

        public BannerAdViewContainer(Context context) : base(context) { }
        public BannerAdViewContainer(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public BannerAdViewContainer(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        public BannerAdViewContainer(IntPtr a, JniHandleOwnership b) : base(a, b) { }

        public void RefreshAdView(string bannerUnitId)
        {
            // Only the first call, or the first after Destroy, creates and loads an ad; after that
            // bannerUnitId is ignored and the existing view is resumed.
            if (bannerAdView == null && AdManager.IsBannerAdsEnabled())
            {
                bannerAdView = AdManager.GetBannerAdView(Android.App.Application.Context, bannerUnitId);

                if (bannerAdView != null)
                {
                    // Full parent width, with the height wrapping the ad's own size.
                    AddView(bannerAdView, new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
                    bannerAdView.LoadAd(AdManager.RequestBannerAd());
                }
                else
                {
                    SetAsNoBannerDisplayed();
                }
            }
            else if (AdManager.IsBannerAdsEnabled())
            {
                bannerAdView?.Resume();
            }
            else
            {
                // Banners are disabled, so any existing ad view is torn down here.
                SetAsNoBannerDisplayed();
            }
        }

        public void SetAsNoBannerDisplayed()
        {
            Destroy();
            var layoutParams = LayoutParameters;

            if (layoutParams != null)
            {
                // The height changes only once the container has layout parameters, which it has
                // after being placed in a parent; the parameters must be reassigned for the new
                // height to apply.
                layoutParams.Height = ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.small_footprint_ad_height);
                LayoutParameters = layoutParams;
            }
        }

        public void Resume()
        {
            bannerAdView?.Resume();
        }

        public void Pause()
        {
            bannerAdView?.Pause();
        }

        public void Destroy()
        {
            if (bannerAdView != null)
            {
                // The view is removed from the hierarchy before it is paused and destroyed.
                RemoveView(bannerAdView);
            }
            bannerAdView?.Pause();
            bannerAdView?.Destroy();
            bannerAdView = null;
        }
    }
}
