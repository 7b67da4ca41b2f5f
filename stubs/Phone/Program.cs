// Stand-in for the Android OS and the phone: starts DogTracks as Android does, shows its screen as text and takes the user's touches, GPS fixes and app switches from stdin.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using Android.Content;
using Android.Runtime;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using App = Microsoft.Maui.Controls.Application;

namespace Phone;

public static class Program
{
    const string Help = "commands: screen | tap NAME-or-TEXT (#N: row N) | type NAME TEXT | enter NAME | refresh | scroll [L] | back | menu | tab N | answer TEXT | gps LAT LON [ACCURACY] | pick PATH | open URI | wait SECONDS | sleep | resume | quit";
    static readonly UiLoop Loop = new();
    static readonly BlockingCollection<Action> Commands = new();
    static DogTracks.MainActivity _activity;
    static bool _off, _background;
    static ItemsView _scrolled; // the list the user scrolled last: the screen shows its last rows

    public static int Main(string[] args)
    {
        string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dogtracks-phone"), link = null;
        var prefs = new List<string>();
        for (var i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else if (args[i] == "--pref" && i + 1 < args.Length) prefs.Add(args[++i]);
            else if (args[i].StartsWith("--")) { Console.Error.WriteLine("usage: Phone [--data DIR] [--pref key=value]... [intent-uri]"); return 2; }
            else link = args[i];
        }

        // The app's private folder: on Android AppDataDirectory, Personal and LocalApplicationData are all its files folder.
        data = Directory.CreateDirectory(Path.GetFullPath(data)).FullName;
        FileSystem.AppDataDirectory = data;
        Environment.SetEnvironmentVariable("HOME", data);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
        Directory.CreateDirectory(Path.Combine(data, "Documents")); // MyDocuments (ImageHelper's local images)
        foreach (var pref in prefs.Where(p => p.IndexOf('=') > 0))
            Preferences.Set(pref[..pref.IndexOf('=')], pref[(pref.IndexOf('=') + 1)..]);
        // The app's process owns its culture settings (DbServiceBase changes the number format).
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = (CultureInfo)CultureInfo.CurrentCulture.Clone();

        SynchronizationContext.SetSynchronizationContext(Loop);
        MainThread.Post = Loop.Work.Add;
        MainThread.IsOnLoop = () => Thread.CurrentThread == Loop.Thread;
        Console.WriteLine($"[phone] data folder {data}");
        try
        {
            new DogTracks.MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();
            App.Current.QuitRequested += (_, _) => Commands.Add(() => _off = true);
            _activity = new DogTracks.MainActivity { Intent = LaunchIntent(link) };
            _activity.Create(null);
            App.Current.SendStart();
        }
        catch (Exception ex)
        {
            Console.WriteLine($"[phone] the app stopped while starting: {ex}");
            return 1;
        }
        Loop.Drain();
        Show();

        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;)
                if (line.Trim() is { Length: > 0 } command) Commands.Add(() => Execute(command));
            Commands.Add(() => _off = true);
        }) { IsBackground = true }.Start();
        while (!_off)
        {
            BlockingCollection<Action>.TakeFromAny(new[] { Loop.Work, Commands }, out var next);
            Loop.Run(next);
        }
        Console.WriteLine("[phone] the app is closed");
        Environment.Exit(0); // the app's own threads and timers end with the process
        return 0;
    }

    /// <summary>The launcher's intent, or a link or file the user opened with the app.</summary>
    static Intent LaunchIntent(string link)
    {
        if (link == null) return new Intent(Intent.ActionMain);
        if (File.Exists(link))
        {
            // A file opened from the phone's files app arrives as a document URI that a provider serves.
            var uri = "content://com.android.externalstorage.documents/document/primary%3A" + Uri.EscapeDataString(Path.GetFileName(link));
            ContentResolver.Documents[uri] = Path.GetFullPath(link);
            link = uri;
        }
        return new Intent(Intent.ActionView, Android.Net.Uri.Parse(link));
    }

    static void Execute(string line)
    {
        Console.WriteLine($"> {line}");
        var parts = line.Split(' ', 2);
        var (verb, arg, shell, popup) = (parts[0].ToLowerInvariant(), parts.Length > 1 ? parts[1].Trim() : "", Shell.Current, Popup.Open.LastOrDefault());
        if (_background && verb is "tap" or "type" or "enter" or "refresh" or "scroll" or "back" or "menu" or "tab" or "answer")
        {
            Console.WriteLine("[phone] the app is in the background: resume it first");
            return;
        }
        switch (verb)
        {
            case "screen": Show(); return;
            case "quit": _off = true; return;
            case "tap": Tap(arg, Scope()); break;
            case "answer" when popup == null: Console.WriteLine("[phone] no dialog is open"); break;
            case "answer":
                if (Find(arg, new[] { popup }, e => e is Button) is { } button) Activate(button);
                else if (arg.Equals("dismiss", StringComparison.OrdinalIgnoreCase)) popup.SendDismissed();
                else Tap(arg, new() { popup });
                break;
            case "type":
                var (name, text) = (arg.Split(' ', 2)[0], arg.Contains(' ') ? arg[(arg.IndexOf(' ') + 1)..] : "");
                switch (Find(name, Scope(), e => e is InputView or Picker or Slider || Beside(e, c => c is Slider) != null))
                {
                    case InputView input: input.Text = text; break;
                    case Slider slider: slider.Value = double.Parse(text, CultureInfo.InvariantCulture); break;
                    case Label caption when Beside(caption, c => c is Slider) is Slider captioned: // a slider by its caption: type CAPTION VALUE
                        captioned.Value = double.Parse(text, CultureInfo.InvariantCulture);
                        break;
                    case Picker picker:
                        var items = picker.Items.ToList();
                        var exact = items.FindIndex(t => t.Equals(text, StringComparison.OrdinalIgnoreCase));
                        picker.SelectedIndex = exact >= 0 ? exact : items.FindIndex(t => t.Contains(text, StringComparison.OrdinalIgnoreCase));
                        break;
                    default: Console.WriteLine($"[phone] no field '{name}'"); break;
                }
                break;
            case "enter":
                if (Find(arg, Scope(), e => e is InputView) is { } field) (field as Entry)?.SendCompleted();
                else Console.WriteLine($"[phone] no field '{arg}'");
                break;
            case "refresh":
                if (Scope().SelectMany(Visible).OfType<RefreshView>().FirstOrDefault() is { } pull) pull.IsRefreshing = true;
                else Console.WriteLine("[phone] nothing to pull down here");
                break;
            case "scroll": // a finger drags the list (the L-th on the screen, as #L:N counts them) to its last row
                var lists = Scope().SelectMany(Visible).OfType<ItemsHost>().ToList();
                // The scroll event here carries only LastVisibleItemIndex, set to the last row.
                // Its other fields, such as FirstVisibleItemIndex and the deltas that MAUI fills
                // from a real drag, stay 0.
                if ((arg == "" ? lists.FirstOrDefault(l => l is ItemsView) : int.TryParse(arg, out var at) ? lists.ElementAtOrDefault(at) : null) is ItemsView { ItemViews.Count: > 0 } scrolled)
                    (_scrolled = scrolled).SendScrolled(new ItemsViewScrolledEventArgs { LastVisibleItemIndex = scrolled.ItemViews.Count - 1 });
                else Console.WriteLine($"[phone] no list to scroll{(arg == "" ? "" : $" '{arg}'")}");
                break;
            case "back" when popup != null:
                if (popup.CanBeDismissedByTappingOutsideOfPopup) popup.SendDismissed();
                else Console.WriteLine("[phone] the dialog stays open: answer it");
                break;
            case "back":
                if (shell?.SendBackButtonPressed() ?? App.Current.MainPage?.SendBackButtonPressed() ?? false) break;
                Console.WriteLine("[phone] back on the first page: the app goes to the background");
                _background = true;
                App.Current.SendSleep();
                break;
            case "menu" or "tab" when popup != null: Console.WriteLine("[phone] a dialog covers the screen: answer it first"); break;
            case "menu" when shell == null: Console.WriteLine("[phone] the page has no menu"); break;
            case "menu": shell.FlyoutIsPresented = true; break;
            case "tab":
                var tabs = shell?.CurrentItem?.Items;
                if (tabs == null || !int.TryParse(arg, out var n) || n < 0 || n >= tabs.Count) { Console.WriteLine($"[phone] no tab '{arg}'"); break; }
                shell.FlyoutIsPresented = false;
                shell.CurrentItem.CurrentItem = tabs[n];
                break;
            case "gps":
                var v = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => double.TryParse(s, CultureInfo.InvariantCulture, out var d) ? d : double.NaN).ToArray();
                if (v.Length < 2 || v.Any(double.IsNaN)) { Console.WriteLine("[phone] gps LAT LON [ACCURACY]"); return; }
                // A fix typed without ACCURACY always reports 5, where a real GPS reports its own
                // accuracy with each fix.
                Android.Locations.LocationManager.PushFix(v[0], v[1], v.Length > 2 ? (float)v[2] : 5);
                break;
            case "pick":
                MediaPicker.PickedFile = arg.Length == 0 ? null : Path.GetFullPath(arg);
                Console.WriteLine($"[phone] the next photo picked is {MediaPicker.PickedFile ?? "none"}");
                return;
            case "open":
                _activity.NewIntent(new Intent(Intent.ActionView, Android.Net.Uri.Parse(arg)));
                if (_background) { _background = false; App.Current.SendResume(); }
                break;
            case "wait": Loop.Drain(int.TryParse(arg, out var sec) ? sec * 1000 : 1000); break;
            case "sleep" when !_background: _background = true; App.Current.SendSleep(); break;
            case "resume" when _background: _background = false; App.Current.SendResume(); break;
            case "sleep" or "resume": Console.WriteLine($"[phone] the app is already {(_background ? "in the background" : "on the screen")}"); return;
            default: Console.WriteLine(Help); return;
        }
        Loop.Drain();
        Show();
    }

    // ---- touches: on the top dialog, else the open menu, else the page and its toolbar

    static List<Element> Scope()
    {
        if (Popup.Open.LastOrDefault() is { } popup) return new() { popup };
        var shell = Shell.Current;
        if (shell?.FlyoutIsPresented == true)
            return new[] { shell.FlyoutHeader as Element }.Concat(shell.FlyoutItems.Select(i => i is MenuShellItem m ? m.MenuItem : (Element)i)).Where(e => e != null).ToList();
        var page = CurrentPage();
        return page == null ? new() : new List<Element> { page }.Concat(page.ToolbarItems).ToList();
    }

    static Page CurrentPage() => Shell.Current?.CurrentPage ?? App.Current?.MainPage;

    static IEnumerable<Element> Visible(Element e) => e is VisualElement { IsVisible: false } ? Enumerable.Empty<Element>()
        : new[] { e }.Concat(e.LogicalChildren.Where(c => c is not ToolbarItem).SelectMany(Visible));

    static string TextOf(Element e) => e switch
    {
        Label l => l.Text ?? l.FormattedText?.ToString(),
        Button b => b.Text,
        MenuItem m => m.Text ?? m.IconImageSource?.ToString(),
        ImageButton ib => ib.Source?.ToString(),
        InputView i => i.Placeholder ?? i.Text,
        Picker p => p.Title,
        BaseShellItem s => s.Title,
        Pin p => p.Label,
        _ => null,
    };

    /// <summary>The element whose x:Name or text is KEY: exact first, then the first whose text contains it.</summary>
    static Element Find(string key, IEnumerable<Element> roots, Func<Element, bool> filter = null)
    {
        // Elements are matched by x:Name or text among the visible ones, not by a position on the
        // screen. A control covered by another one can still be tapped, and IsEnabled is not
        // checked here.
        var all = roots.SelectMany(Visible).Where(e => filter?.Invoke(e) ?? true).ToList();
        bool Is(string s) => s?.Trim().Equals(key, StringComparison.OrdinalIgnoreCase) == true;
        return all.FirstOrDefault(e => Is(e.StyleId)) ?? all.FirstOrDefault(e => Is(TextOf(e)))
            ?? all.FirstOrDefault(e => TextOf(e)?.Contains(key, StringComparison.OrdinalIgnoreCase) == true);
    }

    static void Tap(string key, List<Element> scope)
    {
        var row = key.StartsWith('#') && int.TryParse(key[1..], out var r) ? r : -1;
        var target = row < 0 ? Find(key, scope) : scope.SelectMany(Visible).OfType<ItemsHost>().FirstOrDefault(l => l.ItemViews.Count > row)?.ItemViews[row];
        if (key.StartsWith('#') && key.Split(':') is [var l, var n] && int.TryParse(l[1..], out var list) && int.TryParse(n, out row)) // #L:N: row N of the L-th list
            target = scope.SelectMany(Visible).OfType<ItemsHost>().ElementAtOrDefault(list)?.ItemViews.ElementAtOrDefault(row);
        if (target != null) Activate(target);
        else Console.WriteLine($"[phone] nothing called '{key}' on the screen");
    }

    /// <summary>A finger on the element: the nearest thing under it that reacts (button, gesture, list row, menu entry, pin);
    /// for a label that does not react, the control beside it in its grid row (a check box's caption, also inside a view like PremiumCheckbox).</summary>
    static void Activate(Element target)
    {
        if (!Reacts(target) && Beside(target, c => Visible(c).Any(Reacts)) is { } beside)
            target = Visible(beside).First(Reacts);
        for (var e = target; e != null && e is not Page; e = e.Parent)
        {
            switch (e)
            {
                case Button b: b.SendClicked(); return;
                case ImageButton ib: ib.SendClicked(); return;
                case CheckBox cb when !cb.GestureRecognizers.OfType<TapGestureRecognizer>().Any(): cb.IsChecked = !cb.IsChecked; return; // else its tap handler decides
                case Pin pin: pin.SendMarkerClick(); return;
                case MenuItem m:
                    if (Shell.Current is { FlyoutIsPresented: true } s) s.FlyoutIsPresented = false;
                    m.SendClicked();
                    return;
                case ShellItem item when item.Parent is Shell shell:
                    shell.FlyoutIsPresented = false;
                    shell.CurrentItem = item;
                    return;
                case View v when v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() is { Count: > 0 } taps:
                    taps.ForEach(t => t.SendTapped(v));
                    return;
                case View v when v.Parent is ItemsHost list && list.ItemViews.Contains(v):
                    if (list is ListView lv) lv.SendItemTapped(list.GetItemOfView(v));
                    else if (list is SelectableItemsView { SelectionMode: not SelectionMode.None } sel) sel.SelectedItem = list.GetItemOfView(v);
                    else continue;
                    return;
            }
        }
        Console.WriteLine($"[phone] '{TextOf(target) ?? target.StyleId}' does not react to a tap");
    }

    /// <summary>For a label, the control beside it in its grid row that MATCH accepts.</summary>
    static Element Beside(Element label, Func<Element, bool> match) => label is Label && label.Parent is Grid grid
        ? grid.LogicalChildren.FirstOrDefault(c => c != label && Grid.GetRow(c) == Grid.GetRow(label) && match(c)) : null;

    static bool Reacts(Element e) => e is Button or ImageButton or CheckBox or Pin or MenuItem
        || e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

    // ---- the screen as text

    static void Show()
    {
        var (shell, page, sb) = (Shell.Current, CurrentPage(), new StringBuilder());
        sb.AppendLine($"== {page?.Title} [{page?.GetType().Name}] ==");
        if (shell?.CurrentItem?.Items.Count > 1 && page != null && Shell.GetTabBarIsVisible(page))
            sb.AppendLine("tabs: " + string.Join("  ", shell.CurrentItem.Items.Select((t, i) => t == shell.CurrentItem.CurrentItem ? $"[{i} {t.Title}]" : $"{i} {t.Title}")));
        if (page?.ToolbarItems.Count > 0)
            sb.AppendLine("toolbar: " + string.Join("  ", page.ToolbarItems.Select(t => $"({TextOf(t) ?? t.StyleId})")));
        if (page != null) Describe(page, sb, 1);
        if (shell?.FlyoutIsPresented == true)
        {
            sb.AppendLine("-- menu --");
            if (shell.FlyoutHeader is Element header) Describe(header, sb, 1);
            foreach (var item in shell.FlyoutItems) sb.AppendLine($"  MenuItem \"{(item is MenuShellItem m ? m.MenuItem.Text : item.Title)}\"");
        }
        foreach (var popup in Popup.Open)
        {
            sb.AppendLine($"-- popup {popup.GetType().Name} --");
            Describe(popup, sb, 1);
        }
        Console.Write(sb);
    }

    static void Describe(Element e, StringBuilder sb, int depth)
    {
        foreach (var v in e.LogicalChildren.OfType<View>()) DescribeView(v, sb, depth);
    }

    static void DescribeView(View v, StringBuilder sb, int depth)
    {
        if (!v.IsVisible) return;
        var line = LineOf(v);
        if (line != null) sb.Append(' ', depth * 2).AppendLine(line);
        if (v is ItemsHost list)
        {
            var (rows, first) = (list.ItemViews, list == _scrolled ? Math.Max(0, list.ItemViews.Count - 30) : 0);
            if (first > 0) sb.Append(' ', depth * 2 + 2).AppendLine($"... {first} above");
            for (var i = first; i < Math.Min(rows.Count, first + 30); i++)
                sb.Append(' ', depth * 2 + 2).AppendLine($"#{i} {string.Join(" | ", Visible(rows[i]).Select(Short).Where(t => t != null))}");
            if (rows.Count > first + 30) sb.Append(' ', depth * 2 + 2).AppendLine($"... {rows.Count - first - 30} more");
            foreach (var empty in list.LogicalChildren.OfType<View>().Where(x => !rows.Contains(x))) DescribeView(empty, sb, depth + 1);
        }
        else if (v is not Map) Describe(v, sb, line != null ? depth + 1 : depth);
    }

    /// <summary>A list row's element in a few characters.</summary>
    static string Short(Element e) => e switch
    {
        Button or ImageButton => $"[{TextOf(e)?.Trim()}]",
        Label or InputView when (e is InputView i ? i.Text : TextOf(e)) is { } t && !string.IsNullOrWhiteSpace(t) => t.Trim().Replace("\n", " "),
        _ => null,
    };

    static string Quote(string s) => string.IsNullOrWhiteSpace(s) ? null : $"\"{s.Trim().Replace("\n", " ")}\"";

    /// <summary>"Type #x:Name text" for what the user sees; null for plain layout.</summary>
    static string LineOf(View v)
    {
        var name = v.StyleId == null ? "" : $" #{v.StyleId}";
        var text = v switch
        {
            Label l => Quote(TextOf(l)) ?? (name == "" ? null : "\"\""),
            Button b => Quote(b.Text) ?? "",
            ImageButton ib => $"({ib.Source})",
            InputView i when string.IsNullOrEmpty(i.Text) => $"placeholder {Quote(i.Placeholder)}",
            Entry { IsPassword: true } => "\"****\"",
            InputView i => Quote(i.Text),
            CheckBox cb => cb.IsChecked ? "[x]" : "[ ]",
            Slider s => $"{s.Value} ({s.Minimum}..{s.Maximum})",
            Picker p => $"{Quote(p.Title)}: {(p.SelectedIndex >= 0 ? p.Items[p.SelectedIndex] : "-")}",
            ActivityIndicator a => a.IsRunning ? "(running)" : null,
            Map m => $"{m.MapType}, {m.Pins.Count} pins{(Quote(string.Join(", ", m.Pins.Select(p => p.Label).Where(l => !string.IsNullOrEmpty(l)))) is { } pins ? " " + pins : "")}, lines of {string.Join("/", m.MapElements.OfType<Polyline>().Select(l => l.Geopath.Count))} points",
            ItemsHost h => h.ItemViews.Count == 0 ? "(empty)" : $"{h.ItemViews.Count} rows",
            _ when name != "" || v.GetType().Assembly != typeof(View).Assembly => "",
            _ => null,
        };
        if (text == null) return null;
        var tap = v.GestureRecognizers.OfType<TapGestureRecognizer>().Any() ? " (tap)" : "";
        return $"{v.GetType().Name}{name} {text}{tap}{(v.IsEnabled ? "" : " (disabled)")}".Replace("  ", " ").TrimEnd();
    }
}

