// Stand-in for the resource table Android builds from an app's res/ folder and R class: ids by
// name, the XML file behind a layout/menu id, and the values (strings, colours, dimensions, ...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Android
{
    public sealed class Manifest
    {
        public static class Permission
        {
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }

    /// <summary>The framework's own resource ids the app names (android.R).</summary>
    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Home = 16908332;
            public const int List = 16908298;
        }
    }
}

namespace Android.Runtime
{
    /// <summary>
    /// The app's resources. The device program (or a test) fills it once at start:
    /// <c>ResourceRegistry.Load(typeof(Resource), "path/to/Resources")</c>, where Resource is the
    /// app's generated class (nested Id, Layout, String, ... classes of int constants, as made from
    /// aapt's R.txt lines "int id name 0x7f..."), and the folder holds layout/, menu/, values/ ...
    /// Types are named as aapt names them: id, layout, string, color, dimen, bool, integer, array,
    /// menu, drawable, mipmap, anim, style. Framework ids are "android:id/name".
    /// </summary>
    public static class ResourceRegistry
    {
        private static readonly Dictionary<string, string> NestedClassTypes = new Dictionary<string, string>
        {
            { "Id", "id" }, { "Layout", "layout" }, { "String", "string" }, { "Color", "color" },
            { "Dimension", "dimen" }, { "Boolean", "bool" }, { "Integer", "integer" }, { "Array", "array" },
            { "Menu", "menu" }, { "Drawable", "drawable" }, { "Mipmap", "mipmap" }, { "Animation", "anim" },
            { "Style", "style" }, { "Xml", "xml" }, { "Raw", "raw" }, { "Font", "font" },
        };

        private static readonly object Lock = new object();
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();
        private static readonly Dictionary<int, string> Names = new Dictionary<int, string>();
        private static readonly Dictionary<string, string> Files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, XElement> Values = new Dictionary<string, XElement>();
        private static int _nextId = 0x7f7f0000;

        static ResourceRegistry()
        {
            Add("android:id", "home", Resource.Id.Home);
            Add("android:id", "list", Resource.Id.List);
        }

        /// <summary>Reads the ids of the app's Resource class and the files and values of its res folder.</summary>
        public static void Load(Type resourceClass, string resourceDirectory)
        {
            foreach (var nested in resourceClass.GetNestedTypes())
            {
                if (!NestedClassTypes.TryGetValue(nested.Name, out var type))
                {
                    continue;
                }
                foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    Add(type, field.Name, (int)field.GetValue(null));
                }
            }
            LoadFolder(resourceDirectory);
        }

        /// <summary>Reads layout/, menu/, anim/ file paths and values/*.xml of a res folder.</summary>
        private static void LoadFolder(string resourceDirectory)
        {
            lock (Lock)
            {
                foreach (var folder in Directory.GetDirectories(resourceDirectory))
                {
                    var type = Path.GetFileName(folder);
                    if (type == "values")
                    {
                        foreach (var file in Directory.GetFiles(folder, "*.xml"))
                        {
                            foreach (var element in XDocument.Load(file).Root.Elements())
                            {
                                var valueType = element.Name.LocalName == "item" ? (string)element.Attribute("type")
                                    : element.Name.LocalName == "string-array" || element.Name.LocalName == "integer-array" ? "array"
                                    : element.Name.LocalName;
                                Values[valueType + "/" + (string)element.Attribute("name")] = element;
                            }
                        }
                    }
                    else if (!type.Contains("-"))
                    {
                        foreach (var file in Directory.GetFiles(folder))
                        {
                            Files[type + "/" + Path.GetFileNameWithoutExtension(file)] = file;
                        }
                    }
                }
            }
        }

        /// <summary>Adds one id, as an R.txt line "int type name id" gives it.</summary>
        public static void Add(string type, string name, int id)
        {
            lock (Lock)
            {
                Ids[type + "/" + name] = id;
                if (!Names.ContainsKey(id))
                {
                    Names[id] = type + "/" + name;
                }
            }
        }

        /// <summary>The id of a resource, or 0 when there is none.</summary>
        public static int GetIdentifier(string name, string type)
        {
            lock (Lock)
            {
                return Ids.TryGetValue(type + "/" + name, out var id) ? id : 0;
            }
        }

        /// <summary>The name of an id ("name"), or null.</summary>
        public static string GetName(int id)
        {
            var entry = GetEntry(id);
            return entry?.Substring(entry.IndexOf('/') + 1);
        }

        /// <summary>"type/name" of an id, or null.</summary>
        public static string GetEntry(int id)
        {
            lock (Lock)
            {
                return Names.TryGetValue(id, out var entry) ? entry : null;
            }
        }

        /// <summary>The id a layout's "@+id/name" or "@id/name" stands for; new names get a new id.</summary>
        internal static int ResolveId(string reference)
        {
            var match = Regex.Match(reference, @"^@\+?(android:)?id/(.+)$");
            if (!match.Success)
            {
                return int.TryParse(reference, out var number) ? number : 0;
            }
            var type = match.Groups[1].Success ? "android:id" : "id";
            var name = match.Groups[2].Value;
            lock (Lock)
            {
                if (!Ids.TryGetValue(type + "/" + name, out var id))
                {
                    id = _nextId++;
                    Add(type, name, id);
                }
                return id;
            }
        }

        /// <summary>The file behind a layout, menu or anim id ("@layout/x" for references).</summary>
        internal static string GetFile(int id)
        {
            var entry = GetEntry(id) ?? throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
            lock (Lock)
            {
                return Files.TryGetValue(entry, out var file) ? file
                    : throw new Android.Content.Res.Resources.NotFoundException("File " + entry + " from resource ID #0x" + id.ToString("x"));
            }
        }

        internal static int GetReferenceId(string reference)
        {
            var match = Regex.Match(reference ?? "", @"^@(\w+)/(.+)$");
            return match.Success ? GetIdentifier(match.Groups[2].Value, match.Groups[1].Value) : 0;
        }

        /// <summary>The value element (string, color, dimen, ...) of an id.</summary>
        internal static XElement GetValue(int id)
        {
            var entry = GetEntry(id);
            lock (Lock)
            {
                if (entry != null && Values.TryGetValue(entry, out var element))
                {
                    return element;
                }
            }
            throw new Android.Content.Res.Resources.NotFoundException("String resource ID #0x" + id.ToString("x"));
        }

        /// <summary>A layout attribute's text: a "@string/x" reference resolved, else the text itself.</summary>
        internal static string ResolveText(string raw)
        {
            if (raw == null)
            {
                return null;
            }
            if (raw.StartsWith("@string/", StringComparison.Ordinal))
            {
                return GetText(GetValue(GetReferenceId(raw)));
            }
            return Unescape(raw);
        }

        /// <summary>The text of a value element, resolving a "@type/x" reference inside it.</summary>
        internal static string GetText(XElement element)
        {
            var text = element.Value.Trim();
            if (text.StartsWith("@", StringComparison.Ordinal) && !text.StartsWith("@+", StringComparison.Ordinal) && GetReferenceId(text) != 0)
            {
                return GetText(GetValue(GetReferenceId(text)));
            }
            return Unescape(text);
        }

        private static string Unescape(string text)
        {
            if (text.Length > 1 && text[0] == '"' && text[text.Length - 1] == '"')
            {
                text = text.Substring(1, text.Length - 2);
            }
            return text.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\@", "@").Replace("\\\\", "\\");
        }
    }
}
