// Stand-in for the phone. Starts PelnoRio as Android does (MainApplication and its OnCreate, then
// FormsActivity's OnCreate, OnStart and OnResume) with the app's main-thread work on one thread,
// prints the shown page as text (title, toolbar, labels, fields, buttons, list rows, the dialogs,
// toasts and loading messages on the window service, and the intents handed to other apps) and
// takes one action a line from standard input (see Act and the README).
//   dotnet run --project stubs/Device -- --data DIR [--server URL]
// --data is the app's data folder (HOME: the Personal folder holds its preferences and database);
// --server writes the preference that points the app's fixed addresses at that server.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using PelnoRio.Droid.Renderers.GoogleMaps;
using PelnoRio.UI.Views;
using Plugin.Segmented.Control;
using Xamarin.Essentials.Implementation;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AlertDialog = Android.App.AlertDialog;
using AView = Android.Views.View;
using FormsApp = Xamarin.Forms.Application;
using View = Xamarin.Forms.View;

namespace PelnoRio.Phone
{
    // One line of the screen: its text, what tapping, picking or swiping a name does, a long press
    // on its first target, the field typing fills and its Return key. Unnamed: a target or field
    // with no text of its own, named after its row or the label before it.
    internal sealed class Line
    {
        public string Text;
        public readonly List<(string Name, Action Do)> Taps = new List<(string, Action)>();
        public readonly List<(string Name, Action Do)> Picks = new List<(string, Action)>();
        public readonly List<(string Name, Action Do)> Swipes = new List<(string, Action)>();
        public string Field;
        public Action<string> Type;
        public Action Enter;
        public Action Hold;
        public bool Toggle;
        public bool Unnamed;

        public Line(string text) => Text = text;
        public bool Plain => Taps.Count == 0 && Picks.Count == 0 && Swipes.Count == 0 && Type == null && !Toggle;

        public void Name(string name)
        {
            Unnamed = false;
            if (Type != null)
                (Field, Text) = (name, name + Text);
            else
                (Taps[0], Text) = ((name, Taps[0].Do), $"<{name}>" + Text);
        }
    }

    internal static class Program
    {
        private static readonly MainLoop Ui = new MainLoop();
        private static readonly Android.App.Instrumentation Os = new Android.App.Instrumentation();
        private static PelnoRio.Droid.FormsActivity Activity;
        private static Timer Gps;
        private static bool Away;

        private static int Main(string[] args)
        {
            string data = null, server = null;
            for (var i = 0; i < args.Length; i += 2)
            {
                var value = i + 1 < args.Length ? args[i + 1] : null;
                if (args[i] == "--data" && value != null) data = value;
                else if (args[i] == "--server" && value != null) server = value;
                else data = null;
            }
            if (data == null)
            {
                Console.Error.WriteLine("usage: Device --data DIR [--server URL]");
                return 2;
            }
            data = Path.GetFullPath(data);
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("HOME", data);
            if (server != null)
                new PreferencesImplementation().Set("PelnoRio.v1.ServicesBaseURL", server);

            Android.App.Application.SynchronizationContext = Ui;
            try
            {
                Ui.Run(() =>
                {
                    Os.CallApplicationOnCreate(new PelnoRio.Droid.MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer));
                    Activity = new PelnoRio.Droid.FormsActivity();
                    Os.CallActivityOnCreate(Activity, null);
                    Os.CallActivityOnStart(Activity);
                    // Android also calls OnPostCreate between OnStart and OnResume, and
                    // OnPostResume after OnResume; this host calls neither of them.
                    Os.CallActivityOnResume(Activity);
                });
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("The app crashed on start: " + e);
                return 1;
            }
            WindowManager.Instance.Changed += (s, e) => Ui.Touch();
            Print();

            string line;
            while ((line = Console.ReadLine()?.Trim()) != null)
            {
                if (line.Length == 0)
                    continue;
                if (Console.IsInputRedirected)
                    Console.WriteLine("> " + line);
                var verb = line.Split(' ')[0].ToLowerInvariant();
                var arg = line.Substring(verb.Length).Trim();
                if (verb == "quit")
                    break;
                try
                {
                    var error = Ui.Run(() => Act(verb, arg));
                    if (error != null)
                    {
                        Console.WriteLine("error: " + error);
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message);
                }
                if (Activity.IsFinishing)
                {
                    Ui.Run(() => { Os.CallActivityOnPause(Activity); Os.CallActivityOnStop(Activity); Os.CallActivityOnDestroy(Activity); });
                    Console.WriteLine("(the app closed)");
                    return 0;
                }
                Print();
            }
            Ui.Run(() => { Os.CallActivityOnPause(Activity); Os.CallActivityOnStop(Activity); });
            return 0;
        }

