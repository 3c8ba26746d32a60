// Stands in for the user's hands and eyes on the phone (no Android counterpart): the host taps, types, picks, goes back and reads the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.View.Menu;

namespace Android.App
{
    public static partial class Device
    {
        /// <summary>What the host asked for cannot be done (no such view, item, button…).</summary>
        public sealed class DeviceException : InvalidOperationException
        {
            public DeviceException(string message) : base(message) { }
        }

        /// <summary>Runs a host action on the UI thread: the host's mistakes are thrown back, the app's own exceptions are recorded in Errors as a crash would be.</summary>
        static T HostRun<T>(Func<T> action)
        {
            try { return Run(action); }
            catch (DeviceException) { throw; }
            catch (Exception ex) { ReportError(ex); return default; }
        }
        static void HostRun(Action action) => HostRun<object>(() => { action(); return null; });

        /// <summary>Roots of what is on screen, top first: the open dialogs' views, then the current activity's window.</summary>
        static IEnumerable<View> ScreenRoots()
        {
            foreach (var d in OpenDialogs.AsEnumerable().Reverse())
            {
                if (d.ContentView != null) yield return d.ContentView;
                if (d is AlertDialog ad) foreach (var b in ad.Buttons.Keys.ToList()) yield return ad.GetButton((int)b);
            }
            var a = CurrentActivity;
            if (a != null) yield return a.DecorView;
        }

        static IEnumerable<View> ShownViews(View root)
        {
            if (root == null || root.Visibility != ViewStates.Visible) yield break;
            yield return root;
            if (root is AndroidX.DrawerLayout.Widget.DrawerLayout dl && !dl.IsOpen)
            {
                foreach (var c in dl.Children.Where(c => c is not Google.Android.Material.Navigation.NavigationView)) foreach (var v in ShownViews(c)) yield return v;
                yield break;
            }
            if (root is AndroidX.ViewPager.Widget.ViewPager vp) { foreach (var v in ShownViews(vp.CurrentPageView)) yield return v; yield break; }
            if (root is ViewGroup g) foreach (var c in g.Children.ToList()) foreach (var v in ShownViews(c)) yield return v;
        }

        /// <summary>
        /// A view on screen by id name ("login_button", "@id/login_button"), or else by its text/hint (case-insensitive).
        /// Dialogs are searched first. Null if none.
        /// </summary>
        public static View FindView(string idOrText) => Run(() => FindViewNow(idOrText));

        static View FindViewNow(string idOrText)
        {
            // "outer/inner": the inner view inside the outer one (ids repeat inside cards and rows)
            int slash = idOrText.IndexOf('/');
            if (slash > 0 && !idOrText.StartsWith("@"))
            {
                var outer = FindViewNow(idOrText.Substring(0, slash));
                return outer == null ? null : FindIn(outer, idOrText.Substring(slash + 1));
            }
            var name = idOrText.StartsWith("@") ? ResourceTable.Split(idOrText).name : idOrText;
            int id = Res.IdOf("id", name);
            foreach (var root in ScreenRoots())
            {
                var shown = ShownViews(root).ToList();
                if (id != 0 && shown.FirstOrDefault(v => v.Id == id) is View byId) return byId;
                if (shown.FirstOrDefault(v => v is TextView t && (Same(t.Text, idOrText) || Same(t.Hint, idOrText))) is View byText) return byText;
                if (shown.FirstOrDefault(v => Same(v.ContentDescription, idOrText)) is View byDesc) return byDesc;
            }
            return null;
        }

        static View FindIn(View root, string idOrText)
        {
            // inside a list the first part names a row (position or a text it shows)
            if (root is AdapterView or AndroidX.RecyclerView.Widget.RecyclerView)
            {
                var parts = idOrText.Split('/', 2);
                var row = RowView(root, parts[0]);
                return parts.Length == 1 ? row : FindIn(row, parts[1]);
            }
            int slash = idOrText.IndexOf('/');
            if (slash > 0) { var o = FindIn(root, idOrText.Substring(0, slash)); return o == null ? null : FindIn(o, idOrText.Substring(slash + 1)); }
            int id = Res.IdOf("id", idOrText);
            var shown = ShownViews(root).ToList();
            return shown.FirstOrDefault(v => id != 0 && v.Id == id)
                ?? shown.FirstOrDefault(v => v is TextView t && (Same(t.Text, idOrText) || Same(t.Hint, idOrText)));
        }

