// Stands in for Android (Android.Net.Uri, Android.Database cursors, Android.Provider's ContactsContract and MediaStore; Android.Net.Wifi and Android.Database.Sqlite, which 002 only imports).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Android.Net
{
    /// <summary>An immutable URI reference, as Android parses it: scheme, path and segments of the string given.</summary>
    public sealed class Uri : Java.Lang.Object
    {
        readonly string uriString;
        Uri(string uriString) { this.uriString = uriString; }

        /// <summary>
        /// Null throws ArgumentNullException here, where Android's Uri.parse throws
        /// NullPointerException.
        /// </summary>
        public static Uri Parse(string uriString) => new Uri(uriString ?? throw new ArgumentNullException(nameof(uriString)));

        public string Scheme
        {
            get
            {
                int colon = uriString.IndexOf(':'), slash = uriString.IndexOfAny(new[] { '/', '?', '#' });
                return colon > 0 && (slash < 0 || colon < slash) ? uriString.Substring(0, colon) : null;
            }
        }

        /// <summary>The decoded path: for "content://a/b/c?x" it is "/b/c", for "/data/x.jpg" the string itself.</summary>
        public string Path
        {
            get
            {
                var s = uriString;
                if (Scheme != null) s = s.Substring(Scheme.Length + 1);
                int end = s.IndexOfAny(new[] { '?', '#' });
                if (end >= 0) s = s.Substring(0, end);
                if (s.StartsWith("//"))
                {
                    int slash = s.IndexOf('/', 2);
                    s = slash < 0 ? "" : s.Substring(slash);
                }
                else if (Scheme != null && !s.StartsWith("/"))
                    return null; // opaque URI such as geo:0,0 or mailto:x
                return System.Uri.UnescapeDataString(s);
            }
        }

        public string LastPathSegment => (Path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries).LastOrDefault();

        public override string ToString() => uriString;
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        bool MoveToFirst();
        int GetColumnIndex(string columnName);
        int GetColumnIndexOrThrow(string columnName);
        string GetString(int columnIndex);
    }

    /// <summary>A cursor over rows held in memory.</summary>
    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        readonly string[] columns;
        readonly List<object[]> rows = new List<object[]>();
        int position = -1;

        public MatrixCursor(string[] columnNames) { columns = columnNames ?? Array.Empty<string>(); }

        /// <summary>
        /// The row length is not checked against the columns, unlike Android, which throws
        /// IllegalArgumentException; a short row fails later in GetString.
        /// </summary>
        public void AddRow(object[] columnValues) => rows.Add(columnValues);

        public bool MoveToFirst() { position = 0; return rows.Count > 0; }
        public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);
        public int GetColumnIndexOrThrow(string columnName)
        {
            int i = GetColumnIndex(columnName);
            if (i < 0) throw new Java.Lang.IllegalArgumentException("column '" + columnName + "' does not exist");
            return i;
        }
        /// <summary>
        /// Reading before MoveToFirst or on an empty cursor throws ArgumentOutOfRangeException,
        /// where Android throws CursorIndexOutOfBoundsException.
        /// </summary>
        public string GetString(int columnIndex) => rows[position][columnIndex]?.ToString();
    }
}

namespace Android.Provider
{
    public static class ContactsContract
    {
        public static class Contacts
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.contacts/contacts");

            public static class InterfaceConsts
            {
                public const string Id = "_id";
                public const string DisplayName = "display_name";
                public const string HasPhoneNumber = "has_phone_number";
            }
        }

        public static class CommonDataKinds
        {
            public static class Phone
            {
                public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.contacts/data/phones");

                public static class InterfaceConsts
                {
                    public const string Number = "data1";
                }
            }
        }
    }

    public static class MediaStore
    {
        public static class Images
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/media");

                /// <summary>Reads the image behind the URI and decodes it (null when the bytes are no image).</summary>
                public static Android.Graphics.Bitmap GetBitmap(Android.Content.ContentResolver cr, Android.Net.Uri url)
                {
                    using var input = cr.OpenInputStream(url);
                    var bytes = new MemoryStream();
                    input.CopyTo(bytes);
                    return Android.Graphics.BitmapFactory.DecodeByteArray(bytes.ToArray(), 0, (int)bytes.Length);
                }

                public static class InterfaceConsts
                {
                    public const string Id = "_id";
                    public const string Data = "_data";
                }
            }
        }
    }
}

namespace Android.Net.Wifi
{
    /// <summary>Only imported by 002; one plain type so the import resolves.</summary>
    public partial class WifiManager : Java.Lang.Object { }
}

namespace Android.Database.Sqlite
{
    /// <summary>Only imported by 002; one plain type so the import resolves.</summary>
    public partial class SQLiteDatabase : Java.Lang.Object { }
}
