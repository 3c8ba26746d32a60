/*
 * Shows one folder of a document tree: a header with the folder's title, file count and cover
 * image, a horizontal strip of its subfolders, and a searchable list of its files. OnCreate blanks
 * the header and runs the view model's LoadDocumenti on a worker thread. LoadView then fills the
 * views on the UI thread before SetHandler wires events to them. Navigation, downloads and folder
 * history are handled by the view model, whose OnUIUpdate event makes the activity rebuild the
 * header and lists through SetUI. The cover is loaded after layout, once the wrapper's width is
 * known, and that step also hides the loading indicator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Images;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = nameof(MieiDocumentiDetailActivity), ScreenOrientation = ScreenOrientation.Portrait)]
    public class MieiDocumentiDetailActivity : BasePageActivity<MieiDocumentiDetailViewModel>
    {
        ListView                   listMieiDoc;
        EditText                   inputSearch;
        ImageView                  imageViewDelete;
        RecyclerView               subDirRecyclerView;
        ScrollView                 scroll;
        RelativeLayout             layoutRicerca;
        LinearLayout               layoutListNoDoc;
        /// <summary>
        /// Holds the decoded default cover once SetImageHeader has run; while it is non-null the
        /// global layout handler only hides the loading indicator, and ViewModel_OnUIUpdate sets it
        /// back to null so the next layout pass loads the cover again.
        /// </summary>
        Bitmap                     imgToLoad;
        TextView                   textViewNoDoc;
        /// <summary>
        /// Row height in dp used to size the file list; SetListDoc truncates PxFromDp of this value
        /// to int and multiplies by the file count, so if that returns 122.0, five files give a 610
        /// px list.
        /// </summary>
        const float                RowFileHeight = 61f;

        protected override void     OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            this.toolbar.SetBackgroundColor(new Color(AndroidX.Core.Content.ContextCompat.GetColor(this, Resource.Color.lanterex)));
            // Hidden later by SetHeader when there is no current folder, or by the cover-loading
            // steps.
            this.ShowUILoadingIndicator();
            this.LayoutInflater.Inflate(Resource.Layout.miei_documenti_detail_layout, this.frameLayout);

            // Blanks the header texts and hides the search bar so nothing shows before the
            // documents arrive.
            SetInitUI();

            // LoadDocumenti runs off the UI thread; the view work is posted back with
            // RunOnUiThread because Android views may only be touched from the UI thread.
            Task.Run(() =>
            {
                ViewModel.LoadDocumenti.Execute();

                RunOnUiThread(() =>
                {
                    LoadView();
                });
            });
        }

        private void SetInitUI()
        {
            var scriptLoc           = FindViewById<TextView>(Resource.Id.script_location);
            var scriptNumDoc        = FindViewById<TextView>(Resource.Id.script_num_doc);

            layoutRicerca           = FindViewById<RelativeLayout>(Resource.Id.layout_ricerca);
            layoutListNoDoc         = FindViewById<LinearLayout>(Resource.Id.layout_list_no_doc);

            textViewNoDoc           = FindViewById<TextView>(Resource.Id.textview_txt_nodoc);

            scriptLoc.Text          = "";
            scriptNumDoc.Text       = "";

            textViewNoDoc.Text      = "";

            layoutRicerca.Visibility = ViewStates.Invisible;
        }

        /// <summary>
        /// SetView must run first: SetHandler subscribes to listMieiDoc, inputSearch,
        /// imageViewDelete and scroll, which are only assigned by SetView and the methods it calls.
        /// </summary>
        public void LoadView()
        {
            this.SetView();
            this.SetHandler();
        }

        /// <summary>
        /// The last History entry is the open folder. With entries [A, B, C], C is removed and B is
        /// opened. With one entry or none, the screen closes through CloseCommand.
        /// </summary>
        protected override void     ToolbarNavClick(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            if(this.ViewModel.History.Count > 1)
            {
                this.ViewModel.History.RemoveAt(this.ViewModel.History.Count - 1);
                var previousFolder = this.ViewModel.History.Count > 0 ? this.ViewModel.History[this.ViewModel.History.Count - 1] : null;
                this.OnSelectedFolder(previousFolder);
            }
            else
            {
                this.ViewModel.CloseCommand.Execute();
            }
        }

        private void CaricaCartelleTest()
        {
            this.ViewModel.Documenti.Add(new Core.Models.MieiDocumenti()
            {
                ID = Guid.NewGuid().ToString(),
                Titolo = "Prova1",
                SottoTitolo = "Prova 1",
                Directory = true,
                Parent = this.ViewModel.Parameters.Parent,
            });
            this.ViewModel.Documenti.Add(new Core.Models.MieiDocumenti()
            {
                ID = Guid.NewGuid().ToString(),
                Titolo = "Prova2",
                SottoTitolo = "Prova 2",
                Directory = true,
                Parent = this.ViewModel.Parameters.Parent,
            });
            this.ViewModel.Documenti.Add(new Core.Models.MieiDocumenti()
            {
                ID = Guid.NewGuid().ToString(),
                Titolo = "Prova3",
                SottoTitolo = "Prova 3",
                Directory = true,
                Parent = this.ViewModel.Parameters.Parent,
            });
            this.ViewModel.Documenti.Add(new Core.Models.MieiDocumenti()
            {
                ID = Guid.NewGuid().ToString(),
                Titolo = "Prova4",
                SottoTitolo = "Prova 4",
                Directory = true,
                Parent = this.ViewModel.Parameters.Parent,
            });
            this.ViewModel.Documenti.Add(new Core.Models.MieiDocumenti()
            {
                ID = Guid.NewGuid().ToString(),
                Titolo = "Prova5",
                SottoTitolo = "Prova 5",
                Directory = true,
                Parent = this.ViewModel.Parameters.Parent,
            });
            this.ViewModel.Documenti.Add(new Core.Models.MieiDocumenti()
            {
                ID = Guid.NewGuid().ToString(),
                Titolo = "Prova6",
                SottoTitolo = "Prova 6",
                Directory = true,
                Parent = this.ViewModel.Parameters.Parent,
            });
        }

        /// <summary>
        /// Once the page has scrolled past 250 dp, converted to pixels, the toolbar shows the
        /// parent folder's title. Above that point the title is empty.
        /// </summary>
        private void Scroll_ScrollChange(object sender, View.ScrollChangeEventArgs e)
        {
            this.titleToolbar.TextSize = 18;
            if(e.ScrollY > ImagesUtils.PxFromDp(this.Resources, 250f))
            {
                this.titleToolbar.Text = this.ViewModel.Parameters.Parent.Titolo;
            }
            else
            {
                this.titleToolbar.Text = "";
            }
        }

        /// <summary>
        /// Called on first load and on every OnUIUpdate. Each call creates new adapters for the
        /// subfolder strip and the file list.
        /// </summary>
        private void SetUI()
        {
            this.SetHeader();
            this.SetListOfFolder();
            this.SetListDoc();
            this.SetSearchUI();
        }

        /// <summary>
        /// The search bar appears only if at least one entry is a file; with only directories or no
        /// entries, the no-documents layout shows instead.
        /// </summary>
        private void SetSearchUI()
        {
            if (this.ViewModel.Documenti.Any(X => { return X.Directory == false; }))
            {
                showView(this.layoutRicerca);
                hideView(this.layoutListNoDoc);
            }
            else
            {
                hideView(this.layoutRicerca);
                showView(this.layoutListNoDoc);
            }
        }

        private void SetView()
        {
            scroll                      = FindViewById<ScrollView>   (Resource.Id.scroll);
            SetSearch();

            this.SetUI();
        }

        private void SetSearch()
        {
            inputSearch                 = FindViewById<EditText>     (Resource.Id.input_search);
            imageViewDelete             = FindViewById<ImageView>    (Resource.Id.delete_search);
        }

        /// <summary>
        /// The strip is shown only if some entry is a directory, and it lists just the directories
        /// one level below the open folder.
        /// </summary>
        private void SetListOfFolder()
        {
            subDirRecyclerView          = FindViewById<RecyclerView> (Resource.Id.subdir_recyclerview);

            var subRecyclerPanel = FindViewById<LinearLayout>(Resource.Id.sub_dir_panel);

            var docs = this.ViewModel.Documenti;

            if (docs != null && docs.Any(x => x.Directory))
            {
                subRecyclerPanel.Visibility = ViewStates.Visible;
                subDirRecyclerView.Visibility = ViewStates.Visible;

                // Level 1 at the root, otherwise the current folder's Livello plus one; if the
                // current folder is at level 2, only level-3 directories are listed.
                var level = this.ViewModel.CurrentFolder != null ? this.ViewModel.CurrentFolder.Livello + 1 : 1;
                var subFoldersAdapter = new MieiDocumentiSubFolderAdapter(this.ViewModel.Documenti.Where(x => x.Directory && x.Livello == level).ToList());
                subDirRecyclerView.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false));
                subDirRecyclerView.SetAdapter(subFoldersAdapter);
            
                // A tapped subfolder goes through the same OnSelectedFolder path as back
                // navigation.
                subFoldersAdapter.OnFolderSelected += this.OnSelectedFolder;
            }
            else
            {
                subRecyclerPanel.Visibility = ViewStates.Gone;
                subDirRecyclerView.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Posts NavigateToDirectory to the UI thread, so callers on any thread can use it.
        /// </summary>
        private void OnSelectedFolder(Core.Models.MieiDocumenti obj)
        {
            this.RunOnUiThread(() =>
            {
                this.ViewModel.NavigateToDirectory(obj);
            });
        }

        /// <summary>
        /// Runs once, from LoadView. The list handlers read listMieiDoc.Adapter each time an event
        /// fires, so they reach whichever adapter SetListDoc installed last.
        /// </summary>
        private void     SetHandler()
        {
            listMieiDoc.ItemClick        += OnListMieiDoc_ItemClick;

            inputSearch.TextChanged      += InputSearch_TextChanged;
            imageViewDelete.Click        += DeleteSearch_Click;

            this.ViewModel.OnUIUpdate    += ViewModel_OnUIUpdate;

            this.scroll.ScrollChange      += Scroll_ScrollChange;
        }

        /// <summary>
        /// Notifies the old adapter, then clears imgToLoad so the next layout pass reloads the
        /// cover for the new folder, and rebuilds the header, strip and list through SetUI.
        /// </summary>
        private void ViewModel_OnUIUpdate()
        {
            RunOnUiThread(() =>
            {
              var adapter = listMieiDoc.Adapter as MieiDocumentiDetailAdapter;
                adapter.NotifyDataSetChanged();
                this.imgToLoad = null;
                this.SetUI();
            });
        }

        /// <summary>
        /// Raised by the file adapter's OnRefreshList; it redraws the rows and re-evaluates whether
        /// the search bar or the no-documents layout is shown.
        /// </summary>
        private void RefreshListDocs()
        {
            var adapter = listMieiDoc.Adapter as MieiDocumentiDetailAdapter;

            adapter.NotifyDataSetChanged();
            this.SetSearchUI();
        }

        /// <summary>
        /// The position indexes the adapter, which holds only files. Only entries with Directory
        /// false start a download; directory entries do nothing.
        /// </summary>
        private void OnListMieiDoc_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            int selectIndex                 = e.Position;
            var adapter                     = listMieiDoc.Adapter as MieiDocumentiDetailAdapter;
            var objSelected                 = adapter[selectIndex];

            if(objSelected.Directory == false)
            {
                PerformDownloadFile(objSelected);
            }
        }

        public void PerformDownloadFile(Core.Models.MieiDocumenti file)
        {
            this.ViewModel.DowloadFileFS(file.ID, file.Path, file.Titolo);
        }

        /// <summary>
        /// Without a current folder there is no cover to wait for, so the loading indicator is
        /// hidden at once.
        /// </summary>
        private void SetHeader()
        {
            var scriptLoc       = FindViewById<TextView>    (Resource.Id.script_location);
            var scriptNumDoc    = FindViewById<TextView>    (Resource.Id.script_num_doc);

            var folder          = this.ViewModel.CurrentFolder;

            if (folder != null)
            {
                scriptLoc.Text = folder.Titolo;
                // The singular label is used only when NumeroFiles is 1: 1 gives "1 " plus
                // file_list_title, 3 gives "3 " plus files_list_title, and null gives " " plus the
                // plural label.
                scriptNumDoc.Text = folder.NumeroFiles?.ToString() + " " + (folder.NumeroFiles == 1 ? this.GetString(Resource.String.file_list_title) : this.GetString(Resource.String.files_list_title));

                var wrapper = this.FindViewById<LinearLayout>(Resource.Id.img_wrapper);

                var observer = wrapper.ViewTreeObserver;
                // The cover is sized from the wrapper's measured width, which exists only after
                // layout. The handler stays attached and fires on every later layout pass.
                wrapper.ViewTreeObserver.GlobalLayout += ViewTreeObserver_GlobalLayout;
            }
            else
            {
                this.HideUILoadingIndicator();
            }
        }

        /// <summary>
        /// Shows the bundled default image at the requested size first, then asks SetImageFromModel
        /// to replace it. Setting imgToLoad stops the layout handler from repeating this.
        /// </summary>
        public void SetImageHeader(int width, int height)
        {
            var img_view    = FindViewById<ImageView>   (Resource.Id.img_cover);
            var cover       = ViewModel.CurrentFolder;

            imgToLoad       = BitmapFactory.DecodeResource(this.ApplicationContext.Resources, Resource.Drawable.immagine_integrazione_doc);
            var default_img = ImagesUtils.ResizeImage(imgToLoad, width, height);
            img_view.SetImageBitmap(default_img);

            this.SetImageFromModel(img_view, cover, width, height);
        }
        /// <summary>
        /// A cover URL takes precedence over embedded image data. With neither, a null bitmap is
        /// passed on: the default image stays and the indicator is hidden.
        /// </summary>
        private void SetImageFromModel(ImageView img_view, Core.Models.MieiDocumenti doc, int width, int height)
        {
            Bitmap bitmap = null;

            if (doc.UrlCopertinaDettaglio != null)
            {
                var url = doc.UrlCopertinaDettaglio;
                Task.Run(() =>
                {
                    var downloaded = ImagesUtils.ToImageFromUrl(url);
                    RunOnUiThread(() =>
                    {
                        // The download may finish after the user has moved to another folder; the
                        // bitmap is applied only if the same folder is still current.
                        if (this.ViewModel.CurrentFolder == doc)
                        {
                            this.ApplyCoverBitmap(img_view, downloaded, width, height);
                        }
                    });
                });
                // ApplyCoverBitmap will run from the download callback instead.
                return;
            }
            else if (doc.ImgCopertinaDettaglio != null)
            {
                bitmap = ImagesUtils.ToImage(doc.ImgCopertinaDettaglio);
            }

            this.ApplyCoverBitmap(img_view, bitmap, width, height);
        }

        /// <summary>
        /// A null bitmap leaves the current image in place. The source bitmap is recycled after
        /// ResizeImage has produced the resized one. The loading indicator is hidden in both cases.
        /// </summary>
        private void ApplyCoverBitmap(ImageView img_view, Bitmap bitmap, int width, int height)
        {
            if (bitmap != null)
            {
                var resizedBitmap = ImagesUtils.ResizeImage(bitmap, width, height);

                bitmap.Recycle();

                img_view.SetImageBitmap(resizedBitmap);
            }

            this.HideUILoadingIndicator();
        }

        /// <summary>
        /// Passes the wrapper's width as both width and height, so the cover is square.
        /// </summary>
        private void ViewTreeObserver_GlobalLayout(object sender, EventArgs e)
        {
            if (this.imgToLoad == null)
            {
                var wrapper = this.FindViewById<LinearLayout>(Resource.Id.img_wrapper);

                SetImageHeader(wrapper.Width, wrapper.Width);
            }
            else
            {
                this.HideUILoadingIndicator();
            }
        }

        /// <summary>
        /// Fills the no-documents text and builds a new adapter over the entries that are files,
        /// not directories.
        /// </summary>
        private void SetListDoc()
        {
            this.textViewNoDoc.Text     = this.GetString(Resource.String.miei_documenti_txt_no_doc);
            listMieiDoc                 = FindViewById<ListView>     (Resource.Id.listMieiDoc);
        
            // The cast requires Documenti to be a List at run time.
            var files                   = ((List<Core.Models.MieiDocumenti>)this.ViewModel.Documenti)?.Where(x => x.Directory == false).ToList();        

            var adapter                 = new MieiDocumentiDetailAdapter(this, files);
            listMieiDoc.Adapter         = adapter;

            adapter.OnRefreshList      += RefreshListDocs;

            // The list is given the full height of all its rows, so every row is laid out and the
            // outer ScrollView does the scrolling.
            this.listMieiDoc.LayoutParameters.Height = (int)ImagesUtils.PxFromDp(this.Resources, MieiDocumentiDetailActivity.RowFileHeight) * files.Count();
        }

        /// <summary>
        /// Clearing the text raises TextChanged with an empty string, which hides this icon and
        /// restores the full list.
        /// </summary>
        private void DeleteSearch_Click(object sender, EventArgs e)
        {
            inputSearch.Text = "";
            this.hideSoftKeyboard();
        }

        /// <summary>
        /// The adapter receives the lowercased query. The delete icon is shown only while the query
        /// is non-empty; an empty query also calls RefreshList.
        /// </summary>
        private void InputSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            var adapter = listMieiDoc.Adapter as MieiDocumentiDetailAdapter;
            var text = e.Text?.ToString().ToLower();
            adapter.Search(text);

            if (!string.IsNullOrEmpty(text))
            {
                showView(imageViewDelete);
            }
            else
            {
                hideView(imageViewDelete);
                adapter.RefreshList();
            }
        }

        /// <summary>
        /// The connectivity check runs on every resume, including the first.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            RunOnUiThread(() => {
                ViewModel.CheckConnectivity.Execute();
            });
        }

    }
}