        static bool Same(string a, string b) => a != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

        static View Need(string idOrText) => FindViewNow(idOrText) ?? throw new DeviceException($"No view \"{idOrText}\" on screen ({CurrentActivity?.GetType().Name ?? "no activity"})");

        /// <summary>
        /// Taps a view (by id name or text; "list/row/view" for a view inside a list's row): the click handlers run, then the device settles.
        /// False if nothing handled the tap.
        /// </summary>
        public static bool Tap(string idOrText)
        {
            bool handled = HostRun(() => Click(Need(idOrText)));
            WaitIdle();
            return handled;
        }

        static bool Click(View v)
        {
            if (!v.Enabled) { Note("tap on disabled " + Label(v)); return false; }
            if (v.Focusable) SetFocus(v);
            // a finger on a view that handles no tap lands on the first view inside it that does
            if (!v.HasOnClickListeners && v is not CompoundButton && v is ViewGroup) v = ShownViews(v).FirstOrDefault(x => x.HasOnClickListeners && x.Enabled) ?? v;
            // …and one on a plain view that handles no tap reaches the nearest view around it that does
            else if (!v.HasOnClickListeners && v is not CompoundButton) for (var up = v.Parent as View; up != null; up = up.Parent as View) if (up.HasOnClickListeners) { v = up; break; }
            Note("tap " + Label(v));
            if (v is AndroidX.AppCompat.View.Menu.ActionMenuItemView mi && mi.ItemData != null && v.Parent is View p && p.Parent is AndroidX.AppCompat.Widget.Toolbar tb)
                return tb.PerformMenuItemClick(mi.ItemData);
            return v.PerformClick();
        }

        /// <summary>Long-presses a view.</summary>
        public static bool LongTap(string idOrText)
        {
            bool handled = HostRun(() => Need(idOrText).PerformLongClick());
            WaitIdle();
            return handled;
        }

        /// <summary>
        /// Types into a field (its text is replaced, TextChanged is raised). Also sets other inputs from text:
        /// a check box/switch ("true"/"false"), a number picker (value or displayed value), a seek bar, a spinner (item text or index), a radio group (button id or text).
        /// </summary>
        public static void Type(string idOrText, string text)
        {
            HostRun(() =>
            {
                var v = Need(idOrText);
                switch (v)
                {
                    case CompoundButton cb: cb.Checked = bool.Parse(text); break;
                    case NumberPicker np:
                        int idx = np.DisplayedValues == null ? -1 : Array.FindIndex(np.DisplayedValues, s => Same(s, text));
                        np.Pick(idx >= 0 ? np.MinValue + idx : int.Parse(text, CultureInfo.InvariantCulture));
                        break;
                    case SeekBar sb: sb.Drag(int.Parse(text, CultureInfo.InvariantCulture)); break;
                    case AbsSpinner sp: sp.SetSelection(RowIndex(sp, text)); break;
                    case RadioGroup rg:
                        var rb = ShownViews(rg).OfType<RadioButton>().FirstOrDefault(r => r.Id == Res.IdOf("id", text) || Same(r.Text, text)) ?? throw new DeviceException("No radio button " + text);
                        rb.PerformClick();
                        break;
                    case TextView tv:
                        if (tv.Focusable || tv is EditText) { SetFocus(tv); KeyboardShown = true; }
                        tv.Text = text;
                        break;
                    default: throw new DeviceException(Label(v) + " does not take text");
                }
                Note($"type {Label(v)} ← \"{text}\"");
            });
            WaitIdle();
        }

        /// <summary>Presses the keyboard's action key (Done/Next/Search) on a field.</summary>
        public static void PressImeAction(string idOrText, Android.Views.InputMethods.ImeAction action = Android.Views.InputMethods.ImeAction.Done)
        {
            HostRun(() => { if (Need(idOrText) is TextView tv) tv.RaiseEditorAction(action); });
            WaitIdle();
        }

