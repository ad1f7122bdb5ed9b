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

        int GroupId { get; }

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

        IMenuItem SetEnabled(bool enabled);

        IMenuItem SetChecked(bool isChecked);

        IMenuItem SetActionView(View view);

        IMenuItem SetOnActionExpandListener(IMenuItemOnActionExpandListener listener);

        bool ExpandActionView();

        bool CollapseActionView();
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

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem(this, groupId, itemId, title);
            _items.Add(item);
            return item;
        }

        internal MenuItem AddSubMenuItem(int groupId, int itemId, string title)
        {
            var item = (MenuItem)Add(groupId, itemId, 0, title);
            item.SubMenu = new Menu(Context, _onItemSelected);
            return item;
        }

        public void Clear() => _items.Clear();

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

        public MenuItem(Menu menu, int groupId, int itemId, string title)
        {
            GroupId = groupId;
            ItemId = itemId;
            Title = title;
        }

        public int ItemId { get; }

        public int GroupId { get; }

        public string Title { get; private set; }

        public int IconResourceId { get; private set; }

        public bool IsVisible { get; private set; } = true;

        public bool IsEnabled { get; private set; } = true;

        public bool IsChecked { get; private set; }

        public bool HasSubMenu => SubMenu != null;

        public IMenu SubMenu { get; internal set; }

        public View ActionView { get; private set; }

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

        public IMenuItem SetEnabled(bool enabled)
        {
            IsEnabled = enabled;
            return this;
        }

        public IMenuItem SetChecked(bool isChecked)
        {
            IsChecked = isChecked;
            return this;
        }

        public IMenuItem SetActionView(View view)
        {
            ActionView = view;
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

        public bool CollapseActionView()
        {
            if (!_expanded || (_expandListener != null && !_expandListener.OnMenuItemActionCollapse(this)))
            {
                return false;
            }
            _expanded = false;
            return true;
        }
    }

    /// <summary>Adds the items of a menu XML (&lt;item&gt;, &lt;group&gt;, nested &lt;menu&gt;) to a menu.</summary>
    public class MenuInflater : Java.Lang.Object
    {
        private readonly Context _context;

        public MenuInflater(Context context)
        {
            _context = context;
        }

        public void Inflate(int menuRes, IMenu menu)
        {
            AddItems(XDocument.Load(ResourceRegistry.GetFile(menuRes)).Root, (Menu)menu, 0);
        }

        private void AddItems(XElement parent, Menu menu, int groupId)
        {
            foreach (var element in parent.Elements())
            {
                var attributes = LayoutInflater.ReadAttributes(element);
                if (element.Name.LocalName == "group")
                {
                    AddItems(element, menu, attributes.TryGetValue("id", out var group) ? ResourceRegistry.ResolveId(group) : 0);
                    continue;
                }
                if (element.Name.LocalName != "item")
                {
                    continue;
                }
                var id = attributes.TryGetValue("id", out var itemId) ? ResourceRegistry.ResolveId(itemId) : 0;
                var title = attributes.TryGetValue("title", out var text) ? ResourceRegistry.ResolveText(text) : null;
                var subMenu = element.Element("menu");
                var item = subMenu != null ? menu.AddSubMenuItem(groupId, id, title) : (MenuItem)menu.Add(groupId, id, 0, title);
                if (attributes.TryGetValue("icon", out var icon))
                {
                    item.SetIcon(ResourceRegistry.GetReferenceId(icon));
                }
                if (attributes.TryGetValue("visible", out var visible))
                {
                    item.SetVisible(visible == "true");
                }
                if (attributes.TryGetValue("enabled", out var enabled))
                {
                    item.SetEnabled(enabled == "true");
                }
                if (attributes.TryGetValue("checked", out var isChecked))
                {
                    item.SetChecked(isChecked == "true");
                }
                if (attributes.TryGetValue("actionViewClass", out var actionViewClass))
                {
                    item.SetActionView(LayoutInflater.From(_context).CreateView(actionViewClass, attributes));
                }
                else if (attributes.TryGetValue("actionLayout", out var actionLayout))
                {
                    item.SetActionView(LayoutInflater.From(_context).Inflate(ResourceRegistry.GetReferenceId(actionLayout), null));
                }
                if (subMenu != null)
                {
                    AddItems(subMenu, (Menu)item.SubMenu, 0);
                }
            }
        }
    }
}