        // Waits until the main thread has been idle for half a second and the shown page is not
        // busy (at most 10 s), then prints the screen.
        private static void Print()
        {
            Ui.Touch();
            for (var end = Environment.TickCount64 + 10_000; Environment.TickCount64 < end;)
            {
                Thread.Sleep(100);
                if (Ui.QuietFor >= 500 && !Ui.Run(Busy))
                    break;
            }
            Console.Write(Ui.Run(Render));
        }

        // Busy: the page says so or shows a loading dialog, and no other dialog, app or permission
        // waits for the user.
        private static bool Busy() => Shown() is Page page
            && !WindowManager.Instance.Dialogs.Any(d => !(d is Android.App.ProgressDialog))
            && !Activities().Any(a => a.PendingResults.Count > 0 || a.PendingPermissionRequests.Count > 0)
            && (page.IsBusy || page.BindingContext?.GetType().GetProperty("IsBusy")?.GetValue(page.BindingContext) is true
                || WindowManager.Instance.Dialogs.Any() || MapLoading());

        // The native maps of the maps shown, asked for once; a shown map whose map isn't here yet.
        private static readonly Dictionary<Android.Gms.Maps.MapView, Android.Gms.Maps.GoogleMap> Maps = new Dictionary<Android.Gms.Maps.MapView, Android.Gms.Maps.GoogleMap>();

        private static bool MapLoading()
        {
            foreach (var view in Descendants(Shown()).Select(e => (Platform.GetRenderer(e) as GoogleMapsViewRenderer)?.Control).Where(v => v != null && !Maps.ContainsKey(v)))
            {
                Maps[view] = null;
                view.GetMapAsync(new OnMapReadyCallback(map => Maps[view] = map));
            }
            return Maps.ContainsValue(null);
        }

        private static string Render()
        {
            var text = new StringBuilder(Away ? "(the app is in the background)\n" : "");
            foreach (var line in Screen())
                text.AppendLine(line.Text);
            foreach (var dialog in WindowManager.Instance.Dialogs)
                foreach (var line in DialogLines(dialog))
                    text.AppendLine(line.Text);
            foreach (var toast in WindowManager.Instance.TakeToasts())
                text.AppendLine("toast: " + toast.Text);
            foreach (var intent in ((Android.App.ActivityManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.ActivityService)).TakeStarted())
                text.AppendLine("opened in another app: " + intent);
            foreach (var activity in Activities())
            {
                foreach (var permissions in activity.PendingPermissionRequests.Values)
                    text.AppendLine($"permission asked: {string.Join(", ", permissions)} (allow, deny)");
                if (activity.PendingResults.Count > 0)
                    text.AppendLine("waiting for the other app's answer (answer FILE..., cancel)");
            }
            return text.AppendLine().ToString();
        }

        // The page shown: the top modal page, else the main page, into navigation and flyout pages.
        private static Page Shown()
        {
            var page = FormsApp.Current?.MainPage;
            page = page?.Navigation.ModalStack.LastOrDefault() ?? page;
            while (true)
                switch (page)
                {
                    case NavigationPage navigation: page = navigation.CurrentPage; break;
                    case FlyoutPage flyout: page = flyout.IsPresented ? flyout.Flyout : flyout.Detail; break;
                    default: return page;
                }
        }

        private static IEnumerable<VisualElement> Descendants(Element e) => ((IElementController)e)?.LogicalChildren
            .SelectMany(c => Descendants(c).Prepend(c as VisualElement)).Where(c => c != null) ?? Enumerable.Empty<VisualElement>();

        // The app's activity and the one above it (Essentials' before the camera), which may wait
        // for another app's answer or the user's answer to a permission.
        private static IEnumerable<Android.App.Activity> Activities() => new[] { Xamarin.Essentials.Platform.CurrentActivity, Activity }.Where(a => a != null).Distinct();

        private static FlyoutPage Drawer() => FormsApp.Current?.MainPage?.Navigation.ModalStack.Count == 0 ? FormsApp.Current.MainPage as FlyoutPage : null;