        /// <summary>
        /// Taps a row of a list (ListView/GridView/Spinner/AutoComplete/RecyclerView), found by id name or text;
        /// the row is given by position ("2") or by a text it shows.
        /// </summary>
        public static bool TapItem(string listIdOrText, string row)
        {
            bool handled = HostRun(() =>
            {
                var v = Need(listIdOrText);
                switch (v)
                {
                    case AbsSpinner sp: sp.SetSelection(RowIndex(sp, row)); return true;
                    case AdapterView av:
                        int pos = RowIndex(av, row);
                        var rowView = av.RawAdapter.GetView(pos, null, av);
                        Note($"tap item {pos} of {Label(av)}");
                        return av.PerformItemClick(rowView, pos, av.RawAdapter.GetItemId(pos));
                    case AutoCompleteTextView ac: ac.PerformItemClick(int.TryParse(row, out var p) ? p : Enumerable.Range(0, ac.Adapter.Count).First(i => Same(ac.Adapter.GetItem(i)?.ToString(), row))); return true;
                    case AndroidX.RecyclerView.Widget.RecyclerView rv:
                        var ad = rv.GetAdapter() ?? throw new DeviceException("The list has no adapter");
                        int rp = int.TryParse(row, out var n) ? n : Enumerable.Range(0, ad.ItemCount).First(i => RowText(ad.Row(rv, i).ItemView).Contains(row, StringComparison.OrdinalIgnoreCase));
                        var holder = ad.Row(rv, rp);
                        Note($"tap item {rp} of {Label(rv)}");
                        return holder.ItemView.PerformClick();
                    case Google.Android.Material.Tabs.TabLayout tl:
                        (int.TryParse(row, out var ti) ? tl.GetTabAt(ti) : tl.Tabs.First(t => Same(t.Text, row))).Select();
                        return true;
                    default: throw new DeviceException(Label(v) + " is not a list");
                }
            });
            WaitIdle();
            return handled;
        }

        /// <summary>Long-presses a row of a list.</summary>
        public static bool LongTapItem(string listIdOrText, string row)
        {
            bool handled = HostRun(() =>
            {
                var av = Need(listIdOrText) as AdapterView ?? throw new DeviceException(listIdOrText + " is not a list");
                int pos = RowIndex(av, row);
                return av.PerformItemLongClick(av.RawAdapter.GetView(pos, null, av), pos, av.RawAdapter.GetItemId(pos));
            });
            WaitIdle();
            return handled;
        }

        /// <summary>Swipes a row of a list to the left (finger down, moved, lifted on the row) and taps the item of the menu it opened, by its text.</summary>
        public static bool Swipe(string listIdOrText, string row, string menuItem)
        {
            bool handled = HostRun(() =>
            {
                var rowView = RowView(Need(listIdOrText), row);
                Note($"swipe row {row} of {listIdOrText}");
                foreach (var (action, x) in new[] { (MotionEventActions.Down, 0.8f), (MotionEventActions.Move, 0.2f), (MotionEventActions.Up, 0.2f) })
                    rowView.DispatchTouch(new MotionEvent(action, ScreenWidth * x, 0));
                return Click(FindIn(rowView, menuItem) ?? throw new DeviceException($"No \"{menuItem}\" in the row's swipe menu"));
            });
            WaitIdle();
            return handled;
        }

        /// <summary>A row of a list as its adapter makes it, by position or by a text it shows.</summary>
        static View RowView(View list, string row)
        {
            if (list is AdapterView av) return av.RawAdapter.GetView(RowIndex(av, row), null, av);
            var rv = (AndroidX.RecyclerView.Widget.RecyclerView)list;
            var ad = rv.GetAdapter() ?? throw new DeviceException("The list has no adapter");
            int i = int.TryParse(row, out var n) ? n : Enumerable.Range(0, ad.ItemCount).FirstOrDefault(p => RowText(ad.Row(rv, p).ItemView).Contains(row, StringComparison.OrdinalIgnoreCase), -1);
            if (i < 0 || i >= ad.ItemCount) throw new DeviceException($"No row \"{row}\" in {Label(rv)}");
            return ad.Row(rv, i).ItemView;
        }

        static int RowIndex(AdapterView av, string row)
        {
            if (int.TryParse(row, out var i)) return i;
            for (int p = 0; p < av.Count; p++)
                if (Same(av.RawAdapter.GetItem(p)?.ToString(), row) || RowText(av.RawAdapter.GetView(p, null, av)).Contains(row, StringComparison.OrdinalIgnoreCase)) return p;
            throw new DeviceException($"No row \"{row}\" in {Label(av)}");
        }

