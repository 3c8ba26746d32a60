// Stands in for Android's resource table and layout inflater (no Android counterpart in C#): reads 002's res/ folder by the names the generated Resource class registers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public static partial class Device
    {
        /// <summary>
        /// Called by the generated Resource class (module initializer): the name↔id map comes from its nested classes,
        /// values and files from resFolder, package and version from the manifest.
        /// </summary>
        public static void RegisterResources(Type resourceClass, string resFolder, string manifestPath = null, string assetsFolder = null)
        {
            Res.Register(resourceClass, resFolder);
            AssetsFolder ??= assetsFolder;
            if (manifestPath != null && File.Exists(manifestPath))
            {
                var m = XDocument.Load(manifestPath).Root;
                XNamespace a = "http://schemas.android.com/apk/res/android";
                PackageName = (string)m.Attribute("package") ?? PackageName;
                VersionName = (string)m.Attribute(a + "versionName") ?? VersionName;
                if (int.TryParse((string)m.Attribute(a + "versionCode"), out var vc)) VersionCode = vc;
            }
        }

        /// <summary>The app's resources (filled by RegisterResources).</summary>
        public static ResourceTable Res { get; } = new();

        public static string AssetsFolder { get; set; }
        internal static Android.Content.Res.AssetManager Assets { get; } = new();
        internal static string AssetPath(string name) => AssetsFolder == null ? null : Path.Combine(AssetsFolder, name ?? "");
        internal static Android.Content.PM.PackageManager PackageManager { get; } = new();

        /// <summary>"@+id/x", "@id/x", "@string/x", "@android:id/text1" → the id.</summary>
        public static int IdFromReference(string reference)
        {
            var (type, name, framework) = ResourceTable.Split(reference);
            if (framework) return FrameworkId(type, name);
            var id = Res.IdOf(type, name);
            if (id == 0 && type == "id") id = Res.DynamicId(name);
            return id;
        }

        static int FrameworkId(string type, string name)
        {
            var nested = typeof(Android.Resource).GetNestedTypes().FirstOrDefault(t => ResourceTable.TypeName(t.Name) == type);
            var f = nested?.GetFields().FirstOrDefault(x => string.Equals(x.Name, ResourceTable.Norm(name), StringComparison.OrdinalIgnoreCase) || string.Equals(x.Name, name.Replace("_", ""), StringComparison.OrdinalIgnoreCase));
            return f == null ? 0 : (int)f.GetValue(null);
        }

        /// <summary>Text as a layout writes it: "@string/x" read from strings.xml, anything else as literal (escapes undone).</summary>
        public static string ResolveText(Context context, string value, Android.Content.Res.Resources res = null)
        {
            if (value == null) return null;
            if (value.StartsWith("@") && !value.StartsWith("@@"))
            {
                var (type, name, framework) = ResourceTable.Split(value);
                // Framework strings come back as fixed text here: "Annulla" and "Sì" whatever the
                // configured language, and any other framework name as the bare name. Android
                // translates them by the device locale.
                if (framework) return name switch { "ok" => "OK", "cancel" => "Annulla", "yes" => "Sì", "no" => "No", _ => name };
                var id = Res.IdOf(type, name);
                var lang = (res ?? context?.Resources)?.Configuration?.Locale?.Language;
                return type == "string" ? Res.GetString(id, lang) : Res.GetValue(id, lang);
            }
            // A theme attribute reference ("?attr/x") gives null here. Android resolves it against
            // the current theme.
            if (value.StartsWith("?")) return null;
            return ResourceTable.Unescape(value);
        }

        internal static Drawable DrawableFromReference(Context context, string value)
        {
            var (type, name, framework) = ResourceTable.Split(value);
            if (framework) return new Drawable { Source = "android:" + type + "/" + name };
            return Res.GetDrawable(Res.IdOf(type, name), context?.Resources?.Configuration?.Locale?.Language);
        }
    }

    /// <summary>Name↔id map of the app's resources and the values in res/values*/.</summary>
    public sealed class ResourceTable
    {
        readonly ConcurrentDictionary<int, string> names = new();        // id → "type/name"
        readonly ConcurrentDictionary<string, int> ids = new();          // "type/normname" → id
        readonly ConcurrentDictionary<string, XElement> valueCache = new();
        readonly Dictionary<string, Dictionary<string, XElement>> values = new(); // qualifier ("" or "en") → "type/normname" → element
        readonly Dictionary<string, int> attrEnums = new();
        int nextDynamic = 0x7f7f0000;
        public string ResFolder { get; private set; }
        public Type ResourceClass { get; private set; }

        internal static string Norm(string name) => name.Replace('.', '_').Replace('-', '_');

        internal static string TypeName(string nested) => nested switch
        {
            "Layout" => "layout", "Id" => "id", "String" => "string", "Drawable" => "drawable", "Color" => "color", "Style" => "style",
            "Styleable" => "styleable", "Menu" => "menu", "Dimension" => "dimen", "Integer" => "integer", "Attribute" => "attr",
            "Array" => "array", "Boolean" => "bool", "Mipmap" => "mipmap", "Raw" => "raw", "Xml" => "xml", "Animation" => "anim",
            "Animator" => "animator", "Font" => "font", "Plurals" => "plurals", "Transition" => "transition", "Interpolator" => "interpolator",
            _ => nested.ToLowerInvariant(),
        };

        /// <summary>"@+id/x" → ("id", "x", false); "@android:string/ok" → ("string", "ok", true).</summary>
        internal static (string type, string name, bool framework) Split(string reference)
        {
            var s = reference.TrimStart('@', '?').Replace("+", "");
            bool fw = false;
            int colon = s.IndexOf(':');
            if (colon >= 0) { fw = s.Substring(0, colon) == "android"; s = s.Substring(colon + 1); }
            int slash = s.IndexOf('/');
            return slash < 0 ? ("attr", s, fw) : (s.Substring(0, slash), s.Substring(slash + 1), fw);
        }

        internal void Register(Type resourceClass, string resFolder)
        {
            ResourceClass = resourceClass;
            ResFolder = resFolder;
            foreach (var nested in resourceClass.GetNestedTypes())
            {
                var type = TypeName(nested.Name);
                if (type == "styleable") continue;
                foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (f.FieldType != typeof(int)) continue;
                    int id = (int)f.GetValue(null);
                    names[id] = type + "/" + f.Name;
                    ids[type + "/" + Norm(f.Name)] = id;
                }
            }
            LoadValues();
        }

        void LoadValues()
        {
            values.Clear();
            if (ResFolder == null || !Directory.Exists(ResFolder)) return;
            foreach (var dir in Directory.GetDirectories(ResFolder, "values*").OrderBy(d => d))
            {
                var q = Path.GetFileName(dir) == "values" ? "" : Path.GetFileName(dir).Substring("values-".Length);
                if (!values.TryGetValue(q, out var map)) values[q] = map = new();
                foreach (var file in Directory.GetFiles(dir, "*.xml"))
                {
                    XElement root;
                    try { root = XDocument.Load(file, LoadOptions.PreserveWhitespace).Root; } catch { continue; }
                    foreach (var e in root.Elements()) AddValue(map, e);
                }
            }
        }

        void AddValue(Dictionary<string, XElement> map, XElement e)
        {
            var name = (string)e.Attribute("name");
            if (name == null) return;
            var tag = e.Name.LocalName;
            var type = tag switch
            {
                "item" => (string)e.Attribute("type") ?? "item",
                "string-array" or "integer-array" or "array" => "array",
                "declare-styleable" => "styleable",
                _ => tag,
            };
            map[type + "/" + Norm(name)] = e;
            if (tag == "declare-styleable") foreach (var a in e.Elements("attr")) AddValue(map, a);
            if (tag == "attr")
                foreach (var en in e.Elements().Where(x => x.Name.LocalName is "enum" or "flag"))
                    if ((string)en.Attribute("name") is string n && ParseInt((string)en.Attribute("value")) is int v) attrEnums[n] = v;
        }

        static int? ParseInt(string s)
        {
            if (s == null) return null;
            if (s.StartsWith("0x") && int.TryParse(s.Substring(2), NumberStyles.HexNumber, null, out var h)) return h;
            return int.TryParse(s, out var i) ? i : null;
        }

        internal int? AttrEnumValue(string text)
        {
            int total = 0; bool any = false;
            foreach (var part in text.Split('|'))
                if (attrEnums.TryGetValue(part.Trim(), out var v)) { total |= v; any = true; }
            return any ? total : null;
        }

        /// <summary>"type/name" of an id, or null.</summary>
        public string NameOf(int id) => names.TryGetValue(id, out var n) ? n : null;
        /// <summary>Id of a resource by type ("id", "string", "layout", …) and name, or 0.</summary>
        public int IdOf(string type, string name) => ids.TryGetValue(type + "/" + Norm(name ?? ""), out var id) ? id : 0;
        /// <summary>Names of all ids of one type.</summary>
        public IEnumerable<string> NamesOf(string type) => names.Values.Where(n => n.StartsWith(type + "/")).Select(n => n.Substring(type.Length + 1));

        internal int DynamicId(string name)
        {
            var key = "id/" + Norm(name);
            return ids.GetOrAdd(key, _ => { var id = System.Threading.Interlocked.Increment(ref nextDynamic); names[id] = "id/" + name; return id; });
        }

        string Need(int id) => NameOf(id) ?? throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));

        XElement Value(string key, string lang)
        {
            if (lang != null && lang.Length > 0)
                foreach (var q in values.Keys.Where(k => k == lang || k.StartsWith(lang + "-")))
                    if (values[q].TryGetValue(key, out var e)) return e;
            return values.TryGetValue("", out var def) && def.TryGetValue(key, out var d) ? d : null;
        }

        XElement ValueOf(int id, string lang, out string type)
        {
            var n = Need(id);
            type = n.Substring(0, n.IndexOf('/'));
            var key = type + "/" + Norm(n.Substring(n.IndexOf('/') + 1));
            return Value(key, lang);
        }

        /// <summary>The text of a string resource in the given language (values-xx/ first).</summary>
        public string GetString(int id, string lang)
        {
            // Framework string ids give fixed text here whatever language is passed, and other
            // framework strings give their field name. Android returns the text translated for the
            // configuration.
            if ((id & unchecked((int)0xFF000000)) == 0x01000000)
                return typeof(Android.Resource.String).GetFields().FirstOrDefault(f => (int)f.GetValue(null) == id)?.Name switch { "Ok" => "OK", "Cancel" => "Annulla", "Yes" => "Sì", "No" => "No", var n => n ?? throw new Android.Content.Res.Resources.NotFoundException("String resource ID #0x" + id.ToString("x")) };
            var e = ValueOf(id, lang, out _) ?? throw new Android.Content.Res.Resources.NotFoundException("String resource " + NameOf(id) + " is not in res/values");
            return Resolve(Text(e), lang);
        }

        /// <summary>A value's raw text ("@color/x" etc. followed).</summary>
        internal string GetValue(int id, string lang) => ValueOf(id, lang, out _) is XElement e ? Resolve(Text(e), lang) : null;

        internal string Resolve(string v, Android.Content.Res.Resources res) => Resolve(v, res?.Configuration?.Locale?.Language);
        internal string Resolve(string v, string lang)
        {
            for (int guard = 0; guard < 10 && v != null && v.StartsWith("@") && !v.StartsWith("@@"); guard++)
            {
                var (type, name, fw) = Split(v);
                // Only the framework colours and strings listed in FrameworkValue resolve here.
                // Any other "@android:" reference comes back unchanged as its own text, while
                // Android resolves every framework resource.
                if (fw) return FrameworkValue(type, name) ?? v;
                var e = Value(type + "/" + Norm(name), lang);
                if (e == null) return v;
                v = Text(e);
            }
            return v;
        }

        static string FrameworkValue(string type, string name) => (type, name) switch
        {
            ("color", "white") => "#FFFFFFFF",
            ("color", "black") => "#FF000000",
            ("color", "transparent") => "#00000000",
            ("color", "darker_gray") => "#FFAAAAAA",
            ("color", "holo_red_dark") => "#FFCC0000",
            ("color", "holo_red_light") => "#FFFF4444",
            ("color", "holo_green_dark") => "#FF669900",
            ("color", "holo_green_light") => "#FF99CC00",
            ("color", "holo_blue_dark") => "#FF0099CC",
            ("color", "holo_blue_light") => "#FF33B5E5",
            ("color", "holo_orange_dark") => "#FFFF8800",
            ("color", "holo_orange_light") => "#FFFFBB33",
            ("string", "ok") => "OK",
            ("string", "cancel") => "Annulla",
            _ => null,
        };

        internal static string Text(XElement e)
        {
            var s = string.Concat(e.Nodes().Select(n => n is XText t ? t.Value : n is XElement x ? string.Concat(x.DescendantNodes().OfType<XText>().Select(t => t.Value)) : ""));
            return Unescape(s);
        }

        /// <summary>Android string rules: outer quotes kept verbatim, whitespace runs collapsed, backslash escapes undone.</summary>
        internal static string Unescape(string s)
        {
            var sb = new StringBuilder();
            bool quoted = false, lastSpace = false;
            s = s.Trim();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n switch { 'n' => '\n', 't' => '\t', 'u' when i + 4 < s.Length => (char)Convert.ToInt32(s.Substring(i + 1, 4), 16), _ => n });
                    if (n == 'u' && i + 4 < s.Length) i += 4;
                    lastSpace = false;
                    continue;
                }
                if (c == '"') { quoted = !quoted; continue; }
                if (!quoted && char.IsWhiteSpace(c)) { if (!lastSpace) sb.Append(' '); lastSpace = true; continue; }
                sb.Append(c);
                lastSpace = false;
            }
            return sb.ToString();
        }

        /// <summary>Java format ("%1$s", "%d", "%.2f") with the given arguments.</summary>
        internal string Format(string format, Java.Lang.Object[] args)
        {
            int seq = 0;
            return Regex.Replace(format, @"%(?:(\d+)\$)?([-#+ 0,(]*)(\d+)?(?:\.(\d+))?([sSdfxXc%n])", m =>
            {
                var conv = m.Groups[5].Value;
                if (conv == "%") return "%";
                if (conv == "n") return "\n";
                int idx = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : seq++;
                var a = args != null && idx < args.Length ? args[idx] : null;
                string text = conv switch
                {
                    "d" => a is Java.Lang.Integer i ? i.IntValue.ToString() : a is Java.Lang.Long l ? l.LongValue.ToString() : a?.ToString(),
                    "f" => a is Java.Lang.Double d ? d.DoubleValue.ToString("F" + (m.Groups[4].Success ? m.Groups[4].Value : "6"), CultureInfo.CurrentCulture) : a?.ToString(),
                    "x" => a is Java.Lang.Integer xi ? xi.IntValue.ToString("x") : a?.ToString(),
                    "X" => a is Java.Lang.Integer xI ? xI.IntValue.ToString("X") : a?.ToString(),
                    "S" => a?.ToString().ToUpperInvariant() ?? "NULL",
                    _ => a?.ToString() ?? "null",
                };
                // Only the width and the '-' and '0' flags take effect here. The ',', '+', ' ',
                // '(' and '#' flags are matched but ignored, a precision on %s does not truncate,
                // and a Java.Lang.Long under %x prints in decimal. Java applies all of these; for
                // example, "%,d" of 1234 gives "1234" here but grouped digits in Java.
                if (m.Groups[3].Success) { int w = int.Parse(m.Groups[3].Value); text = m.Groups[2].Value.Contains('-') ? text.PadRight(w) : text.PadLeft(w, m.Groups[2].Value.Contains('0') ? '0' : ' '); }
                return text;
            });
        }

        public string[] GetStringArray(int id, string lang)
        {
            var e = ValueOf(id, lang, out _) ?? throw new Android.Content.Res.Resources.NotFoundException("Array resource " + NameOf(id));
            return e.Elements("item").Select(i => Resolve(Text(i), lang)).ToArray();
        }

        public int GetInteger(int id, string lang) => int.Parse(GetValue(id, lang) ?? throw new Android.Content.Res.Resources.NotFoundException("Integer resource " + NameOf(id)), CultureInfo.InvariantCulture);

        public float GetDimension(int id, string lang) => ParseDimension(GetValue(id, lang) ?? throw new Android.Content.Res.Resources.NotFoundException("Dimension resource " + NameOf(id)), lang);

        internal float ParseDimension(string v, string lang)
        {
            v = Resolve(v, lang);
            var m = Regex.Match(v ?? "", @"^\s*(-?[\d.]+)\s*(dp|dip|sp|px|pt|in|mm)?\s*$");
            if (!m.Success) return 0;
            float f = float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
            var unit = m.Groups[2].Value switch { "dp" or "dip" => ComplexUnitType.Dip, "sp" => ComplexUnitType.Sp, "pt" => ComplexUnitType.Pt, "in" => ComplexUnitType.In, "mm" => ComplexUnitType.Mm, _ => ComplexUnitType.Px };
            return TypedValue.ApplyDimension(unit, f, Device.DisplayMetrics);
        }

        /// <summary>A colour resource: values/colors.xml or a selector in res/color/ (its default colour).</summary>
        public int GetColor(int id, string lang)
        {
            var n = Need(id);
            var file = FileOf(n);
            if (file != null) return GetColorStateList(id, lang).DefaultColor;
            var v = GetValue(id, lang) ?? throw new Android.Content.Res.Resources.NotFoundException("Color resource " + n);
            return ParseColorValue(v, lang);
        }

        internal int ParseColorValue(string v, string lang) => Color.ParseColor(Resolve(v, lang)).ToArgb();

        public ColorStateList GetColorStateList(int id, string lang)
        {
            var n = Need(id);
            var file = FileOf(n);
            if (file == null) { var c = new Color(GetColor(id, lang)); return ColorStateList.ValueOf(c); }
            var root = XDocument.Load(file).Root;
            var states = new List<int[]>(); var colors = new List<int>();
            foreach (var item in root.Elements().Where(x => x.Name.LocalName == "item"))
            {
                var col = item.Attributes().FirstOrDefault(a => a.Name.LocalName == "color")?.Value;
                if (col == null) continue;
                int argb = ParseColorValue(col, lang);
                var alpha = item.Attributes().FirstOrDefault(a => a.Name.LocalName == "alpha")?.Value;
                // The alpha attribute replaces the colour's alpha here, while Android multiplies
                // it into the existing alpha. So "#80FF0000" with alpha 0.5 ends at 0x7F here and
                // near 0x40 on Android.
                if (alpha != null && float.TryParse(Resolve(alpha, lang), NumberStyles.Float, CultureInfo.InvariantCulture, out var af)) argb = (argb & 0x00FFFFFF) | ((int)(af * 255) << 24);
                // States are keyed by a hash of the attribute name here. These are not the
                // android.R.attr ids that Android uses for state specs.
                var st = item.Attributes().Where(a => a.Name.LocalName.StartsWith("state_")).Select(a => (a.Value == "true" ? 1 : -1) * (a.Name.LocalName.GetHashCode() & 0xFFFF)).ToArray();
                states.Add(st); colors.Add(argb);
            }
            // the default colour is the item without states
            int def = states.FindIndex(s => s.Length == 0);
            // The stateless item is moved to the end here. Android keeps the order as written,
            // where the first matching item wins and nothing after a stateless item is reached.
            if (def >= 0 && def != colors.Count - 1) { var c = colors[def]; var s = states[def]; colors.RemoveAt(def); states.RemoveAt(def); colors.Add(c); states.Add(s); }
            return new ColorStateList(states.ToArray(), colors.ToArray());
        }

        /// <summary>A drawable resource (a file in drawable*/ or mipmap*/), or a colour as a ColorDrawable.</summary>
        public Drawable GetDrawable(int id, string lang)
        {
            var n = Need(id);
            if (n.StartsWith("color/")) return new ColorDrawable(new Color(GetColor(id, lang)));
            if (FileOf(n) == null && !n.StartsWith("drawable/") && !n.StartsWith("mipmap/")) throw new Android.Content.Res.Resources.NotFoundException("Drawable resource " + n);
            // Only the resource name is kept and no image is decoded. Android loads the bitmap or
            // XML drawable.
            return new Drawable { Source = n };
        }

        /// <summary>res/TYPE*/NAME.* for a file resource (layout, menu, drawable, color selector…), or null.</summary>
        public string FileOf(string typeSlashName)
        {
            if (ResFolder == null || !Directory.Exists(ResFolder)) return null;
            int slash = typeSlashName.IndexOf('/');
            string type = typeSlashName.Substring(0, slash), name = typeSlashName.Substring(slash + 1);
            foreach (var dir in new[] { Path.Combine(ResFolder, type) }.Concat(Directory.GetDirectories(ResFolder, type + "-*").OrderBy(d => d)))
            {
                if (!Directory.Exists(dir)) continue;
                var f = Directory.GetFiles(dir, name + ".*").FirstOrDefault();
                if (f != null) return f;
                f = Directory.GetFiles(dir).FirstOrDefault(x => string.Equals(Norm(Path.GetFileNameWithoutExtension(x)), Norm(name), StringComparison.Ordinal));
                if (f != null) return f;
            }
            return null;
        }

        internal XElement LoadXml(int id, string type)
        {
            var n = Need(id);
            if (!n.StartsWith(type + "/")) throw new Android.Content.Res.Resources.NotFoundException($"Resource {n} is not a {type}");
            return valueCache.GetOrAdd(n, key =>
            {
                var file = FileOf(key) ?? throw new Android.Content.Res.Resources.NotFoundException("No file for " + key + " under " + ResFolder);
                return XDocument.Load(file).Root;
            });
        }
    }

    /// <summary>Builds view trees from res/layout/*.xml and menus from res/menu/*.xml.</summary>
    internal static class Inflater
    {
        static readonly ConcurrentDictionary<string, Type> byName = new(StringComparer.OrdinalIgnoreCase);
        static Dictionary<string, Type> byFullName;
        static ILookup<string, Type> bySimpleName;
        static int indexedAssemblies;

        public static View Inflate(Context context, int resource, ViewGroup root, bool attachToRoot)
        {
            if (FrameworkLayout(context, resource) is View fw)
            {
                if (root != null && attachToRoot) { root.AddView(fw); return root; }
                return fw;
            }
            var el = Device.Res.LoadXml(resource, "layout");
            if (el.Name.LocalName == "merge")
            {
                // Android throws for <merge> unless a root is given and attachToRoot is true. Here
                // only a missing root throws, and the children are attached to the root even when
                // attachToRoot is false.
                if (root == null) throw new InvalidOperationException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                InflateChildren(context, el, root);
                return root;
            }
            var view = CreateView(context, el);
            if (root != null) view.LayoutParameters = root.LayoutParamsFor(view.LayoutParameters);
            if (view is ViewGroup vg) InflateChildren(context, el, vg);
            if (root != null && attachToRoot) { root.AddView(view); return root; }
            return view;
        }

        static View FrameworkLayout(Context context, int resource)
        {
            if ((resource & unchecked((int)0xFF000000)) != 0x01000000) return null;
            var name = typeof(Android.Resource.Layout).GetFields().FirstOrDefault(f => (int)f.GetValue(null) == resource)?.Name ?? "";
            // Every framework layout becomes one TextView with id text1, or a CheckedTextView when
            // the name holds "Checked" or "Choice". Android's own layouts differ; for example,
            // simple_list_item_2 holds both text1 and text2.
            TextView tv = name.Contains("Checked") || name.Contains("Choice") ? new CheckedTextView(context) : new TextView(context);
            tv.Id = Android.Resource.Id.Text1;
            return tv;
        }

        static void InflateChildren(Context context, XElement parentEl, ViewGroup parent)
        {
            foreach (var el in parentEl.Elements())
            {
                var name = el.Name.LocalName;
                // Both elements are dropped here. On Android, requestFocus gives the parent view
                // focus and tag sets a keyed tag on it.
                if (name == "requestFocus" || name == "tag") continue;
                if (name == "include")
                {
                    var layout = (string)el.Attribute("layout");
                    int id = Device.IdFromReference(layout);
                    int before = parent.ChildCount;
                    Inflate(context, id, parent, true);
                    // Only id and visibility on <include> are applied here. Android also lets the
                    // include's layout_* attributes override the included root's layout
                    // parameters.
                    if (parent.ChildCount == before + 1 && Device.Res.LoadXml(id, "layout").Name.LocalName != "merge")
                    {
                        var included = parent.GetChildAt(before);
                        var attrs = Attrs(el);
                        if (attrs["id"] is string idRef) included.Id = Device.IdFromReference(idRef);
                        if (attrs["visibility"] is string vis) included.Visibility = vis == "gone" ? ViewStates.Gone : vis == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
                    }
                    continue;
                }
                if (name.EndsWith("TabItem") && parent is Google.Android.Material.Tabs.TabLayout tabs) { tabs.AddTab(tabs.NewTab().SetText(Device.ResolveText(context, Attrs(el)["text"]))); continue; } // a TabItem is no view: it adds a tab
                var view = CreateView(context, el);
                if (view is ViewGroup vg) InflateChildren(context, el, vg);
                parent.AddView(view);
            }
        }

        static XmlAttributeSet Attrs(XElement el)
            => new(el.Name.LocalName, el.Attributes().Where(a => !a.IsNamespaceDeclaration).Select(a => (a.Name.LocalName, a.Value)));

        static View CreateView(Context context, XElement el)
        {
            var name = el.Name.LocalName;
            if (name == "view") name = (string)el.Attribute("class") ?? "View";
            var attrs = Attrs(el);
            Type type;
            // A <fragment> or FragmentContainerView becomes an empty FrameLayout here, with the
            // class name kept in Tag. Android creates and attaches the fragment itself.
            if (name == "fragment" || name == "androidx.fragment.app.FragmentContainerView" || name == "FragmentContainerView") type = typeof(FrameLayout);
            else type = ResolveViewType(name) ?? (el.HasElements ? typeof(ViewGroup) : typeof(View));
            View view;
            var c2 = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            if (c2 != null)
            {
                try { view = (View)c2.Invoke(new object[] { context, attrs }); }
                catch (TargetInvocationException e) when (e.InnerException != null) { ExceptionDispatch(e.InnerException, name); throw; }
            }
            else
            {
                // Views without a (Context, IAttributeSet) constructor get only their id and text
                // from the XML here. Android's inflater requires that constructor and throws when
                // it is missing.
                var c1 = type.GetConstructor(new[] { typeof(Context) }) ?? throw new InvalidOperationException($"Cannot create {type.FullName} for <{name}>: no (Context[, IAttributeSet]) constructor");
                try { view = (View)c1.Invoke(new object[] { context }); }
                catch (TargetInvocationException e) when (e.InnerException != null) { ExceptionDispatch(e.InnerException, name); throw; }
                if (attrs["id"] is string idRef) view.Id = Device.IdFromReference(idRef);
                if (view is TextView tv && attrs["text"] is string t) tv.Text = Device.ResolveText(context, t);
            }
            view.LayoutParameters = new ViewGroup.LayoutParams(Size(attrs["layout_width"]), Size(attrs["layout_height"]));
            if (name == "fragment") view.Tag = (string)attrs["name"] ?? (string)attrs["class"];
            return view;
        }

        static void ExceptionDispatch(Exception inner, string name) => System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(new InvalidOperationException($"Inflating <{name}> failed: {inner.Message}", inner)).Throw();

        /// <summary>
        /// A missing layout_width or layout_height becomes wrap_content here. Android throws when a
        /// child of a view group lacks either one.
        /// </summary>
        static int Size(string v) => v switch
        {
            null => ViewGroup.LayoutParams.WrapContent,
            "match_parent" or "fill_parent" => ViewGroup.LayoutParams.MatchParent,
            "wrap_content" => ViewGroup.LayoutParams.WrapContent,
            _ => (int)Device.Res.ParseDimension(v, null),
        };

        /// <summary>
        /// Element name → view class: short names are looked up in Android.Widget / Android.Views / Android.Webkit; qualified names
        /// (androidx.…, com.google.android.material.…, the app's own views in any letter case) by full name, then by class name.
        /// </summary>
        internal static Type ResolveViewType(string name)
        {
            if (byName.TryGetValue(name, out var cached)) return cached;
            Index();
            Type found = null;
            if (!name.Contains('.'))
            {
                foreach (var ns in new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." })
                    if (byFullName.TryGetValue(ns + name, out found)) break;
            }
            else
            {
                var n = name.StartsWith("com.google.") ? name.Substring(4) : name;
                if (!byFullName.TryGetValue(n, out found) && !byFullName.TryGetValue(name, out found))
                {
                    var simple = name.Substring(name.LastIndexOf('.') + 1);
                    var cands = bySimpleName[simple].ToList();
                    var pkg = name.Substring(0, name.LastIndexOf('.')).ToLowerInvariant();
                    found = cands.FirstOrDefault(t => (t.Namespace ?? "").ToLowerInvariant().EndsWith(pkg.Split('.').Last()) && t.Assembly != typeof(View).Assembly)
                        ?? cands.FirstOrDefault(t => t.Assembly != typeof(View).Assembly)
                        ?? cands.FirstOrDefault();
                }
            }
            if (found != null) byName[name] = found;
            return found;
        }

        static void Index()
        {
            var asms = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();
            if (byFullName != null && asms.Length == indexedAssemblies) return;
            var types = new List<Type>();
            foreach (var a in asms)
            {
                Type[] ts;
                try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(t => t != null).ToArray(); }
                types.AddRange(ts.Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && typeof(View).IsAssignableFrom(t)));
            }
            byFullName = types.GroupBy(t => t.FullName.Replace('+', '.'), StringComparer.OrdinalIgnoreCase).ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);
            bySimpleName = types.ToLookup(t => t.Name, StringComparer.OrdinalIgnoreCase);
            indexedAssemblies = asms.Length;
        }

        /// <summary>Adds res/menu/NAME.xml's items (and groups and submenus) to the menu.</summary>
        public static void InflateMenu(Context context, int menuRes, IMenu menu)
        {
            var el = Device.Res.LoadXml(menuRes, "menu");
            AddItems(context, el, menu, 0, true);
        }

        static void AddItems(Context context, XElement el, IMenu menu, int groupId, bool groupVisible)
        {
            foreach (var e in el.Elements())
            {
                var a = Attrs(e);
                if (e.Name.LocalName == "group")
                {
                    int gid = a["id"] is string g ? Device.IdFromReference(g) : 0;
                    AddItems(context, e, menu, gid, a["visible"] != "false");
                    if (a["checkableBehavior"] is string cb && cb != "none") menu.SetGroupCheckable(gid, true, cb == "single");
                    continue;
                }
                if (e.Name.LocalName != "item") continue;
                int id = a["id"] is string idRef ? Device.IdFromReference(idRef) : 0;
                int order = int.TryParse(a["orderInCategory"], out var o) ? o : 0;
                var title = Device.ResolveText(context, a["title"]) ?? "";
                var sub = e.Element(e.Name.Namespace + "menu") ?? e.Elements().FirstOrDefault(x => x.Name.LocalName == "menu");
                IMenuItem item;
                if (sub != null)
                {
                    var sm = menu.AddSubMenu(groupId, id, order, title);
                    AddItems(context, sub, sm, 0, true);
                    item = sm.Item;
                }
                else item = menu.Add(groupId, id, order, title);
                if (a["icon"] is string icon && icon.StartsWith("@")) item.SetIcon(Device.DrawableFromReference(context, icon));
                item.SetVisible(a["visible"] != "false" && groupVisible);
                item.SetEnabled(a["enabled"] != "false");
                if (a["checkable"] == "true") item.SetCheckable(true);
                if (a["checked"] == "true") item.SetChecked(true);
                var show = a["showAsAction"];
                // "never" gives no flag, as on Android. However, "collapseActionView" is dropped
                // here, while Android sets that flag.
                if (show != null) item.SetShowAsAction((show.Contains("always") ? ShowAsAction.Always : 0) | (show.Contains("ifRoom") ? ShowAsAction.IfRoom : 0) | (show.Contains("withText") ? ShowAsAction.WithText : 0));
                // Only actionLayout gives an action view here. actionViewClass and
                // actionProviderClass are ignored, whereas Android instantiates them.
                if (a["actionLayout"] is string al && al.StartsWith("@")) item.SetActionView(Device.IdFromReference(al));
            }
        }
    }
}
