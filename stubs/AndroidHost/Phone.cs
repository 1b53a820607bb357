// The phone host: starts the head's launcher activity as Android does, shows the current page as text and plays the user's commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Java.Interop;
using Prism.Services.Dialogs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;

namespace AndroidHost
{
    public sealed class Phone : IDisposable
    {
        // Debug/Trace output (Android's logcat): the first line of each message.
        sealed class Logcat : System.Diagnostics.TraceListener
        {
            readonly Action<string> note;
            public Logcat(Action<string> note) { this.note = note; }
            public override void Write(string message) { }
            public override void WriteLine(string message) => note("LOG " + message?.Split('\n')[0].Trim());
        }

        // One shown element: its line on the screen and what `tap`/`type` can find it by.
        sealed class Item
        {
            public int Depth;
            public string Line, Id, Text;
            public Element Element;
            public Action Tap;
        }

        readonly MainLooper looper = new MainLooper();
        readonly List<string> news = new List<string>();
        readonly string headAssembly;
        readonly Logcat logcat;
        Activity activity;

        public Phone(string headAssembly = "Galbera.ServicingPortal.Mobile.Android")
        {
            this.headAssembly = headAssembly;
            logcat = new Logcat(Note);
        }

        public TimeSpan SettleCap { get; set; } = TimeSpan.FromSeconds(30);

        // Runs work on the app's main thread (for tests that look inside the running app).
        public T Invoke<T>(Func<T> work) => looper.Invoke(work);

        public void Start()
        {
            DeviceRecorder.Requested += OnDeviceRequest;
            JniCallLog.CallRecorded += OnJniCall;
            System.Diagnostics.Trace.Listeners.Add(logcat);
            looper.Crashed = e => Note("CRASH " + Describe(e));
            looper.Start();
            looper.Invoke(() =>
            {
                var launcher = Assembly.Load(headAssembly).GetTypes()
                    .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                activity = (Activity)Activator.CreateInstance(launcher);
                // Only OnCreate runs: Android goes on to call OnStart and OnResume when it
                // launches an activity, but this host never calls them, so code there does not
                // run. The saved state is always null, as on a first launch.
                try { activity.PerformCreate(null); } catch (Exception e) { Note("CRASH " + Describe(e)); }
                return 0;
            });
            Settle();
        }

        public void Dispose()
        {
            looper.Stop();
            DeviceRecorder.Requested -= OnDeviceRequest;
            JniCallLog.CallRecorded -= OnJniCall;
            System.Diagnostics.Trace.Listeners.Remove(logcat);
        }

        // Idle: the UI thread is quiet and no activity indicator spins on the screen (one spinning for 10 s without work counts as stuck).
        void Settle()
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            looper.Settle(SettleCap);
            while (clock.Elapsed < SettleCap && looper.Quiet < TimeSpan.FromSeconds(10)
                && looper.Invoke(() => Items().Any(i => i.Element is ActivityIndicator ai && ai.IsRunning)))
            {
                System.Threading.Thread.Sleep(100);
                looper.Settle(SettleCap - clock.Elapsed);
            }
        }

        void OnDeviceRequest(DeviceRequest request) => Note(request.ToString());
        void OnJniCall(JniCall call) => Note("JNI " + call);

        void Note(string line) { lock (news) news.Add(line); }