        /// <summary>
        /// Picks a menu item by id name or title: in the toolbars on screen, the drawer's navigation menu, or the activity's options menu.
        /// "navigation" taps the toolbar's navigation button (menu / back arrow).
        /// </summary>
        public static bool PickMenu(string idOrTitle)
        {
            bool handled = HostRun(() =>
            {
                var roots = ScreenRoots().ToList();
                var all = roots.SelectMany(r => r.Descendants()).ToList();
                if (Same(idOrTitle, "navigation"))
                {
                    var tb = all.OfType<AndroidX.AppCompat.Widget.Toolbar>().FirstOrDefault(t => t.IsShown) ?? throw new DeviceException("No toolbar on screen");
                    Note("tap toolbar navigation");
                    return tb.PerformNavigationClick();
                }
                int id = Res.IdOf("id", idOrTitle.TrimStart('@').Replace("id/", "").Replace("+", ""));
                bool Match(IMenuItem i) => i.IsVisible && ((id != 0 && i.ItemId == id) || Same(i.TitleFormatted, idOrTitle));
                foreach (var tb in all.OfType<AndroidX.AppCompat.Widget.Toolbar>().Where(t => t.IsShown))
                    if (((MenuBuilder)tb.Menu).AllItems().FirstOrDefault(Match) is IMenuItem item) { Note("menu " + item.TitleFormatted); return tb.PerformMenuItemClick(item); }
                foreach (var nv in all.OfType<Google.Android.Material.Navigation.NavigationView>())
                    if (((MenuBuilder)nv.Menu).AllItems().FirstOrDefault(Match) is IMenuItem item) { Note("drawer " + item.TitleFormatted); return nv.PerformItemSelected(item); }
                var a = CurrentActivity;
                if (a?.OptionsMenu is MenuBuilder om && om.AllItems().FirstOrDefault(Match) is IMenuItem oi) { Note("options " + oi.TitleFormatted); return a.OnOptionsItemSelected(oi); }
                throw new DeviceException($"No menu item \"{idOrTitle}\" on screen");
            });
            WaitIdle();
            return handled;
        }

        /// <summary>
        /// Answers the top dialog: a button by its text or "positive"/"negative"/"neutral", a list item by text or "#index",
        /// a time picker with "HH:mm", a date picker with "yyyy-MM-dd" (then OK is pressed).
        /// </summary>
        public static void AnswerDialog(string answer)
        {
            HostRun(() =>
            {
                var d = TopDialog ?? throw new DeviceException("No dialog is open");
                Note("answer dialog: " + answer);
                if (d is TimePickerDialog tp && TimeSpan.TryParse(answer, CultureInfo.InvariantCulture, out var ts) && answer.Contains(':')) { tp.UpdateTime(ts.Hours, ts.Minutes); tp.Press(DialogButtonType.Positive); return; }
                if (d is DatePickerDialog dp && DateTime.TryParse(answer, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dt) && answer.Contains('-')) { dp.DatePicker.UpdateDate(dt.Year, dt.Month - 1, dt.Day); dp.Press(DialogButtonType.Positive); return; }
                if (d is not AlertDialog ad) { if (Same(answer, "cancel") || Same(answer, "back")) d.Cancel(); else throw new DeviceException("This dialog has no buttons; tap its views instead"); return; }
                foreach (var kv in ad.Buttons)
                    if (Same(kv.Value.Text, answer) || Same(kv.Key.ToString(), answer)) { ad.Press(kv.Key); return; }
                if (ad.Items != null)
                {
                    int i = answer.StartsWith("#") && int.TryParse(answer.Substring(1), out var n) ? n : Array.FindIndex(ad.Items, s => Same(s, answer));
                    if (i >= 0) { ad.PickItem(i); return; }
                }
                throw new DeviceException($"The dialog has no button or item \"{answer}\" (buttons: {string.Join(", ", ad.ButtonTexts)})");
            });
            WaitIdle();
        }

        /// <summary>The back key: closes the top dialog (if cancelable), else the open drawer, else the activity handles it (OnBackPressed).</summary>
        public static void Back()
        {
            HostRun(() =>
            {
                var d = TopDialog;
                if (d != null) { if (d.Cancelable) { Note("back: dialog cancelled"); d.Cancel(); } else Note("back: dialog is not cancelable"); return; }
                var a = CurrentActivity;
                if (a == null) return;
                if (a.DecorView.Descendants().OfType<AndroidX.DrawerLayout.Widget.DrawerLayout>().FirstOrDefault(x => x.IsOpen) is AndroidX.DrawerLayout.Widget.DrawerLayout dl) { dl.CloseDrawers(); return; }
                Note("back on " + a.GetType().Name);
                if (!a.OnKeyDown(Keycode.Back, new KeyEvent(KeyEventActions.Down, Keycode.Back))) a.OnBackPressed();
            });
            WaitIdle();
        }

