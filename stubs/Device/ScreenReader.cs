// Stand-in for the phone's display: reads what is on screen from the Xamarin.Forms visual tree as lines of text,
// and lists what can be touched there (buttons, entries, pickers, rows, pins, tabs, toolbar items).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace StandIn
{
    /// <summary>Something on screen the user can touch.</summary>
    internal sealed class Target
    {
        public string Kind;      // tap, entry, picker, row, pin, tab, web, pull
        public string Text;      // what the user sees of it
        public int Number;       // entries and pickers are numbered
        public Element Element;
        public Action Touch;     // what a tap does (null: found by walking up to a gesture)
    }

    internal sealed class ScreenReader
    {
        public readonly List<string> Lines = new List<string>();
        public readonly List<Target> Targets = new List<Target>();
        readonly Dictionary<string, int> _numbers;
        string _lastLabel;

        ScreenReader(Dictionary<string, int> numbers = null) => _numbers = numbers ?? new Dictionary<string, int>();

        /// <summary>The pages on screen: the top modal page (else the main page) down through drawers, navigation pages and tabs.</summary>
        public static List<Page> ShownPages(Application app)
        {
            var pages = new List<Page>();
            var page = app?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? app?.MainPage;
            while (page != null)
            {
                pages.Add(page);
                if (page is MasterDetailPage masterDetail)
                    page = masterDetail.Detail;
                else if (page is FlyoutPage flyout)
                    page = flyout.Detail;
                else
                    page = (page as IPageContainer<Page>)?.CurrentPage;
            }
            return pages;
        }

        public static ScreenReader Read(Application app)
        {
            var screen = new ScreenReader();
            var pages = ShownPages(app);
            if (pages.Count == 0)
            {
                screen.Lines.Add("== (no page)");
                return screen;
            }
            var page = pages.Last();

            // The drawer, when open, is on top: its targets come first.
            foreach (var drawer in pages.OfType<MasterDetailPage>().Where(p => p.IsPresented && p.Master != null))
            {
                screen.Lines.Add("-- drawer: " + drawer.Master.Title);
                screen.Walk(drawer.Master, "  ");
                screen.Lines.Add("-- end of drawer");
            }

            var stack = pages.OfType<NavigationPage>().LastOrDefault()?.Navigation.NavigationStack.Count ?? 0;
            screen.Lines.Add("== " + (string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title) + (stack > 1 ? "   (< back)" : ""));

            var toolbar = pages.SelectMany(p => p.ToolbarItems).ToList();
            if (toolbar.Count > 0)
            {
                screen.Lines.Add("toolbar: " + string.Join(" ", toolbar.Select(t => "[" + (t.Text ?? ImageName(t.IconImageSource)) + "]")));
                foreach (var item in toolbar)
                    screen.Targets.Add(new Target { Kind = "tap", Text = item.Text ?? ImageName(item.IconImageSource), Element = item, Touch = () => ((IMenuItemController)item).Activate() });
            }

            foreach (var tabs in pages.OfType<TabbedPage>())
            {
                screen.Lines.Add("tabs: " + string.Join(" | ", tabs.Children.Select(c => c == tabs.CurrentPage ? "*" + c.Title + "*" : c.Title)));
                foreach (var child in tabs.Children)
                    screen.Targets.Add(new Target { Kind = "tab", Text = child.Title, Element = child, Touch = () => tabs.CurrentPage = child });
            }

            screen.Walk(page, "  ");
            return screen;
        }

        /// <summary>An entry or picker is named by its placeholder, else by the label shown before it.</summary>
        string Name(string placeholder) =>
            !string.IsNullOrEmpty(placeholder) ? " <" + placeholder + ">" : _lastLabel != null ? " (" + _lastLabel + ")" : "";

        void Add(string indent, string line, Target target = null)
        {
            Lines.Add(indent + line);
            if (target != null)
                Targets.Add(target);
        }

        int Next(string kind)
        {
            _numbers.TryGetValue(kind, out var number);
            _numbers[kind] = ++number;
            return number;
        }

        void Walk(Element element, string indent)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;

            switch (element)
            {
                case Label label:
                    var text = LabelText(label);
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        Add(indent, "\"" + text.Trim() + "\"", new Target { Kind = "tap", Text = text, Element = label });
                        _lastLabel = text.Trim();
                    }
                    return;
                case Button button when string.IsNullOrEmpty(button.Text) && button.ImageSource == null:
                    return; // a see-through button laid over other views: a tap on them lands on it
                case Button button:
                    var caption = string.IsNullOrEmpty(button.Text) ? ImageName(button.ImageSource) : button.Text;
                    Add(indent, "[" + caption + "]" + (button.IsEnabled ? "" : " (disabled)"),
                        new Target { Kind = "tap", Text = caption, Element = button, Touch = () => { if (button.IsEnabled) ((IButtonController)button).SendClicked(); } });
                    return;
                case ImageButton imageButton:
                    AddImage(indent, imageButton.Source, imageButton, () => ((IButtonController)imageButton).SendClicked());
                    return;
                case InputView input when input is Entry || input is Editor || input is SearchBar:
                    var number = Next("entry");
                    var placeholder = (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder ?? (input as SearchBar)?.Placeholder;
                    var value = (input as Entry)?.IsPassword == true ? new string('*', input.Text?.Length ?? 0) : input.Text;
                    Add(indent, "entry#" + number + Name(placeholder) + ": " + value,
                        new Target { Kind = "entry", Text = string.IsNullOrEmpty(placeholder) ? _lastLabel : placeholder, Number = number, Element = input });
                    return;
                case Picker picker:
                    number = Next("picker");
                    Add(indent, "picker#" + number + Name(picker.Title) + ": " + (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "") + " (" + picker.Items.Count + " items)",
                        new Target { Kind = "picker", Text = string.IsNullOrEmpty(picker.Title) ? _lastLabel : picker.Title, Number = number, Element = picker });
                    return;
                case DatePicker datePicker:
                    number = Next("picker");
                    Add(indent, "picker#" + number + " <date>: " + datePicker.Date.ToString("yyyy-MM-dd"),
                        new Target { Kind = "picker", Text = "date", Number = number, Element = datePicker });
                    return;
                case TimePicker timePicker:
                    number = Next("picker");
                    // The time is always written as hh:mm AM/PM in the invariant culture, whatever
                    // format or locale the picker has, so 14:05 shows as 02:05 PM.
                    Add(indent, "picker#" + number + " <time>: " + DateTime.Today.Add(timePicker.Time).ToString("hh:mm tt", System.Globalization.CultureInfo.InvariantCulture),
                        new Target { Kind = "picker", Text = "time", Number = number, Element = timePicker });
                    return;
                case Switch toggle:
                    number = Next("switch");
                    Add(indent, "switch#" + number + ": " + (toggle.IsToggled ? "on" : "off"),
                        new Target { Kind = "tap", Text = "switch#" + number, Element = toggle, Touch = () => toggle.IsToggled = !toggle.IsToggled });
                    return;
                case CheckBox check:
                    number = Next("switch");
                    Add(indent, "checkbox#" + number + ": " + (check.IsChecked ? "on" : "off"),
                        new Target { Kind = "tap", Text = "checkbox#" + number, Element = check, Touch = () => check.IsChecked = !check.IsChecked });
                    return;
                case ActivityIndicator spinner:
                    if (spinner.IsRunning)
                        Add(indent, "(busy)");
                    return;
                case ZXing.Net.Mobile.Forms.ZXingBarcodeImageView code when !string.IsNullOrEmpty(code.BarcodeValue):
                    Add(indent, "barcode: " + code.BarcodeValue);
                    return;
                // Unlike a phone display, which draws every visible image, this reader lists an
                // image only when a tap gesture makes it touchable; its name comes from the file
                // or address of its source.
                case Image image:
                    if (image.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                        AddImage(indent, image.Source, image, null);
                    return;
                case ListView list:
                    WalkList(list, indent);
                    return;
                case TableView table:
                    WalkTable(table, indent);
                    return;
                // The map itself is not drawn: only the centre of its visible region and each pin,
                // with its label and position rounded to five decimals, are listed.
                case Map map:
                    Add(indent, "map" + (map.VisibleRegion != null ? " at " + Position(map.VisibleRegion.Center) : "") + ":");
                    foreach (var pin in map.Pins)
                        Add(indent + "  ", "pin: " + pin.Label + " " + Position(pin.Position),
                            new Target { Kind = "pin", Text = pin.Label, Touch = pin.SendTap });
                    return;
                // A web page appears only as the address the web engine reports, else as its
                // source, never as rendered content.
                case WebView web:
                    Add(indent, "web: " + WebAddress(web), new Target { Kind = "web", Element = web });
                    return;
            }

            foreach (var child in ((IElementController)element).LogicalChildren)
                if (!(child is Page))
                    Walk(child, indent);
        }

        /// <summary>A touchable image: tapped by its number (image#n) or its name.</summary>
        void AddImage(string indent, ImageSource source, View view, Action touch)
        {
            var number = "image#" + Next("image");
            var name = ImageName(source);
            Add(indent, "[" + number + ": " + name + "]", new Target { Kind = "tap", Text = number, Element = view, Touch = touch });
            Targets.Add(new Target { Kind = "tap", Text = name, Element = view, Touch = touch });
        }

        void WalkList(ListView list, string indent)
        {
            var controller = (IListViewController)list;
            if (controller.HeaderElement != null)
                Walk(controller.HeaderElement, indent);
            Add(indent, list.IsPullToRefreshEnabled ? "list (pull to refresh):" : "list:",
                list.IsPullToRefreshEnabled ? new Target { Kind = "pull", Element = list, Touch = controller.SendRefreshing } : null);
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            var index = 0;
            // Every item of ItemsSource gets a row, whereas a phone list shows only the rows that
            // fit on screen; the cell for item n is taken from TemplatedItems at index n.
            foreach (var item in list.ItemsSource ?? Enumerable.Empty<object>())
            {
                var cell = cells[index];
                var rowIndex = index;
                AddRow(indent + "  ", cell, () => controller.NotifyRowTapped(rowIndex, cell));
                index++;
            }
            if (controller.FooterElement != null)
                Walk(controller.FooterElement, indent);
        }

        void WalkTable(TableView table, string indent)
        {
            var model = ((ITableViewController)table).Model;
            for (var section = 0; section < model.GetSectionCount(); section++)
            {
                var title = model.GetSectionTitle(section);
                if (!string.IsNullOrEmpty(title))
                    Add(indent, title + ":");
                for (var row = 0; row < model.GetRowCount(section); row++)
                {
                    var cell = model.GetCell(section, row);
                    int s = section, r = row;
                    AddRow(indent + "  ", cell, () => model.RowSelected(s, r));
                }
            }
        }

        /// <summary>One list row: the texts of its cell on one line; its own buttons stay touchable.</summary>
        void AddRow(string indent, Cell cell, Action select)
        {
            var row = new ScreenReader(_numbers);
            switch (cell)
            {
                case ViewCell viewCell when viewCell.View != null:
                    row.Walk(viewCell.View, "");
                    break;
                case TextCell textCell:
                    row.Lines.Add(textCell.Text);
                    if (!string.IsNullOrEmpty(textCell.Detail))
                        row.Lines.Add(textCell.Detail);
                    break;
                case SwitchCell switchCell:
                    row.Lines.Add(switchCell.Text + ": " + (switchCell.On ? "on" : "off"));
                    break;
                case EntryCell entryCell:
                    row.Lines.Add(entryCell.Label + ": " + entryCell.Text);
                    break;
            }
            var text = string.Join(" | ", row.Lines.Select(l => l.Trim().Trim('"')).Where(l => l.Length > 0));
            Add(indent, "- " + text, new Target { Kind = "row", Text = text, Element = cell, Touch = select });
            Targets.AddRange(row.Targets);
        }

        static string LabelText(Label label) =>
            label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;

        static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.ToString();
                case null: return "";
                default: return source.GetType().Name.Replace("ImageSource", "").ToLowerInvariant();
            }
        }

        static string WebAddress(WebView web)
        {
            // What the phone's web engine shows, else what the view was given.
            var shown = Xamarin.Forms.Platform.Android.WebViewEngine.Shown(web);
            if (shown != null)
                return shown;
            switch (web.Source)
            {
                case UrlWebViewSource url: return url.Url;
                case HtmlWebViewSource html: return "html page" + (string.IsNullOrEmpty(html.BaseUrl) ? "" : " at " + html.BaseUrl) + " (" + (html.Html?.Length ?? 0) + " characters)";
                default: return "(blank)";
            }
        }

        static string Position(Position position) =>
            "(" + position.Latitude.ToString("0.#####", System.Globalization.CultureInfo.InvariantCulture) + ", " +
            position.Longitude.ToString("0.#####", System.Globalization.CultureInfo.InvariantCulture) + ")";
    }
}
