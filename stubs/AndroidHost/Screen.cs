// Stand-in for a phone's display: reads what the app shows (the top activity's view tree, its
// options menu, dialogs, popup menus, toasts) and writes it as text, one line per view.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace AndroidHost
{
    internal static class Screen
    {
        /// <summary>The children a phone shows: visible ones, a pager's current page, open drawers; a spinner shows no rows.</summary>
        public static IEnumerable<View> ShownChildren(View view)
        {
            if (view is ViewPager pager)
            {
                var page = pager.GetPageView(pager.CurrentItem);
                return page != null && page.Visibility == ViewStates.Visible ? new[] { page } : new View[0];
            }
            if (view is Spinner || !(view is ViewGroup group))
            {
                return new View[0];
            }
            return Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt)
                .Where(child => child.Visibility == ViewStates.Visible)
                .Where(child => !(group is DrawerLayout drawers) || !IsDrawer(child) || drawers.IsDrawerOpen(child))
                .ToList();
        }

        private static bool IsDrawer(View child) => child.LayoutParameters is DrawerLayout.LayoutParams p && p.Gravity != 0;

        /// <summary>The view and the shown views below it, in order.</summary>
        public static IEnumerable<View> ShownViews(View root)
        {
            yield return root;
            foreach (var view in ShownChildren(root).SelectMany(ShownViews))
            {
                yield return view;
            }
        }

        /// <summary>The name of an id ("Button_Ok"), or null for none.</summary>
        public static string Name(int id) => id == -1 || id == 0 ? null : ResourceRegistry.GetName(id);

        public static void Print(TextWriter output, DeviceHost host)
        {
            var activity = host.Top;
            var stack = host.Stack.Select(a => a.GetType().Name).ToList();
            output.WriteLine(activity == null ? "== (no activity)" : "== " + activity.GetType().Name + (stack.Count > 1 ? "  (stack: " + string.Join(" > ", stack) + ")" : ""));
            if (activity != null)
            {
                PrintView(output, activity.Window.DecorView, 1);
                var menu = activity.OptionsMenu;
                if (menu != null && menu.HasVisibleItems)
                {
                    output.WriteLine("  menu: " + Items(menu));
                }
            }
            foreach (var dialog in host.ShownDialogs)
            {
                output.WriteLine("-- dialog " + dialog.GetType().Name);
                PrintView(output, dialog.Window.DecorView, 1);
            }
            foreach (var popup in PopupMenu.Showing)
            {
                output.WriteLine("-- popup on " + (Name(popup.Anchor?.Id ?? -1) ?? popup.Anchor?.GetType().Name) + ": " + Items(popup.Menu));
            }
            lock (Toast.Shown)
            {
                foreach (var toast in Toast.Shown)
                {
                    output.WriteLine("-- toast " + Quote(toast.Text));
                }
                Toast.Shown.Clear();
            }
            foreach (var intent in host.TakeOutsideIntents())
            {
                // A chooser asks the user to pick an app for the intent it carries.
                var target = intent.GetParcelableExtra(Android.Content.Intent.ExtraIntent) as Android.Content.Intent ?? intent;
                output.WriteLine("-- outside the app: " + target.Action + (target.Type != null ? " " + target.Type : "") + (target.Data != null ? " " + target.Data : "")
                    + (target.GetStringArrayExtra(Android.Content.Intent.ExtraEmail) is string[] to ? " to " + string.Join(",", to) : "")
                    + (target.GetStringExtra(Android.Content.Intent.ExtraSubject) is string subject ? " " + Quote(subject) : ""));
                // The files handed over: one stream, or a list of them.
                var single = target.GetParcelableExtra(Android.Content.Intent.ExtraStream);
                foreach (var stream in single != null ? new object[] { single } : (target.GetParcelableArrayListExtra(Android.Content.Intent.ExtraStream) ?? new List<Android.OS.IParcelable>()).Cast<object>())
                {
                    output.WriteLine("   stream " + stream);
                }
            }
        }

        private static void PrintView(TextWriter output, View view, int indent)
        {
            var pad = new string(' ', indent * 2);
            switch (view)
            {
                case Spinner spinner:
                    output.WriteLine(pad + Head(spinner) + " (" + spinner.SelectedItemPosition + "/" + spinner.Count + ") " + Summary(spinner.GetChildAt(spinner.SelectedItemPosition)));
                    output.WriteLine(pad + "  options: " + string.Join(" | ", Enumerable.Range(0, spinner.ChildCount).Select(i => i + ":" + Summary(spinner.GetChildAt(i)))));
                    return;
                case AdapterView list:
                    output.WriteLine(pad + Head(list) + " " + list.ChildCount + " rows");
                    PrintRows(output, list, pad);
                    return;
                case RecyclerView recycler:
                    output.WriteLine(pad + Head(recycler) + " " + recycler.ChildCount + " rows");
                    PrintRows(output, recycler, pad);
                    return;
                case TabLayout tabs:
                    output.WriteLine(pad + Head(tabs) + " " + string.Join(" ", Enumerable.Range(0, tabs.TabCount).Select(i => TabText(tabs, i))));
                    return;
                case ViewPager pager:
                    output.WriteLine(pad + Head(pager) + " page " + pager.CurrentItem + "/" + (pager.Adapter?.Count ?? 0));
                    indent++;
                    break;
                default:
                    var line = Line(view);
                    if (line != null)
                    {
                        output.WriteLine(pad + line);
                        indent++;
                    }
                    break;
            }
            foreach (var child in ShownChildren(view))
            {
                PrintView(output, child, indent);
            }
        }

        private static void PrintRows(TextWriter output, ViewGroup list, string pad)
        {
            for (var i = 0; i < list.ChildCount; i++)
            {
                var row = list.GetChildAt(i);
                if (row.Visibility == ViewStates.Visible)
                {
                    output.WriteLine(pad + "  [" + RowLabel(list, i) + "] " + Summary(row));
                }
            }
        }

        /// <summary>"N", or "G"/"G/C" in an expandable list (an open group marked "+").</summary>
        private static string RowLabel(ViewGroup list, int row)
        {
            if (!(list is ExpandableListView expandable))
            {
                return row.ToString();
            }
            var packed = expandable.GetExpandableListPosition(row);
            var group = (int)(packed >> 32);
            var child = packed & 0xFFFFFFFFL;
            return child == 0xFFFFFFFFL ? group + (expandable.IsGroupExpanded(group) ? "+" : "") : group + "/" + child;
        }

        private static string TabText(TabLayout tabs, int index)
        {
            var tab = tabs.GetTabAt(index);
            var text = tab.Text ?? (tab.CustomView != null ? Summary(tab.CustomView) : "");
            return index + ":" + Quote(text) + (tab.IsSelected ? "*" : "");
        }

        private static string Head(View view) => (Name(view.Id) != null ? Name(view.Id) + " " : "") + view.GetType().Name + (view.Enabled ? "" : " disabled");

        /// <summary>A view's line, or null for a layout without id or text and a blank view without id (a web page shows its address).</summary>
        private static string Line(View view)
        {
            var name = Name(view.Id);
            var text = Text(view);
            if (name == null && string.IsNullOrEmpty(text) && !(view is WebView page && page.Url != null))
            {
                return null;
            }
            var parts = new List<string> { Head(view) };
            if (!string.IsNullOrEmpty(text))
            {
                parts.Add(Quote(text));
            }
            else if (view is EditText edit && !string.IsNullOrEmpty(edit.Hint))
            {
                parts.Add("hint=" + Quote(edit.Hint));
            }
            if (view is CompoundButton compound)
            {
                parts.Add(compound.Checked ? "[x]" : "[ ]");
            }
            if (Image(view) is string shown)
            {
                parts.Add(shown);
            }
            if (view is ProgressBar progress)
            {
                parts.Add(progress.Progress + "/" + progress.Max);
            }
            if (view is WebView web && web.Url != null)
            {
                parts.Add(web.Url);
            }
            return string.Join(" ", parts);
        }

        /// <summary>"@name" of what an image view shows: its image, else the drawable set as its background (status icons); null for none.</summary>
        private static string Image(View view)
        {
            var drawable = view is ImageView image ? image.Drawable ?? image.Background : null;
            return drawable != null ? "@" + ResourceRegistry.GetEntry(drawable.ResourceId) : null;
        }

        /// <summary>What a view shows as text: a text view's text, a toolbar's title, a search query, a web page's text.</summary>
        private static string Text(View view)
        {
            switch (view)
            {
                case TextView textView:
                    return textView.Text;
                case Toolbar toolbar:
                    return toolbar.Title;
                case SearchView search:
                    return search.Query;
                case WebView web when web.Url != null && web.Url.StartsWith("file:///android_asset/", StringComparison.Ordinal):
                    var page = Path.Combine(Device.AssetsDirectory, web.Url.Substring("file:///android_asset/".Length));
                    return File.Exists(page) ? Regex.Replace(Regex.Replace(File.ReadAllText(page), "<[^>]*>", " "), @"\s+", " ").Trim() : null;
                default:
                    return null;
            }
        }

        /// <summary>A row on one line: name="text" for each view with an id or text, name[x] for check boxes.</summary>
        private static string Summary(View row)
        {
            if (row == null)
            {
                return "";
            }
            var tokens = new List<string>();
            foreach (var view in ShownViews(row))
            {
                var name = Name(view.Id);
                var text = view is Spinner spinner ? Summary(spinner.GetChildAt(spinner.SelectedItemPosition)) : Text(view);
                var token = view is CompoundButton compound ? (name ?? "") + (compound.Checked ? "[x]" : "[ ]") + (string.IsNullOrEmpty(text) ? "" : Quote(text))
                    : !string.IsNullOrEmpty(text) ? (name != null ? name + "=" : "") + Quote(text)
                    : name != null && Image(view) is string shown ? name + "=" + shown
                    : null;
                if (token != null)
                {
                    tokens.Add(view.Enabled ? token : token + "(disabled)");
                }
            }
            return string.Join(" ", tokens);
        }

        /// <summary>The visible items of a menu: name "title", with sub-menus in braces.</summary>
        private static string Items(IMenu menu)
        {
            return string.Join(" | ", Enumerable.Range(0, menu.Size()).Select(menu.GetItem).Where(item => item.IsVisible).Select(item =>
                (Name(item.ItemId) ?? "-")
                + (string.IsNullOrEmpty(item.Title) ? "" : " " + Quote(item.Title))
                + (item.IsChecked ? " [x]" : "")
                + (item.IsEnabled ? "" : " disabled")
                + (item.HasSubMenu ? " { " + Items(item.SubMenu) + " }" : "")));
        }

        private static string Quote(string text)
        {
            text = (text ?? "").Replace("\r", "").Replace("\n", "\\n");
            return "\"" + (text.Length > 120 ? text.Substring(0, 117) + "..." : text) + "\"";
        }
    }
}