        // ------------------------------------------------------------------ the user's other acts: camera, phone, pushes, pickers, web pages

        /// <summary>Holds a code (a QR code's text) in front of the running camera: its detector hands it to its processor, off the UI thread as camera frames come.</summary>
        public static void Scan(string code)
        {
            var detector = Android.Gms.Vision.CameraSource.Running?.Detector ?? throw new DeviceException("No camera is scanning");
            var items = new Android.Util.SparseArray();
            items.Put(0, new Android.Gms.Vision.Barcodes.Barcode(code));
            Note("scan " + code);
            OffUiThread(() => detector.Processor?.ReceiveDetections(new Android.Gms.Vision.Detector.Detections(items)));
        }

        /// <summary>Runs a call the way a worker thread of the phone makes it (camera frames, the page's bridge); the app's exceptions are recorded in Errors.</summary>
        static object OffUiThread(Func<object> call)
        {
            object result = null;
            System.Threading.Tasks.Task.Run(() => { try { result = call(); } catch (Exception ex) { ReportError(ex); } }).Wait();
            WaitIdle();
            return result;
        }
        static void OffUiThread(Action call) => OffUiThread(() => { call(); return null; });

        /// <summary>Taps a posted notification by its title.</summary>
        public static void TapNotification(string title)
        {
            int id; lock (Notifications) id = Notifications.FirstOrDefault(n => Same(n.Value.Title, title), new(-1, null)).Key;
            if (id < 0) throw new DeviceException($"No notification \"{title}\"");
            TapNotification(id);
        }

        /// <summary>Puts a contact with a phone number in the phone's address book (the contacts provider's tables).</summary>
        public static void AddContact(string name, string phone)
        {
            var contacts = ContentTables.GetOrAdd("content://com.android.contacts/contacts", _ => new ContentTable("_id", "display_name", "has_phone_number"));
            var phones = ContentTables.GetOrAdd("content://com.android.contacts/data/phones", _ => new ContentTable("contact_id", "data1"));
            lock (contacts)
            {
                var id = (contacts.Rows.Count + 1).ToString(CultureInfo.InvariantCulture);
                contacts.Rows.Add(new object[] { id, name, "1" });
                phones.Rows.Add(new object[] { id, phone });
            }
        }

        /// <summary>Answers the open picker: a contact of the address book by name, or else a file (a gallery image) by its path.</summary>
        public static void Pick(string contactOrFile)
        {
            object[] contact = null;
            if (ContentTables.TryGetValue("content://com.android.contacts/contacts", out var contacts)) lock (contacts) contact = contacts.Rows.FirstOrDefault(r => Same(r[1]?.ToString(), contactOrFile));
            var uri = contact != null ? "content://com.android.contacts/contacts/" + contact[0]
                : System.IO.File.Exists(contactOrFile) ? "file://" + System.IO.Path.GetFullPath(contactOrFile)
                : throw new DeviceException($"No contact or file \"{contactOrFile}\"");
            Note("pick " + uri);
            AnswerExternal(Result.Ok, new Intent().SetData(Android.Net.Uri.Parse(uri)));
        }

        /// <summary>
        /// The web page on screen calls a method of its bridge (by its exported name, e.g. "closeWebView"), as the page's script does,
        /// on the bridge's thread; arguments are converted from text (invariant culture). Returns what the method returns.
        /// </summary>
        public static string Page(string method, params string[] args)
        {
            var (bridge, m) = Run(() => ScreenRoots().SelectMany(ShownViews).OfType<Android.Webkit.WebView>().SelectMany(w => w.JavascriptInterfaces.Values)
                .Select(b => (b, m: BridgeMethod(b, method))).FirstOrDefault(x => x.m != null));
            if (m == null) throw new DeviceException($"No web page on screen offers \"{method}\"");
            var ps = m.GetParameters();
            if (ps.Length != args.Length) throw new DeviceException($"{method} takes {ps.Length} arguments");
            var values = ps.Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            Note($"page calls {method}({string.Join(", ", args)})");
            return OffUiThread(() => m.Invoke(bridge, values))?.ToString();
        }

