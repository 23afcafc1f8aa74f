// Stand-in for the Xamarin.Essentials members that DraneRex calls. The served package's net10.0
// build throws NotImplementedInReferenceAssemblyException for these, so they are written here.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        /// <summary>Set by the host: runs an action in line on its main thread, otherwise posts it to
        /// the main thread's queue.</summary>
        public static Action<Action> Dispatcher { get; set; }

        /// <summary>Runs the action on the app's main thread; in line until a host sets its Dispatcher.</summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (Dispatcher != null)
            {
                Dispatcher(action);
            }
            else
            {
                action();
            }
        }
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        DevicePlatform(string name) { this.name = name; }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => name == other.name;
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name ?? "Unknown";
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        /// <summary>The app runs as its Android build.</summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public class ShareTextRequest
    {
        public string Title { get; set; }
        public string Subject { get; set; }
        public string Uri { get; set; }
    }

    public static class Share
    {
        /// <summary>The share sheet leaves the app: it is printed as one line.</summary>
        public static Task RequestAsync(ShareTextRequest request)
        {
            Console.WriteLine($"share: {request.Title} {request.Uri}");
            return Task.CompletedTask;
        }
    }
}
