// Stand-in for Android.OS, Android.Runtime, Android.Net and Android.Util, and for namespaces that the
// app only names in using lines (one empty type each, so that the namespace exists).
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Android.Runtime;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public bool GetBoolean(string key, bool defaultValue) => values.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;

        public void PutFloat(string key, float value) => values[key] = value;

        public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;

        public void PutString(string key, string value) => values[key] = value;

        public int GetInt(string key, int defaultValue) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;

        public void PutInt(string key, int value) => values[key] = value;
    }

    public enum BuildVersionCodes
    {
        M = 23, O = 26, P = 28, Q = 29,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The stand-in phone runs Android 10.</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute
    {
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string uri;

        Uri(string uri) { this.uri = uri; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => uri;
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
    }

    /// <summary>The attributes of one layout element; values are read resolved (@string/x, @dimen/y).</summary>
    internal class Attrs : IAttributeSet
    {
        public static readonly XNamespace Android = "http://schemas.android.com/apk/res/android";
        readonly XElement element;

        public Attrs(XElement element) { this.element = element; }

        /// <summary>An android: attribute, references resolved.</summary>
        public string this[string name] => AndroidHost.Resources.Table.Resolve((string)element.Attribute(Android + name));

        public string Raw(string name) => (string)element.Attribute(Android + name);

        public int? Size(string name)
        {
            string v = this[name];
            return v switch
            {
                null => null,
                "match_parent" => -1,
                "wrap_content" => -2,
                _ => (int)(AndroidHost.Resources.Table.DimensionOf(v) + 0.5f),
            };
        }

        public string String(string name) => AndroidHost.Resources.Table.StringOf(this[name]);

        public float? Number(string name) => this[name] == null ? null : AndroidHost.Resources.Table.NumberOf(this[name]);

        public bool? Bool(string name) => this[name] == null ? null : this[name] == "true";
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels => AndroidHost.ScreenWidthPixels;
        public int HeightPixels => AndroidHost.ScreenHeightPixels;
        public float Density => AndroidHost.Density;
        public float Xdpi => AndroidHost.Density * 160;
    }

    public enum ComplexUnitType
    {
        Px = 0,
    }
}

namespace Android.Views.InputMethods
{
    /// <summary>Only here so that `using Android.Views.InputMethods;` resolves.</summary>
    public class InputMethodManager
    {
    }
}

namespace AndroidX.Core.Text
{
    /// <summary>Only here so that `using AndroidX.Core.Text;` resolves.</summary>
    public static class HtmlCompat
    {
    }
}

namespace AndroidX.CoordinatorLayout.Widget
{
    /// <summary>Only here so that `using AndroidX.CoordinatorLayout.Widget;` resolves.</summary>
    public class CoordinatorLayout
    {
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    /// <summary>Only here so that `using AndroidX.DrawerLayout.Widget;` resolves.</summary>
    public class DrawerLayout
    {
    }
}

namespace Google.Android.Material.BottomSheet
{
    /// <summary>Only here so that `using Google.Android.Material.BottomSheet;` resolves.</summary>
    public class BottomSheetDialog
    {
    }
}

namespace Org.W3c.Dom
{
    /// <summary>Only here so that `using Org.W3c.Dom;` resolves.</summary>
    public interface INode
    {
    }
}