        static System.Reflection.MethodInfo BridgeMethod(object bridge, string name) => bridge.GetType().GetMethods().FirstOrDefault(m =>
            m.GetCustomAttributes(typeof(Android.Webkit.JavascriptInterfaceAttribute), true).Length > 0
            && (Same((m.GetCustomAttributes(typeof(Java.Interop.ExportAttribute), true).FirstOrDefault() as Java.Interop.ExportAttribute)?.Name, name) || Same(m.Name, name)));

        /// <summary>A web view's line: its address and the data its bridge hands the page (getAppData).</summary>
        static string WebLine(Android.Webkit.WebView w)
        {
            var data = w.JavascriptInterfaces.Values.Select(b => BridgeMethod(b, "getAppData") is { } m && m.GetParameters().Length == 0 ? m.Invoke(b, null) as string : null).FirstOrDefault(d => !string.IsNullOrEmpty(d));
            return "url " + Quote(w.Url) + (data != null ? " appData " + Quote(data) : "");
        }

        // ------------------------------------------------------------------ printing the screen

        /// <summary>The screen as text: the activity, its shown views (id, texts, states, list rows, menus), open dialogs, then new messages.</summary>
        public static string Screen()
        {
            WaitIdle();
            return Run(() =>
            {
                var sb = new StringBuilder();
                var a = CurrentActivity;
                sb.AppendLine(a == null ? "== (no activity) ==" : $"== {a.GetType().Name}{(a.Title != null ? " — " + a.Title : "")} ==");
                if (a != null) Dump(sb, a.DecorView, 0);
                if (a?.OptionsMenu is MenuBuilder om) sb.AppendLine("  options menu: " + string.Join(", ", om.AllItems().Where(i => i.IsVisible).Select(ItemLabel)));
                foreach (var d in OpenDialogs) sb.AppendLine("-- dialog: " + Describe(d).Replace("\n", "\n   "));
                foreach (var m in TakeMessages()) sb.AppendLine($"-- {m.Kind}: {m.Text}");
                return sb.ToString();
            });
        }

        internal static string Describe(Dialog d)
        {
            var sb = new StringBuilder();
            if (d.TitleText != null) sb.Append('"').Append(d.TitleText).Append('"');
            if (d is AlertDialog ad)
            {
                if (ad.Message != null) sb.Append(" ").Append(ad.Message);
                if (ad.Items != null) sb.Append(" items: ").Append(string.Join(", ", ad.Items.Select((s, i) => (i == ad.CheckedItem ? "(x) " : "") + s)));
                if (d is TimePickerDialog tp) sb.Append($" time {tp.Hour:00}:{tp.Minute:00}");
                if (d is DatePickerDialog dp) sb.Append($" date {dp.DatePicker.DateTime:yyyy-MM-dd}");
                foreach (var b in ad.ButtonTexts) sb.Append(" [").Append(b).Append(']');
            }
            if (d.ContentView != null) { var v = new StringBuilder(); Dump(v, d.ContentView, 1); if (v.Length > 0) sb.Append('\n').Append(v.ToString().TrimEnd()); }
            return sb.ToString();
        }

        static string Label(View v)
        {
            var n = v.Id > 0 ? Res.NameOf(v.Id) : null;
            return v.GetType().Name + (n != null ? " #" + n.Substring(n.IndexOf('/') + 1) : "");
        }

        static string ItemLabel(IMenuItem i)
        {
            var n = Res.NameOf(i.ItemId);
            return (n != null ? n.Substring(n.IndexOf('/') + 1) + " " : "") + "\"" + i.TitleFormatted + "\"" + (i.IsChecked ? " (x)" : "") + (i.IsEnabled ? "" : " (disabled)");
        }

        internal static string RowText(View row) => row == null ? "" : string.Join(" | ", ShownViews(row).OfType<TextView>().Select(t => t.Text?.Trim()).Where(s => !string.IsNullOrEmpty(s)));

