/*
 * Shows the signed-in user's name, level label and code, with a QR code built from the code in
 * upper case, the current year and the name. GenerateBarcode encodes that string with ZXing into a
 * 250×250 bit matrix and copies it pixel by pixel into an ARGB bitmap.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Utilities;
using AndroidX.Core.Content;
using System.Collections.Generic;
using System;
using ZXing;
using ZXing.Common;
using Android.Widget;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "ProfileUserActivity")]
    public class ProfileUserActivity : BasePageActivity<ProfileViewModel>
    {
        ImageView qrcodeUserImage;
        TextView nameUserTx;
        TextView roleUserTx;
        TextView codIncTx;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            LayoutInflater.Inflate(Resource.Layout.ProfileUserLayout, frameLayout);

            titleToolbar.Text = GetString(Resource.String.profile_view_title);

            qrcodeUserImage = FindViewById<ImageView>(Resource.Id.qrcodeUserImage);
            nameUserTx = FindViewById<TextView>(Resource.Id.nameUserTx);
            roleUserTx = FindViewById<TextView>(Resource.Id.roleUserTx);
            codIncTx = FindViewById<TextView>(Resource.Id.codIncTx);   

            nameUserTx.Text = ViewModel.SyncPropertiesJust.Name;
            roleUserTx.Text = GetString(Resource.String.profile_view_livello) + " " + ViewModel.LivelloString();
            codIncTx.Text = ViewModel.SyncPropertiesJust.CodIncaricata;

            // For code "ab12" and name "Ann" the content is "AB12", then the four-digit current
            // year, then "Ann"; a null code would throw at ToUpper.
            var qrcode = GenerateBarcode(ViewModel.SyncPropertiesJust.CodIncaricata.ToUpper() + DateTime.Now.Year.ToString() + ViewModel.SyncPropertiesJust.Name);
            qrcodeUserImage.SetImageBitmap(qrcode);
        }

        private Bitmap GenerateBarcode(string qrcode)
        {
            MultiFormatWriter writer = new MultiFormatWriter();
            ZXing.BarcodeFormat encodingFormat = ZXing.BarcodeFormat.QR_CODE; // Use QR Code format

            // Encode the content with the specified format
            System.Collections.Generic.Dictionary<ZXing.EncodeHintType, object> hints = new System.Collections.Generic.Dictionary<ZXing.EncodeHintType, object>();
            // UTF-8 lets names with non-ASCII letters be encoded; MARGIN 1 keeps a one-module
            // quiet zone around the symbol.
            hints.Add(ZXing.EncodeHintType.CHARACTER_SET, "utf-8");
            hints.Add(ZXing.EncodeHintType.MARGIN, 1);

            // The writer scales the symbol to the requested 250×250 size.
            ZXing.Common.BitMatrix bitMatrix = writer.encode(qrcode, encodingFormat, 250, 250, hints);

            // Convert bit matrix to bitmap
            int width = bitMatrix.Width;
            int height = bitMatrix.Height;
            // Pixels are stored row by row, so point (x, y) is at y * width + x; with width 250,
            // (3, 2) is at index 503.
            int[] pixels = new int[width * height];
            for (int y = 0; y < height; y++)
            {
                int offset = y * width;
                for (int x = 0; x < width; x++)
                {
                    // Set bits become black modules and clear bits become white background.
                    pixels[offset + x] = bitMatrix[x, y] ? Color.Black : Color.White;
                }
            }

            // SetPixels with stride equal to width copies the whole array into the bitmap in one
            // call.
            Bitmap bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            bitmap.SetPixels(pixels, 0, width, 0, 0, width, height);

            return bitmap;
        }
    }
}
