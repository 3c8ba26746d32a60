// Stands in for Android.Content.Res: resources read by name from 002's res/ folder (strings, colours, dimens, integers, drawables, styleables).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content.Res
{
    public partial class Configuration : Java.Lang.Object
    {
        public Configuration() { }
        public Configuration(Configuration o) { if (o != null) { Locale = o.Locale; FontScale = o.FontScale; } }
        public Java.Util.Locale Locale { get; set; }
        public float FontScale { get; set; } = 1;
        public void SetLocale(Java.Util.Locale locale) => Locale = locale;
        public Android.OS.LocaleList Locales => new Android.OS.LocaleList(Locale);
    }

    /// <summary>The app's resources in one language (null configuration = the device's language).</summary>
    public partial class Resources : Java.Lang.Object
    {
        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message) { }
        }

        public Resources(Configuration configuration) { Configuration = configuration ?? new Configuration { Locale = new Java.Util.Locale(Device.Language) }; }
        public Configuration Configuration { get; private set; }
        public DisplayMetrics DisplayMetrics => Device.DisplayMetrics;
        public AssetManager Assets => Device.Assets;
        string Language => Configuration?.Locale?.Language;

        /// <summary>
        /// The metrics argument is ignored; only the configuration is replaced, whereas Android's
        /// UpdateConfiguration also applies the given display metrics.
        /// </summary>
        public void UpdateConfiguration(Configuration config, DisplayMetrics metrics) => Configuration = config;

        /// <summary>
        /// Each read builds a new Resources over the same Device.Res as any other Resources, unlike
        /// Android, where the system Resources is one shared object holding only the platform's own
        /// resources.
        /// </summary>
        public static Resources System => new Resources(null);

        public string GetString(int id) => Device.Res.GetString(id, Language);
        public string GetString(int id, params Java.Lang.Object[] formatArgs) => Device.Res.Format(GetString(id), formatArgs);
        public string GetText(int id) => GetString(id);
        public string[] GetStringArray(int id) => Device.Res.GetStringArray(id, Language);
        public int[] GetIntArray(int id) => Device.Res.GetStringArray(id, Language).Select(int.Parse).ToArray();
        /// <summary>
        /// The quantity is ignored and one string is returned for every count, whereas Android
        /// picks the plural form that matches the quantity.
        /// </summary>
        public string GetQuantityString(int id, int quantity) => Device.Res.GetString(id, Language);
        public string GetResourceName(int id) => Device.PackageName + ":" + Device.Res.NameOf(id);
        public string GetResourceEntryName(int id) => Device.Res.NameOf(id).Split('/').Last();
        /// <summary>
        /// defPackage is ignored; the lookup goes by type and name only.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage) => Device.Res.IdOf(defType, name);

        public Color GetColor(int id) => new Color(Device.Res.GetColor(id, Language));
        /// <summary>
        /// The theme argument here and on the other theme overloads is ignored, so theme attribute
        /// references are not resolved as Android would.
        /// </summary>
        public Color GetColor(int id, Theme theme) => new Color(Device.Res.GetColor(id, Language));
        public ColorStateList GetColorStateList(int id) => Device.Res.GetColorStateList(id, Language);
        public ColorStateList GetColorStateList(int id, Theme theme) => Device.Res.GetColorStateList(id, Language);

        public float GetDimension(int id) => Device.Res.GetDimension(id, Language);
        /// <summary>
        /// Math.Round rounds halves to even and lets a small non-zero dimension become 0 (0.3 gives
        /// 0), while Android rounds halves up and turns a non-zero size that would round to 0 into
        /// 1 or -1.
        /// </summary>
        public int GetDimensionPixelSize(int id) => (int)Math.Round(GetDimension(id));
        public int GetDimensionPixelOffset(int id) => (int)GetDimension(id);
        public int GetInteger(int id) => Device.Res.GetInteger(id, Language);
        public bool GetBoolean(int id) => Device.Res.GetValue(id, Language) == "true";

        public Drawable GetDrawable(int id) => Device.Res.GetDrawable(id, Language);
        public Drawable GetDrawable(int id, Theme theme) => Device.Res.GetDrawable(id, Language);

        public Theme NewTheme() => new Theme(this);

        public partial class Theme : Java.Lang.Object
        {
            public Theme(Resources resources) { Resources = resources; }
            public Resources Resources { get; }
            /// <summary>The style resource ids applied to this theme, last one first.</summary>
            public List<int> Styles { get; } = new();
            /// <summary>
            /// force is ignored: the style always moves to the front, while Android with force
            /// false keeps attributes already set in the theme.
            /// </summary>
            public void ApplyStyle(int resId, bool force) { Styles.Remove(resId); Styles.Insert(0, resId); }

            /// <summary>Reads the attributes named by the styleable from the layout element that created the view.</summary>
            public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes)
                => new TypedArray(Resources, set, attrs);
            /// <summary>
            /// With no attribute set every index stays empty, whereas Android fills the values from
            /// the theme.
            /// </summary>
            public TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray(Resources, null, attrs);
        }
    }

    /// <summary>The values of a styleable's attributes on one element; index = position in the styleable array.</summary>
    public partial class TypedArray : Java.Lang.Object
    {
        readonly Resources res;
        readonly string[] values;
        internal TypedArray(Resources res, IAttributeSet set, int[] attrs)
        {
            this.res = res;
            values = new string[attrs?.Length ?? 0];
            if (set == null) return;
            for (int i = 0; i < values.Length; i++)
            {
                var name = Device.Res.NameOf(attrs[i]);
                if (name == null) continue;
                var local = name.Substring(name.IndexOf('/') + 1);
                for (int a = 0; a < set.AttributeCount; a++)
                    if (set.GetAttributeName(a) == local) values[i] = set.GetAttributeValue(a);
            }
        }
        public int Length() => values.Length;
        public int IndexCount => values.Count(v => v != null);
        string V(int index) => index >= 0 && index < values.Length ? values[index] : null;

        public bool HasValue(int index) => V(index) != null;
        public string GetString(int index) => V(index) is string v ? Device.ResolveText(null, v, res) : null;
        public string GetText(int index) => GetString(index);
        public bool GetBoolean(int index, bool defValue) => V(index) is string v ? Device.Res.Resolve(v, res) == "true" : defValue;

        /// <summary>Integers, and enum/flag attribute values by their name (as declared in attrs.xml).</summary>
        public int GetInt(int index, int defValue)
        {
            var v = V(index);
            if (v == null) return defValue;
            v = Device.Res.Resolve(v, res);
            if (int.TryParse(v, out var i)) return i;
            if (v.StartsWith("0x") && int.TryParse(v.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out i)) return i;
            return Device.Res.AttrEnumValue(v) ?? defValue;
        }
        public int GetInteger(int index, int defValue) => GetInt(index, defValue);
        public float GetFloat(int index, float defValue) => V(index) is string v && float.TryParse(Device.Res.Resolve(v, res), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var f) ? f : defValue;
        public Color GetColor(int index, int defValue) => V(index) is string v ? new Color(Device.Res.ParseColorValue(v, res.Configuration?.Locale?.Language)) : new Color(defValue);
        public float GetDimension(int index, float defValue) => V(index) is string v ? Device.Res.ParseDimension(v, res.Configuration?.Locale?.Language) : defValue;
        public int GetDimensionPixelSize(int index, int defValue) => V(index) is string v ? (int)Math.Round(Device.Res.ParseDimension(v, res.Configuration?.Locale?.Language)) : defValue;
        public int GetResourceId(int index, int defValue) => V(index) is string v && v.StartsWith("@") ? Device.IdFromReference(v) : defValue;
        public Drawable GetDrawable(int index) => V(index) is string v ? Device.DrawableFromReference(null, v) : null;
        /// <summary>
        /// Does nothing; Android returns the array to a pool and throws when it is recycled twice.
        /// </summary>
        public void Recycle() { }
    }

    public partial class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors) { States = states; Colors = colors; }
        public int[][] States { get; }
        public int[] Colors { get; }
        /// <summary>
        /// The last colour is taken, while Android's default is the colour of the first entry with
        /// no states, or the first colour when there is none.
        /// </summary>
        public int DefaultColor => Colors.Length > 0 ? Colors[Colors.Length - 1] : 0;
        public static ColorStateList ValueOf(Color color) => new ColorStateList(new[] { Array.Empty<int>() }, new[] { color.ToArgb() });
        /// <summary>
        /// The state set is ignored and the default colour comes back whenever any colour exists,
        /// whereas Android returns the colour of the first entry the states match and defaultColor
        /// when none matches.
        /// </summary>
        public int GetColorForState(int[] stateSet, int defaultColor) => Colors.Length > 0 ? DefaultColor : defaultColor;
        public override string ToString() => new Color(DefaultColor).ToString();
    }

    /// <summary>Files under the app's Assets folder (002_EldaTiaAppDroid/Assets when present).</summary>
    public partial class AssetManager : Java.Lang.Object
    {
        internal AssetManager() { }
        public Stream Open(string fileName)
        {
            var path = Device.AssetPath(fileName);
            if (path == null || !File.Exists(path)) throw new FileNotFoundException(fileName);
            return File.OpenRead(path);
        }
        public string[] List(string path)
        {
            var dir = Device.AssetPath(path);
            return dir != null && Directory.Exists(dir) ? Directory.GetFileSystemEntries(dir).Select(System.IO.Path.GetFileName).ToArray() : Array.Empty<string>();
        }
    }
}

namespace Android.OS
{
    public partial class LocaleList : Java.Lang.Object
    {
        readonly Java.Util.Locale[] locales;
        public LocaleList(params Java.Util.Locale[] locales) { this.locales = locales; }
        public Java.Util.Locale Get(int index) => locales[index];
        public int Size() => locales.Length;
    }
}
