// Stands in for Android (the rest of Android.Graphics: Paint, BitmapFactory, ImageDecoder, ImageFormatType; and Android.Media): images decoded in memory, text measured by a fixed glyph width.
using System;
using System.IO;
using System.IO.Compression;

namespace Android.Graphics
{
    public enum ImageFormatType { Jpeg = 256 }

    /// <summary>Style for text; with no fonts on the stand-in a glyph is taken as half the text size wide.</summary>
    public partial class Paint : Java.Lang.Object
    {
        public float TextSize { get; set; } = 12f;

        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            // Height ignores the text, unlike Android's measured glyphs: four characters at size
            // 12 give width ceil(4*12*0.5)=24, top -9, bottom 3.
            int width = (int)Math.Ceiling((end - start) * TextSize * 0.5f);
            bounds.Set(0, -(int)Math.Ceiling(TextSize * 0.75f), width, (int)Math.Ceiling(TextSize * 0.25f));
        }
    }

    /// <summary>
    /// Makes bitmaps from encoded images. PNG is decoded pixel by pixel (the format Bitmap.Compress writes);
    /// of JPEG, GIF and BMP the stand-in reads only the size, and their pixels stay blank. Bytes that are no image give null.
    /// </summary>
    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public Options() { }
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);

        /// <summary>
        /// opts is ignored, so settings that on Android change decoding, such as a sample size,
        /// have no effect here.
        /// </summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            try
            {
                // An offset or length outside the array throws here and is caught, giving null,
                // unlike Android, which throws ArrayIndexOutOfBoundsException.
                var b = new ReadOnlySpan<byte>(data, offset, length);
                if (b.Length > 8 && b[0] == 137 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G') return DecodePng(b);
                if (b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8) return JpegSize(b);
                if (b.Length > 10 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F') return new Bitmap(b[6] | b[7] << 8, b[8] | b[9] << 8);
                if (b.Length > 26 && b[0] == 'B' && b[1] == 'M') return new Bitmap(BitConverter.ToInt32(b.Slice(18, 4)), Math.Abs(BitConverter.ToInt32(b.Slice(22, 4))));
            }
            catch (Exception) { } // truncated or malformed: no image, as on Android
            return null;
        }

        public static Bitmap DecodeFile(string pathName)
        {
            if (!File.Exists(pathName)) return null;
            var bytes = File.ReadAllBytes(pathName);
            return DecodeByteArray(bytes, 0, bytes.Length);
        }

        /// <summary>The bitmap of a drawable of res/; a drawable that is no bitmap (the placeholders) gives a blank 1x1 bitmap.</summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id)
            => res.GetDrawable(id) is Android.Graphics.Drawables.BitmapDrawable d && d.Bitmap != null ? d.Bitmap : new Bitmap(1, 1);

        static Bitmap JpegSize(ReadOnlySpan<byte> b)
        {
            int i = 2;
            while (i + 9 < b.Length)
            {
                if (b[i] != 0xFF) { i++; continue; }
                int marker = b[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    return new Bitmap(b[i + 7] << 8 | b[i + 8], b[i + 5] << 8 | b[i + 6]);
                i += 2 + (b[i + 2] << 8 | b[i + 3]);
            }
            return null;
        }

        static int BE(ReadOnlySpan<byte> b, int o) => b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3];

        static Bitmap DecodePng(ReadOnlySpan<byte> b)
        {
            int width = 0, height = 0, depth = 0, type = 0, interlace = 0;
            byte[] palette = null, alpha = null;
            var idat = new MemoryStream();
            for (int p = 8; p + 8 <= b.Length;)
            {
                int len = BE(b, p);
                string chunk = System.Text.Encoding.ASCII.GetString(b.Slice(p + 4, 4));
                var body = b.Slice(p + 8, len);
                if (chunk == "IHDR") { width = BE(body, 0); height = BE(body, 4); depth = body[8]; type = body[9]; interlace = body[12]; }
                else if (chunk == "PLTE") palette = body.ToArray();
                else if (chunk == "tRNS") alpha = body.ToArray();
                else if (chunk == "IDAT") idat.Write(body);
                else if (chunk == "IEND") break;
                p += 12 + len;
            }
            var bitmap = new Bitmap(width, height);
            if (interlace != 0) return bitmap; // Adam7 is not unpacked: size only

            int channels = type switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => throw new InvalidDataException() };
            int bitsPerPixel = channels * depth, stride = (width * bitsPerPixel + 7) / 8, unit = Math.Max(1, bitsPerPixel / 8);
            idat.Position = 0;
            using var z = new ZLibStream(idat, CompressionMode.Decompress);
            var prev = new byte[stride];
            var row = new byte[stride];
            for (int y = 0; y < height; y++)
            {
                int filter = z.ReadByte();
                z.ReadExactly(row);
                for (int i = 0; i < stride; i++)
                {
                    int left = i >= unit ? row[i - unit] : 0, up = prev[i], upLeft = i >= unit ? prev[i - unit] : 0;
                    row[i] = (byte)(row[i] + filter switch
                    {
                        1 => left,
                        2 => up,
                        3 => (left + up) / 2,
                        4 => Paeth(left, up, upLeft),
                        _ => 0,
                    });
                }
                for (int x = 0; x < width; x++)
                {
                    int Sample(int c)
                    {
                        int bit = (x * channels + c) * depth;
                        if (depth >= 8) return row[bit / 8]; // 16-bit samples: the high byte
                        int v = (row[bit / 8] >> (8 - depth - bit % 8)) & ((1 << depth) - 1);
                        return type == 3 ? v : v * 255 / ((1 << depth) - 1);
                    }
                    int r, g, bl, a = 255;
                    switch (type)
                    {
                        case 0: r = g = bl = Sample(0); break;
                        case 2: r = Sample(0); g = Sample(1); bl = Sample(2); break;
                        case 3:
                            int idx = Sample(0);
                            r = palette[idx * 3]; g = palette[idx * 3 + 1]; bl = palette[idx * 3 + 2];
                            if (alpha != null && idx < alpha.Length) a = alpha[idx];
                            break;
                        case 4: r = g = bl = Sample(0); a = Sample(1); break;
                        default: r = Sample(0); g = Sample(1); bl = Sample(2); a = Sample(3); break;
                    }
                    bitmap.SetPixel(x, y, a << 24 | r << 16 | g << 8 | bl);
                }
                (prev, row) = (row, prev);
            }
            return bitmap;
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }
    }

    /// <summary>Decodes images behind a URI; unlike BitmapFactory it throws when the bytes are no image.</summary>
    public static class ImageDecoder
    {
        public sealed class Source : Java.Lang.Object
        {
            internal Source(Android.Content.ContentResolver resolver, Android.Net.Uri uri) { Resolver = resolver; Uri = uri; }
            internal Android.Content.ContentResolver Resolver { get; }
            internal Android.Net.Uri Uri { get; }
        }

        public static Source CreateSource(Android.Content.ContentResolver cr, Android.Net.Uri uri) => new Source(cr, uri);

        public static Bitmap DecodeBitmap(Source src)
        {
            using var input = src.Resolver.OpenInputStream(src.Uri);
            var bytes = new MemoryStream();
            input.CopyTo(bytes);
            return BitmapFactory.DecodeByteArray(bytes.ToArray(), 0, (int)bytes.Length)
                ?? throw new Java.IO.IOException("Failed to decode image " + src.Uri);
        }
    }
}

namespace Android.Media
{
    /// <summary>EXIF orientation values.</summary>
    public enum Orientation { Normal = 1, FlipHorizontal = 2, Rotate180 = 3, FlipVertical = 4, Transpose = 5, Rotate90 = 6, Transverse = 7, Rotate270 = 8 }

    public static class ThumbnailUtils
    {
        /// <summary>Scales the source to cover width x height, keeping its aspect ratio, and cuts the centre.</summary>
        public static Android.Graphics.Bitmap ExtractThumbnail(Android.Graphics.Bitmap source, int width, int height)
        {
            float scale = Math.Max((float)width / source.Width, (float)height / source.Height);
            int w = Math.Max(width, (int)Math.Round(source.Width * scale)), h = Math.Max(height, (int)Math.Round(source.Height * scale));
            var scaled = Android.Graphics.Bitmap.CreateScaledBitmap(source, w, h, true);
            return Android.Graphics.Bitmap.CreateBitmap(scaled, (w - width) / 2, (h - height) / 2, width, height, null, false);
        }
    }
}
