/*
 * Shows the documents of one recruitment in a grid and lets the user capture or pick an image for
 * each. Tapping a cell stores the document in itemSelect and starts a camera activity with its
 * code, title, editability, target size and existing image path. The camera result either opens
 * the gallery picker or returns a photo URI. savePhotoToDirectory decodes that URI, scales the
 * image to the document's target height, and writes a JPEG plus a thumbnail to the view model's
 * folder path before saving the document record. A sync menu item and the floating button follow
 * the view model's OnAppNeedToSync event and its not-synced state, and a toolbar action deletes
 * the whole recruitment after confirmation.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Snackbar;
using Android.Provider;
using Android.Graphics;
using EldaTia.App.Core.Models;
using System.IO;
using Android.Net;
using Android.Media;
using Android.Database;
using Java.IO;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Activities.Camera;
using AndroidX.AppCompat.Widget;
using EldaTia.App.Droid.Adapter;
using EldaTia.App.Droid.Src.Config;
using static EldaTia.App.Core.Config.LanguageKeys;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "Eventi")]
    public class RecruitamentGridDocumentsActivity : BasePageActivity<RecruitmentDocumentsViewModel>
    {
        /// <summary>
        /// Request codes that OnActivityResult uses to tell gallery results from camera results.
        /// </summary>
        const int REQUEST_GALLERY = 1;
        const int REQUEST_CAMERA = 2;
        /// <summary>
        /// JPEG quality for the full-size image; thumbnails are written at 100.
        /// </summary>
        const int QUALITY_IMAGE_SAVE = 80;

        GridView gridView;
        DocumentAdapter adapterGrid;
        /// <summary>
        /// The document currently being filled. It is set on grid tap, read by openCamera and
        /// OnActivityResult, and cleared at the end of savePhotoToDirectory.
        /// </summary>
        ReclutamentiDocumento itemSelect;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            LayoutInflater.Inflate(Resource.Layout.RecruitmentGridDocumentsLayout, frameLayout);

            titleToolbar.Text = GetString(Resource.String.Recruitment_RecruitmentGridDocumentsViewTitle);
            gridView = FindViewById<GridView>(Resource.Id.documentsGridView);
            adapterGrid = new DocumentAdapter(this, ViewModel.DocumentsItems);

            gridView.Adapter = adapterGrid;
            gridView.ItemClick += (sender, e) =>
            {
                itemSelect = adapterGrid[e.Position];
                openCamera();
            };

            // This is the only action button, so it has index 0, which SelectActionButton maps to
            // deletion.
            addActionButton(Resource.Drawable.i_cs_trashcan, GetString(Resource.String.Recruitment_alertDeleteRecruitmentButtonTitle));
            initFab(bundle);
        }

        protected override void OnResume()
        {
            // The handler is attached before base.OnResume and removed in OnPause, so it is
            // subscribed only while the screen is active and never twice.
            ViewModel.OnAppNeedToSync += ShowSyncButton;
            base.OnResume();
            ReloadTable();
        }

        protected override void OnPause()
        {
            base.OnPause();
            ViewModel.OnAppNeedToSync -= ShowSyncButton;
        }

        /// <summary>
        /// When enabled, shows the sync item, creating the sync menu the first time it is needed.
        /// When disabled, hides both the item and the floating button.
        /// </summary>
        private void ShowSyncButton(bool enabled)
        {
            if (enabled)
            {
                if (isExistItemMenu(Resource.Id.actionRecruiment))
                {
                    showItemMenu(Resource.Id.actionRecruiment);
                }
                else
                {
                    createMenu(Resource.Menu.RecruitmentSyncMenu);
                }
            }
            else
            {
                hideItemMenu(Resource.Id.actionRecruiment);
                fab.Visibility = ViewStates.Gone;
            }
        }

        protected override void SelectItemMenu(AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            base.SelectItemMenu(e);
            var idItem = e.Item.ItemId;

            if (idItem == Resource.Id.actionRecruiment)
            {
                ViewModel.SaveRecruitmentDocuments();
            }
        }

        protected override void SelectActionButton(int position)
        {
            base.SelectActionButton(position);

            if (position == 0)
            {
                DeleteRecruitment();
            }
        }

        /// <summary>
        /// Points the adapter at the view model's current list before notifying, so a replaced list
        /// is picked up as well as changes to the old one.
        /// </summary>
        protected override void ReloadTable()
        {
            adapterGrid.items = ViewModel.DocumentsItems;
            adapterGrid.NotifyDataSetChanged();

            // The floating button is shown only while the recruitment still has unsynced changes.
            if (ViewModel.IsRecruitmentNotSynced)
            {
                fab.Visibility = ViewStates.Visible;
            }
            else
            {
                fab.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Asks where the image should come from: the negative button opens the gallery, the
        /// positive button opens the camera, and the neutral button only closes the dialog. Because
        /// the dialog is not cancelable, one of the three buttons must be pressed.
        /// </summary>
        private void openAlertChooseSource()
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(this, Resource.Style.Theme_DCDAppBarOverlay);
            alert.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);
            alert.SetTitle(GetString(Resource.String.Error_Title));
            alert.SetMessage(GetString(Resource.String.Recruitment_RecruitmentGridDocumentsViewAlertGalleryOrCamera));
            alert.SetCancelable(false);

            alert.SetNegativeButton(GetString(Resource.String.Recruitment_RecruitmentGridDocumentsViewAlertGallery), (senderobjsend, eventArgs) =>
            {
                openGallery();
            });

            alert.SetNeutralButton(GetText(Resource.String.Common_alertCancelSave), (sender, args) =>
            {
            });

            alert.SetPositiveButton(GetText(Resource.String.Common_alertConfirm), (senderobjsend, eventArgs) =>
            {
                openCamera();
            });
            alert.Show();
        }


        private void DeleteRecruitment()
        {
            // The async lambda is wrapped as a plain Action, so the dialog callback returns before
            // DeleteRecruitment has finished.
            var yesAction = new Action(async () =>
            {
                await ViewModel.DeleteRecruitment();
            });

            ShowDroidDefaultNotification(GetString(Resource.String.Error_Title), GetString(Resource.String.Recruitment_RecruitmentGridDocumentsViewAlertDeleteRecruitment), GetString(Resource.String.Common_alertOk), GetText(Resource.String.Common_alertCancelSave), yesAction, null);
        }

        private void openCamera()
        {
            var imageSize = ViewModel.GetRecruitmentImageSize(itemSelect);

            var intent = new Intent(this, typeof(CameraRecruitmentNewApiActivity));
            intent.PutExtra("RECLUTAMENTI_DOCUMENTO", itemSelect.COD_TIPO_DOCUMENTO);
            intent.PutExtra("RECLUTAMENTI_DOCUMENTO_TITLE", itemSelect.DESCRIZIONE_DOCUMENTO);
            intent.PutExtra("RECLUTAMENTI_EDITABLE", isDocumentEditable(itemSelect));
            intent.PutExtra("RECLUTAMENTI_IMAGESIZE", new int[] { imageSize.Item1, imageSize.Item2 });

            // An empty slot in a non-editable recruitment cannot be filled, so an error is shown
            // and no activity starts. A slot that already has an image still opens, passing its
            // path and the editable flag.
            if (string.IsNullOrEmpty(itemSelect.PATH_IMAGE) && !ViewModel.IsRecruitmentEditable)
            {
                ShowAlertMessageNotification(GetString(Resource.String.Error_Title), GetString(Resource.String.Recruitment_RecruitmentGridDocumentsViewAlertPlacedRecruitment), MessageType.Error, null, null, null);
                return;
            }
            else if (string.IsNullOrEmpty(itemSelect.PATH_IMAGE))
            {
                // An empty string, never null, tells the camera screen that there is no existing
                // image.
                intent.PutExtra("RECLUTAMENTI_PATH_IMAGE", string.Empty);
            }
            else
            {
                intent.PutExtra("RECLUTAMENTI_PATH_IMAGE", itemSelect.PATH_IMAGE);
            }
            StartActivityForResult(intent, REQUEST_CAMERA);
        }

        /// <summary>
        /// A document is locked when the recruitment is READY_TO_BE_PUSHED or PUSHED and the
        /// document is synced and not rejected (a null IsScartato counts as not rejected). Every
        /// other case follows IsRecruitmentEditable. Example: PUSHED, IsSync true, IsScartato null
        /// gives false; the same document with IsScartato true gives IsRecruitmentEditable.
        /// </summary>
        private bool isDocumentEditable(ReclutamentiDocumento documento)
        {
            var recruitmentState = ViewModel.Parameters._reclutamento.RECLUTAMENTO_STATO;
            if (recruitmentState == Code_RecruitmentState.READY_TO_BE_PUSHED || recruitmentState == Code_RecruitmentState.PUSHED)
            {
                if (!documento.IsScartato.GetValueOrDefault() && documento.IsSync)
                {
                    return false;
                }
            }
            return ViewModel.IsRecruitmentEditable;
        }

        private void openGallery()
        {
            // The gallery opens only for editable recruitments and filters the picker to images.
            if (ViewModel.IsRecruitmentEditable)
            {
                var intent = new Intent();
                intent.SetType("image/*");
                intent.SetAction(Intent.ActionGetContent);
                StartActivityForResult(Intent.CreateChooser(intent, "Seleziona foto documento"), REQUEST_GALLERY);
            }
            else
            {
                ShowAlertMessageNotification(GetString(Resource.String.Error_Title), GetString(Resource.String.Recruitment_RecruitmentGridDocumentsViewAlertPlacedRecruitment), MessageType.Error, null, null, null);
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Cancelled results are ignored, and itemSelect keeps its value until the next tap.
            if (resultCode == Result.Ok)
            {
                switch (requestCode)
                {
                    case REQUEST_GALLERY:
                        {
                            // A gallery image belongs to another app, so the deleteFile flag is
                            // false. The AvoidRefresh flag set before the picker opened is cleared
                            // here.
                            savePhotoToDirectory(itemSelect, data.Data, true, false);
                            ViewModel.AvoidRefresh = false;
                            break;
                        }
                    case REQUEST_CAMERA:
                        {
                            // The camera screen can ask to switch to the gallery through the
                            // "goToGallery" extra instead of returning a photo.
                            bool openGalleryAgain = data.GetBooleanExtra("goToGallery", false);

                            if (openGalleryAgain)
                            {
                                if (ViewModel.IsRecruitmentEditable)
                                {
                                    // AvoidRefresh stays true until the gallery result arrives at
                                    // the REQUEST_GALLERY case.
                                    ViewModel.AvoidRefresh = true;
                                    openGallery();
                                }
                                else
                                {
                                    ShowAlertMessageNotification(GetString(Resource.String.Error_Title), GetString(Resource.String.Recruitment_RecruitmentGridDocumentsViewAlertPlacedRecruitment), MessageType.Error, null, null, null);
                                }
                            }
                            else
                            {
                                // Camera photos are deleted after saving, using uriPhoto.Path as a
                                // file path.
                                savePhotoToDirectory(itemSelect, data.Data, false, true);
                            }
                            break;
                        }
                }
            }
        }


        /// <summary>
        /// Decodes the image, scales it, writes it and its thumbnail, and saves the document
        /// record. If decoding returns null, nothing is saved, but itemSelect is still cleared.
        /// </summary>
        private void savePhotoToDirectory(ReclutamentiDocumento item, Android.Net.Uri uriPhoto, bool isExternalFile, bool deleteFile)
        {
            System.GC.Collect();
            var absolutePATH = ViewModel.GetRecruitmentFolderPathForCurrentImage();
            
            var bitmap = GetBitmap(uriPhoto);
            if (bitmap != null)
            {
                var imageSizes = ViewModel.GetRecruitmentImageSize(item);
                var heigth = imageSizes.Item2;
                // Keeps the aspect ratio at the target height. Example: a 3000x4000 bitmap with
                // target height 1600 gives 3000*1600/4000 = 1200 wide. The multiplication comes
                // first, so integer truncation happens only once.
                var width = bitmap.Width * heigth / bitmap.Height;
                var scaledBitmap = Bitmap.CreateScaledBitmap(bitmap, width, heigth, true);

                try
                {
                    // Only the file name is stored on the document; the folder comes from the view
                    // model.
                    item.PATH_IMAGE = System.IO.Path.GetFileName(absolutePATH);

                    // saveBitmapToPath opens with CreateNew, which throws if the file already
                    // exists. That exception lands in the catch below and shows the error alert.
                    saveBitmapToPath(scaledBitmap, absolutePATH, QUALITY_IMAGE_SAVE);
                    ViewModel.SaveRecruitmentDocumentsSingle(item);

                    // The thumbnail goes next to the image, under the same path with
                    // Constant.thumExstension appended.
                    var thumb = ThumbnailUtils.ExtractThumbnail(scaledBitmap, Constant.thumWidthSize, Constant.thumHeightSize);
                    saveBitmapToPath(thumb, absolutePATH + Constant.thumExstension, 100);

                    adapterGrid.NotifyDataSetChanged();

                    if (deleteFile)
                    {
                        System.IO.File.Delete(uriPhoto.Path);
                    }
                }
                catch (Exception ex)
                {
                    ShowDroidDefaultNotification(GetString(Resource.String.Common_alertTitle), GetString(Resource.String.Recruitment_RecruitmentGridDocumentsViewAlertErrorSaveImage) + " " + ex.Message, GetString(Resource.String.Common_alertOk), null, null, null);
                }
            }
            itemSelect = null;
            System.GC.Collect();
        }

        /// <summary>
        /// Writes the bitmap as JPEG. qualityFactor runs from 0 to 100, with 100 as the default.
        /// </summary>
        private void saveBitmapToPath(Bitmap bitmap, string filePath, int qualityFactor = 100)
        {
            var savedImageFileStream = new FileStream(filePath, FileMode.CreateNew);
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, qualityFactor, savedImageFileStream);
            savedImageFileStream.Close();
        }

        /// <summary>
        /// Reads the first column of the URI's row and takes the text after the last ':' as the
        /// media id. For example, "image:42" gives "42". It then looks that id up in the external
        /// images table and returns its Data column, or null if the query returns no cursor.
        /// </summary>
        private string GetPathToImage(Android.Net.Uri uri)
        {
            string doc_id = "";
            using (var c1 = ContentResolver.Query(uri, null, null, null, null))
            {
                c1.MoveToFirst();
                String document_id = c1.GetString(0);
                doc_id = document_id.Substring(document_id.LastIndexOf(":") + 1);
            }

            string path = null;

            string selection = MediaStore.Images.Media.InterfaceConsts.Id + " =? ";
            using (var cursor = ContentResolver.Query(MediaStore.Images.Media.ExternalContentUri, null, selection, new string[] { doc_id }, null))
            {
                if (cursor == null) return path;
                var columnIndex = cursor.GetColumnIndexOrThrow(MediaStore.Images.Media.InterfaceConsts.Data);
                cursor.MoveToFirst();
                path = cursor.GetString(columnIndex);
            }
            return path;
        }

        /// <summary>
        /// Copies in 1024-byte chunks until Read returns 0 or less. Returns an empty string if the
        /// source does not exist, otherwise the destination path.
        /// </summary>
        public string CopyFile(string sourceFile, string destinationFilename, bool overwrite = true)
        {
            string destFile = destinationFilename;
            Java.IO.File source = new Java.IO.File(sourceFile);
            Java.IO.File destination = new Java.IO.File(destinationFilename);

            if (!source.Exists())
            {
                return string.Empty;
            }

            Java.IO.InputStream sourceStream = new FileInputStream(source);
            Java.IO.OutputStream destinationStream = new FileOutputStream(destination);
            byte[] buffer = new byte[1024];
            int len;
            while ((len = sourceStream.Read(buffer)) > 0)
            {
                destinationStream.Write(buffer, 0, len);
            }

            sourceStream.Close();
            destinationStream.Close();
            return destFile;
        }

        /// <summary>
        /// On API 28 and above it decodes with ImageDecoder, and on older versions with
        /// MediaStore.Images.Media.GetBitmap. Any failure shows an alert and returns null, which
        /// makes savePhotoToDirectory skip saving.
        /// </summary>
        private Bitmap GetBitmap(Android.Net.Uri uriImage)
        {
            try
            {
                Bitmap image = null;
                if ((int)Android.OS.Build.VERSION.SdkInt >= 28)
                {
                    var source = ImageDecoder.CreateSource(ApplicationContext.ContentResolver, uriImage);
                    image = ImageDecoder.DecodeBitmap(source);
                }
                else
                {
                    image = MediaStore.Images.Media.GetBitmap(ApplicationContext.ContentResolver, uriImage);
                }

                return image;
            }
            catch (Exception ex)
            {
                ShowDroidDefaultNotification(GetString(Resource.String.Common_alertTitle), GetString(Resource.String.Recruitment_RecruitmentGridDocumentsViewAlertErrorSaveImage) + " " + ex.Message, GetString(Resource.String.Common_alertOk), null, null, null);
            }
            return null;
        }
    }
}
