// Stand-in for Android.Content (Mono.Android): contexts, intents with extras, broadcast receivers,
// dialog interfaces and shared preferences kept in a file under the app's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Net;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0,
    }

    /// <summary>The app's environment: resources, assets, files, services, other activities.</summary>
    public abstract class Context : Java.Lang.Object
    {
        public static readonly string ConnectivityService = "connectivity";
        public static readonly string InputMethodService = "input_method";
        public static readonly string LayoutInflaterService = "layout_inflater";
        public static readonly string WifiService = "wifi";

        private static readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> Receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();
        private static readonly Resources SharedResources = new Resources();
        private static readonly AssetManager SharedAssets = new AssetManager();
        private static readonly PackageManager SharedPackageManager = new PackageManager();

        public virtual Context ApplicationContext => Application.Context;

        public virtual Resources Resources => SharedResources;

        public AssetManager Assets => SharedAssets;

        public PackageManager PackageManager => SharedPackageManager;

        public ApplicationInfo ApplicationInfo => new ApplicationInfo();

        public string PackageName => Device.PackageName;

        public Java.IO.File FilesDir
        {
            get
            {
                var path = Path.Combine(Device.DataDirectory, "files");
                Directory.CreateDirectory(path);
                return new Java.IO.File(path);
            }
        }

        public string GetString(int resId) => Resources.GetString(resId);

        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case "wifi":
                    return new Net.Wifi.WifiManager();
                case "connectivity":
                    return new ConnectivityManager();
                case "input_method":
                    return new Views.InputMethods.InputMethodManager();
                case "layout_inflater":
                    return Views.LayoutInflater.From(this);
            }
            return null;
        }

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);

        public virtual void StartActivity(Intent intent) => Device.RequireHost().StartActivity(this, intent, -1);

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Receivers)
            {
                Receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
            }
            // Always returns null; Android instead returns the sticky broadcast that matches the
            // filter, when there is one.
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (Receivers)
            {
                if (Receivers.RemoveAll(r => r.Key == receiver) == 0)
                {
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
                }
            }
        }

        /// <summary>Delivers the intent on the UI thread to every receiver registered for its action.</summary>
        public void SendBroadcast(Intent intent)
        {
            List<BroadcastReceiver> targets;
            lock (Receivers)
            {
                targets = Receivers.Where(r => r.Value.HasAction(intent.Action)).Select(r => r.Key).ToList();
            }
            foreach (var receiver in targets)
            {
                Looper.MainLooper.Post(() => receiver.OnReceive(this, intent), 0);
            }
        }
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string package, string className)
        {
            PackageName = package;
            ClassName = className;
        }

        public string PackageName { get; }

        /// <summary>The full .NET name of the activity class.</summary>
        public string ClassName { get; }
    }

    /// <summary>A request to start an activity or a broadcast: action, component, type and extras.</summary>
    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        private Bundle _extras;

        public Intent()
        {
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

        public Intent(Context packageContext, System.Type type)
        {
            Component = new ComponentName(Device.PackageName, type.FullName);
        }

        public string Action { get; set; }

        public ComponentName Component { get; set; }

        /// <summary>The address the intent acts on (a web page to view), or null.</summary>
        public Android.Net.Uri Data { get; set; }

        public string Type { get; private set; }

        /// <summary>A copy of the extras, or null when there are none.</summary>
        public Bundle Extras => _extras == null ? null : new Bundle(_extras);

        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        private Intent Put(string name, object value)
        {
            (_extras ?? (_extras = new Bundle())).Map[name] = value;
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, string[] value) => Put(name, value);

        public Intent PutExtra(string name, int value) => Put(name, value);

        public Intent PutExtra(string name, int[] value) => Put(name, value);

        public Intent PutExtra(string name, long value) => Put(name, value);

        public Intent PutExtra(string name, bool value) => Put(name, value);

        public Intent PutExtra(string name, double value) => Put(name, value);

        public Intent PutExtra(string name, float value) => Put(name, value);

        public Intent PutExtra(string name, Bundle value) => Put(name, value);

        public Intent PutExtra(string name, IParcelable value) => Put(name, value);

        public Intent PutParcelableArrayListExtra(string name, IList<IParcelable> value) => Put(name, value);

        private T Get<T>(string name, T defaultValue) => _extras != null && _extras.Map.TryGetValue(name, out var v) && v is T t ? t : defaultValue;

        public string GetStringExtra(string name) => Get<string>(name, null);

        public int GetIntExtra(string name, int defaultValue) => Get(name, defaultValue);

        public bool GetBooleanExtra(string name, bool defaultValue) => Get(name, defaultValue);

        public Java.Lang.Object GetParcelableExtra(string name) => Get<IParcelable>(name, null) as Java.Lang.Object;

        public string[] GetStringArrayExtra(string name) => Get<string[]>(name, null);

        public IList<IParcelable> GetParcelableArrayListExtra(string name) => Get<IList<IParcelable>>(name, null);
    }

    public class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> _actions = new List<string>();

        public IntentFilter(string action)
        {
            _actions.Add(action);
        }

        public bool HasAction(string action) => _actions.Contains(action);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public interface IDialogInterface : IJavaObject
    {
        void Cancel();

        void Dismiss();
    }

    public interface IDialogInterfaceOnClickListener : IJavaObject
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public sealed class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    public interface ISharedPreferences : IJavaObject
    {
        bool Contains(string key);

        ISharedPreferencesEditor Edit();

        IDictionary<string, object> All { get; }

        bool GetBoolean(string key, bool defValue);

        int GetInt(string key, int defValue);

        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor : IJavaObject
    {
        void Apply();

        ISharedPreferencesEditor Clear();

        bool Commit();

        ISharedPreferencesEditor PutBoolean(string key, bool value);

        ISharedPreferencesEditor PutFloat(string key, float value);

        ISharedPreferencesEditor PutInt(string key, int value);

        ISharedPreferencesEditor PutLong(string key, long value);

        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor Remove(string key);
    }

    /// <summary>
    /// Preferences kept as Android keeps them: DataDirectory/shared_prefs/NAME.xml, a map of
    /// &lt;string name=".."&gt;, &lt;int name=".." value=".."/&gt;, &lt;boolean/&gt;, &lt;long/&gt;, &lt;float/&gt;.
    /// </summary>
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferences> Opened = new Dictionary<string, SharedPreferences>();
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly string _path;

        private SharedPreferences(string path)
        {
            _path = path;
            if (File.Exists(path))
            {
                foreach (var element in XDocument.Load(path).Root.Elements())
                {
                    var name = (string)element.Attribute("name");
                    var value = (string)element.Attribute("value");
                    switch (element.Name.LocalName)
                    {
                        case "string": _values[name] = element.Value; break;
                        case "int": _values[name] = int.Parse(value); break;
                        case "long": _values[name] = long.Parse(value); break;
                        case "boolean": _values[name] = bool.Parse(value); break;
                        case "float": _values[name] = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); break;
                    }
                }
            }
        }

        /// <summary>The one instance for a name, read from its file the first time.</summary>
        internal static SharedPreferences Get(string name)
        {
            var path = Path.Combine(Device.DataDirectory, "shared_prefs", name + ".xml");
            lock (Opened)
            {
                if (!Opened.TryGetValue(path, out var preferences))
                {
                    Opened[path] = preferences = new SharedPreferences(path);
                }
                return preferences;
            }
        }

        public IDictionary<string, object> All
        {
            get
            {
                lock (_values)
                {
                    return new Dictionary<string, object>(_values);
                }
            }
        }

        public bool Contains(string key)
        {
            lock (_values)
            {
                return _values.ContainsKey(key);
            }
        }

        private T Read<T>(string key, T defValue)
        {
            lock (_values)
            {
                // A stored value of another type throws .NET's InvalidCastException from this
                // cast, where Android's getters throw ClassCastException.
                return _values.TryGetValue(key, out var value) ? (T)value : defValue;
            }
        }

        public bool GetBoolean(string key, bool defValue) => Read(key, defValue);

        public int GetInt(string key, int defValue) => Read(key, defValue);

        public string GetString(string key, string defValue) => Read(key, defValue);

        public ISharedPreferencesEditor Edit() => new Editor(this);

        private void Write(Dictionary<string, object> changes, bool clear)
        {
            lock (_values)
            {
                if (clear)
                {
                    _values.Clear();
                }
                foreach (var change in changes)
                {
                    if (change.Value == null)
                    {
                        _values.Remove(change.Key);
                    }
                    else
                    {
                        _values[change.Key] = change.Value;
                    }
                }
                var map = new XElement("map", _values.Select(pair => pair.Value is string text
                    ? new XElement("string", new XAttribute("name", pair.Key), text)
                    : new XElement(pair.Value is bool ? "boolean" : pair.Value is int ? "int" : pair.Value is long ? "long" : "float",
                        new XAttribute("name", pair.Key),
                        new XAttribute("value", Convert.ToString(pair.Value, System.Globalization.CultureInfo.InvariantCulture).ToLowerInvariant()))));
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                new XDocument(new XDeclaration("1.0", "utf-8", "yes"), map).Save(_path);
            }
        }

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences _owner;
            private readonly Dictionary<string, object> _changes = new Dictionary<string, object>();
            private bool _clear;

            public Editor(SharedPreferences owner)
            {
                _owner = owner;
            }

            private ISharedPreferencesEditor Put(string key, object value)
            {
                _changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);

            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);

            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);

            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);

            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);

            public ISharedPreferencesEditor Remove(string key) => Put(key, null);

            public ISharedPreferencesEditor Clear()
            {
                _clear = true;
                return this;
            }

            public bool Commit()
            {
                _owner.Write(_changes, _clear);
                // Always true: a failed write comes out as an exception from saving the file,
                // where Android's commit returns false instead.
                return true;
            }

            /// <summary>
            /// Writes the file before returning, where Android's apply updates memory at once and
            /// writes to disk in the background.
            /// </summary>
            public void Apply() => Commit();
        }
    }
}
