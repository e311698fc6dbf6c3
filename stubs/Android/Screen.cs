// Stands in for the phone's screen and its main (UI) thread: a console that prints the page on top,
// numbering what a finger can use, and takes typed commands (see shared/DESIGN.md).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Activity = Android.App.Activity;
using Plugin.Connectivity;
using Plugin.Media;
using Plugin.Share;
using Plugin.Toasts;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class Screen
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        static readonly AutoResetEvent Ready = new AutoResetEvent(false);
        static readonly List<object> Dialogs = new List<object>();
        static readonly List<string> Notes = new List<string>();
        static readonly HashSet<Element> Hooked = new HashSet<Element>();
        static readonly Dictionary<int, Action<string>> Targets = new Dictionary<int, Action<string>>();
        static Thread _main;
        static Application _app;
        static Page _shown;
        static int _ops, _http;
        static bool _reading;
        static string _lastText;

        public static bool OnMainThread => Thread.CurrentThread == _main;

        public static void Post(Action action) => Queue.Add(action);

        public static void Note(string text) => Post(() => Notes.Add(text));

        public static void Quit() => Environment.Exit(0);

        internal static void Show(Application app) => _app = app;

        // The phone's main thread: runs posted work, and when the app has settled prints the screen
        // and lets the next command in.
        public static void Launch(Assembly app)
        {
            _main = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new MainContext());
            DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
            ToastNotification.Shown += t => Note($"toast: {t.Title}: {t.Description}" + (t.IsClickable ? "   (`toast` taps it)" : ""));
            ScreenBrowser.Opened += url => Note("browser opens " + url);
            SfCalendar.LicenceMessage += Note;
            ScreenGallery.Ask = question =>
            {
                var prompt = new PromptArguments(question, "", "OK", "Cancel", null, -1, Keyboard.Default);
                Post(() => Dialogs.Add(prompt));
                return prompt.Result.Task;
            };
            MessagingCenter.Subscribe<Page, AlertArguments>(Dialogs, Page.AlertSignalName, (p, a) => Post(() => Dialogs.Add(a)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Dialogs, Page.ActionSheetSignalName, (p, a) => Post(() => Dialogs.Add(a)));
            MessagingCenter.Subscribe<Page, PromptArguments>(Dialogs, Page.PromptSignalName, (p, a) => Post(() => Dialogs.Add(a)));
            Post(() => Activity.Start(Activity.MainLauncher(app)));
            new Thread(ReadInput) { IsBackground = true }.Start();
            var idle = Stopwatch.StartNew();
            var dirty = false;
            while (true)
            {
                if (Queue.TryTake(out var action, 20))
                {
                    try { action(); } catch (Exception e) { Console.WriteLine("The app stopped: " + e); Environment.Exit(1); }
                    foreach (var page in _app?.MainPage?.Navigation.ModalStack.Concat(new[] { _app.MainPage }) ?? new Page[0]) Enable(page);
                    dirty = true;
                    idle.Restart();
                }
                else if (dirty && idle.ElapsedMilliseconds > 400 && _http == 0 && (_ops == 0 || Dialogs.Count > 0 || idle.ElapsedMilliseconds > 3000))
                {
                    var top = Top(false);
                    if (top != _shown)
                    {
                        _shown?.SendDisappearing();
                        if ((_shown = top) != null) Walk(top, false);
                        top?.SendAppearing();
                        idle.Restart();
                        continue;
                    }
                    Print(Top(true));
                    dirty = false;
                    if (!_reading) { _reading = true; Ready.Set(); }
                }
            }
        }

        static void ReadInput()
        {
            while (Ready.WaitOne())
            {
                var line = Console.ReadLine();
                if (Console.IsInputRedirected) Console.WriteLine(line);
                Post(() => { _reading = false; Command(line?.Trim()); });
            }
        }

        static void Command(string line)
        {
            if (line == null || line == "quit") Quit();
            var words = line.Split(' ', 2);
            var rest = words.Length > 1 ? words[1] : "";
            var dialog = Dialogs.LastOrDefault();
            if (line == "back" && dialog != null) Answer(dialog, null);
            else if (dialog is PromptArguments || dialog is DatePicker) Answer(dialog, line);
            else if (line == "back") Back();
            else if (line == "menu" && _app.MainPage is MasterDetailPage menu) menu.IsPresented = !menu.IsPresented;
            else if (line == "toast") { if (!ToastNotification.Click()) Notes.Add("no toast to tap"); }
            else if (line == "offline" || line == "online") CrossConnectivity.Phone.IsConnected = line == "online";
            else if (int.TryParse(words[0], out var n) && Targets.TryGetValue(n, out var use)) use(rest);
            else if (line != "") Notes.Add("commands: n | n text | n i | n yyyy-mm-dd | back | menu | toast | offline | online | quit");
        }

        static void Answer(object dialog, string answer)
        {
            Dialogs.Remove(dialog);
            switch (dialog)
            {
                case AlertArguments a: a.SetResult(answer != null); break;
                case ActionSheetArguments a: a.SetResult(answer ?? a.Cancel); break;
                case PromptArguments a: a.SetResult(answer); break;
                case Picker p when answer != null: p.SelectedIndex = int.Parse(answer); break;
                case DatePicker d when answer != null: if (Date(answer, out var date)) d.Date = date; else Dialogs.Add(d); break;
            }
        }

        static void Back()
        {
            var modal = _app.MainPage.Navigation.ModalStack.LastOrDefault();
            if (modal != null) { if (!modal.SendBackButtonPressed()) _app.MainPage.Navigation.PopModalAsync(); }
            else if (_app.MainPage is MasterDetailPage { IsPresented: true } menu) menu.IsPresented = false;
            else _app.MainPage.SendBackButtonPressed();
        }

        static Page Top(bool menu) => _app?.MainPage == null ? null : Leaf(_app.MainPage.Navigation.ModalStack.LastOrDefault() ?? _app.MainPage, menu);

        static Page Leaf(Page page, bool menu) => page switch
        {
            MasterDetailPage m => menu && m.IsPresented ? m.Master : Leaf(m.Detail, menu),
            NavigationPage n => Leaf(n.CurrentPage, menu),
            _ => page
        };

        // Pages get IsPlatformEnabled as a platform renderer gives it, so alerts reach the screen.
        static void Enable(Page page)
        {
            typeof(VisualElement).GetProperty("IsPlatformEnabled", Any).SetValue(page, true);
            var pages = page switch
            {
                MasterDetailPage m => new[] { m.Master, m.Detail },
                NavigationPage n => n.Navigation.NavigationStack,
                _ => new Page[0]
            };
            foreach (var p in pages.Where(p => p != null)) Enable(p);
        }

        static void Print(Page page)
        {
            Targets.Clear();
            _lastText = null;
            Console.WriteLine();
            var dialog = Dialogs.LastOrDefault();
            if (page != null)
            {
                var nav = page.Navigation.NavigationStack.Count > 1 || page.Navigation.ModalStack.Count > 0 ? "   (back)" : "";
                Console.WriteLine($"== {(string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title)} =={nav}{(_app.MainPage is MasterDetailPage ? "   (menu)" : "")}");
                Walk(page, dialog == null);
                foreach (var item in page.ToolbarItems.Where(t => dialog == null && t.IsEnabled))
                    Target("toolbar " + (item.Text ?? (item.IconImageSource as FileImageSource)?.File), _ => ((IMenuItemController)item).Activate());
            }
            switch (dialog)
            {
                case AlertArguments a:
                    Console.WriteLine($"** {a.Title}: {a.Message}");
                    if (a.Accept != null) Target(a.Accept, _ => Answer(a, ""));
                    Target(a.Cancel, _ => Answer(a, null));
                    break;
                case ActionSheetArguments a:
                    Console.WriteLine($"** {a.Title}");
                    foreach (var b in new[] { a.Destruction }.Concat(a.Buttons).Append(a.Cancel).Where(b => b != null))
                        Target(b, _ => Answer(a, b));
                    break;
                case PromptArguments a: Console.WriteLine($"** {a.Title}: {a.Message}  (type the answer, or back)"); break;
                case DatePicker d: Console.WriteLine($"** pick a date: yyyy-mm-dd (now {d.Date:yyyy-MM-dd}), or back"); break;
                case Picker p:
                    Console.WriteLine($"** {p.Title}: pick one, or back");
                    for (int i = 0; i < p.Items.Count; i++)
                    {
                        var k = i;
                        Targets[k] = _ => Answer(p, k.ToString());
                        Console.WriteLine($"[{k}] {p.Items[k]}");
                    }
                    break;
            }
            foreach (var note in Notes) Console.WriteLine(note);
            Notes.Clear();
            Console.Write("> ");
        }

        static void Target(string text, Action<string> use)
        {
            Targets[Targets.Count + 1] = use;
            Console.WriteLine($"[{Targets.Count}] {text}");
        }

        // Walks the visual tree: every element is hooked (scrolls finish, focus opens pickers); the
        // visible ones are printed, numbered where a finger can use them.
        static void Walk(Element e, bool shown, bool inTap = false)
        {
            if (e is VisualElement v) shown &= v.IsVisible;
            Hook(e);
            var tap = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (shown && tap != null)
            {
                var texts = Texts(e).ToList();
                var text = texts.FirstOrDefault() ?? (e is Image i ? "image " + (i.Source is FileImageSource f ? f.File : (i.Source as UriImageSource)?.Uri) : _lastText);
                Target("> " + text + Off(e), _ => { if (((View)e).IsEnabled) typeof(TapGestureRecognizer).GetMethod("SendTapped", Any).Invoke(tap, new object[] { e }); });
                if (!inTap) foreach (var more in texts.Skip(1)) Console.WriteLine("      " + more);
                inTap = true;
            }
            else if (shown && !inTap && !(e is ListView)) Show(e);
            if (e is ListView list)
            {
                if (list.HeaderElement != null) Walk(list.HeaderElement, shown);
                if (shown) Show(list);
                var rows = list.TemplatedItems;
                for (int i = 0; i < rows.Count && shown; i++)
                    Console.WriteLine($"  {Targets.Count}.{i} {string.Join(" | ", Texts(rows[i]))}");
                if (list.FooterElement != null) Walk(list.FooterElement, shown);
                return;
            }
            var children = ((IElementController)e).LogicalChildren.OfType<Element>();
            if (e is Grid) children = children.OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn);
            foreach (var child in children.ToList()) Walk(child, shown, inTap);
        }

        static void Show(Element e)
        {
            switch (e)
            {
                case Label l when !string.IsNullOrEmpty(l.Text ?? l.FormattedText?.ToString()):
                    Console.WriteLine("  " + (_lastText = l.Text ?? l.FormattedText.ToString()));
                    break;
                case InputView input when input is Entry || input is Editor:
                    var shownText = input is Entry { IsPassword: true } ? new string('*', input.Text?.Length ?? 0) : input.Text;
                    Target($"{(string.IsNullOrEmpty(input.Placeholder) ? _lastText : input.Placeholder)} = {shownText}{Off(e)}", text =>
                    {
                        if (!input.IsEnabled) return;
                        input.Text = text;
                        (input as Entry)?.SendCompleted();
                    });
                    break;
                case Button b:
                    Target($"({b.Text}){Off(e)}", _ => { if (b.IsEnabled) b.SendClicked(); });
                    break;
                case Picker p:
                    Target($"{p.Title}: {(p.SelectedIndex >= 0 ? p.Items[p.SelectedIndex] : "")}  ({string.Join(" | ", p.Items.Select((t, i) => $"{i} {t}"))}){Off(e)}",
                        i => { if (p.IsEnabled && Index(i, p.Items.Count, out var k)) p.SelectedIndex = k; });
                    break;
                case DatePicker d:
                    Target($"date {d.Date:yyyy-MM-dd}{Off(e)}", s => { if (d.IsEnabled && Date(s, out var date)) d.Date = date; });
                    break;
                case Switch s:
                    Target($"{_lastText}: switch {(s.IsToggled ? "on" : "off")}{Off(e)}", _ => { if (s.IsEnabled) s.IsToggled = !s.IsToggled; });
                    break;
                case ListView list:
                    Target($"list ({list.TemplatedItems.Count} rows){Off(e)}", i =>
                    {
                        if (list.IsEnabled && Index(i, list.TemplatedItems.Count, out var k)) list.NotifyRowTapped(k, list.TemplatedItems[k]);
                    });
                    break;
                case SfCalendar c:
                    Target($"calendar, selected {c.SelectedDate:yyyy-MM-dd}; dates with slots:", s =>
                    {
                        if (Date(s, out var date) && !c.Tap(date)) Notes.Add("that date can't be picked");
                    });
                    foreach (var day in (c.DataSource ?? new CalendarEventCollection()).GroupBy(ev => ev.StartTime.Date).OrderBy(g => g.Key))
                        Console.WriteLine($"    {day.Key:yyyy-MM-dd ddd}: {string.Join(", ", day.Select(ev => $"{ev.StartTime:HH:mm}-{ev.EndTime:HH:mm} {ev.Subject}"))}");
                    break;
                case ActivityIndicator a when a.IsRunning:
                    Console.WriteLine("  (busy...)");
                    break;
            }
        }

        static bool Index(string text, int count, out int i)
        {
            var ok = int.TryParse(text, out i) && i >= 0 && i < count;
            if (!ok) Notes.Add(count == 0 ? "nothing to pick" : $"pick 0..{count - 1}");
            return ok;
        }

        static bool Date(string text, out DateTime date)
        {
            var ok = DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
            if (!ok) Notes.Add("type a date as yyyy-mm-dd");
            return ok;
        }

        static string Off(Element e) => e is VisualElement { IsEnabled: false } ? "   (off)" : "";

        // The visible texts under an element (a row, a tap target).
        static IEnumerable<string> Texts(Element e)
        {
            if (e is VisualElement { IsVisible: false }) yield break;
            var own = e switch { Label l => l.Text ?? l.FormattedText?.ToString(), Button b => b.Text, TextCell c => c.Text, _ => null };
            if (!string.IsNullOrEmpty(own)) yield return own;
            var children = e is ViewCell cell ? new Element[] { cell.View } : ((IElementController)e).LogicalChildren.OfType<Element>();
            foreach (var text in children.Where(c => c != null).SelectMany(Texts)) yield return text;
        }

        static void Hook(Element e)
        {
            if (!Hooked.Add(e)) return;
            // Nothing scrolls here: a scroll request is reported as finished at once, while
            // Android's renderer moves the view first and then raises ScrollFinished.
            if (e is ScrollView scroll) scroll.ScrollToRequested += (s, a) => ((IScrollViewController)scroll).SendScrollFinished();
            if (e is VisualElement v)
                v.FocusChangeRequested += (s, a) =>
                {
                    a.Result = true;
                    if (a.Focus && (s is Picker || s is DatePicker) && v.IsEnabled) Dialogs.Add(s);
                };
        }

        class MainContext : SynchronizationContext
        {
            /// <summary>
            /// Only Post goes through the main-thread queue. Send keeps the base behaviour and runs
            /// on the calling thread, unlike Android's own context, which runs it on the main
            /// thread.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => Screen.Post(() => d(state));
            public override void OperationStarted() => Interlocked.Increment(ref _ops);
            public override void OperationCompleted() => Interlocked.Decrement(ref _ops);
            public override SynchronizationContext CreateCopy() => this;
        }

        // Counts the HTTP calls in flight, so the screen waits for their answers before printing.
        class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this);
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.Request") Interlocked.Increment(ref _http);
                if (e.Key == "System.Net.Http.Response") Interlocked.Decrement(ref _http);
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
    }
}
