// Stand-in for Android.Runtime (Mono.Android), plus the hook through which a device program
// (stubs/AndroidHost) plays the part of the phone: starting and finishing activities.
using System;
using System.IO;
using Android.App;
using Android.Content;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public sealed class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception e)
        {
            Exception = e;
        }

        public Exception Exception { get; }

        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        /// <summary>Raised when work run on the UI thread throws; unhandled, the exception goes on.</summary>
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        internal static bool RaiseUnhandled(Exception e)
        {
            var args = new RaiseThrowableEventArgs(e);
            UnhandledExceptionRaiser?.Invoke(null, args);
            return args.Handled;
        }
    }

    /// <summary>
    /// What the device program does for the app. Set <see cref="Device.Host"/> before the app starts.
    /// </summary>
    public interface IDeviceHost
    {
        /// <summary>
        /// Start the activity <paramref name="intent"/> names (Intent.Component; a chooser or another
        /// app's action has none). <paramref name="requestCode"/> is -1 for StartActivity, else the
        /// code to hand back with the result through Activity.PerformActivityResult.
        /// <paramref name="caller"/> is the activity (or the application context) that asked.
        /// </summary>
        void StartActivity(Context caller, Intent intent, int requestCode);

        /// <summary>
        /// The activity asked to close (Finish, FinishAffinity, FinishActivity). Its IsFinishing is
        /// already true, and ResultCode/ResultData hold what it set with SetResult.
        /// </summary>
        void FinishActivity(Activity activity);

        /// <summary>The activity asked to close itself and the activities below it in its task.</summary>
        void FinishAffinity(Activity activity);

        /// <summary>The caller asked to close the activity it started with requestCode.</summary>
        void FinishActivity(Activity caller, int requestCode);
    }

    /// <summary>The device's settings: its host, the app's package name and folders.</summary>
    public static class Device
    {
        private static string _dataDirectory;

        public static IDeviceHost Host { get; set; }

        /// <summary>The manifest's package name.</summary>
        public static string PackageName { get; set; } = "app";

        /// <summary>
        /// The app's private folder (files/, shared_prefs/). Defaults to LocalApplicationData/PackageName.
        /// </summary>
        public static string DataDirectory
        {
            get => _dataDirectory ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), PackageName);
            set => _dataDirectory = value;
        }

        /// <summary>The app's Assets folder, read by Context.Assets. Defaults to ./Assets.</summary>
        public static string AssetsDirectory { get; set; } = "Assets";

        /// <summary>Whether the device is connected to its Wi-Fi network; the device program switches it.</summary>
        public static bool WifiConnected { get; set; } = true;

        internal static IDeviceHost RequireHost()
        {
            return Host ?? throw new InvalidOperationException("No device program is attached (Android.Runtime.Device.Host is null).");
        }
    }
}
