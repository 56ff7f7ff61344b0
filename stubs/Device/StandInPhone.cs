// Stand-in for the Android phone: starts an app's activity on its main thread as Android does, shows the screen
// as text and carries out what the user does (tap, type, pick, select, back, drawer, pull, dialogs, network, GPS, camera,
// links in a web page and its script's calls, the app put to sleep and resumed).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using PhoneState;

namespace StandIn
{
    public sealed class StandInPhone : IDisposable
    {
        /// <summary>A step is shown once the main thread has had nothing to do for this long and no request is out.</summary>
        public static TimeSpan Quiet { get; set; } = TimeSpan.FromMilliseconds(300);

        /// <summary>Longest wait for the app to settle after a step.</summary>
        public static TimeSpan MaxSettle { get; set; } = TimeSpan.FromSeconds(20);

        readonly List<Dialog> _dialogs = new List<Dialog>();
        readonly List<string> _crashes = new List<string>();
        UiThread _ui;
        Activity _activity;
        string _app;
        int _handedOutShown;

        sealed class Dialog
        {
            public string Title;
            public string Message;
            public List<string> Buttons;
            public bool TakesText;
            public Action<string> Answer;
        }

        /// <summary>Starts the app (TalteDor or CyroRex): the activity its manifest names as launcher is created and OnCreate called on the main thread.
        /// Started from a link (a link opened while the app isn't running), the activity that views the link's scheme gets it as its intent.</summary>
        public string Start(string app, string link = null)
        {
            HttpWatch.Start();
            _app = app;
            _ui = new UiThread();
            _ui.Crashed += e => { lock (_crashes) _crashes.Add(e.GetType().Name + ": " + e.Message); };
            _handedOutShown = Phone.HandedOut.Count;
            try
            {
                _ui.Invoke(() =>
                {
                    ListenForDialogs();
                    var uri = link == null ? null : Android.Net.Uri.Parse(link);
                    _activity = (Activity)Activator.CreateInstance(Manifest.Activity(app, uri == null ? Manifest.Launcher(app)
                        : Manifest.Viewer(app, uri.Scheme) ?? throw new InvalidOperationException("no activity of " + app + " opens " + uri.Scheme + " links")));
                    _activity.Intent = uri == null ? new Android.Content.Intent(Android.Content.Intent.ActionMain) : new Android.Content.Intent(Android.Content.Intent.ActionView, uri);
                    typeof(Activity).GetMethod("OnCreate", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(_activity, new object[] { null });
                    return true;
                });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
            Settle();
            return Screen();
        }

        /// <summary>Pages show alerts, action sheets and prompts through these signals; the phone keeps them open until answered.</summary>
        void ListenForDialogs()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) =>
                Open(new Dialog
                {
                    Title = args.Title, Message = args.Message,
                    Buttons = new[] { args.Accept, args.Cancel }.Where(b => b != null).ToList(),
                    Answer = answer => args.SetResult(answer == args.Accept && args.Accept != null)
                }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) =>
                Open(new Dialog
                {
                    Title = args.Title,
                    Buttons = (args.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { args.Destruction, args.Cancel }).Where(b => b != null).ToList(),
                    Answer = answer => args.SetResult(answer)
                }));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, args) =>
                Open(new Dialog
                {
                    Title = args.Title, Message = args.Message + (args.Placeholder != null ? " <" + args.Placeholder + ">" : ""),
                    Buttons = new[] { args.Accept, args.Cancel }.Where(b => b != null).ToList(),
                    TakesText = true,
                    Answer = answer => args.SetResult(answer == args.Cancel ? null : answer == args.Accept ? args.InitialValue ?? "" : answer)
                }));
        }

        void Open(Dialog dialog)
        {
            lock (_dialogs)
                _dialogs.Add(dialog);
        }

        Dialog OpenDialog
        {
            get { lock (_dialogs) return _dialogs.LastOrDefault(); }
        }

        /// <summary>Waits until the app is done with the last step: main thread quiet, no request out, no loading shown (unless a dialog waits).</summary>
        void Settle()
        {
            var start = DateTime.UtcNow;
            while (DateTime.UtcNow - start < MaxSettle)
            {
                var quiet = _ui.IsIdle && DateTime.UtcNow - _ui.LastWork >= Quiet && HttpWatch.InFlight == 0;
                if (quiet && (Phone.Loading == null || OpenDialog != null))
                    return;
                Thread.Sleep(20);
            }
        }

        /// <summary>The screen as text, with what the app handed out and any crash since the last look.</summary>
        public string Screen()
        {
            var text = new StringBuilder();
            if (_activity.IsFinishing)
                text.AppendLine("(the app has closed)");
            else
            {
                foreach (var line in _ui.Invoke(() => ScreenReader.Read(Application.Current)).Lines)
                    text.AppendLine(line);
                if (_activity.RequestedOrientation == Android.Content.PM.ScreenOrientation.Landscape)
                    text.AppendLine("(landscape)");
            }

            var dialog = OpenDialog;
            if (dialog != null)
            {
                text.AppendLine("dialog: " + dialog.Title + (string.IsNullOrEmpty(dialog.Message) ? "" : " - " + dialog.Message));
                text.AppendLine("  " + string.Join(" ", dialog.Buttons.Select(b => "[" + b + "]")));
            }
            if (Phone.Loading != null)
                text.AppendLine("loading: " + Phone.Loading);
            while (_handedOutShown < Phone.HandedOut.Count)
                text.AppendLine("handed out: " + Phone.HandedOut[_handedOutShown++]);
            lock (_crashes)
            {
                foreach (var crash in _crashes)
                    text.AppendLine("app error: " + crash);
                _crashes.Clear();
            }
            return text.ToString().TrimEnd();
        }

        /// <summary>Carries out one command and returns the screen after it (preceded by a note when the command found nothing).</summary>
        public string Do(string command)
        {
            command = (command ?? "").Trim();
            var space = command.IndexOf(' ');
            var verb = (space < 0 ? command : command.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? "" : command.Substring(space + 1).Trim();

            string note;
            switch (verb)
            {
                case "":
                    note = null;
                    break;
                case "wait":
                    Thread.Sleep(int.Parse(rest, CultureInfo.InvariantCulture));
                    note = null;
                    break;
                case "quit":
                    return "bye";
                default:
                    note = _ui.Invoke(() => Execute(verb, rest));
                    break;
            }
            Settle();
            return (note == null ? "" : "(" + note + ")" + Environment.NewLine) + Screen();
        }

        /// <summary>Runs on the main thread, like a touch on the screen.</summary>
        string Execute(string verb, string rest)
        {
            // An open dialog takes every touch: a tap answers it, anything else on screen waits.
            if (OpenDialog != null && (verb == "tap" || verb == "type" || verb == "pick" || verb == "select" || verb == "drawer" || verb == "pin" || verb == "link" || verb == "pull" || verb == "script"))
                return verb == "tap" ? Answer(rest) : "a dialog is open: answer it first";

            switch (verb)
            {
                case "tap":
                    return Tap(rest);
                case "type":
                    return Type(rest);
                case "pick":
                    return Pick(rest);
                case "select":
                    var row = Find(Read().Targets.Where(t => t.Kind == "row"), rest);
                    if (row == null)
                        return "no row \"" + rest + "\"";
                    row.Touch();
                    return null;
                case "back":
                    var open = OpenDialog;
                    if (open != null)
                        return Answer(open.Buttons.LastOrDefault());
                    _activity.OnBackPressed();
                    return null;
                case "pull":
                    // The user pulls the list down (the drawer's first when it is open): the list refreshes.
                    var list = Read().Targets.FirstOrDefault(t => t.Kind == "pull");
                    if (list == null)
                        return "no list to pull here";
                    list.Touch();
                    return null;
                case "drawer":
                    var drawer = ScreenReader.ShownPages(Application.Current).OfType<MasterDetailPage>().FirstOrDefault();
                    if (drawer == null)
                        return "no drawer here";
                    drawer.IsPresented = !drawer.IsPresented;
                    return null;
                case "answer":
                    return Answer(rest);
                case "offline":
                    Phone.IsConnected = false;
                    return null;
                case "online":
                    Phone.IsConnected = true;
                    return null;
                case "gps":
                    var position = Numbers(rest);
                    Phone.SetPosition(position[0], position[1]);
                    return null;
                case "scan":
                    Phone.Scan(rest);
                    return null;
                case "maptap":
                    var point = Numbers(rest);
                    Phone.TapMap(point[0], point[1]);
                    return null;
                case "push":
                    // push {"body":"...","action":"ADDLICENSE","customer":"1234"}: the user opens a push notification
                    Plugin.PushNotification.PushNotificationManager.Open(System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(rest).ToDictionary(kv => kv.Key, kv => (object)kv.Value));
                    return null;
                case "link":
                    var web = Read().Targets.FirstOrDefault(t => t.Kind == "web");
                    if (web == null)
                        return "no web page here";
                    Xamarin.Forms.Platform.Android.WebViewEngine.Link((WebView)web.Element, rest);
                    return null;
                case "open":
                    // A link opened from outside the app (a browser, a mail): the activity whose manifest takes the link's
                    // scheme gets it; the running singleInstance activity through OnNewIntent.
                    var link = Android.Net.Uri.Parse(rest);
                    if (Manifest.Activity(_app, Manifest.Viewer(_app, link.Scheme)) != _activity.GetType())
                        return "no activity of the app opens " + link.Scheme + " links";
                    typeof(Activity).GetMethod("OnNewIntent", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(_activity, new object[] { new Android.Content.Intent(Android.Content.Intent.ActionView, link) });
                    return null;
                case "script":
                    // The web page's own script calls the app: invokeCSharpAction(data).
                    var page = Read().Targets.FirstOrDefault(t => t.Kind == "web");
                    if (page == null)
                        return "no web page here";
                    return Xamarin.Forms.Platform.Android.WebViewEngine.CallScript((WebView)page.Element, "invokeCSharpAction", rest)
                        ? null : "the page has no function invokeCSharpAction";
                case "sleep":
                    Application.Current.SendSleep(); // the activity is paused (home button, screen off)
                    return null;
                case "resume":
                    Application.Current.SendResume(); // the activity comes back
                    return null;
                case "pin":
                    var pin = Find(Read().Targets.Where(t => t.Kind == "pin"), rest);
                    if (pin == null)
                        return "no pin \"" + rest + "\"";
                    pin.Touch();
                    return null;
                default:
                    return "unknown command \"" + verb + "\" (tap, type, pick, select, back, drawer, answer, offline, online, gps, scan, maptap, pin, pull, push, link, script, open, sleep, resume, wait, quit)";
            }
        }

        static ScreenReader Read() => ScreenReader.Read(Application.Current);

        string Answer(string button)
        {
            var dialog = OpenDialog;
            if (dialog == null)
                return "no dialog open";
            // A prompt takes the typed text as its answer; other dialogs only their buttons.
            var chosen = dialog.Buttons.FirstOrDefault(b => Same(b, button)) ?? (dialog.TakesText ? button : null);
            if (chosen == null)
                return "the dialog has no button \"" + button + "\"";
            lock (_dialogs)
                _dialogs.Remove(dialog);
            dialog.Answer(chosen);
            return null;
        }

        string Tap(string text)
        {
            var target = Find(Read().Targets.Where(t => t.Kind == "tap" || t.Kind == "tab" || t.Kind == "row"), text);
            if (target == null)
                return "nothing to tap named \"" + text + "\"";
            if (target.Touch != null)
            {
                target.Touch();
                return null;
            }

            // A tap goes to the nearest gesture up the tree, or to a see-through button laid over it (a later
            // sibling without text or image); inside a list row it selects the row.
            for (var element = target.Element; element != null; element = element.Parent)
            {
                if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    tap.SendTapped(view);
                    return null;
                }
                if (element.Parent is Layout<View> layout)
                {
                    var cover = layout.Children.SkipWhile(c => c != element).Skip(1).OfType<Button>()
                        .FirstOrDefault(b => b.IsVisible && string.IsNullOrEmpty(b.Text) && b.ImageSource == null);
                    if (cover != null)
                    {
                        if (cover.IsEnabled)
                            ((IButtonController)cover).SendClicked();
                        return null;
                    }
                }
                if (element is Cell cell)
                {
                    Read().Targets.FirstOrDefault(t => t.Kind == "row" && t.Element == cell)?.Touch();
                    return null;
                }
            }
            return "\"" + text + "\" does nothing when tapped";
        }

        /// <summary>type &lt;entry number or placeholder&gt; &lt;text&gt;</summary>
        string Type(string rest)
        {
            var entries = Read().Targets.Where(t => t.Kind == "entry").ToList();
            var (entry, text) = Choose(entries, rest);
            if (entry == null)
                return "no entry for \"" + rest + "\"";
            // As a keyboard does: the text is cleared, then entered one key at a time, each a text change.
            var input = (InputView)entry.Element;
            input.Text = "";
            foreach (var key in text)
                input.Text += key;
            return null;
        }

        /// <summary>pick &lt;picker number or title&gt; &lt;item&gt;</summary>
        string Pick(string rest)
        {
            var pickers = Read().Targets.Where(t => t.Kind == "picker").ToList();
            var (target, item) = Choose(pickers, rest);
            if (target == null)
                return "no picker for \"" + rest + "\"";
            if (target.Element is DatePicker datePicker)
            {
                datePicker.Date = DateTime.Parse(item, CultureInfo.InvariantCulture);
                return null;
            }
            if (target.Element is TimePicker timePicker)
            {
                timePicker.Time = DateTime.Parse(item, CultureInfo.InvariantCulture).TimeOfDay;
                return null;
            }
            var picker = (Picker)target.Element;
            var index = picker.Items.ToList().FindIndex(i => Same(i, item));
            if (index < 0)
                index = picker.Items.ToList().FindIndex(i => i != null && i.IndexOf(item, StringComparison.OrdinalIgnoreCase) >= 0);
            if (index < 0)
                return "the picker has no item \"" + item + "\"";
            picker.SelectedIndex = index;
            return null;
        }

        /// <summary>Splits "&lt;number or name&gt; &lt;value&gt;": a number picks by position, else the longest name the text starts with.</summary>
        static (Target, string) Choose(List<Target> targets, string rest)
        {
            var space = rest.IndexOf(' ');
            var first = space < 0 ? rest : rest.Substring(0, space);
            var value = space < 0 ? "" : rest.Substring(space + 1);
            if (int.TryParse(first, out var number))
                return (targets.FirstOrDefault(t => t.Number == number), value);
            var named = targets.Where(t => !string.IsNullOrEmpty(t.Text) && rest.StartsWith(t.Text + " ", StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(t => t.Text.Length).FirstOrDefault();
            return named == null ? (null, null) : (named, rest.Substring(named.Text.Length + 1));
        }

        /// <summary>The target whose text is the given text, else the first that contains it.</summary>
        static Target Find(IEnumerable<Target> targets, string text)
        {
            var list = targets.Where(t => t.Text != null).ToList();
            return list.FirstOrDefault(t => Same(t.Text, text))
                ?? list.FirstOrDefault(t => t.Text.IndexOf(text.Trim(), StringComparison.OrdinalIgnoreCase) >= 0);
        }

        static bool Same(string a, string b) =>
            string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        static double[] Numbers(string text) =>
            text.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToArray();

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            // The phone is switched off: no message subscriber of this app run lives on into the next start.
            typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            _ui?.Dispose();
        }
    }
}
