namespace DraneRex.Shared.Interfaces
{
    /// <summary>
    /// Read-only metrics the platform supplies; shared code cannot set them, so sizing derives from
    /// these values.
    /// </summary>
    public interface IScreen
    {
        /// <summary>Good candidate usage to shrink UI on HDPI or XXHDPI displays for example.</summary>
        float DpiScale { get; }

        float Dpi { get; }
        float PreciseDpiScale { get; }

        /// <summary>Good candidate usage to shrink UI on HDPI or XXHDPI displays for example.</summary>
        float DensityScale { get; }

        /// <summary>Good candidate usage to shrink UI on HDPI or XXHDPI displays for example.</summary>
        float DensityDpi { get; }

        /// <summary>Good candidate usage to shrink UI on HDPI or XXHDPI displays for example.</summary>
        float DensityScaleConstant { get; }

        /// <summary>Good candidate usage to shrink UI on HDPI or XXHDPI displays for example.</summary>
        float DensityScaleConstantRounded { get; }

        /// <summary>Good candidate usage for near uniform sizing percieved on phones/tablets/desktops. 
        /// Use with <see cref="WidthConstantPx"/>.</summary>
        float WidthConstantDp { get; }

        /// <summary>Density Independant Pixels (not real pixels) at runtime. No real pixels!</summary>
        float HeightDp { get; }

        /// <summary>Pixels at runtime.</summary>
        float HeightPx { get; }

        /// <summary>Good candidate usage for near uniform sizing percieved on phones/tablets/desktops. 
        /// Use with <see cref="WidthConstantDp"/>.</summary>
        float WidthConstantPx { get; }

        /// <summary>Density Independant Pixels (not real pixels) at runtime. No real pixels!</summary>
        float WidthDp { get; }

        /// <summary>Pixels at runtime.</summary>
        float WidthPx { get; }
        float InnerContentWidthScaleMultiplier { get; }
    }
}
