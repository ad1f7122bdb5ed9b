// Stand-in for Android.Views menus (Mono.Android): menus and items built from the app's menu XML,
// whose chosen item goes to the menu's owner (an activity's options, a popup's listener).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
    public interface IMenuItemOnActionExpandListener : IJavaObject
    {
        bool OnMenuItemActionCollapse(IMenuItem item);

        bool OnMenuItemActionExpand(IMenuItem item);
    }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }

        string Title { get; }

        int IconResourceId { get; }

        bool IsVisible { get; }

        bool IsEnabled { get; }

        bool IsChecked { get; }

        bool HasSubMenu { get; }

        IMenu SubMenu { get; }

        View ActionView { get; }

        IMenuItem SetTitle(string title);

        IMenuItem SetIcon(int iconRes);

        IMenuItem SetVisible(bool visible);

        IMenuItem SetOnActionExpandListener(IMenuItemOnActionExpandListener listener);

        bool ExpandActionView();
    }

    public interface IMenu : IJavaObject
    {
        bool HasVisibleItems { get; }

        int Size();

        IMenuItem GetItem(int index);

        IMenuItem FindItem(int id);

        IMenuItem Add(int groupId, int itemId, int order, string title);

        void Clear();

        /// <summary>Chooses the item with this id, as a tap on it does.</summary>
        bool PerformIdentifierAction(int id, int flags);
    }

    /// <summary>A menu whose chosen items go to <c>onItemSelected</c>.</summary>
    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        private readonly List<MenuItem> _items = new List<MenuItem>();
        private readonly Func<IMenuItem, bool> _onItemSelected;

        public Menu(Context context, Func<IMenuItem, bool> onItemSelected)
        {
            Context = context;
            _onItemSelected = onItemSelected;
        }

        public Context Context { get; }

        public bool HasVisibleItems => _items.Any(i => i.IsVisible);

        public int Size() => _items.Count;

        public IMenuItem GetItem(int index) => _items[index];

        public IMenuItem FindItem(int id)
        {
            foreach (var item in _items)
            {
                if (item.ItemId == id)
                {
                    return item;
                }
                var found = item.SubMenu?.FindItem(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// groupId and order are ignored in this stub, and items keep the order they were added in;
        /// Android sorts a menu's items by their order and keeps their group id.
        /// </summary>
        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem(itemId, title);
            _items.Add(item);
            return item;
        }

        internal MenuItem AddSubMenuItem(int itemId, string title)
        {
            var item = (MenuItem)Add(0, itemId, 0, title);
            item.SubMenu = new Menu(Context, _onItemSelected);
            return item;
        }

        public void Clear() => _items.Clear();

        /// <summary>
        /// flags are ignored in this stub, unlike Android, where a flag can keep the menu open
        /// after the action.
        /// </summary>
        public bool PerformIdentifierAction(int id, int flags)
        {
            var item = FindItem(id);
            return item != null && item.IsEnabled && _onItemSelected(item);
        }
    }

    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        private IMenuItemOnActionExpandListener _expandListener;
        private bool _expanded;

        public MenuItem(int itemId, string title)
        {
            ItemId = itemId;
            Title = title;
        }

        public int ItemId { get; }

        public string Title { get; private set; }

        public int IconResourceId { get; private set; }

        public bool IsVisible { get; private set; } = true;

        /// <summary>
        /// Fixed at true in this stub, and IsChecked stays false; on Android both can change
        /// through setters or the menu XML.
        /// </summary>
        public bool IsEnabled { get; } = true;

        public bool IsChecked { get; }

        public bool HasSubMenu => SubMenu != null;

        public IMenu SubMenu { get; internal set; }

        public View ActionView { get; internal set; }

        public IMenuItem SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public IMenuItem SetIcon(int iconRes)
        {
            IconResourceId = iconRes;
            return this;
        }

        public IMenuItem SetVisible(bool visible)
        {
            IsVisible = visible;
            return this;
        }

        public IMenuItem SetOnActionExpandListener(IMenuItemOnActionExpandListener listener)
        {
            _expandListener = listener;
            return this;
        }

        public bool ExpandActionView()
        {
            if (_expanded || ActionView == null || (_expandListener != null && !_expandListener.OnMenuItemActionExpand(this)))
            {
                return false;
            }
            _expanded = true;
            return true;
        }
    }

    /// <summary>Adds the items of a menu XML (&lt;item&gt;, nested &lt;menu&gt;) to a menu.</summary>
    public class MenuInflater : Java.Lang.Object
    {
        private readonly Context _context;

        public MenuInflater(Context context)
        {
            _context = context;
        }

        public void Inflate(int menuRes, IMenu menu)
        {
            AddItems(XDocument.Load(ResourceRegistry.GetFile(menuRes)).Root, (Menu)menu);
        }

        private void AddItems(XElement parent, Menu menu)
        {
            // Only direct item children are read, so items inside a group element are skipped, and
            // only id, title, icon and actionViewClass are used; Android's MenuInflater also reads
            // groups and attributes such as visible, enabled and checked.
            foreach (var element in parent.Elements("item"))
            {
                var attributes = LayoutInflater.ReadAttributes(element);
                var id = attributes.TryGetValue("id", out var itemId) ? ResourceRegistry.ResolveId(itemId) : 0;
                var title = attributes.TryGetValue("title", out var text) ? ResourceRegistry.ResolveText(text) : null;
                var subMenu = element.Element("menu");
                var item = subMenu != null ? menu.AddSubMenuItem(id, title) : (MenuItem)menu.Add(0, id, 0, title);
                if (attributes.TryGetValue("icon", out var icon))
                {
                    item.SetIcon(ResourceRegistry.GetReferenceId(icon));
                }
                if (attributes.TryGetValue("actionViewClass", out var actionViewClass))
                {
                    item.ActionView = LayoutInflater.From(_context).CreateView(actionViewClass, attributes);
                }
                if (subMenu != null)
                {
                    AddItems(subMenu, (Menu)item.SubMenu);
                }
            }
        }
    }
}
