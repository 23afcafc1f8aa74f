// Stand-in for Android.Content (Context, Intent, ComponentName, ActivityFlags, IDialogInterface) and
// Android.Content.PM (PackageManager, PackageInfo and the enums that the app's attributes name).
using System;
using System.Collections.Generic;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public Resources Resources => AndroidHost.Resources;

        public AssetManager Assets => Resources.Assets;

        public string PackageName => Resources.Table.PackageName;

        public Context ApplicationContext => AndroidHost.Application;

        public PackageManager PackageManager { get; } = new PackageManager();

        public Drawable GetDrawable(int id) => Resources.GetDrawable(id);

        public string GetString(int resId) => Resources.GetString(resId);

        public virtual void StartActivity(Intent intent) => AndroidHost.StartActivity(null, intent, -1);
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
        ClearTop = 0x04000000,
        ReorderToFront = 0x00020000,
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public string PackageName { get; }
        public string ClassName { get; }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent() { }

        public Intent(Context packageContext, Type type)
        {
            ActivityType = type;
            // The component's class name here is the .NET full name of the type, whereas
            // Xamarin.Android uses the name of the Java class that is generated or registered for
            // the type.
            Component = new ComponentName(packageContext.PackageName, type.FullName);
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        /// <summary>The activity class that an explicit intent starts.</summary>
        internal Type ActivityType { get; }

        public string Action { get; }
        public Android.Net.Uri Data { get; }
        public ComponentName Component { get; }
        public ActivityFlags Flags { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v as string : null;

        public bool GetBooleanExtra(string name, bool defaultValue) => extras.TryGetValue(name, out var v) && v is bool b ? b : defaultValue;
    }

    public interface IDialogInterface
    {
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
    }

    public enum Permission
    {
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
    }

    /// <summary>
    /// GetPackageInfo ignores its package name and flags and always describes the app's own
    /// package. Android's throws PackageManager.NameNotFoundException for a package that is not
    /// installed.
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        /// <summary>The app's own package, as its manifest declares it.</summary>
        public PackageInfo GetPackageInfo(string packageName, int flags) => new PackageInfo { VersionName = AndroidHost.Resources.Table.VersionName };
    }
}