        static string Describe(Exception e)
        {
            while (e is TargetInvocationException || e is AggregateException) e = e.InnerException;
            var at = e.StackTrace?.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0);
            return $"{e.GetType().Name}: {e.Message}" + (at == null ? "" : $" ({at})");
        }

        public string Run(string command)
        {
            var parts = command.Trim().Split(new[] { ' ' }, 2);
            var verb = parts[0].ToLowerInvariant();
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            string result;
            try
            {
                switch (verb)
                {
                    case "tap": result = looper.Invoke(() => Tap(arg)); break;
                    case "type":
                        var p = SplitTarget(arg);
                        result = looper.Invoke(() => Type(p.Item1, p.Item2));
                        break;
                    case "back": result = looper.Invoke(Back); break;
                    // Only Forms' Application.SendSleep is called. On Android, leaving the app
                    // also runs the activity's OnPause and OnStop, which this host never calls;
                    // the same holds for "resume" and OnResume.
                    case "sleep": result = looper.Invoke(() => { Application.Current?.SendSleep(); return (string)null; }); break;
                    case "resume": result = looper.Invoke(() => { Application.Current?.SendResume(); return (string)null; }); break;
                    case "wait":
                        double.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds);
                        // An argument that does not parse leaves seconds at 0, and negative values
                        // are raised to 0. The sleep blocks the caller only, while the main loop
                        // keeps running.
                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(Math.Max(0, seconds)));
                        result = null;
                        break;
                    case "quit": Dispose(); return "";
                    default: return "unknown command: " + verb + " (tap, type, back, sleep, resume, wait, quit)";
                }
            }
            catch (Exception e) { result = "CRASH " + Describe(e); }
            Settle();
            return (result == null ? "" : result + "\n") + Screen();
        }

        // `type <target> <text>`: the target is the longest prefix naming a field on the screen, else the first word.
        Tuple<string, string> SplitTarget(string arg)
        {
            var words = arg.Split(' ');
            var fields = looper.Invoke(() => Items().Where(i => i.Element is InputView).ToList());
            for (int n = words.Length - 1; n >= 1; n--)
            {
                var target = string.Join(" ", words.Take(n));
                if (Find(fields, target) != null) return Tuple.Create(target, string.Join(" ", words.Skip(n)));
            }
            return Tuple.Create(words[0], string.Join(" ", words.Skip(1)));
        }

        public string Screen()
        {
            var text = looper.Invoke(() =>
            {
                (activity as FormsAppCompatActivity)?.UpdateRenderers();
                var sb = new StringBuilder();
                var app = Application.Current;
                var top = app?.ModalStack.LastOrDefault() ?? app?.MainPage;
                if (top == null) return "(no page shown)\n";
                var shown = Prism.Common.PageUtilities.GetDisplayedPage(top);
                sb.AppendLine($"=== {shown.Title ?? ""} [{Path(top)}]");
                foreach (var i in Items().Where(i => i.Line != null)) sb.Append(' ', 2 * i.Depth).AppendLine(i.Line);
                return sb.ToString();
            });
            lock (news)
            {
                text += string.Concat(news.Select(n => ">> " + n + "\n"));
                news.Clear();
            }
            return text.TrimEnd('\n');
        }

        static string Path(Page page)
        {
            var names = new List<string>();
            for (var p = page; p != null;)
            {
                names.Add(p.GetType().Name);
                p = p is MasterDetailPage md ? md.Detail : p is NavigationPage np ? np.CurrentPage : p is TabbedPage tp ? tp.CurrentPage : null;
            }
            return string.Join(" > ", names);
        }

        // What the user can see and reach now: the topmost Prism dialog alone, else the menu (when open) and the page.
        List<Item> Items()
        {
            var items = new List<Item>();
            var dialog = DialogService.OpenDialogs.LastOrDefault();
            if (dialog != null)
            {
                items.Add(new Item { Line = $"--- dialog {dialog.GetType().Name}" });
                AddElement(items, dialog, 1);
                return items;
            }
            var app = Application.Current;
            var top = app?.ModalStack.LastOrDefault() ?? app?.MainPage;
            if (top != null) AddPage(items, top, 0);
            return items;
        }

        void AddPage(List<Item> items, Page page, int depth)
        {
            switch (page)
            {
                case MasterDetailPage md:
                    if (md.IsPresented && md.Master != null) { items.Add(new Item { Depth = depth, Line = "--- menu" }); AddPage(items, md.Master, depth + 1); items.Add(new Item { Depth = depth, Line = "--- end of menu" }); }
                    if (md.Detail != null) AddPage(items, md.Detail, depth);
                    break;
                case NavigationPage np:
                    if (np.CurrentPage == null) break;
                    var titleView = NavigationPage.GetTitleView(np.CurrentPage);
                    if (titleView != null) AddElement(items, titleView, depth);
                    AddPage(items, np.CurrentPage, depth);
                    break;
                case TabbedPage tp:
                    items.Add(new Item { Depth = depth, Line = "Tabs: " + string.Join(" | ", tp.Children.Select(c => (c == tp.CurrentPage ? "*" : "") + c.Title)) });
                    foreach (var child in tp.Children) { var c = child; items.Add(new Item { Text = c.Title, Element = c, Tap = () => tp.CurrentPage = c }); }
                    if (tp.CurrentPage != null) AddPage(items, tp.CurrentPage, depth);
                    break;
                default:
                    foreach (var child in ((IElementController)page).LogicalChildren.ToList()) AddElement(items, child, depth);
                    break;
            }
        }

        void AddElement(List<Item> items, Element e, int depth)
        {
            if (e is VisualElement ve && !ve.IsVisible) return;
            if (!(e is VisualElement || e is Cell)) return;
            var id = e.AutomationId;
            var tappable = e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
            string line = null, text = null;
            IEnumerable<Element> children = ((IElementController)e).LogicalChildren;
            switch (e)
            {
                case Label l:
                    text = l.FormattedText?.ToString() ?? l.Text;
                    line = "Label: " + text;
                    children = Enumerable.Empty<Element>();
                    break;
                case Button b: text = b.Text; line = "Button: " + b.Text + (b.IsEnabled ? "" : " (disabled)"); break;
                // A password entry shows one '*' per character of its text, so "abc" shows as
                // "***". An empty or null text is shown as it is.
                case Entry en: text = en.Placeholder; line = $"Entry '{en.Placeholder}': " + (en.IsPassword && !string.IsNullOrEmpty(en.Text) ? new string('*', en.Text.Length) : en.Text); break;
                case Editor ed: text = ed.Placeholder; line = $"Editor '{ed.Placeholder}': {ed.Text}"; break;
                case CheckBox cb: line = "CheckBox " + (cb.IsChecked ? "[x]" : "[ ]"); break;
                case DatePicker dp: line = "DatePicker: " + dp.Date.ToString(dp.Format, CultureInfo.CurrentCulture); break;
                case ActivityIndicator ai: line = ai.IsRunning ? "(busy)" : null; break;
                case TextCell tc: text = tc.Text; line = "Cell: " + tc.Text + (string.IsNullOrEmpty(tc.Detail) ? "" : " / " + tc.Detail); break;
                case WebView wv: line = "WebView: " + ((wv.Source as UrlWebViewSource)?.Url ?? e.GetType().GetProperty("Url")?.GetValue(e)); break;
                case Image im when id != null || tappable: text = (im.Source as FileImageSource)?.File; line = "Image: " + (text ?? im.Source?.ToString()); break;
                case ListView lv:
                    line = $"List ({lv.RealizedCells.Count} items):";
                    children = new[] { lv.Header as Element }.Concat(lv.RealizedCells).Concat(new[] { lv.Footer as Element }).Where(c => c != null);
                    break;
                case CarouselView cv: line = $"Carousel (item {cv.Position + 1} of {cv.RealizedViews.Count}):"; break;
            }
            if (line == null && (id != null || tappable)) line = e.GetType().Name;
            if (line != null)
            {
                if (tappable) line += " (tap)";
                if (id != null) line = $"[{id}] " + line;
                items.Add(new Item { Depth = depth, Line = line, Id = id, Text = text, Element = e, Tap = () => TapElement(e) });
                depth++;
            }
            if (e is Label label && label.FormattedText != null)
                foreach (var span in label.FormattedText.Spans.Where(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any()))
                {
                    var s = span;
                    items.Add(new Item { Depth = depth, Line = "Link: " + s.Text, Text = s.Text, Element = s, Tap = () => { foreach (var r in s.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) r.SendTapped(s); } });
                }
            foreach (var child in children.ToList())
                if (e is ListView list && child is Cell) { items.Add(new Item { Depth = depth, Line = "-" }); AddElement(items, child, depth + 1); }
                else AddElement(items, child, depth);
        }

        // A tap lands on the element, else on the nearest parent that reacts to taps (gesture or list row).
        static void TapElement(Element e)
        {
            switch (e)
            {
                case Button b: b.SendClicked(); return;
                // A tap on a disabled check box does nothing. Enabled ones flip IsChecked
                // directly, with no touch event.
                case CheckBox cb: if (cb.IsEnabled) cb.IsChecked = !cb.IsChecked; return;
                case InputView iv: iv.Focus(); return;
            }
            for (var x = e; x != null && !(x is Page); x = x.Parent)
            {
                if (x is View v && v.IsEnabled && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                {
                    foreach (var r in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) r.SendTapped(v);
                    return;
                }
                if (x is Cell cell && cell.Parent is ListView lv) { lv.NotifyRowTapped(lv.RealizedCells.ToList().IndexOf(cell)); return; }
            }
        }

        static Item Find(List<Item> items, string target)
        {
            bool Is(string s) => s != null && string.Equals(s.Trim(), target, StringComparison.OrdinalIgnoreCase);
            return items.FirstOrDefault(i => i.Id == target) ?? items.FirstOrDefault(i => Is(i.Id))
                ?? items.FirstOrDefault(i => Is(i.Text))
                ?? items.FirstOrDefault(i => i.Text != null && !(i.Element is Image) && i.Text.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        string Tap(string target)
        {
            var item = Find(Items().Where(i => i.Tap != null).ToList(), target);
            if (item == null) return $"nothing to tap named '{target}'";
            item.Tap();
            return null;
        }

        string Type(string target, string text)
        {
            var item = Find(Items().Where(i => i.Element is InputView).ToList(), target);
            if (item == null) return $"no field named '{target}'";
            var field = (InputView)item.Element;
            if (!field.IsEnabled) return $"field '{target}' is disabled";
            field.Focus();
            // The whole text is set in one assignment, so TextChanged fires once with the final
            // text. A keyboard on a phone changes the text one key at a time.
            field.Text = text;
            field.Unfocus();
            return null;
        }

        // The hardware back key: closes the open menu, else the page may handle it; otherwise Prism goes back.
        string Back()
        {
            if (DialogService.OpenDialogs.Count > 0) return "a dialog is open: answer it with one of its buttons";
            var app = Application.Current;
            var top = app?.ModalStack.LastOrDefault() ?? app?.MainPage;
            if (top == null) return "no page";
            for (Page p = top; p != null; p = p is NavigationPage np ? np.CurrentPage : p is TabbedPage tp ? tp.CurrentPage : p is MasterDetailPage m ? m.Detail : null)
                if (p is MasterDetailPage md && md.IsPresented) { md.IsPresented = false; return null; }
            var shown = Prism.Common.PageUtilities.GetDisplayedPage(top);
            var handler = shown.GetType().GetMethod("OnBackButtonPressed", BindingFlags.Instance | BindingFlags.NonPublic);
            if (handler.DeclaringType.Assembly != typeof(Page).Assembly && shown.SendBackButtonPressed()) return null;
            var navigation = Prism.Navigation.Xaml.Navigation.GetNavigationService(shown);
            // The message stands in for Android's behaviour: there, a back press with nothing left
            // to go back to closes the activity. Here the app stays open.
            if (navigation == null) return app.SendBackButtonPressed() ? null : "back: nothing to go back to (Android would close the app)";
            var result = navigation.GoBackAsync();
            if (result.IsCompleted && !result.Result.Success) return "back: nothing to go back to (Android would close the app)";
            return null;
        }
    }
}