        static void Dump(StringBuilder sb, View v, int depth)
        {
            if (v == null || v.Visibility != ViewStates.Visible) return;
            var line = Line(v);
            if (line != null) { sb.Append(new string(' ', 2 + depth * 2)).AppendLine(line); depth++; }
            switch (v)
            {
                case AdapterView av when av.RawAdapter != null:
                    int n = av.Count;
                    for (int i = 0; i < Math.Min(n, 50); i++)
                    {
                        var rowView = av.RawAdapter.GetView(i, null, av);
                        sb.Append(new string(' ', 2 + depth * 2)).Append('[').Append(i).Append("] ").AppendLine(av is AbsSpinner ? av.RawAdapter.GetItem(i)?.ToString() : RowText(rowView));
                    }
                    if (n > 50) sb.Append(new string(' ', 2 + depth * 2)).AppendLine($"… {n - 50} more");
                    return;
                case AndroidX.RecyclerView.Widget.RecyclerView rv when rv.GetAdapter() != null:
                    var ad = rv.GetAdapter();
                    for (int i = 0; i < Math.Min(ad.ItemCount, 50); i++)
                        sb.Append(new string(' ', 2 + depth * 2)).Append('[').Append(i).Append("] ").AppendLine(RowText(ad.Row(rv, i).ItemView));
                    return;
                case AndroidX.ViewPager.Widget.ViewPager vp:
                    Dump(sb, vp.CurrentPageView, depth);
                    return;
                case AndroidX.DrawerLayout.Widget.DrawerLayout dl:
                    foreach (var c in dl.Children.ToList())
                        if (c is Google.Android.Material.Navigation.NavigationView nv) { if (dl.IsOpen) Dump(sb, nv, depth); }
                        else Dump(sb, c, depth);
                    return;
                case AndroidX.AppCompat.Widget.Toolbar tb:
                    foreach (var c in tb.Children.Where(c => c is not AndroidX.AppCompat.Widget.ActionMenuView).ToList()) Dump(sb, c, depth);
                    return;
                case Google.Android.Material.Navigation.NavigationView nv2:
                    foreach (var c in nv2.Children.ToList()) Dump(sb, c, depth);
                    sb.Append(new string(' ', 2 + depth * 2)).AppendLine("menu: " + string.Join(", ", ((MenuBuilder)nv2.Menu).AllItems().Where(i => i.IsVisible).Select(ItemLabel)));
                    return;
            }
            if (v is ViewGroup g) foreach (var c in g.Children.ToList()) Dump(sb, c, depth);
        }

        /// <summary>One line for a view worth showing (it has an id or shows something), or null.</summary>
        static string Line(View v)
        {
            string extra = v switch
            {
                CompoundButton cb => (cb.Checked ? "[x] " : "[ ] ") + Quote(cb.Text),
                EditText et => Quote(et.Text) + (string.IsNullOrEmpty(et.Text) && et.Hint != null ? " hint " + Quote(et.Hint) : "") + (et.Error != null ? " error " + Quote(et.Error) : ""),
                TextView tv => string.IsNullOrEmpty(tv.Text) ? null : Quote(tv.Text),
                NumberPicker np => "value " + np.DisplayedValue,
                ProgressBar pb => pb.Indeterminate ? "busy" : $"{pb.Progress}/{pb.Max}",
                AbsSpinner sp => "selected " + Quote(sp.SelectedItem?.ToString()),
                AdapterView av => $"{av.Count} rows",
                AndroidX.RecyclerView.Widget.RecyclerView rv => $"{rv.GetAdapter()?.ItemCount ?? 0} rows",
                AndroidX.AppCompat.Widget.Toolbar tb => ((tb.Title != null ? Quote(tb.Title) + " " : "") + (tb.Menu.HasVisibleItems ? "menu: " + string.Join(", ", ((MenuBuilder)tb.Menu).AllItems().Where(i => i.IsVisible).Select(ItemLabel)) : "")).Trim() is { Length: > 0 } t ? t : null,
                Google.Android.Material.Tabs.TabLayout tl => "tabs: " + string.Join(", ", tl.Tabs.Select(t => (t.IsSelected ? "*" : "") + t.Text)),
                Google.Android.Material.TextField.TextInputLayout til => til.Error != null ? "error " + Quote(til.Error) : null,
                Android.Webkit.WebView w => WebLine(w),
                _ => v.ScreenText,
            };
            var n = v.Id > 0 ? Res.NameOf(v.Id) : null;
            bool tappable = v.HasOnClickListeners;
            bool custom = n != null && v.GetType().Assembly != typeof(View).Assembly;
            if (extra == null && !tappable && !custom) return null;
            var label = v.GetType().Name + (n != null ? " #" + n.Substring(n.IndexOf('/') + 1) : "");
            if (extra != null) label += " " + extra;
            if (tappable) label += " (tappable)";
            if (!v.Enabled) label += " (disabled)";
            return label;
        }

        static string Quote(string s) => s == null ? "\"\"" : "\"" + s.Replace("\n", "⏎") + "\"";
    }
}
