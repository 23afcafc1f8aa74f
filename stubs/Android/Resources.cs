// Stand-in for Android.Content.Res (Resources, AssetManager, AssetFileDescriptor, Configuration).
// Resources are read from the app's own files under the app project's folder: Resources/values/*.xml
// (colors, dimens, float items, integers, strings), the file folders (layout, drawable, raw, anim...)
// and Assets/. Ids come from the app's generated Resource class, found by reflection.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
    public class Resources
    {
        internal readonly ResourceTable Table;
        readonly DisplayMetrics displayMetrics = new DisplayMetrics();

        internal Resources(ResourceTable table)
        {
            Table = table;
            Assets = new AssetManager(table.AssetsDir);
        }

        public static Resources System => AndroidHost.Resources;

        public DisplayMetrics DisplayMetrics => displayMetrics;

        public Configuration Configuration { get; } = new Configuration();

        public AssetManager Assets { get; }

        /// <summary>
        /// A package, as argument or "package:" prefix, is ignored in this stub, since its one
        /// table is the app's; Android searches the named package.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            // Accepts "name", "type/name" and "package:type/name", as Android does.
            name = name.Substring(name.IndexOf(':') + 1);
            int slash = name.IndexOf('/');
            if (slash >= 0)
            {
                defType = name.Substring(0, slash);
                name = name.Substring(slash + 1);
            }
            return Table.Ids.TryGetValue((defType, name), out int id) ? id : 0;
        }

        public string GetResourceEntryName(int id) => Table.NameOf(id).Name;

        /// <summary>
        /// An id with no value or file, such as an @+id/ one, gives null here, where Android throws
        /// NotFoundException.
        /// </summary>
        public string GetString(int id) => Table.StringOf(Table.Value(id));

        /// <summary>
        /// Text that is not a number gives 0 here and a decimal is truncated, where Android throws
        /// NotFoundException for a value that is not an integer.
        /// </summary>
        public int GetInteger(int id) => (int)Table.NumberOf(Table.Value(id));

        public float GetFloat(int id) => Table.NumberOf(Table.Value(id));

        public float GetDimension(int id) => Table.DimensionOf(Table.Value(id));

        public int GetDimensionPixelSize(int id)
        {
            // Rounded, and never 0 for a size that is not 0.
            float value = GetDimension(id);
            int size = (int)(value >= 0 ? value + 0.5f : value - 0.5f);
            return size != 0 || value == 0 ? size : value > 0 ? 1 : -1;
        }

        internal int GetColor(int id) => Table.ColorOf(Table.Value(id));

        public Stream OpenRawResource(int id) => File.OpenRead(Table.FileOf(id));

        internal Drawable GetDrawable(int id)
        {
            Table.NameOf(id);
            return new Drawable(id);
        }

        internal XElement GetXml(int id) => XDocument.Load(Table.FileOf(id)).Root;

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }

    public class Configuration
    {
    }

    public class AssetManager
    {
        readonly string root;

        internal AssetManager(string root) { this.root = root; }

        public Stream Open(string fileName) => File.OpenRead(Path.Combine(root, fileName));

        public AssetFileDescriptor OpenFd(string fileName)
        {
            string path = Path.Combine(root, fileName);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException(fileName);
            }
            return new AssetFileDescriptor(path);
        }
    }

    public class AssetFileDescriptor : Java.Lang.Object
    {
        readonly string path;

        internal AssetFileDescriptor(string path) { this.path = path; }

        /// <summary>The asset's file name, for the media stand-ins to print.</summary>
        internal string FileName => Path.GetFileName(path);
    }

    /// <summary>The app's resources by id and by (type, name): values from values/*.xml, files from
    /// the other folders of Resources/. Ids are the generated Resource class's const ints; a
    /// resource or @+id/ that it lacks gets a new id.</summary>
    internal class ResourceTable
    {
        static readonly Dictionary<string, string> typeNames = new Dictionary<string, string>
        {
            ["Animation"] = "anim", ["Attribute"] = "attr", ["Boolean"] = "bool", ["Dimension"] = "dimen",
        };

        readonly Dictionary<int, (string Type, string Name)> names = new Dictionary<int, (string, string)>();
        readonly Dictionary<(string Type, string Name), XElement> values = new Dictionary<(string, string), XElement>();
        readonly Dictionary<(string Type, string Name), string> files = new Dictionary<(string, string), string>();
        int nextId = 0x7F7F0000;

        public readonly Dictionary<(string Type, string Name), int> Ids = new Dictionary<(string, string), int>();
        public readonly string AssetsDir;
        public readonly string PackageName;
        public readonly string VersionName;

        public ResourceTable(Assembly appAssembly, string appRoot)
        {
            var rClass = (appAssembly != null ? new[] { appAssembly } : AppDomain.CurrentDomain.GetAssemblies())
                .Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                .FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null && t.GetNestedType("Id") != null);

            foreach (var nested in rClass?.GetNestedTypes() ?? Type.EmptyTypes)
            {
                string type = typeNames.TryGetValue(nested.Name, out var t) ? t : nested.Name.ToLowerInvariant();
                foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    int id = (int)field.GetValue(null);
                    names[id] = (type, field.Name);
                    Ids[(type, field.Name)] = id;
                }
            }

            string resDir = Path.Combine(appRoot, "Resources");
            if (Directory.Exists(resDir))
            {
                foreach (var dir in Directory.GetDirectories(resDir))
                {
                    string folder = Path.GetFileName(dir);
                    // Only the plain values folder is read. A qualified folder such as
                    // drawable-hdpi keys its files under its full name, so @drawable/ lookups
                    // never reach them, while Android chooses among qualified folders by the
                    // device's configuration.
                    if (folder == "values")
                    {
                        foreach (var file in Directory.GetFiles(dir, "*.xml"))
                        {
                            foreach (var e in XDocument.Load(file).Root.Elements())
                            {
                                string type = e.Name.LocalName == "item" ? (string)e.Attribute("type") : e.Name.LocalName;
                                values[(type, (string)e.Attribute("name"))] = e;
                            }
                        }
                    }
                    else
                    {
                        foreach (var file in Directory.GetFiles(dir))
                        {
                            string name = Path.GetFileName(file);
                            files.TryAdd((folder, name.Substring(0, name.IndexOf('.') < 0 ? name.Length : name.IndexOf('.'))), file);
                        }
                    }
                }
            }

            foreach (var key in values.Keys.Concat(files.Keys).ToList())
            {
                IdOf(key.Type, key.Name);
            }

            AssetsDir = Path.Combine(appRoot, "Assets");
            string manifest = Path.Combine(appRoot, "Properties", "AndroidManifest.xml");
            if (File.Exists(manifest))
            {
                var root = XDocument.Load(manifest).Root;
                PackageName = (string)root.Attribute("package");
                VersionName = (string)root.Attribute(Attrs.Android + "versionName");
            }
            PackageName ??= rClass?.Namespace?.ToLowerInvariant() ?? "app";
        }

        public (string Type, string Name) NameOf(int id)
        {
            if (!names.TryGetValue(id, out var name))
            {
                throw new Resources.NotFoundException($"Resource ID #0x{id:x}");
            }
            return name;
        }

        public int IdOf(string type, string name)
        {
            if (!Ids.TryGetValue((type, name), out int id))
            {
                id = nextId++;
                Ids[(type, name)] = id;
                names[id] = (type, name);
            }
            return id;
        }

        /// <summary>The text of a values resource, following @type/name references; a file resource
        /// gives its path, so reading it as a number gives 0.</summary>
        public string Value(int id)
        {
            var key = NameOf(id);
            return Resolve(values.TryGetValue(key, out var e) ? e.Value : files.GetValueOrDefault(key));
        }

        public string Resolve(string raw)
        {
            for (int depth = 0; raw != null && raw.StartsWith("@") && depth < 10; depth++)
            {
                var m = Regex.Match(raw, @"^@\+?(\w+)/(\w+)$");
                var key = (m.Groups[1].Value, m.Groups[2].Value);
                raw = values.TryGetValue(key, out var e) ? e.Value : files.GetValueOrDefault(key);
            }
            return raw;
        }

        public string FileOf(int id)
        {
            if (!files.TryGetValue(NameOf(id), out var path))
            {
                throw new Resources.NotFoundException($"File resource ID #0x{id:x}");
            }
            return path;
        }

        public string StringOf(string raw)
        {
            if (raw == null)
            {
                return null;
            }
            raw = raw.Trim();
            raw = raw.Length > 1 && raw.StartsWith("\"") && raw.EndsWith("\"") ? raw.Substring(1, raw.Length - 2) : Regex.Replace(raw, @"\s+", " ");
            return Regex.Replace(raw, @"\\(.)", m => m.Groups[1].Value switch { "n" => "\n", "t" => "\t", var c => c });
        }

        public float NumberOf(string raw)
        {
            raw = raw?.Trim() ?? "";
            if (raw.StartsWith("0x") && int.TryParse(raw.Substring(2), NumberStyles.HexNumber, null, out int hex))
            {
                return hex;
            }
            return float.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0;
        }

        public float DimensionOf(string raw)
        {
            var m = Regex.Match(raw?.Trim() ?? "", @"^(-?[\d.]+)\s*(px|dp|sp)?$");
            if (!m.Success)
            {
                return 0;
            }
            float v = float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
            // Only px, dp and sp match, so in, mm and pt give 0 here. The sp unit is scaled by
            // density alone, without the user's font scale that Android applies.
            return m.Groups[2].Value is "dp" or "sp" ? v * AndroidHost.Density : v;
        }

        public int ColorOf(string raw)
        {
            string hex = raw?.Trim().TrimStart('#') ?? "";
            if (!uint.TryParse(hex, NumberStyles.HexNumber, null, out uint argb))
            {
                return 0;
            }
            // Short forms are not expanded: #F00 gives 0xFF000F00 here where Android gives
            // 0xFFFF0000, and a four-digit #ARGB also gets full alpha.
            return (int)(hex.Length <= 6 ? argb | 0xFF000000 : argb);
        }
    }
}
