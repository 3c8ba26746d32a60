/*
 * Converts Android bitmaps to and from bytes, downloads an image by URL, scales images to fit a
 * target size, converts between pixels and density-independent units, and applies EXIF-style
 * orientation. The resize and rotate methods recycle the bitmap they are given, so callers must
 * use only the returned result afterwards.
 */
using System.Net;
using System.IO;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Media;


namespace EldaTia.App.Droid.Src.Images
{
    public static class ImagesUtils
    {

        /// <summary>
        /// PNG is lossless, so Android ignores the quality argument of 0 and the bytes hold the
        /// full image.
        /// </summary>
        public static byte[] ToByteArray(Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Compress(Bitmap.CompressFormat.Png, 0, stream);
                return stream.ToArray();
            }
        }
       

        public static Bitmap ToImage(byte[] byteArrayIn)
        {
            // BitmapFactory returns null when the bytes are not a supported image format.
            return BitmapFactory.DecodeByteArray(byteArrayIn, 0, byteArrayIn.Length);
        }

        /// <summary>
        /// Downloads synchronously on the calling thread and returns null when the response body is
        /// empty.
        /// </summary>
        public static Bitmap ToImageFromUrl(string url)
        {
            Bitmap bitmapImage = null;

            using (var webClient = new System.Net.WebClient())
            {
                var bytes = webClient.DownloadData(url);

                if (bytes != null && bytes.Length > 0)
                {
                    bitmapImage = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
                }
            }

            return bitmapImage;
        }

        public static Bitmap ResizeImage(Bitmap originalImage, float width, float height)
        {
            float final_width = 0, final_height = 0;
            int original_height = originalImage.Height, original_width = originalImage.Width;

            // The longer side is set to its target and the other side is scaled by the same ratio,
            // so only one of width or height is used. A square image takes the else branch.
            // Example: 3000x2000 with width 600 gives ratio 5 and height 400. The int casts below
            // truncate, so 333.9 becomes 333.
            if (original_height > original_width)
            {
                final_height = height;
                float ratio = original_height / height;
                final_width = original_width / ratio;
            }
            else
            {
                final_width = width;
                float ratio = original_width / width;
                final_height = original_height / ratio;
            }

            // abbiamo settato l'altezza o la larghezza poi ridimensioniamo in proporzione in base all'altro coefficente.
            //ora settate la bitmap con le nuove dimensioni 
            Bitmap newImg = Bitmap.CreateScaledBitmap(originalImage, (int)final_width, (int)final_height, true);

            // The caller must not draw or reuse the bitmap it passed in after this call.
            originalImage.Recycle();

            // salvo...
            using (var stream = new MemoryStream())
            {
                newImg.Compress(Bitmap.CompressFormat.Png, 100, stream);
                return newImg;
            }
        }

        /// <summary>
        /// Applies the same longer-side scaling as the Bitmap overload, but takes and returns
        /// encoded bytes. Both bitmaps are recycled, so the caller has nothing to free. Example:
        /// 1000x2000 with height 500 gives ratio 4 and width 250.
        /// </summary>
        public static byte[] ResizeImage(byte[] imageData, float width, float height)
        {
            // ridimensiona l'immagine passata come byte[] e si ottiene un byte[]

            // Load the bitmap
            BitmapFactory.Options options = new BitmapFactory.Options();

            Bitmap originalImage = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length, options);

            float final_width = 0, final_height = 0;
            int original_height = originalImage.Height, original_width = originalImage.Width;

            if (original_height > original_width)
            {
                final_height = height;
                float ratio = original_height / height;
                final_width = original_width / ratio;
            }
            else
            {
                final_width = width;
                float ratio = original_width / width;
                final_height = original_height / ratio;
            }

            // abbiamo settato l'altezza o la larghezza poi ridimensioniamo in proporzione in base all'altro coefficente.
            //ora settate la bitmap con le nuove dimensioni 
            Bitmap newImg = Bitmap.CreateScaledBitmap(originalImage, (int)final_width, (int)final_height, true);

            originalImage.Recycle();

            // salvo...
            using (var stream = new MemoryStream())
            {
                newImg.Compress(Bitmap.CompressFormat.Png, 100, stream);

                // Recycling comes after Compress, which needs the pixels; the encoded bytes
                // already in the stream stay valid.
                newImg.Recycle();

                return stream.ToArray();
            }
        }

        /// <summary>
        /// Density is the dp-to-px scale, so on a screen with density 2.0, 100 px becomes 50 dp;
        /// PxFromDp is the inverse.
        /// </summary>
        public static float DpFromPx(Resources rsc, float px)
        {
            return px / rsc.DisplayMetrics.Density;
        }

        public static float PxFromDp(Resources rsc, float dp)
        {
            return dp * rsc.DisplayMetrics.Density;
        }

        public static Bitmap RotateBitmap(Bitmap bitmap, int orientation)
        {
            Matrix matrix = new Matrix();

            // The orientation is read as an EXIF orientation value. Normal and any unlisted value
            // return the input bitmap unchanged and not recycled.
            switch ((Android.Media.Orientation)orientation)
            {
                case Android.Media.Orientation.Normal:
                    return bitmap;
                case Android.Media.Orientation.FlipHorizontal:
                    matrix.SetScale(-1, 1);
                    break;
                case Android.Media.Orientation.Rotate180:
                    matrix.SetRotate(180);
                    break;
                case Android.Media.Orientation.FlipVertical:
                    matrix.SetRotate(180);
                    // A 180-degree rotation followed by a horizontal mirror equals a vertical
                    // flip. Transpose and Transverse likewise combine a 90-degree turn with a
                    // mirror.
                    matrix.PostScale(-1, 1);
                    break;
                case Android.Media.Orientation.Transpose:
                    matrix.SetRotate(90);
                    matrix.PostScale(-1, 1);
                    break;
                case Android.Media.Orientation.Rotate90:
                    matrix.SetRotate(90);
                    break;
                case Android.Media.Orientation.Transverse:
                    matrix.SetRotate(-90);
                    matrix.PostScale(-1, 1);
                    break;
                case Android.Media.Orientation.Rotate270:
                    matrix.SetRotate(-90);
                    break;
                default:
                    return bitmap;
            }
            try
            {

                // The matrix is applied to the whole bitmap with filtering, and the source is
                // recycled only after the new bitmap has been created.
                Bitmap bmRotated = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
                bitmap.Recycle();

                return bmRotated;
            }

            catch (Java.Lang.OutOfMemoryError e)
            {
                // On out-of-memory the source bitmap is left intact and the method returns null,
                // so callers must handle a null result.
                e.PrintStackTrace();
            }

            return null;
        }


    }

}