/// <summary>The phone's UI thread: the main thread runs queued work in order; awaits on it come back to it.</summary>
sealed class UiLoop : SynchronizationContext
{
    public readonly BlockingCollection<Action> Work = new();
    public readonly Thread Thread = Thread.CurrentThread;

    public override void Post(SendOrPostCallback d, object state) => Work.Add(() => d(state));
    public override SynchronizationContext CreateCopy() => this;

    public void Run(Action action)
    {
        // An exception from app work is printed and the loop goes on with the next item, whereas
        // on Android an unhandled exception on the main thread ends the app.
        try { action(); }
        catch (Exception ex) { Console.WriteLine($"[phone] the app threw: {ex}"); }
    }

    /// <summary>Runs queued work until none comes for a moment (answers to async HTTP calls included), at most maxMs.
    /// The same app action posted over and over (a timer's tick on the main thread) runs too, but keeps no command waiting.</summary>
    public void Drain(int minMs = 0, int idleMs = 700, int maxMs = 15000)
    {
        var clock = Stopwatch.StartNew();
        var (lastWork, runs) = (0L, new Dictionary<System.Reflection.MethodInfo, int>());
        while (clock.ElapsedMilliseconds < maxMs
               && Work.TryTake(out var action, (int)Math.Max(0, Math.Max(lastWork + idleMs, minMs) - clock.ElapsedMilliseconds)))
        {
            Run(action);
            if (action.Method.DeclaringType?.DeclaringType != typeof(UiLoop) && (runs[action.Method] = runs.GetValueOrDefault(action.Method) + 1) > 3)
                continue;
            lastWork = clock.ElapsedMilliseconds;
        }
    }
}
