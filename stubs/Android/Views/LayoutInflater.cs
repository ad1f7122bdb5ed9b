// Stand-in for Android.Views.LayoutInflater and Android.Views.Animations (Mono.Android): builds
// views from the app's layout XML. An element names a widget ("TextView"), a Java class
// ("android.support.v7.widget.RecyclerView") or a .NET class by its full name; <include>,
// <merge> and <fragment> work as on Android; "@+id/name" becomes the app's Resource.Id.name.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly XNamespace ToolsNamespace = "http://schemas.android.com/tools";
        private static readonly ConcurrentDictionary<string, Type> Types = new ConcurrentDictionary<string, Type>();
        private static readonly string[] WidgetNamespaces = { "Android.Widget", "Android.Views", "Android.Webkit" };
        private static readonly Dictionary<string, string> JavaPackages = new Dictionary<string, string>
        {
            { "android.support.constraint", "Android.Support.Constraints" },
        };

        internal LayoutInflater(Context context, Support.V4.App.FragmentManager fragmentManager)
        {
            Context = context;
            FragmentManager = fragmentManager;
        }

        public Context Context { get; }

        /// <summary>Where &lt;fragment&gt; elements go: the activity's, or a fragment's child manager.</summary>
        internal Support.V4.App.FragmentManager FragmentManager { get; }

        public static LayoutInflater From(Context context)
        {
            return new LayoutInflater(context, (context as Support.V4.App.FragmentActivity)?.SupportFragmentManager);
        }

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        /// <summary>Builds the layout; attached to root, root is returned, else the layout's own root.</summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var element = XDocument.Load(ResourceRegistry.GetFile(resource)).Root;
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                {
                    throw new InvalidOperationException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                }
                AddChildren(element, root);
                return root;
            }
            var view = CreateElementView(element, root);
            var parameters = ReadLayoutParams(ReadAttributes(element));
            if (root != null && attachToRoot)
            {
                root.AddView(view, root.GenerateLayoutParams(parameters));
                return root;
            }
            if (root != null)
            {
                view.LayoutParameters = root.GenerateLayoutParams(parameters);
            }
            return view;
        }

        private View CreateElementView(XElement element, ViewGroup parent)
        {
            var attributes = ReadAttributes(element);
            var name = element.Name.LocalName == "view" ? (string)element.Attribute("class") : element.Name.LocalName;
            var view = CreateView(name, attributes);
            if (view is ViewGroup group)
            {
                AddChildren(element, group);
            }
            return view;
        }

        private void AddChildren(XElement parentElement, ViewGroup parent)
        {
            foreach (var element in parentElement.Elements())
            {
                var attributes = ReadAttributes(element);
                switch (element.Name.LocalName)
                {
                    case "requestFocus":
                    // Both are skipped here, while Android requests focus for the parent on
                    // requestFocus and sets a keyed tag on the parent on tag.
                    case "tag":
                        continue;
                    case "include":
                        Include(element, attributes, parent);
                        continue;
                    case "fragment":
                        AddFragment(attributes, parent);
                        continue;
                }
                parent.AddView(CreateElementView(element, parent), parent.GenerateLayoutParams(ReadLayoutParams(attributes)));
            }
        }

        private void Include(XElement element, Dictionary<string, string> attributes, ViewGroup parent)
        {
            var layout = ResourceRegistry.GetReferenceId((string)element.Attribute("layout"));
            var included = XDocument.Load(ResourceRegistry.GetFile(layout)).Root;
            if (included.Name.LocalName == "merge")
            {
                AddChildren(included, parent);
                return;
            }
            var view = CreateElementView(included, parent);
            var ownAttributes = ReadAttributes(included);
            if (attributes.TryGetValue("id", out var id))
            {
                view.Id = ResourceRegistry.ResolveId(id);
            }
            if (attributes.TryGetValue("visibility", out _))
            {
                view.ApplyAttributes(attributes.Where(a => a.Key == "visibility").ToDictionary(a => a.Key, a => a.Value));
            }
            foreach (var attribute in attributes.Where(a => a.Key.StartsWith("layout_", StringComparison.Ordinal)))
            {
                ownAttributes[attribute.Key] = attribute.Value;
            }
            parent.AddView(view, parent.GenerateLayoutParams(ReadLayoutParams(ownAttributes)));
        }

        private void AddFragment(Dictionary<string, string> attributes, ViewGroup parent)
        {
            var name = attributes.TryGetValue("name", out var fragmentName) ? fragmentName : attributes["class"];
            var fragment = (Support.V4.App.Fragment)Activator.CreateInstance(ResolveType(name));
            var id = attributes.TryGetValue("id", out var fragmentId) ? ResourceRegistry.ResolveId(fragmentId) : parent.Id;
            attributes.TryGetValue("tag", out var tag);
            var manager = FragmentManager ?? throw new InvalidOperationException("A <fragment> needs a FragmentActivity context");
            var view = manager.AddFromLayout(fragment, id, tag, parent);
            if (view != null)
            {
                if (view.Id == -1)
                {
                    view.Id = id;
                }
                parent.AddView(view, parent.GenerateLayoutParams(ReadLayoutParams(attributes)));
            }
        }

        /// <summary>Makes the view an element names, with its attributes applied.</summary>
        internal View CreateView(string name, Dictionary<string, string> attributes)
        {
            var type = ResolveType(name);
            var attributeSet = new XmlAttributeSet();
            // The attribute set passed in is empty, and the attributes are applied afterwards by
            // ApplyAttributes. A type without a (Context, IAttributeSet) constructor falls back to
            // a (Context) one, where Android requires the two-argument constructor.
            var withAttributes = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            var view = withAttributes != null
                ? (View)withAttributes.Invoke(new object[] { Context, attributeSet })
                : (View)Activator.CreateInstance(type, Context);
            view.ApplyAttributes(attributes);
            return view;
        }

        private static Type ResolveType(string name)
        {
            return Types.GetOrAdd(name, key =>
            {
                var candidates = new List<string>();
                if (!key.Contains("."))
                {
                    candidates.AddRange(WidgetNamespaces.Select(ns => ns + "." + key));
                    candidates.Add(key);
                }
                else
                {
                    candidates.Add(key.Replace('$', '+'));
                    var dot = key.LastIndexOf('.');
                    var package = key.Substring(0, dot);
                    var translated = JavaPackages.TryGetValue(package, out var mapped) ? mapped
                        : string.Join(".", package.Split('.').Select(s => char.ToUpperInvariant(s[0]) + s.Substring(1)));
                    candidates.Add(translated + "." + key.Substring(dot + 1).Replace('$', '+'));
                }
                var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                foreach (var candidate in candidates)
                {
                    foreach (var assembly in assemblies)
                    {
                        var type = assembly.GetType(candidate, false, false) ?? assembly.GetType(candidate, false, true);
                        if (type != null && typeof(Java.Lang.Object).IsAssignableFrom(type))
                        {
                            return type;
                        }
                    }
                }
                throw new InvalidOperationException("Binary XML: Error inflating class " + key);
            });
        }

        /// <summary>An element's attributes by local name (android:, app: and none alike; tools: left out).</summary>
        internal static Dictionary<string, string> ReadAttributes(XElement element)
        {
            var attributes = new Dictionary<string, string>();
            foreach (var attribute in element.Attributes())
            {
                if (!attribute.IsNamespaceDeclaration && attribute.Name.Namespace != ToolsNamespace)
                {
                    attributes[attribute.Name.LocalName] = attribute.Value;
                }
            }
            return attributes;
        }

        private static ViewGroup.LayoutParams ReadLayoutParams(Dictionary<string, string> attributes)
        {
            // Only size, margins, gravity and weight are read, always into LinearLayout parameters
            // that the parent then converts, so attributes specific to other layouts are lost. A
            // missing layout_width or layout_height gives WrapContent, where Android throws.
            var parameters = new LinearLayout.LayoutParams(Size(attributes, "layout_width"), Size(attributes, "layout_height"));
            var margin = Size(attributes, "layout_margin", 0);
            parameters.SetMargins(
                Size(attributes, "layout_marginLeft", Size(attributes, "layout_marginStart", margin)),
                Size(attributes, "layout_marginTop", margin),
                Size(attributes, "layout_marginRight", Size(attributes, "layout_marginEnd", margin)),
                Size(attributes, "layout_marginBottom", margin));
            if (attributes.TryGetValue("layout_gravity", out var gravity))
            {
                parameters.Gravity = ParseGravity(gravity);
            }
            if (attributes.TryGetValue("layout_weight", out var weight))
            {
                parameters.Weight = float.Parse(weight, CultureInfo.InvariantCulture);
            }
            return parameters;
        }

        internal static GravityFlags ParseGravity(string value)
        {
            var flags = GravityFlags.NoGravity;
            foreach (var part in value.Split('|'))
            {
                flags |= (GravityFlags)Enum.Parse(typeof(GravityFlags), part.Replace("_", ""), true);
            }
            return flags;
        }

        private static int Size(Dictionary<string, string> attributes, string name, int defaultValue = ViewGroup.LayoutParams.WrapContent)
        {
            if (!attributes.TryGetValue(name, out var value))
            {
                return defaultValue;
            }
            switch (value)
            {
                case "match_parent":
                case "fill_parent":
                    return ViewGroup.LayoutParams.MatchParent;
                case "wrap_content":
                    return ViewGroup.LayoutParams.WrapContent;
            }
            var metrics = new DisplayMetrics();
            var reference = ResourceRegistry.GetReferenceId(value);
            return (int)Math.Round(reference != 0 ? App.Application.Context.Resources.GetDimension(reference) : metrics.ToPixels(value));
        }

        private sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
        {
        }
    }
}

namespace Android.Views.Animations
{
    /// <summary>An animation known by its resource id; it is started and stopped, not played.</summary>
    public class Animation : Java.Lang.Object
    {
        internal Animation(int resourceId)
        {
            ResourceId = resourceId;
        }

        public int ResourceId { get; }

        public bool HasStarted { get; private set; }

        public bool HasEnded { get; private set; }

        /// <summary>
        /// HasStarted turns true at once and nothing is animated; on Android, start only schedules
        /// the animation and HasStarted turns true with its first frame.
        /// </summary>
        public void Start()
        {
            HasStarted = true;
            HasEnded = false;
        }

        /// <summary>
        /// This marks the animation ended even if it never started, while Android ends only a
        /// started animation.
        /// </summary>
        public void Cancel() => HasEnded = true;

        public void Reset()
        {
            HasStarted = false;
            HasEnded = false;
        }
    }

    public static class AnimationUtils
    {
        /// <summary>
        /// Any id is accepted and no resource is read; Android parses the animation resource and
        /// throws Resources.NotFoundException for an unknown id.
        /// </summary>
        public static Animation LoadAnimation(Context context, int id) => new Animation(id);
    }
}
