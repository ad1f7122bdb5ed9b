// Stand-in for an Android phone running the app: it loads the app's assembly, resources and
// manifest, creates the [Application] class and starts the [Activity(MainLauncher = true)] one,
// runs posted work on one UI thread, and takes a user's taps and typing as text commands,
// printing the screen after each.
//
//   AndroidHost [--pref KEY=VALUE]... [--data DIR] [--script FILE]
//
// Commands, one per line (from FILE or standard input): show, click ID, longclick ID,
// text ID VALUE, check ID, item ID N (item ID G or G/C in an expandable list), menu ID (home is
// the up button), back, dialog positive|negative|neutral|N, tab N, wait MS, pref KEY VALUE,
// wifi off|on, quit. ID#N names the Nth (from 0) shown view of that id.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Environment = System.Environment;

namespace AndroidHost
{
    internal static class Program
    {
        /// <summary>The app project's assembly (Android.csproj).</summary>
        private const string AppAssemblyName = "Android";

        /// <summary>How long the UI thread must stay idle after a command before the screen is printed.</summary>
        private static readonly TimeSpan SettleQuiet = TimeSpan.FromMilliseconds(200);

        private static readonly TimeSpan SettleLimit = TimeSpan.FromSeconds(5);

        private static DeviceHost _host;
        private static Application _application;
        private static Handler _handler;

        private static int Main(string[] args)
        {
            var preferences = new List<string>();
            var data = Path.Combine(Path.GetTempPath(), "AndroidHost");
            string script = null;
            for (var i = 0; i < args.Length; i++)
            {
                var value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--pref" when value != null && value.Contains('='):
                        preferences.Add(value);
                        break;
                    case "--data" when value != null:
                        data = Path.GetFullPath(value);
                        break;
                    case "--script" when value != null:
                        script = value;
                        break;
                    default:
                        Console.Error.WriteLine("usage: AndroidHost [--pref KEY=VALUE]... [--data DIR] [--script FILE]");
                        return 2;
                }
                i++;
            }

