// Stand-in for Android.Content.Res, Android.Content.PM and Android.Preferences (Mono.Android):
// the app's resource values, assets, package information and default preferences.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2,
    }

    public sealed class Configuration : Java.Lang.Object
    {
        /// <summary>
        /// Stays portrait unless set, rather than following the device as Android's configuration
        /// does.
        /// </summary>
        public Orientation Orientation { get; set; } = Orientation.Portrait;
    }

    /// <summary>Values of the app's res/values files, looked up through ResourceRegistry.</summary>
    public sealed class Resources : Java.Lang.Object
    {
        public sealed class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }

        public Configuration Configuration { get; } = new Configuration();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public string GetString(int id) => ResourceRegistry.GetText(ResourceRegistry.GetValue(id));

        /// <summary>The string with Java's %s, %d, %1$s ... filled in.</summary>
        public string GetString(int id, params Java.Lang.Object[] formatArgs)
        {
            var index = 0;
            // Flags, width and precision are matched but dropped, so %x, %f and %5d all give the
            // argument's plain ToString, unlike Java's String.format.
            return Regex.Replace(GetString(id), @"%(?:(\d+)\$)?[-#+ 0,(]*\d*(?:\.\d+)?([sdfx%])", match =>
            {
                if (match.Groups[2].Value == "%")
                {
                    return "%";
                }
                var argument = match.Groups[1].Success ? int.Parse(match.Groups[1].Value) - 1 : index++;
                return formatArgs[argument]?.ToString() ?? "null";
            });
        }

        public string[] GetStringArray(int id) => ResourceRegistry.GetValue(id).Elements("item").Select(ResourceRegistry.GetText).ToArray();

        public bool GetBoolean(int id) => bool.Parse(ResourceRegistry.GetText(ResourceRegistry.GetValue(id)));

        /// <summary>A dimension ("16dp", "14sp", "2px") in pixels.</summary>
        public float GetDimension(int id) => DisplayMetrics.ToPixels(ResourceRegistry.GetText(ResourceRegistry.GetValue(id)));

        public int GetDimensionPixelSize(int id) => (int)Math.Round(GetDimension(id));

        /// <summary>A colour ("#RGB", "#RRGGBB", "#AARRGGBB") as ARGB.</summary>
        public int GetColor(int id) => ParseColor(ResourceRegistry.GetText(ResourceRegistry.GetValue(id)));

        public int GetIdentifier(string name, string defType, string defPackage) => ResourceRegistry.GetIdentifier(name, defType);

        internal static int ParseColor(string text)
        {
            var hex = text.TrimStart('#');
            if (hex.Length <= 4)
            {
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            }
            var value = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return (int)(hex.Length == 6 ? 0xFF000000 | value : value);
        }
    }

    /// <summary>Reads files of the app's Assets folder (Device.AssetsDirectory).</summary>
    public sealed class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(Device.AssetsDirectory, fileName));

        public string[] List(string path) => Directory.GetFileSystemEntries(Path.Combine(Device.AssetsDirectory, path)).Select(Path.GetFileName).ToArray();
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
    }

    public sealed class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }

        public string VersionName { get; internal set; }

        public int VersionCode { get; internal set; }
    }

    public sealed class ApplicationInfo : Java.Lang.Object
    {
        public string LoadLabel(PackageManager pm) => PackageManager.Label;
    }

    /// <summary>Package facts from the app's AndroidManifest.xml (see <see cref="LoadManifest"/>).</summary>
    public sealed class PackageManager : Java.Lang.Object
    {
        private static string _versionName = "1.0";
        private static int _versionCode = 1;

        internal static string Label { get; private set; } = "";

        /// <summary>Reads package, versionName, versionCode and the application label of a manifest.</summary>
        public static void LoadManifest(string manifestPath)
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var manifest = XDocument.Load(manifestPath).Root;
            Device.PackageName = (string)manifest.Attribute("package") ?? Device.PackageName;
            _versionName = (string)manifest.Attribute(android + "versionName") ?? _versionName;
            _versionCode = (int?)manifest.Attribute(android + "versionCode") ?? _versionCode;
            var label = (string)manifest.Element("application")?.Attribute(android + "label");
            Label = label == null ? Label : ResourceRegistry.ResolveText(label);
        }

        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            // Ignores the flags and gives this app's version for any package name, where Android
            // throws NameNotFoundException for a package that is not installed.
            return new PackageInfo { PackageName = packageName, VersionName = _versionName, VersionCode = _versionCode };
        }
    }
}

namespace Android.Preferences
{
    using Android.Content;

    public static class PreferenceManager
    {
        /// <summary>The preferences file Android uses by default: PACKAGE_preferences.</summary>
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
        {
            return context.GetSharedPreferences(Runtime.Device.PackageName + "_preferences", FileCreationMode.Private);
        }
    }
}
