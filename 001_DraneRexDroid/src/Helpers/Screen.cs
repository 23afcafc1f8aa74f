/*
 * Reads the display metrics once, at construction, and always reports them in portrait terms, with
 * the shorter side as width. Conversions to dp use Xdpi/160 rather than the density Android
 * reports. InnerContentWidthScaleMultiplier compares the device's usable content width with a
 * fixed reference width so that layouts can scale to match. A static helper reads the status bar
 * height from the activity's visible window frame.
 */
using Android;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Text.Style;
using AndroidX.Core.Text;
using AndroidX.Core.Content;
using Org.W3c.Dom;
using Spans=Android.Text;
using DraneRex.Droid.Views;
using DraneRex.Shared;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Models;

namespace DraneRex.Droid.Helpers;

public class Screen : IScreen
{
    private const float _screenDpConstantW = 441;
    private const float _screenPxConstantW = 1080;

    private const float _screenDensityScaleConstant = 2.449284f;
    private const float _screenDensityScaleConstantRounded = 2.625f;
    /// <summary>
    /// The initial values of 160 and 1 are replaced in the constructor by the device's own metrics.
    /// </summary>
    public float Dpi { get; } = 160F;

    public float DpiScale { get; } = 1F;

    public float PreciseDpiScale { get; } = 1F;

    public float WidthPx { get; }
    public float WidthDp { get; }

    public float HeightPx { get; }
    public float HeightDp { get; }

    public float DensityDpi { get; }

    public float DensityScale { get; }

    public float InnerContentWidthScaleMultiplier { get; }

    public float WidthConstantDp
    {
        get
        {
            return _screenDpConstantW;
        }
    }
    public float WidthConstantPx
    {
        get
        {
            return _screenPxConstantW;
        }
    }

    public float DensityScaleConstant
    {
        get
        {
            return Screen._screenDensityScaleConstant;
        }
    }

    public float DensityScaleConstantRounded
    {
        get
        {
            return Screen._screenDensityScaleConstantRounded;
        }
    }

    public Screen()
    {
        Dpi = Android.App.Application.Context.Resources.DisplayMetrics.Xdpi;
        DpiScale = Android.App.Application.Context.Resources.DisplayMetrics.Density;
        // An Xdpi of 420 gives a precise scale of 2.625. This can differ from the rounded Density
        // value.
        PreciseDpiScale = Dpi/160F;

        var ScreenWidthPx = (float) Android.App.Application.Context.Resources.DisplayMetrics.WidthPixels;
        var ScreenHeightPx = (float) Android.App.Application.Context.Resources.DisplayMetrics.HeightPixels;

        // Width is always the shorter side, so the values stay the same in landscape.
        if(ScreenWidthPx <= ScreenHeightPx)
        {
            WidthPx = ScreenWidthPx;
            HeightPx = ScreenHeightPx;
        }
        else
        {
            WidthPx = ScreenHeightPx;
            HeightPx = ScreenWidthPx;
        }

        WidthDp = WidthPx/PreciseDpiScale;
        HeightDp = HeightPx/PreciseDpiScale;

        DensityDpi = Dpi;
        DensityScale = PreciseDpiScale;

        var innerHorizontalMarginsPixels = 2 * ResourceHelper.GetFloatDimensionInPrecisePixels(Resource.Dimension.innerMargin)
            + 2*ResourceHelper.GetFloatDimensionInPrecisePixels(Resource.Dimension.base_padding);

        var innerHorizontalMarginsDp = innerHorizontalMarginsPixels/DpiScale;

        var constantHorizontalMarginsDp = (2 * ResourceHelper.GetFloatDimensionInPrecisePixels(Resource.Dimension.standardInnerMargin)
            + 2*ResourceHelper.GetFloatDimensionInPrecisePixels(Resource.Dimension.standardBasePadding))/DpiScale;

        var widthConstantDpAdjusted = WidthConstantDp - constantHorizontalMarginsDp;
        var widthDpAdjusted = WidthDp - innerHorizontalMarginsDp;
        // Pixel margins are converted to dp with Density, and the result divides the device's
        // content width by the reference content width. With DensityScale and DpiScale both at
        // 2.5, 400 dp of device content against 400 dp of reference content gives 1.
        InnerContentWidthScaleMultiplier = DensityScale * widthDpAdjusted / widthConstantDpAdjusted / DpiScale;
    }

    public static int GetStatusBarHeight(Activity a)
    {
        if (a.Window != null) {
            Rect rectangle = new Rect();
            // The top edge of the visible frame sits below the status bar, so its Y coordinate is
            // taken as the bar's height. With no window, the method returns 0.
            a.Window.DecorView.GetWindowVisibleDisplayFrame(rectangle);
            var statusBarHeight = rectangle.Top;
            return statusBarHeight;
        }
        else
        {
            return 0;
        }
    }
}