            var lines = new BlockingCollection<string>();
            var input = script != null ? File.OpenText(script) : Console.In;
            new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            Start(data, preferences);
            var echo = script != null || Console.IsInputRedirected;
            while (!lines.IsCompleted)
            {
                if (!lines.TryTake(out var line, 20))
                {
                    OnUiThread(() => Looper.MainLooper.RunPending());
                    continue;
                }
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }
                if (echo)
                {
                    Console.WriteLine("> " + line);
                }
                if (line == "quit")
                {
                    break;
                }
                try
                {
                    Execute(line);
                }
                catch (CommandException e)
                {
                    Console.WriteLine("! " + e.Message);
                }
                Settle();
                Screen.Print(Console.Out, _host);
            }
            Console.Out.Flush();
            Environment.Exit(0);
            return 0;
        }

        /// <summary>Installs the app as a phone does, creates its application and starts its launcher activity.</summary>
        private static void Start(string data, IEnumerable<string> preferences)
        {
            var baseDirectory = AppContext.BaseDirectory;
            Device.DataDirectory = data;
            // Environment.SpecialFolder.Personal is the app's files folder, as on a phone; .NET reads it
            // from the user-dirs file in XDG_CONFIG_HOME.
            var files = Path.Combine(data, "files");
            Directory.CreateDirectory(files);
            File.WriteAllText(Path.Combine(data, "user-dirs.dirs"), "XDG_DOCUMENTS_DIR=\"" + files + "\"\n");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", data);
            Device.AssetsDirectory = Path.Combine(baseDirectory, "Assets");

            var app = Assembly.Load(AppAssemblyName);
            var types = app.GetTypes();
            ResourceRegistry.Load(types.Single(t => t.Name == "Resource" && t.GetNestedType("Layout") != null), Path.Combine(baseDirectory, "Resources"));
            // The alert dialog's buttons, as Android names them.
            ResourceRegistry.Add("android:id", "button1", 16908313);
            ResourceRegistry.Add("android:id", "button2", 16908314);
            ResourceRegistry.Add("android:id", "button3", 16908315);
            PackageManager.LoadManifest(Path.Combine(baseDirectory, "Properties", "AndroidManifest.xml"));

            Looper.PrepareMainLooper();
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext());
            _handler = new Handler(Looper.MainLooper);
            _host = new DeviceHost(app);
            Device.Host = _host;

            var applicationType = types.Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
            var launcherType = types.Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            OnUiThread(() =>
            {
                _application = (Application)Activator.CreateInstance(applicationType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                foreach (var preference in preferences)
                {
                    var split = preference.IndexOf('=');
                    PutPreference(preference.Substring(0, split), preference.Substring(split + 1));
                }
            });
            _handler.Post(() => _application.OnCreate());
            _host.StartActivity(_application, new Intent(_application, launcherType) { Action = "android.intent.action.MAIN" }, -1);
            Settle();
            Screen.Print(Console.Out, _host);
        }

        private static void Execute(string line)
        {
            var words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            var command = words[0];
            var argument = words.Length > 1 ? words[1] : null;
            var rest = words.Length > 2 ? words[2] : null;
            if (argument == null && command != "show" && command != "back")
            {
                throw new CommandException(command + ": what?");
            }
            switch (command)
            {
                case "show":
                    break;
                case "click":
                    var clicked = FindView(argument);
                    if (!clicked.Enabled)
                    {
                        Console.WriteLine("! " + argument + " is disabled");
                    }
                    // A view the app made unclickable takes no tap.
                    if (!clicked.Clickable && clicked.HasOnClickListeners)
                    {
                        throw new CommandException(argument + " is not clickable");
                    }
                    Post(() => clicked.PerformClick());
                    break;
                case "longclick":
                    var pressed = FindView(argument);
                    Post(() => pressed.PerformLongClick());
                    break;
                case "text":
                    TypeText(argument, rest ?? "");
                    break;
                case "check":
                    var box = FindView(argument) as CompoundButton ?? throw new CommandException(argument + " is no check box, switch or radio button");
                    Post(() => box.PerformClick());
                    break;
                case "item":
                    Item(FindView(argument), words.Length > 2 ? rest : throw new CommandException("item " + argument + ": which row?"));
                    break;
                case "menu":
                    Menu(argument);
                    break;
                case "back":
                    Back();
                    break;
                case "dialog":
                    DialogButton(argument);
                    break;
                case "tab":
                    var tabs = Roots().SelectMany(Screen.ShownViews).OfType<TabLayout>().FirstOrDefault() ?? throw new CommandException("no tabs shown");
                    var tab = tabs.GetTabAt(Number(argument)) ?? throw new CommandException("no tab " + argument);
                    Post(() => tab.Select());
                    break;
                case "wait":
                    var milliseconds = Number(argument);
                    OnUiThread(() => Looper.MainLooper.RunFor(TimeSpan.FromMilliseconds(milliseconds)));
                    break;
                case "pref":
                    PutPreference(argument, rest ?? "");
                    break;
                case "wifi":
                    // "wifi off" / "wifi on": the Wi-Fi drops or comes back, and the system broadcasts the new state.
                    Device.WifiConnected = argument == "on";
                    var wifi = new Intent("android.net.wifi.STATE_CHANGE").PutExtra("networkInfo",
                        new Android.Net.NetworkInfo(Device.WifiConnected ? Android.Net.NetworkInfo.State.Connected : Android.Net.NetworkInfo.State.Disconnected));
                    Post(() => Application.Context.SendBroadcast(wifi));
                    break;
                default:
                    throw new CommandException("unknown command " + command);
            }
        }

        /// <summary>Types the text into the field (taking focus first) and presses the keyboard's Done key.</summary>
        private static void TypeText(string name, string text)
        {
            var field = Shown(name)
                ?? (_host.ShownDialogs.Count == 0 ? _host.Top?.OptionsMenu?.FindItem(Id(name))?.ActionView : null)
                ?? throw new CommandException("no view " + name + " shown");
            switch (field)
            {
                case SearchView search:
                    Post(() => search.SetQuery(text, true));
                    break;
                case TextView textView:
                    Post(() =>
                    {
                        textView.RequestFocus();
                        textView.Text = text;
                        textView.OnEditorAction(ImeAction.Done);
                    });
                    break;
                default:
                    throw new CommandException(name + " takes no text");
            }
        }

        /// <summary>A tap on row N of a list, grid or recycler view, a choice in a spinner, or a group or child of an expandable list.</summary>
        private static void Item(View view, string row)
        {
            switch (view)
            {
                case ExpandableListView expandable:
                    var parts = row.Split('/');
                    var group = Number(parts[0]);
                    var child = parts.Length > 1 ? Number(parts[1]) : -1;
                    var packed = ((long)group << 32) | (uint)child;
                    var flat = Enumerable.Range(0, expandable.ChildCount).Where(i => expandable.GetExpandableListPosition(i) == packed).DefaultIfEmpty(-1).First();
                    if (flat < 0)
                    {
                        throw new CommandException("no row " + row + (child >= 0 ? " (is group " + group + " open?)" : ""));
                    }
                    var adapter = expandable.ExpandableListAdapter;
                    var id = child < 0 ? adapter.GetGroupId(group) : adapter.GetChildId(group, child);
                    var tapped = expandable.GetChildAt(flat);
                    // A row that takes clicks itself gets the tap, as on a phone; else the list's.
                    Post(() => _ = tapped.Clickable ? tapped.PerformClick() : expandable.PerformItemClick(tapped, flat, id));
                    break;
                case Spinner spinner:
                    var choice = Row(spinner.Count, row);
                    Post(() => spinner.SetSelection(choice));
                    break;
                case AbsListView list:
                    var position = Row(list.ChildCount, row);
                    var rowView = list.GetChildAt(position);
                    // A row that takes clicks itself gets the tap, as on a phone; else the list's item click.
                    Post(() => _ = rowView.Clickable ? rowView.PerformClick() : list.PerformItemClick(rowView, position, list.Adapter.GetItemId(position)));
                    break;
                case RecyclerView recycler:
                    var item = recycler.GetChildAt(Row(recycler.ChildCount, row));
                    Post(() => item.PerformClick());
                    break;
                default:
                    throw new CommandException(Screen.Name(view.Id) + " has no rows");
            }
        }

        private static int Row(int count, string row)
        {
            var n = Number(row);
            return n < count ? n : throw new CommandException("no row " + row + " (" + count + " rows)");
        }

        /// <summary>Chooses an item of the shown popup menu, else of the activity's options menu; home is the up button.</summary>
        private static void Menu(string name)
        {
            var id = Id(name);
            var popup = PopupMenu.Showing.LastOrDefault();
            if (popup != null)
            {
                var _ = popup.Menu.FindItem(id) ?? throw new CommandException("no item " + name + " in the popup menu");
                Post(() => popup.Menu.PerformIdentifierAction(id, 0));
                return;
            }
            var activity = _host.Top ?? throw new CommandException("no activity");
            if (id == Android.Resource.Id.Home)
            {
                // The up button is no item of the menu; a phone hands the activity an item with the home id.
                var home = new PopupMenu(activity, activity.Window.DecorView).Menu.Add(0, id, 0, "");
                Post(() => activity.PerformOptionsItemSelected(home));
                return;
            }
            var item = activity.OptionsMenu?.FindItem(id);
            if (item == null || !item.IsVisible)
            {
                throw new CommandException("no item " + name + " in the menu");
            }
            Post(() =>
            {
                // An item with an action view (a search field) opens it when the activity does not handle the tap.
                if (!activity.OptionsMenu.PerformIdentifierAction(id, 0) && item.ActionView != null)
                {
                    item.ExpandActionView();
                }
            });
        }

        /// <summary>The back key: closes a popup menu, else the top dialog, else goes to the activity.</summary>
        private static void Back()
        {
            var popup = PopupMenu.Showing.LastOrDefault();
            var dialog = _host.ShownDialogs.LastOrDefault();
            var activity = _host.Top;
            if (popup != null)
            {
                Post(popup.Dismiss);
            }
            else if (dialog != null)
            {
                Post(dialog.OnBackPressed);
            }
            else if (activity != null)
            {
                Post(activity.OnBackPressed);
            }
            else
            {
                throw new CommandException("no activity");
            }
        }

        /// <summary>Taps a button of the top dialog: positive, negative, neutral, or the Nth button shown.</summary>
        private static void DialogButton(string which)
        {
            var dialog = _host.ShownDialogs.LastOrDefault() ?? throw new CommandException("no dialog");
            var code = which == "positive" ? -1 : which == "negative" ? -2 : which == "neutral" ? -3 : 0;
            Button button;
            if (code != 0)
            {
                button = (dialog as AlertDialog)?.GetButton(code) ?? throw new CommandException("the dialog has no " + which + " button");
            }
            else
            {
                var buttons = Screen.ShownViews(dialog.Window.DecorView).OfType<Button>().Where(b => !(b is CompoundButton)).ToList();
                var n = Number(which);
                button = n < buttons.Count ? buttons[n] : throw new CommandException("the dialog has " + buttons.Count + " buttons");
            }
            Post(() => button.PerformClick());
        }

        /// <summary>Where a tap can land: the top dialog while one is shown, else the top activity.</summary>
        private static IEnumerable<View> Roots()
        {
            var dialog = _host.ShownDialogs.LastOrDefault();
            if (dialog != null)
            {
                return new[] { dialog.Window.DecorView };
            }
            return _host.Top != null ? new[] { _host.Top.Window.DecorView } : new View[0];
        }

        private static View FindView(string name)
        {
            return Shown(name)
                ?? throw new CommandException("no view " + name + " shown" + (_host.ShownDialogs.Count > 0 ? " in the dialog" : ""));
        }

        /// <summary>The first shown view of the id NAME; NAME#N is the Nth (from 0), as when two panes show one layout.</summary>
        private static View Shown(string name)
        {
            var at = name.IndexOf('#');
            var id = Id(at < 0 ? name : name.Substring(0, at));
            var skip = at < 0 ? 0 : Number(name.Substring(at + 1));
            return Roots().SelectMany(Screen.ShownViews).Where(v => v.Id == id).Skip(skip).FirstOrDefault();
        }

        private static int Id(string name)
        {
            var id = ResourceRegistry.GetIdentifier(name, "id");
            id = id != 0 ? id : ResourceRegistry.GetIdentifier(name, "android:id");
            return id != 0 ? id : throw new CommandException("no id " + name);
        }

        private static int Number(string text)
        {
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) && n >= 0 ? n : throw new CommandException("not a number: " + text);
        }

        /// <summary>Writes a default shared preference, typed as its current value, else as true/false, a whole number or text.</summary>
        private static void PutPreference(string key, string value)
        {
            var preferences = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
            preferences.All.TryGetValue(key, out var current);
            var editor = preferences.Edit();
            if (current is bool || (current == null && bool.TryParse(value, out _)))
            {
                editor.PutBoolean(key, bool.Parse(value));
            }
            else if (current is int || (current == null && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out _)))
            {
                editor.PutInt(key, int.Parse(value, CultureInfo.InvariantCulture));
            }
            else if (current is long)
            {
                editor.PutLong(key, long.Parse(value, CultureInfo.InvariantCulture));
            }
            else if (current is float)
            {
                editor.PutFloat(key, float.Parse(value, CultureInfo.InvariantCulture));
            }
            else
            {
                editor.PutString(key, value);
            }
            editor.Commit();
        }

        /// <summary>Queues a tap or key for the UI thread, where the app's own work runs.</summary>
        private static void Post(Action action) => _handler.Post(action);

        /// <summary>Runs posted work until the UI thread has been idle for a moment (or the limit passes).</summary>
        private static void Settle()
        {
            var end = DateTime.UtcNow + SettleLimit;
            var idleSince = DateTime.UtcNow;
            while (DateTime.UtcNow < end)
            {
                var ran = 0;
                OnUiThread(() => ran = Looper.MainLooper.RunPending());
                if (ran > 0)
                {
                    idleSince = DateTime.UtcNow;
                }
                else if (DateTime.UtcNow - idleSince >= SettleQuiet)
                {
                    return;
                }
                else
                {
                    Thread.Sleep(10);
                }
            }
        }

        /// <summary>Runs app code on the UI thread; an exception it lets escape ends the app, as on a phone.</summary>
        private static void OnUiThread(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                var error = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Console.WriteLine("!! the app stopped: " + error.GetType().FullName + ": " + error.Message);
                Console.Error.WriteLine(error);
                Console.Out.Flush();
                Environment.Exit(1);
            }
        }

        private sealed class CommandException : Exception
        {
            public CommandException(string message) : base(message)
            {
            }
        }

        /// <summary>Continues awaited work on the UI thread, as the phone's UI thread does.</summary>
        private sealed class LooperSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => _handler.Post(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