        private static List<Line> Screen()
        {
            var page = Shown();
            if (page == null)
                return new List<Line> { new Line("(nothing shown)") };
            var lines = new List<Line> { new Line($"== {page.Title} ==") };
            var toolbar = new Line("toolbar:");
            // The drawer's button shows at the root of its detail (deeper, the back arrow does).
            if (Drawer() is FlyoutPage { IsPresented: false } drawer && (drawer.Detail as NavigationPage)?.Navigation.NavigationStack.Count is null or 1)
                AddTap(toolbar, "Menu", () => drawer.IsPresented = true);
            for (Element e = page; e != null; e = e.Parent)
                foreach (var item in (e as Page)?.ToolbarItems ?? Enumerable.Empty<ToolbarItem>())
                    AddTap(toolbar, item.Text ?? item.AutomationId ?? "icon", () => Enabled(item.IsEnabled, ((IMenuItemController)item).Activate));
            if (toolbar.Taps.Count > 0)
                lines.Add(toolbar);
            var content = new List<Line>();
            if (NavigationPage.GetTitleView(page) is View titleView)
                Walk(titleView, content);
            Walk(page, content);
            for (var i = 0; i + 1 < content.Count; i++)
                if (content[i].Toggle && content[i + 1].Plain)
                {
                    content[i].Text += " " + content[i + 1].Text;
                    content[i].Taps.Add((content[i + 1].Text, content[i].Taps[0].Do));
                    content.RemoveAt(i + 1);
                }
            // What has no name of its own is named after the label before it.
            string label = null;
            foreach (var line in content)
                if (line.Plain)
                    label = line.Text;
                else if (line.Unnamed)
                    line.Name(label ?? (line.Type != null ? "text" : "area"));
            content.ForEach(l => l.Text = "  " + l.Text);
            lines.AddRange(content);
            Number(lines);
            return lines;
        }

        private static void AddTap(Line line, string name, Action act)
        {
            line.Text += $" <{name}>";
            line.Taps.Add((name, act));
        }

        private static void Enabled(bool enabled, Action act)
        {
            if (!enabled)
                throw new InvalidOperationException("it is disabled");
            act();
        }

        private static Line Tap(string name, bool enabled, Action act)
        {
            var line = new Line((name == null ? "" : $"<{name}>") + (enabled ? "" : " (disabled)")) { Unnamed = name == null };
            line.Taps.Add((name, () => Enabled(enabled, act)));
            return line;
        }

        private static Line Field(VisualElement e, string name, string text, bool secret, Action<string> type)
        {
            name = name ?? e.AutomationId;
            var shown = secret ? new string('*', text?.Length ?? 0) : text;
            return new Line($"{name}: \"{shown}\"" + (e.IsEnabled ? "" : " (disabled)"))
                { Field = name, Unnamed = name == null, Type = value => Enabled(e.IsEnabled, () => type(value)) };
        }

        // Same names on one screen: the second and later are called "NAME #2", "NAME #3"...
        private static void Number(List<Line> lines)
        {
            var seen = new Dictionary<string, int>();
            int Count(string key) => seen[key] = seen.GetValueOrDefault(key) + 1;
            foreach (var line in lines)
            {
                if (line.Field != null && Count("field " + line.Field) is var n && n > 1)
                    (line.Text, line.Field) = (line.Text.Insert(line.Text.IndexOf(line.Field + ":", StringComparison.Ordinal) + line.Field.Length, " #" + n), line.Field + " #" + n);
                foreach (var (kind, targets) in new[] { ("tap ", line.Taps), ("swipe ", line.Swipes) })
                {
                    var counts = targets.Select(t => Count(kind + t.Name)).ToList();
                    for (var i = targets.Count - 1; i >= 0; i--)
                    {
                        var at = line.Text.LastIndexOf($"<{targets[i].Name}>", StringComparison.Ordinal);
                        if (counts[i] < 2 || at < 0)
                            continue;
                        var name = $"{targets[i].Name} #{counts[i]}";
                        line.Text = line.Text.Remove(at, targets[i].Name.Length + 2).Insert(at, $"<{name}>");
                        targets[i] = (name, targets[i].Do);
                    }
                }
            }
        }

        // Text on one line; icon-font glyphs (private use area) are left out, but for the few that
        // show a state (check, favourite star, error).
        private static readonly Dictionary<char, char> Glyphs = new Dictionary<char, char> { ['\uF058'] = '✓', ['\uF00C'] = '✓', ['\uF005'] = '★', ['\uF06A'] = '!' };

