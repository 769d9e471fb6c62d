// The stand-in phone platform (stubs/Host): a text screen in place of a head's renderers. It prints the page on
// screen (title, tabs, toolbar, the visible elements, an open popup, a pending alert) and turns input lines into
// what a user does on a phone: tap, type, pick, toggle, switch tab, open the menu, press back, answer an alert,
// pull the list down to refresh it (`pull`).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using FFImageLoading.Forms;
using Microcharts.Forms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.Pickers;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.ProgressBar;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AlsaNex.Host
{
    using Map = Xamarin.Forms.Maps.Map;
    using View = Xamarin.Forms.View;

    public class Screen
    {
        // Something on screen the input can reach: kind "tap", "field", "picker", "date", "time", "switch" or "tab".
        class Target
        {
            public string Kind;
            public string[] Names;
            public bool Enabled = true, Numbered;
            public int Number;
            public Action<string> Do;
        }

        static Screen current;
        static readonly ConditionalWeakTable<Cell, object> AppearedCells = new ConditionalWeakTable<Cell, object>();
        static readonly ConditionalWeakTable<ScrollView, object> HookedScrollViews = new ConditionalWeakTable<ScrollView, object>();
        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> ItemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

        readonly List<object> dialogs = new List<object>(); // pending AlertArguments, ActionSheetArguments, PromptArguments
        List<Page> shown = new List<Page>();

        // Filled by each drawing.
        List<string> lines, popupLines, rowTexts;
        List<Target> targets;
        List<Cell> newCells;
        string indent;
        DialogPicker openPicker;
        SfPopupLayout openPopup;

        Screen() { }

        // Sets up the platform (once per process), then starts the app as a head does: constructs it, makes it
        // current and sends its start.
        public static Screen Start(Func<Application> createApp)
        {
            MainThread();
            Platform.Init();
            if (current != null)
            {
                // A new app in the same process: the old one's pages go off screen, and its and its pages' message
                // subscriptions go with it.
                var clear = typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
                clear.Invoke(clear.IsStatic ? null : MessagingCenter.Instance, null);
                current.Show(new List<Page>());
            }
            var screen = current = new Screen();
            MessagingCenter.Subscribe<Page, AlertArguments>(screen, Page.AlertSignalName, (_, a) => screen.Pending(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(screen, Page.ActionSheetSignalName, (_, a) => screen.Pending(a));
            MessagingCenter.Subscribe<Page, PromptArguments>(screen, Page.PromptSignalName, (_, a) => screen.Pending(a));

            // A head sets the screen size the app reads.
            AlsaNex.App.ScreenWidth = Device.Info.ScaledScreenSize.Width;
            AlsaNex.App.ScreenHeight = Device.Info.ScaledScreenSize.Height;

            lock (Ui)
            {
                var app = createApp();
                Application.Current = app;
                app.SendStart();
            }
            return screen;
        }

        // The calling thread is the phone's main thread, which has a synchronization context (Forms asks for one).
        // As on a phone, one thing runs at a time: the app's continuations wait while the screen is drawn or an
        // input is done, and the other way round.
        static readonly object Ui = new object();

        static void MainThread()
        {
            // The thread that calls Start, Render or Input becomes the Forms main thread; work
            // posted to it runs through the wrapped context, a thread-pool thread for a plain
            // SynchronizationContext, under the Ui lock, whereas a head runs it all on one UI
            // thread.
            if (!(SynchronizationContext.Current is MainContext))
                SynchronizationContext.SetSynchronizationContext(new MainContext(SynchronizationContext.Current ?? new SynchronizationContext()));
        }

        // Runs what is posted to it one at a time under Ui, through the context it wraps (which keeps count of them).
        sealed class MainContext : SynchronizationContext
        {
            readonly SynchronizationContext inner;
            public MainContext(SynchronizationContext inner) => this.inner = inner;
            public override void Post(SendOrPostCallback d, object state) => inner.Post(_ =>
            {
                var before = Current;
                SetSynchronizationContext(this);
                try { lock (Ui) d(state); }
                finally { SetSynchronizationContext(before); }
            }, null);
            /// <summary>
            /// Send runs the callback on the caller's own thread under the Ui lock instead of
            /// switching to a UI thread.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) { lock (Ui) d(state); }
            public override void OperationStarted() => inner.OperationStarted();
            public override void OperationCompleted() => inner.OperationCompleted();
            public override SynchronizationContext CreateCopy() => this;
        }

        void Pending(object dialog) { lock (dialogs) dialogs.Add(dialog); }

        object Dialog() { lock (dialogs) return dialogs.FirstOrDefault(); }

        object TakeDialog() { lock (dialogs) { var d = dialogs.FirstOrDefault(); if (d != null) dialogs.Remove(d); return d; } }

        // The screen as it is now.
        public string Render()
        {
            MainThread();
            for (int attempt = 0; ; attempt++)
                try { lock (Ui) return Draw(); }
                catch (Exception) when (attempt < 5) { Thread.Sleep(20); } // the app changed a list while it was drawn
        }

        // Does what the line says, waits until the app settles and returns the new screen. An empty line only waits.
        public string Input(string line)
        {
            MainThread();
            line = (line ?? "").Trim();
            string note = null;
            if (line.Length > 0)
            {
                if (line.Equals("quit", StringComparison.OrdinalIgnoreCase))
                {
                    Application.Current?.SendSleep();
                    return "(quit)";
                }
                try { lock (Ui) note = Do(line); }
                catch (Exception e) { note = "app error: " + e; }
            }
            var screen = Settle();
            return note == null ? screen : screen + "\n! " + note;
        }

        // Waits up to ms milliseconds for the text to show on screen.
        public bool WaitFor(string text, int ms)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (true)
            {
                if (Render().Contains(text)) return true;
                if (clock.ElapsedMilliseconds > ms) return false;
                Thread.Sleep(50);
            }
        }

        // Until the screen has not changed for 300 ms with no HTTP call under way (at most 5 s).
        string Settle()
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            var last = Render();
            long since = 0;
            while (clock.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(50);
                var now = Render();
                if (now != last || HttpWatch.Active > 0) { last = now; since = clock.ElapsedMilliseconds; }
                else if (clock.ElapsedMilliseconds - since >= 300) break;
            }
            return last;
        }

        string Do(string line)
        {
            var space = line.IndexOf(' ');
            var command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            var arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            Draw();
            if (Dialog() != null && command != "answer" && command != "back")
                return "an alert is open: answer it (or back)";
            switch (command)
            {
                case "tap": return Run(Find(arg, "tap"), null, arg);
                case "toggle": return Run(Find(arg, "switch"), null, arg);
                case "tab": return Run(Find(arg, "tab"), null, arg);
                case "type": { var (t, rest) = FindNamed(arg, "field"); return Run(t, rest, arg); }
                case "pick": { var (t, rest) = FindNamed(arg, "picker", "date", "time"); return Run(t, rest, arg); }
                case "menu":
                    var flyout = PathOf(Top()).OfType<FlyoutPage>().FirstOrDefault();
                    if (flyout == null) return "no menu here";
                    flyout.IsPresented = !flyout.IsPresented;
                    return null;
                case "back": return Back();
                case "answer": return Answer(arg);
                case "pull": return Run(targets.FirstOrDefault(t => t.Kind == "pull"), null, "a list to pull");
                default: return "unknown input; use tap, type, pick, toggle, tab, menu, back, answer, pull, quit";
            }
        }

        static string Run(Target target, string value, string asked)
        {
            if (target == null) return "not on screen: " + asked;
            if (!target.Enabled) return "disabled: " + asked;
            target.Do(value);
            return null;
        }

        static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        // By the number shown, else by a name equal to the text, else by a name containing it.
        Target Find(string text, params string[] kinds)
        {
            var list = targets.Where(t => kinds.Contains(t.Kind)).ToList();
            if (int.TryParse(text, out var number)) return list.FirstOrDefault(t => t.Number == number);
            if (text == "") return null;
            return list.FirstOrDefault(t => t.Names.Any(n => Same(n, text)))
                   ?? list.FirstOrDefault(t => t.Names.Any(n => n.Contains(text, StringComparison.OrdinalIgnoreCase)));
        }

        // "NAME VALUE": the longest name on screen that starts the text (or a number), and the value after it.
        (Target, string) FindNamed(string text, params string[] kinds)
        {
            var list = targets.Where(t => kinds.Contains(t.Kind)).ToList();
            var parts = text.Split(' ', 2);
            if (int.TryParse(parts[0], out var number))
                return (list.FirstOrDefault(t => t.Number == number), parts.Length > 1 ? parts[1] : "");
            var best = list.SelectMany(t => t.Names.Where(n => n != "" && (Same(n, text) || text.StartsWith(n + " ", StringComparison.OrdinalIgnoreCase)))
                    .Select(n => (t, n))).OrderByDescending(x => x.n.Length).FirstOrDefault();
            return best.t == null ? (null, null) : (best.t, text.Length > best.n.Length ? text.Substring(best.n.Length + 1) : "");
        }

        string Answer(string choice)
        {
            switch (Dialog())
            {
                case AlertArguments alert:
                    if (!Same(choice, alert.Accept) && !Same(choice, alert.Cancel)) return "answer one of the alert's buttons";
                    TakeDialog();
                    alert.SetResult(alert.Accept != null && Same(choice, alert.Accept));
                    return null;
                case ActionSheetArguments sheet:
                    var button = sheet.Buttons.Append(sheet.Destruction).Append(sheet.Cancel).FirstOrDefault(b => b != null && Same(b, choice));
                    if (button == null) return "answer one of the choices";
                    TakeDialog();
                    sheet.SetResult(button);
                    return null;
                case PromptArguments prompt:
                    TakeDialog();
                    prompt.SetResult(Same(choice, prompt.Cancel) ? null : choice);
                    return null;
                default: return "nothing to answer";
            }
        }

        // The phone's back button: closes a dialog, a picker, a popup or the menu, else goes back a page.
        string Back()
        {
            switch (TakeDialog())
            {
                case AlertArguments alert: alert.SetResult(false); return null;
                case ActionSheetArguments sheet: sheet.SetResult(sheet.Cancel); return null;
                case PromptArguments prompt: prompt.SetResult(null); return null;
            }
            if (openPicker != null) { openPicker.Cancel(); return null; }
            if (openPopup != null) { openPopup.IsOpen = false; return null; }
            var top = Top();
            var flyout = PathOf(top).OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented);
            if (flyout != null) { flyout.IsPresented = false; return null; }
            // When the page does not handle back and no modal page is open, the input only reports
            // it, where an Android head would close the activity.
            if (top.SendBackButtonPressed()) return null;
            if (Application.Current.NavigationProxy.ModalStack.Count == 0) return "nothing to go back to";
            // The pop is not awaited here; Settle waits for the screen to change afterwards.
            Application.Current.NavigationProxy.PopModalAsync();
            return null;
        }

        static Page Top() => Application.Current.NavigationProxy.ModalStack.LastOrDefault() ?? Application.Current.MainPage;

        // The page and the pages it shows, down to the innermost: flyout detail, navigation top, current tab.
        static List<Page> PathOf(Page page)
        {
            var path = new List<Page>();
            for (var p = page; p != null; p = p is FlyoutPage f ? f.Detail : (p as IPageContainer<Page>)?.CurrentPage)
                path.Add(p);
            return path;
        }

        // As a head does for pages coming on and going off screen: enables them (alerts wait for that) and sends
        // their appearing and disappearing.
        void Show(List<Page> now)
        {
            // Pages become platform-enabled and get Appearing or Disappearing only when the screen
            // is drawn, so a page pushed between inputs appears at the next Render, not at the
            // moment of navigation as on a head.
            foreach (var p in now) p.IsPlatformEnabled = true;
            foreach (var p in Enumerable.Reverse(shown).Where(p => !now.Contains(p)).ToList()) p.SendDisappearing();
            var before = shown;
            shown = now;
            foreach (var p in now.Where(p => !before.Contains(p))) p.SendAppearing();
        }

        string Draw()
        {
            lines = new List<string>();
            popupLines = new List<string>();
            targets = new List<Target>();
            newCells = new List<Cell>();
            rowTexts = null;
            indent = "";
            openPicker = null;
            openPopup = null;
            var app = Application.Current;
            if (app?.MainPage == null) return "(no page)";

            var top = Top();
            var path = PathOf(top);
            var flyout = path.OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented && f.Flyout != null);
            var onScreen = flyout == null ? path : PathOf(flyout.Flyout);
            Show(flyout == null ? path : path.Concat(onScreen).ToList());

            var leaf = onScreen.Last();
            var titled = onScreen.Where((p, i) => i > 0 && onScreen[i - 1] is NavigationPage).LastOrDefault() ?? leaf;
            var canGoBack = app.NavigationProxy.ModalStack.Count > 0 || path.OfType<NavigationPage>().Any(n => n.Navigation.NavigationStack.Count > 1);
            lines.Add(("== " + Text(titled.Title)).TrimEnd() + " ==" + (canGoBack ? "  (back)" : "")
                      + (flyout != null ? "  (menu open)" : path.OfType<FlyoutPage>().Any() ? "  (menu)" : ""));
            foreach (var tabs in onScreen.OfType<MultiPage<Page>>())
                lines.Add("tabs: " + string.Join(" | ", tabs.Children.Select(c =>
                {
                    var marker = Add("tab", new[] { Text(c.Title) }, _ => tabs.CurrentPage = c);
                    return c == tabs.CurrentPage ? "*" + Text(c.Title) + marker + "*" : Text(c.Title) + marker;
                })));
            var toolbar = onScreen.SelectMany(p => p.ToolbarItems).Distinct().ToList();
            if (toolbar.Count > 0)
                lines.Add("toolbar: " + string.Join(" ", toolbar.Select(item =>
                {
                    var text = Text(item.Text);
                    var marker = Add("tap", new[] { text }, _ => ((IMenuItemController)item).Activate(), item.IsEnabled);
                    return "[" + (text != "" ? text : "icon " + Source(item.IconImageSource)) + marker + "]" + Off(item.IsEnabled);
                })));
            if (leaf.IsBusy) lines.Add("(busy)");

            // Everything visible is printed however long it is; nothing is clipped to the 411 by
            // 823 screen and there is no scrolling.
            if (leaf is ContentPage content) { if (content.Content != null) Walk(content.Content, null, null); }
            else foreach (var child in ((IElementController)leaf).LogicalChildren.ToArray()) Walk(child, null, null);

            if (popupLines.Count > 0) { lines.Add("-- popup --"); lines.AddRange(popupLines); }
            if (openPicker is SfDatePicker datePicker)
            {
                lines.Add("-- date picker: " + datePicker.Date?.ToString("yyyy-MM-dd") + " -- pick date YYYY-MM-DD");
                Add("date", new[] { "date" }, v => datePicker.Accept(DateTime.Parse(v, CultureInfo.InvariantCulture)));
            }
            if (openPicker is SfTimePicker timePicker)
            {
                lines.Add("-- time picker: " + timePicker.Time.ToString(@"hh\:mm") + " -- pick time HH:MM");
                Add("time", new[] { "time" }, v => timePicker.Accept(TimeSpan.Parse(v, CultureInfo.InvariantCulture)));
            }
            DrawDialog(Dialog());

            // Numbers for whatever has no text of its own or shares its text with another.
            foreach (var t in targets.Where(t => t.Kind == "tap" || t.Kind == "field" || t.Kind == "switch"))
                t.Numbered |= t.Names[0] == "" || targets.Count(o => o != t && o.Kind == t.Kind && Same(o.Names[0], t.Names[0])) > 0;
            var number = 0;
            foreach (var t in targets.Where(t => t.Numbered)) t.Number = ++number;
            var screen = Regex.Replace(string.Join("\n", lines), "(\\[?)\u0001(\\d+)\u0002", m => m.Groups[1].Value
                + (targets[int.Parse(m.Groups[2].Value)] is var t && t.Numbered ? (m.Groups[1].Value == "[" ? "#" : " #") + t.Number : ""));

            // Rows now on screen appear to their list (a list that loads more when its last row appears, does).
            foreach (var cell in newCells)
                if (cell.Parent is ListView list) list.SendCellAppearing(cell);
            return screen;
        }

        void DrawDialog(object dialog)
        {
            switch (dialog)
            {
                case AlertArguments alert:
                    lines.Add("-- alert: " + Text(alert.Title) + " --");
                    if (Text(alert.Message) != "") lines.Add(Text(alert.Message));
                    lines.Add("answer: " + Buttons(alert.Accept, alert.Cancel));
                    break;
                case ActionSheetArguments sheet:
                    lines.Add("-- choose: " + Text(sheet.Title) + " --");
                    lines.Add("answer: " + Buttons(sheet.Buttons.Append(sheet.Destruction).Append(sheet.Cancel).ToArray()));
                    break;
                case PromptArguments prompt:
                    lines.Add("-- prompt: " + Text(prompt.Title) + " --");
                    if (Text(prompt.Message) != "") lines.Add(Text(prompt.Message));
                    lines.Add("answer: TEXT (" + Text(prompt.Accept) + ") or " + Buttons(prompt.Cancel));
                    break;
            }
        }

        static string Buttons(params string[] buttons) => string.Join(" ", buttons.Where(b => b != null).Select(b => "[" + b + "]"));

        static string Off(bool enabled) => enabled ? "" : " (disabled)";

        void Line(string text) => lines.Add(indent + text);

        // Registers a target and returns the marker that becomes its number on screen, if it gets one.
        string Add(string kind, string[] names, Action<string> action, bool enabled = true, bool numbered = false)
        {
            targets.Add(new Target { Kind = kind, Names = names, Do = action, Enabled = enabled, Numbered = numbered });
            return "\u0001" + (targets.Count - 1) + "\u0002";
        }

        // Shown on one line; icon-font glyphs (private use characters) alone are no text.
        static string Text(string text)
        {
            text = (text ?? "").Replace("\r", "").Replace("\n", " ").Trim();
            return text.All(c => char.IsWhiteSpace(c) || c >= '\uE000' && c <= '\uF8FF' || char.IsSurrogate(c)) ? "" : text;
        }

        static string Source(ImageSource source) => source switch
        {
            FileImageSource file => file.File,
            UriImageSource uri => uri.Uri?.OriginalString,
            StreamImageSource _ => "photo",
            _ => ""
        };

        // A visible element and what it holds. hint: the label of the enclosing text input layout; tap: the tap
        // gesture of the element or its nearest ancestor that has one.
        void Walk(Element element, string hint, Action tap)
        {
            if (element is VisualElement visual && !visual.IsVisible) return;
            // Only the first TapGestureRecognizer counts and its NumberOfTapsRequired is not
            // checked, where a head fires a recognizer only after that many taps.
            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer gesture)
                tap = () => gesture.SendTapped(view);
            string Name() => hint ?? LabelBefore(element);
            switch (element)
            {
                case SfTextInputLayout layout:
                    if (layout.InputView != null) Walk(layout.InputView, Text(layout.Hint), tap);
                    if (layout.HasError) Line("  ! " + (Text(layout.ErrorText) != "" ? Text(layout.ErrorText) : "(marked in error)"));
                    return;
                case SfPopupLayout popup:
                    if (!popup.IsOpen || popup.Content == null) return;
                    openPopup = popup;
                    var (savedLines, savedIndent) = (lines, indent);
                    (lines, indent) = (popupLines, "");
                    if (popup.PopupView?.ShowHeader == true && Text(popup.PopupView.HeaderTitle) != "") Line(Text(popup.PopupView.HeaderTitle));
                    Walk(popup.Content, null, null);
                    (lines, indent) = (savedLines, savedIndent);
                    return;
                case Label label:
                    var text = Text(label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text);
                    // A tap on a span with its own tap gesture (a link in the text) goes to that gesture.
                    if (label.FormattedText?.Spans.SelectMany(s => s.GestureRecognizers).OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer spanTap)
                        tap = () => spanTap.SendTapped(label);
                    if (tap != null)
                        Line((hint != null ? hint + ": " : "") + "[" + text + Add("tap", new[] { text, hint ?? "" }, _ => tap()) + "]");
                    else if (text != "")
                    {
                        Line(hint != null ? hint + ": " + text : text);
                        rowTexts?.Add(text);
                    }
                    return;
                case Button button:
                    var caption = Text(button.Text);
                    // A tap sends Clicked only; Pressed and Released, which a phone also sends, do
                    // not come.
                    Line("[" + caption + Add("tap", new[] { caption }, _ => ((IButtonController)button).SendClicked(), button.IsEnabled) + "]" + Off(button.IsEnabled));
                    return;
                case ImageButton imageButton:
                    Line("[image " + Source(imageButton.Source) + Add("tap", new[] { "" }, _ => ((IButtonController)imageButton).SendClicked(), imageButton.IsEnabled) + "]");
                    return;
                case InputView input:
                    var field = Text(input.Placeholder) != "" ? Text(input.Placeholder) : Name();
                    var value = input is Entry entry && entry.IsPassword ? new string('*', input.Text?.Length ?? 0) : input.Text?.Replace("\n", " / ");
                    // type sets Text in one step, so TextChanged fires once with the whole value
                    // and no Focused or Completed event is sent, unlike typing on a phone.
                    Line((field != "" ? field : "field") + ": [" + value + Add("field", new[] { field }, v => input.Text = v, input.IsEnabled && !input.IsReadOnly) + "]" + Off(input.IsEnabled));
                    // An autocomplete offers the entries of its data source that contain the typed text.
                    if (input is Syncfusion.SfAutoComplete.XForms.SfAutoComplete auto && !string.IsNullOrEmpty(input.Text)
                        && auto.DataSource?.Cast<object>().Select(o => Text(o?.ToString())).Where(o => o.Contains(input.Text, StringComparison.OrdinalIgnoreCase)).ToList() is var offered && offered?.Count > 0)
                        Line("  suggestions: " + string.Join(" | ", offered));
                    return;
                case Picker picker:
                    var title = Text(picker.Title) != "" ? Text(picker.Title) : Name();
                    var items = picker.Items.ToList();
                    Line(title + ": <" + (picker.SelectedIndex >= 0 && picker.SelectedIndex < items.Count ? items[picker.SelectedIndex] : "")
                         + Add("picker", new[] { title }, v => picker.SelectedIndex = Choose(items, v), picker.IsEnabled) + ">" + Off(picker.IsEnabled)
                         + "  choices: " + string.Join(" | ", items));
                    return;
                case Switch toggle:
                    var switchName = Name();
                    Line((switchName != "" ? switchName : "switch") + ": [" + (toggle.IsToggled ? "on" : "off") + Add("switch", new[] { switchName }, _ => toggle.IsToggled = !toggle.IsToggled, toggle.IsEnabled) + "]");
                    return;
                case CheckBox check:
                    var checkName = Name();
                    Line((checkName != "" ? checkName : "check") + ": [" + (check.IsChecked ? "x" : " ") + Add("switch", new[] { checkName }, _ => check.IsChecked = !check.IsChecked, check.IsEnabled) + "]");
                    return;
                case Slider slider:
                    var sliderName = Name();
                    Line((sliderName != "" ? sliderName : "slider") + ": [" + slider.Value + Add("field", new[] { sliderName, "slider" },
                        v => slider.Value = double.Parse(v, CultureInfo.InvariantCulture), slider.IsEnabled) + "] (" + slider.Minimum + " to " + slider.Maximum + ")");
                    return;
                case Image _:
                case CachedImage _:
                    var source = Source(element is Image image ? image.Source : ((CachedImage)element).Source) ?? "";
                    if (tap != null) Line("[image " + source + Add("tap", new[] { source }, _ => tap(), numbered: true) + "]");
                    else if (source != "") Line("(image " + source + ")");
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning) Line("(busy)");
                    return;
                case SfLinearProgressBar _:
                    Line("(busy)");
                    return;
                case DialogPicker dialogPicker:
                    if (dialogPicker.IsOpen) openPicker = dialogPicker;
                    return;
                case ListView list:
                    DrawList(list);
                    return;
                case TableView table:
                    var model = ((ITableViewController)table).Model;
                    for (int section = 0; section < model.GetSectionCount(); section++)
                    {
                        if (Text(model.GetSectionTitle(section)) != "") Line(Text(model.GetSectionTitle(section)));
                        for (int row = 0; row < model.GetRowCount(section); row++)
                        {
                            var (s, r) = (section, row);
                            DrawCell(model.GetCell(s, r), () => model.RowSelected(s, r));
                        }
                    }
                    return;
                case ItemsView itemsView:
                    DrawItems(itemsView);
                    return;
                case SfSegmentedControl segments:
                    var texts = (segments.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>()).Select(s => Text((s as SfSegmentItem)?.Text ?? s?.ToString())).ToList();
                    Line("segments: " + string.Join(" ", texts.Select((s, i) => "[" + s + Add("tap", new[] { s }, _ => segments.Select(i)) + "]")));
                    return;
                case Map map:
                    Line("map (" + map.MapType + (map.VisibleRegion is Xamarin.Forms.Maps.MapSpan region
                        ? FormattableString.Invariant($", at {region.Center.Latitude},{region.Center.Longitude}") : "") + ")");
                    foreach (var pin in map.Pins.ToList()) Line("  pin: " + Text(pin.Label) + (Text(pin.Address) != "" ? " — " + Text(pin.Address) : ""));
                    return;
                case ChartView chart:
                    if (chart.Chart != null) Line("chart: " + string.Join(", ", chart.Chart.Entries.Select(e => Text(e.Label) + " " + Text(e.ValueLabel))));
                    return;
                case WebView web:
                    Line("(web page " + (web.Source as UrlWebViewSource)?.Url + ")");
                    return;
                case ScrollView scroll when !HookedScrollViews.TryGetValue(scroll, out _):
                    // A head scrolls when asked and reports it done (ScrollToAsync waits for that).
                    HookedScrollViews.Add(scroll, null);
                    // A scroll request moves nothing visible: the position is recorded and the
                    // scroll reported finished at once, so ScrollToAsync completes with no delay
                    // or animation.
                    scroll.ScrollToRequested += (s, e) =>
                    {
                        ((IScrollViewController)scroll).SetScrolledPosition(e.ScrollX, e.ScrollY);
                        ((IScrollViewController)scroll).SendScrollFinished();
                    };
                    break;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToArray()) Walk(child, null, tap);
        }

        // The label that names a field without a placeholder or hint: a visible label before it in its layout (or
        // before its container's).
        static string LabelBefore(Element element)
        {
            for (int level = 0; level < 2 && element?.Parent != null; level++, element = element.Parent)
            {
                var siblings = ((IElementController)element.Parent).LogicalChildren.ToList();
                foreach (var sibling in siblings.Take(siblings.IndexOf(element)).Reverse())
                    if (sibling is Label label && label.IsVisible && Text(label.Text) != "") return Text(label.Text);
            }
            return "";
        }

        static int Choose(List<string> items, string choice)
        {
            var index = items.FindIndex(i => Same(i, choice));
            if (index < 0) index = items.FindIndex(i => i.Contains(choice ?? "", StringComparison.OrdinalIgnoreCase) && choice != "");
            if (index < 0) throw new ArgumentException("no choice " + choice + " in " + string.Join(" | ", items));
            return index;
        }

        void DrawList(ListView list)
        {
            if (list.IsRefreshing) Line("(refreshing)");
            if (list.IsPullToRefreshEnabled) Add("pull", new[] { "" }, _ => ((IListViewController)list).SendRefreshing(), list.IsEnabled);
            if (list.HeaderElement != null) Walk(list.HeaderElement, null, null);
            else if (list.Header is string header) Line(Text(header));
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                var index = i;
                // A cell counts as appeared the first time it is drawn and is sent CellAppearing
                // once after drawing; every row counts as on screen, where a head sends it only
                // for rows scrolled into view and again when they return.
                if (!AppearedCells.TryGetValue(cell, out _)) { AppearedCells.Add(cell, null); newCells.Add(cell); }
                DrawCell(cell, () => ((IListViewController)list).NotifyRowTapped(index, cell));
            }
            if (list.FooterElement != null) Walk(list.FooterElement, null, null);
            else if (list.Footer is string footer) Line(Text(footer));
        }

        // A row of a ListView or TableView: its content, its context actions (tap by text or number), and tapping it.
        void DrawCell(Cell cell, Action tapRow)
        {
            Row(() =>
            {
                switch (cell)
                {
                    case ViewCell viewCell when viewCell.View != null:
                        Walk(viewCell.View, null, null);
                        break;
                    case TextCell textCell:
                        foreach (var text in new[] { Text(textCell.Text), Text(textCell.Detail) }.Where(t => t != ""))
                        {
                            Line(text);
                            rowTexts.Add(text);
                        }
                        break;
                    case SwitchCell switchCell:
                        Line(Text(switchCell.Text) + ": [" + (switchCell.On ? "on" : "off")
                             + Add("switch", new[] { Text(switchCell.Text) }, _ => switchCell.On = !switchCell.On, cell.IsEnabled) + "]");
                        break;
                    case EntryCell entryCell:
                        var field = Text(entryCell.Label) != "" ? Text(entryCell.Label) : Text(entryCell.Placeholder);
                        Line(field + ": [" + entryCell.Text + Add("field", new[] { field }, v => entryCell.Text = v, cell.IsEnabled) + "]");
                        break;
                }
                if (cell.ContextActions.Count > 0)
                    Line("menu: " + string.Join(" ", cell.ContextActions.Select(item => "[" + Text(item.Text)
                        + Add("tap", new[] { Text(item.Text) }, _ => ((IMenuItemController)item).Activate(), item.IsEnabled, true) + "]")));
            }, cell.IsEnabled && !(cell is SwitchCell || cell is EntryCell) ? tapRow : null);
        }

        // CollectionView and CarouselView: each item shown through its template, with the item as BindingContext.
        void DrawItems(ItemsView itemsView)
        {
            if (itemsView is StructuredItemsView structured && structured.Header is View header) Walk(header, null, null);
            var items = itemsView.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (items.Count == 0)
            {
                if (itemsView.EmptyView is View empty) Walk(empty, null, null);
                else if (itemsView.EmptyView is string emptyText) Line(Text(emptyText));
            }
            // Each item's view is built once from its template and kept per item object for as
            // long as the items view lives, with no recycling or virtualization as on a head; a
            // template selector is asked only the first time.
            var made = ItemViews.GetOrCreateValue(itemsView);
            foreach (var item in items)
            {
                if (item == null) continue;
                if (!made.TryGetValue(item, out var view))
                {
                    var template = itemsView.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, itemsView) : itemsView.ItemTemplate;
                    view = template?.CreateContent() as View ?? new Label { Text = item.ToString() };
                    view.BindingContext = item;
                    view.Parent = itemsView;
                    made[item] = view;
                }
                Row(() => Walk(view, null, null), itemsView is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None
                    ? () => selectable.SelectedItem = item : (Action)null);
            }
            if (itemsView is StructuredItemsView withFooter && withFooter.Footer is View footer) Walk(footer, null, null);
        }

        // A list row: "- " before its first line, its texts name it for tap, which selects it.
        void Row(Action draw, Action select)
        {
            var (savedLines, savedIndent, savedTexts) = (lines, indent, rowTexts);
            (lines, indent, rowTexts) = (new List<string>(), savedIndent + "  ", new List<string>());
            draw();
            var (rowLines, texts) = (lines, rowTexts);
            (lines, indent, rowTexts) = (savedLines, savedIndent, savedTexts);
            savedTexts?.AddRange(texts);
            var marker = select == null ? "" : Add("tap", texts.Count == 0 ? new[] { "" } : new[] { string.Join(" ", texts) }.Concat(texts).ToArray(), _ => select());
            if (rowLines.Count == 0) rowLines.Add(indent + "  ");
            lines.Add(indent + "- " + rowLines[0].Substring(indent.Length + 2) + marker);
            lines.AddRange(rowLines.Skip(1));
        }
    }
}