        private static string Clean(string text) => text == null ? null
            : string.Join(" / ", new string(text.Select(c => Glyphs.GetValueOrDefault(c, c)).Where(c => c < '\uE000' || c > '\uF8FF').ToArray())
                .Split('\n').Select(t => t.Trim()).Where(t => t.Length > 0));

        // What a tap target is called: its text, or "icon f017" for an icon-font glyph alone.
        private static string Caption(string text) => Clean(text) is { Length: > 0 } clean ? clean
            : string.IsNullOrWhiteSpace(text) ? null : $"icon {(int)text.Trim()[0]:x4}";

        private static void Walk(Element element, List<Line> lines)
        {
            if (element is VisualElement { IsVisible: false })
                return;
            var enabled = (element as VisualElement)?.IsEnabled ?? true;
            switch (element)
            {
                case Button b:
                    lines.Add(Tap(Caption(b.Text) ?? b.AutomationId, enabled, ((IButtonController)b).SendClicked));
                    return;
                case Seldenor.CheckBox.Core.CheckBox c:
                    lines.Add(Toggle(c.IsToggled, enabled, () => Press(c)));
                    return;
                case Switch s:
                    lines.Add(Toggle(s.IsToggled, enabled, () => s.IsToggled = !s.IsToggled));
                    return;
                case Xamarin.Forms.CheckBox c:
                    lines.Add(Toggle(c.IsChecked, enabled, () => c.IsChecked = !c.IsChecked));
                    return;
                case Entry e:
                    var entry = Field(e, e.Placeholder, e.Text, e.IsPassword, v => e.Text = v);
                    entry.Enter = () => Enabled(e.IsEnabled, ((IEntryController)e).SendCompleted);
                    lines.Add(entry);
                    return;
                case Editor e:
                    lines.Add(Field(e, e.Placeholder, e.Text, false, v => e.Text = v));
                    return;
                case SearchBar e:
                    lines.Add(Field(e, e.Placeholder, e.Text, false, v => e.Text = v));
                    return;
                case DatePicker d:
                    lines.Add(Field(d, d.AutomationId ?? "date", d.Date.ToString("yyyy-MM-dd"), false, v => d.Date = DateTime.Parse(v, CultureInfo.InvariantCulture)));
                    return;
                case Picker p:
                    var picker = new Line($"{p.Title ?? p.AutomationId ?? "choice"}: \"{p.SelectedItem}\" (pick: {string.Join(" | ", p.Items)})");
                    for (var i = 0; i < p.Items.Count; i++)
                    {
                        var index = i;
                        picker.Picks.Add((p.Items[i], () => Enabled(p.IsEnabled, () => p.SelectedIndex = index)));
                    }
                    lines.Add(picker);
                    return;
                case SegmentedControl s:
                    var segments = new Line("segments:");
                    for (var i = 0; i < s.Children.Count; i++)
                    {
                        var index = i;
                        segments.Text += i == s.SelectedSegment ? $" [{s.Children[i].Text}]" : $" {s.Children[i].Text}";
                        segments.Taps.Add((s.Children[i].Text, () => Enabled(s.IsEnabled, () => s.SelectedSegment = index)));
                    }
                    lines.Add(segments);
                    return;
                case ActivityIndicator a:
                    if (a.IsRunning)
                        lines.Add(new Line("(working...)"));
                    return;
                case Label l:
                    var text = l.Text ?? l.FormattedText?.ToString();
                    if (l is ExtendedLabel { TapCommand: { } } || Tappable(l))
                        lines.Add(Tap(Caption(text), enabled, () => Press(l)));
                    else if (Clean(text) is { Length: > 0 } clean)
                        lines.Add(new Line(clean));
                    return;
                case Xamarin.Forms.ListView list:
                    if (((IListViewController)list).HeaderElement is Element header)
                        Walk(header, lines);
                    var cells = list.TemplatedItems.Cast<Cell>().ToList();
                    for (var i = 0; i < cells.Count; i++)
                    {
                        var (index, cell) = (i, cells[i]);
                        Row(cell is ViewCell v ? v.View : null, (cell as TextCell)?.Text, enabled, () => list.NotifyRowTapped(index, cell), lines);
                    }
                    return;
                case SelectableItemsView items:
                    View Show(DataTemplate template, object item)
                    {
                        template = template is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : template;
                        var shown = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                        shown.BindingContext = item;
                        shown.Parent = items;
                        return shown;
                    }
                    var source = items.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    if (source.Count == 0 && items.EmptyView is View empty)
                    {
                        empty.Parent = items;
                        Walk(empty, lines);
                    }
                    else if (source.Count == 0 && items.EmptyView != null)
                        lines.Add(new Line(items.EmptyView.ToString()));
                    // A grouped list: each group's header, then its rows.
                    var grouped = items is GroupableItemsView { IsGrouped: true } groups ? groups : null;
                    foreach (var item in grouped == null ? source : source.SelectMany(g => ((IEnumerable)g).Cast<object>().Prepend(new Grouped(g))))
                    {
                        if (item is Grouped group)
                        {
                            Walk(Show(grouped.GroupHeaderTemplate, group.Group), lines);
                            continue;
                        }
                        var view = Show(items.ItemTemplate, item);
                        var mark = items.SelectionMode != SelectionMode.Multiple ? null : items.SelectedItems.Contains(item) ? "[x]" : "[ ]";
                        if (items.SelectionMode == SelectionMode.None)
                            Walk(view, lines);
                        else
                            Row(view, mark, enabled, () =>
                            {
                                if (items.SelectionMode == SelectionMode.Single)
                                    items.SelectedItem = item;
                                else if (!items.SelectedItems.Remove(item))
                                    items.SelectedItems.Add(item);
                            }, lines);
                    }
                    return;
                case SwipeView swipe:
                    Row(swipe, null, enabled, null, lines);
                    return;
                case PelnoRio.UI.Views.GoogleMaps.GoogleMapsView map when (Platform.GetRenderer(map) as GoogleMapsViewRenderer)?.Control is { } mapView
                                                                            && Maps.GetValueOrDefault(mapView) is { } nativeMap:
                    foreach (var marker in nativeMap.Markers)
                        lines.Add(new Line($"map marker: {marker.Title}" + (marker.Icon == null ? " (the map's pin)" : $" (its icon, {marker.Icon.Bitmap.Width}x{marker.Icon.Bitmap.Height})")));
                    return;
                case View v when Tappable(v):
                    Row(v, null, enabled, () => Press(v), lines, Hold(v));
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Walk(child, lines);
        }

        private static bool Tappable(View v) => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        private static Line Toggle(bool on, bool enabled, Action flip)
        {
            var line = new Line((on ? "[x]" : "[ ]") + (enabled ? "" : " (disabled)")) { Toggle = true };
            line.Taps.Add((line.Text, () => Enabled(enabled, flip)));
            return line;
        }

        private sealed record Grouped(object Group);

        // A list row, tappable view or swipe view: its plain texts joined make the row's text, which
        // names what in it has no name of its own (the first of those stands for a row that can't
        // be tapped, as the first target does for one without text); what in it can be tapped or
        // typed into stays a line of its own, after the row. The row's swipe items show on its line.
        private static void Row(View view, string text, bool enabled, Action tap, List<Line> lines, Action hold = null)
        {
            var inner = new List<Line>();
            if (view != null)
                foreach (var child in ((IElementController)view).LogicalChildren)
                    Walk(child, inner);
            if (view is Label l)
                inner.Add(new Line(Clean(l.Text ?? l.FormattedText?.ToString())));
            text = string.Join(" | ", new[] { text }.Concat(inner.Where(i => i.Plain).Select(i => i.Text)).Where(t => !string.IsNullOrEmpty(t)));
            var unnamed = text.Length > 0 ? inner.Where(i => i.Unnamed).ToList() : new List<Line>();
            unnamed.ForEach(i => i.Name(text));
            var row = tap != null ? Tap(text.Length > 0 ? text : null, enabled, tap)
                : unnamed.FirstOrDefault() ?? (text.Length > 0 ? null : inner.FirstOrDefault(i => !i.Plain)) ?? new Line(text);
            row.Hold = hold;
            foreach (var item in view is SwipeView swipe ? swipe.LeftItems.Concat(swipe.RightItems).OfType<SwipeItem>().Where(i => i.IsVisible) : Enumerable.Empty<SwipeItem>())
            {
                var name = Caption(item.Text) ?? Caption((item.IconImageSource as FontImageSource)?.Glyph) ?? "item";
                row.Text += (row.Swipes.Count == 0 ? " swipe:" : "") + $" <{name}>";
                row.Swipes.Add((name, () => Enabled(view.IsEnabled && item.IsEnabled, ((ISwipeItem)item).OnInvoked)));
            }
            if ((row.Unnamed || row.Text.Length > 0) && !inner.Contains(row))
                lines.Add(row);
            lines.AddRange(inner.Where(i => !i.Plain));
        }

        // A long press on a row of a Telerik list: the native list's item long click at its position.
        private static Action Hold(View row)
        {
            if (!(row.Parent?.Parent?.Parent is Telerik.XamarinForms.DataControls.RadListView list)
                || !(Platform.GetRenderer(list) is Telerik.XamarinForms.DataControlsRenderer.Android.ListViewRenderer renderer))
                return null;
            var position = ((Layout<View>)row.Parent).Children.Where(c => !(c.BindingContext is Telerik.XamarinForms.DataControls.ListView.GroupHeaderContext)).ToList().IndexOf(row);
            return () => renderer.Control.ListView.PerformItemLongClick(position);
        }

        // A tap as the user gives it: a touch on the element's native view; when no native view
        // takes it, the element's tap gestures (what Forms' platform does for them).
        private static void Press(VisualElement e)
        {
            var renderer = Platform.GetRenderer(e);
            var view = renderer?.GetType().GetProperties().FirstOrDefault(p => p.Name == "Control")?.GetValue(renderer) as AView ?? renderer?.View;
            var t = Environment.TickCount64;
            if (view != null && view.DispatchTouchEvent(MotionEvent.Obtain(t, t, MotionEventActions.Down, 1, 1, 0))
                             && view.DispatchTouchEvent(MotionEvent.Obtain(t, t + 60, MotionEventActions.Up, 1, 1, 0)))
                return;
            foreach (var gesture in ((View)e).GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                gesture.SendTapped((View)e);
            // A view the host shows without a renderer (a navigation title view): its renderer's tap.
            if (renderer == null && e is ExtendedLabel { TapCommand: { } command } label && command.CanExecute(label.TapCommandParameter))
                command.Execute(label.TapCommandParameter);
        }

        private static IEnumerable<Line> DialogLines(Android.App.Dialog dialog)
        {
            var alert = dialog as AlertDialog;
            if (dialog is Android.App.ProgressDialog)
            {
                var loading = new Line("loading: " + alert.Message);
                foreach (var choice in alert.Choices)
                    AddTap(loading, choice, () => alert.Press(choice));
                yield return loading;
                yield break;
            }
            yield return new Line($"-- dialog: {dialog.Title} --");
            if (!string.IsNullOrEmpty(alert?.Message))
                yield return new Line("   " + alert.Message.Replace("\n", "\n   "));
            if (alert?.View is Android.Widget.EditText edit)
                yield return new Line($"   {edit.Hint ?? "text"}: \"{edit.Text}\"") { Field = edit.Hint ?? "text", Type = v => edit.Text = v };
            if (dialog is Android.App.DatePickerDialog date)
                yield return new Line($"   date: {date.Date:yyyy-MM-dd}") { Field = "date", Type = v => { var d = DateTime.Parse(v, CultureInfo.InvariantCulture); date.UpdateDate(d.Year, d.Month - 1, d.Day); } };
            if (dialog is Android.App.TimePickerDialog time)
                yield return new Line($"   time: {time.HourOfDay:00}:{time.Minute:00}") { Field = "time", Type = v => { var d = TimeSpan.Parse(v, CultureInfo.InvariantCulture); time.UpdateTime(d.Hours, d.Minutes); } };
            var buttons = new Line("  ");
            foreach (var choice in alert?.Choices ?? Enumerable.Empty<string>())
            {
                AddTap(buttons, choice, () => alert.Press(choice));
                buttons.Picks.Add(buttons.Taps.Last());
            }
            yield return buttons;
        }

        private static string Act(string verb, string arg)
        {
            var dialog = WindowManager.Instance.Dialogs.LastOrDefault();
            var lines = dialog != null ? DialogLines(dialog).ToList() : Screen();
            (string Name, Action Do) Find(IEnumerable<(string Name, Action Do)> targets)
            {
                var all = targets.Where(t => !string.IsNullOrEmpty(t.Name)).ToList();
                return all.FirstOrDefault(t => string.Equals(t.Name, arg, StringComparison.OrdinalIgnoreCase)) is { Do: { } } exact ? exact
                    : all.FirstOrDefault(t => arg.Length > 0 && t.Name.Contains(arg, StringComparison.OrdinalIgnoreCase));
            }
            switch (verb)
            {
                case "tap":
                case "pick":
                    var taps = lines.SelectMany(l => l.Taps);
                    var picks = lines.SelectMany(l => l.Picks);
                    var target = verb == "tap" ? Find(taps).Do ?? Find(picks).Do : Find(picks).Do ?? Find(taps).Do;
                    if (target == null)
                        return $"nothing to {verb} named \"{arg}\"" + (dialog != null ? " in the dialog" : "");
                    target();
                    return null;
                case "swipe":
                case "hold":
                    var found = Find(verb == "swipe" ? lines.SelectMany(l => l.Swipes) : lines.Where(l => l.Hold != null).Select(l => (l.Taps[0].Name, l.Hold))).Do;
                    if (found == null)
                        return $"nothing to {verb} named \"{arg}\"";
                    found();
                    return null;
                case "type":
                case "enter":
                    // The field whose whole name begins the line, else one whose name holds the
                    // words before the text's last word (enter: holds them all).
                    var fields = lines.Where(l => l.Field != null).ToList();
                    var field = fields.Where(l => arg.Equals(l.Field, StringComparison.OrdinalIgnoreCase) || arg.StartsWith(l.Field + " ", StringComparison.OrdinalIgnoreCase))
                        .OrderByDescending(l => l.Field.Length).FirstOrDefault();
                    var text = field == null ? null : arg.Substring(field.Field.Length).Trim();
                    var part = verb == "enter" ? arg : arg.Substring(0, Math.Max(0, arg.LastIndexOf(' ')));
                    if (field == null && part.Length > 0)
                        (field, text) = (fields.FirstOrDefault(l => l.Field.Contains(part, StringComparison.OrdinalIgnoreCase)), arg.Substring(part.Length).Trim());
                    if (field == null || verb == "enter" && field.Enter == null)
                        return $"no field for \"{arg}\"";
                    if (verb == "type")
                        field.Type(text);
                    else
                        field.Enter();
                    return null;
                case "answer":
                case "cancel":
                    var waiting = Activities().FirstOrDefault(a => a.PendingResults.Count > 0);
                    if (waiting == null)
                        return "no app waits for an answer";
                    var request = waiting.PendingResults.First();
                    var files = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Path.GetFullPath).ToList();
                    if (verb == "answer" && (files.Count == 0 || files.Any(f => !File.Exists(f))))
                        return "answer takes the files of this machine that the other app gives";
                    Intent result = null;
                    // The camera writes the photo where the app asked; a picker gives the files back.
                    if (verb == "answer" && request.Value.Extras?.Get(MediaStore.ExtraOutput) is Android.Net.Uri output)
                        using (var photo = waiting.ContentResolver.OpenOutputStream(output))
                        using (var file = File.OpenRead(files[0]))
                            file.CopyTo(photo);
                    else if (verb == "answer")
                    {
                        var uris = files.Select(f => Android.Net.Uri.FromFile(new Java.IO.File(f))).ToList();
                        var clip = new ClipData("files", new ClipData.Item(uris[0]));
                        uris.Skip(1).ToList().ForEach(u => clip.AddItem(new ClipData.Item(u)));
                        result = uris.Count == 1 ? new Intent { Data = uris[0] } : new Intent { ClipData = clip };
                    }
                    Os.CallActivityOnActivityResult(waiting, request.Key, verb == "answer" ? Result.Ok : Result.Canceled, result);
                    return null;
                case "allow":
                case "deny":
                    var asking = Activities().FirstOrDefault(a => a.PendingPermissionRequests.Count > 0);
                    if (asking == null)
                        return "no permission is asked for";
                    var (code, permissions) = asking.PendingPermissionRequests.First();
                    Os.CallActivityOnRequestPermissionsResult(asking, code, permissions, permissions.Select(_ => verb == "allow" ? Permission.Granted : Permission.Denied).ToArray());
                    return null;
                case "revoke":
                    // The user turns the permission off in the phone's settings for the app.
                    Os.RevokeRuntimePermission(arg.Contains('.') ? arg : "android.permission." + arg.ToUpperInvariant());
                    return null;
                case "position":
                    // The phone's GPS fix, every second, and the address its geocoder knows there.
                    var parts = arg.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length < 2 || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                                         || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
                        return "position LATITUDE LONGITUDE [POSTAL-CODE TOWN]";
                    var locations = (LocationManager)Android.App.Application.Context.GetSystemService(Context.LocationService);
                    locations.AddTestProvider(LocationManager.GpsProvider);
                    if (parts.Length > 2)
                        Geocoder.AddTestAddress(new Address { Latitude = latitude, Longitude = longitude, PostalCode = parts[2], Locality = parts.ElementAtOrDefault(3) });
                    Gps?.Dispose();
                    Gps = new Timer(_ => locations.SetTestProviderLocation(LocationManager.GpsProvider,
                        new Location(LocationManager.GpsProvider) { Latitude = latitude, Longitude = longitude, Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }), null, 0, 1000);
                    return null;
                case "leave":
                case "return":
                    if (Away == (verb == "leave"))
                        return verb == "leave" ? "the app is in the background" : "the app is in front";
                    Away = verb == "leave";
                    if (Away)
                    {
                        // Android also calls OnSaveInstanceState when the user sends an activity
                        // to the background; this host calls only OnPause and OnStop.
                        Os.CallActivityOnPause(Activity);
                        Os.CallActivityOnStop(Activity);
                    }
                    else
                    {
                        Os.CallActivityOnRestart(Activity);
                        Os.CallActivityOnStart(Activity);
                        Os.CallActivityOnResume(Activity);
                    }
                    return null;
                case "drop":
                    var dropped = Path.GetFullPath(arg);
                    var dropOn = Descendants(Shown()).FirstOrDefault(e => e.Effects.OfType<PelnoRio.UI.Effects.MultitaskingDropEffect>().Any());
                    var view = dropOn == null ? null : Platform.GetRenderer(dropOn)?.View;
                    if (!File.Exists(dropped) || view == null || !view.DispatchDragEvent(new DragEvent(DragAction.Started, null)))
                        return "drop takes a file of this machine, on a page that takes it";
                    // Android sends a drag-entered event and location events to the view before
                    // the drop and a drag-ended event after it; this host sends only the start and
                    // the drop.
                    view.DispatchDragEvent(new DragEvent(DragAction.Drop, new ClipData("files", new ClipData.Item(Android.Net.Uri.FromFile(new Java.IO.File(dropped))))));
                    return null;
                case "back":
                    if (dialog != null)
                        dialog.DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.Back));
                    else if (Drawer() is FlyoutPage { IsPresented: true } drawer)
                        drawer.IsPresented = false;
                    else
                        Activity.OnBackPressed();
                    return null;
                default:
                    return $"unknown action \"{verb}\" (tap, type, pick, swipe, hold, enter, answer, cancel, allow, deny, revoke, position, leave, return, drop, back, quit)";
            }
        }
    }

    // Android's main thread: one thread working off its queue in order. QuietFor is how long it
    // has had no work from the app.
    internal sealed class MainLoop : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Call, object State, bool App)> _queue =
            new BlockingCollection<(SendOrPostCallback, object, bool)>();
        private int _pending;
        private long _lastWork = Environment.TickCount64;

        public MainLoop() => new Thread(Loop) { IsBackground = true, Name = "main" }.Start();

        public long QuietFor => Volatile.Read(ref _pending) > 0 ? 0 : Environment.TickCount64 - Interlocked.Read(ref _lastWork);

        public void Touch() => Interlocked.Exchange(ref _lastWork, Environment.TickCount64);

        public override void Post(SendOrPostCallback d, object state) => Enqueue(d, state, true);
        public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));
        public override SynchronizationContext CreateCopy() => this;

        private void Enqueue(SendOrPostCallback d, object state, bool app)
        {
            if (app)
                Interlocked.Increment(ref _pending);
            _queue.Add((d, state, app));
        }

        // Runs f on the main thread and waits for it (inline when called from there).
        public T Run<T>(Func<T> f)
        {
            if (Current == this)
                return f();
            T result = default;
            ExceptionDispatchInfo error = null;
            using var done = new ManualResetEventSlim();
            Enqueue(_ =>
            {
                try { result = f(); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                finally { done.Set(); }
            }, null, false);
            done.Wait();
            Touch();
            error?.Throw();
            return result;
        }

        public void Run(Action a) => Run(() => { a(); return 0; });

        private void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (call, state, app) in _queue.GetConsumingEnumerable())
            {
                // An exception from queued work is only printed and the loop goes on, unlike
                // Android, where an exception left unhandled on the main thread ends the app.
                try { call(state); }
                catch (Exception e) { Console.Error.WriteLine("main thread: " + e); }
                if (app)
                {
                    Touch();
                    Interlocked.Decrement(ref _pending);
                }
            }
        }
    }
}
