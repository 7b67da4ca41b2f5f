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
    const string Help = "commands: screen | tap NAME-or-TEXT (#N = row N) | type NAME TEXT | back | menu | tab N | answer TEXT | gps LAT LON [ACCURACY] | pick PATH | open URI | wait SECONDS | sleep | resume | quit";

    static readonly UiLoop Loop = new();
    static readonly BlockingCollection<Action> Commands = new();
    static DogTracks.MainActivity _activity;
    static bool _off;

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

        // The app's private folder: Android gives the app one files folder (AppDataDirectory, Personal, LocalApplicationData).
        data = Directory.CreateDirectory(Path.GetFullPath(data)).FullName;
        FileSystem.AppDataDirectory = data;
        Environment.SetEnvironmentVariable("HOME", data);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
        foreach (var pref in prefs)
        {
            var eq = pref.IndexOf('=');
            if (eq > 0) Preferences.Set(pref[..eq], pref[(eq + 1)..]);
        }

        // The phone's culture settings belong to the app's process: writable, as on Android.
        var culture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = culture;

        SynchronizationContext.SetSynchronizationContext(Loop);
        MainThread.Post = Loop.Add;
        MainThread.IsOnLoop = () => Thread.CurrentThread == Loop.Thread;
        Console.WriteLine($"[phone] data folder {data}");

        try
        {
            var application = new DogTracks.MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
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
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var command = line.Trim();
                if (command.Length > 0) Commands.Add(() => Execute(command));
            }
            Commands.Add(() => _off = true);
        }) { IsBackground = true }.Start();

        while (!_off)
        {
            BlockingCollection<Action>.TakeFromAny(new[] { Loop.Work, Commands }, out var next);
            Loop.Run(next);
        }
        Console.WriteLine("[phone] the app is closed");
        return 0;
    }

    /// <summary>The intent Android starts the activity with: the launcher's, or a link or file the user opened with the app.</summary>
    static Intent LaunchIntent(string link)
    {
        if (link == null) return new Intent(Intent.ActionMain);
        if (File.Exists(link))
        {
            // A file opened from the phone's files app arrives as a document URI served by the provider.
            var uri = "content://com.android.externalstorage.documents/document/primary%3A" + Uri.EscapeDataString(Path.GetFileName(link));
            ContentResolver.Documents[uri] = Path.GetFullPath(link);
            link = uri;
        }
        return new Intent(Intent.ActionView, Android.Net.Uri.Parse(link));
    }

    static void Execute(string line)
    {
        Console.WriteLine($"> {line}");
        var parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        var arg = parts.Length > 1 ? parts[1].Trim() : "";
        var shell = Shell.Current;
        switch (parts[0].ToLowerInvariant())
        {
            case "screen": Show(); return;
            case "quit": _off = true; return;
            case "tap": Tap(arg, Scope()); break;
            case "answer":
                var popup = Popup.Open.LastOrDefault();
                if (popup == null) Console.WriteLine("[phone] no dialog is open");
                else if (Find(arg, new Element[] { popup }, e => e is Button) is { } button) Activate(button);
                else if (arg.Equals("dismiss", StringComparison.OrdinalIgnoreCase)) popup.SendDismissed();
                else Tap(arg, new List<Element> { popup });
                break;
            case "type":
                var split = arg.Split(' ', 2);
                if (Find(split[0], Scope(), e => e is InputView) is InputView input) input.Text = split.Length > 1 ? split[1] : "";
                else Console.WriteLine($"[phone] no text field '{split[0]}'");
                break;
            case "back":
                if (Popup.Open.LastOrDefault() is { } top)
                {
                    if (top.CanBeDismissedByTappingOutsideOfPopup) top.SendDismissed();
                    else Console.WriteLine("[phone] the dialog stays open: answer it");
                }
                else if (!(shell?.SendBackButtonPressed() ?? App.Current.MainPage?.SendBackButtonPressed() ?? false))
                {
                    Console.WriteLine("[phone] back on the first page: the app goes to the background");
                    App.Current.SendSleep();
                }
                break;
            case "menu" or "tab" when Popup.Open.Count > 0:
                Console.WriteLine("[phone] a dialog covers the screen: answer it first");
                break;
            case "menu":
                if (shell == null) Console.WriteLine("[phone] the page has no menu");
                else shell.FlyoutIsPresented = true;
                break;
            case "tab":
                var tabs = shell?.CurrentItem?.Items;
                if (tabs != null && int.TryParse(arg, out var n) && n >= 0 && n < tabs.Count)
                {
                    shell.FlyoutIsPresented = false;
                    shell.CurrentItem.CurrentItem = tabs[n];
                }
                else Console.WriteLine($"[phone] no tab '{arg}'");
                break;
            case "gps":
                var v = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => double.TryParse(s, CultureInfo.InvariantCulture, out var d) ? d : double.NaN).ToArray();
                if (v.Length < 2 || v.Any(double.IsNaN)) { Console.WriteLine("[phone] gps LAT LON [ACCURACY]"); return; }
                Android.Locations.LocationManager.PushFix(v[0], v[1], v.Length > 2 ? (float)v[2] : 5);
                break;
            case "pick":
                MediaPicker.PickedFile = arg.Length == 0 ? null : Path.GetFullPath(arg);
                Console.WriteLine($"[phone] the next picked photo is {MediaPicker.PickedFile ?? "none"}");
                return;
            case "open":
                _activity.NewIntent(new Intent(Intent.ActionView, Android.Net.Uri.Parse(arg)));
                break;
            case "wait":
                Loop.Drain(int.TryParse(arg, out var s) ? s * 1000 : 1000);
                break;
            case "sleep": App.Current.SendSleep(); break;
            case "resume": App.Current.SendResume(); break;
            default: Console.WriteLine(Help); return;
        }
        Loop.Drain();
        Show();
    }

    // ---- what the user can touch now: the top popup, else the open menu, else the page with its toolbar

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

    static IEnumerable<Element> Visible(Element e)
    {
        if (e is VisualElement { IsVisible: false }) yield break;
        yield return e;
        foreach (var c in e.LogicalChildren)
            if (c is not ToolbarItem)
                foreach (var d in Visible(c)) yield return d;
    }

    static string TextOf(Element e) => e switch
    {
        Label l => l.Text ?? l.FormattedText?.ToString(),
        Button b => b.Text,
        MenuItem m => m.Text ?? m.IconImageSource?.ToString(),
        ImageButton ib => ib.Source?.ToString(),
        InputView i => string.IsNullOrEmpty(i.Text) ? i.Placeholder : i.Text,
        BaseShellItem s => s.Title,
        Pin p => p.Label,
        _ => null,
    };

    /// <summary>The element whose x:Name or text is KEY: exact first, then the first one containing it.</summary>
    static Element Find(string key, IEnumerable<Element> roots, Func<Element, bool> filter = null)
    {
        var all = roots.SelectMany(Visible).Where(e => filter == null || filter(e)).ToList();
        bool Is(string s) => s != null && s.Trim().Equals(key, StringComparison.OrdinalIgnoreCase);
        bool Has(string s) => s != null && s.Contains(key, StringComparison.OrdinalIgnoreCase);
        return all.FirstOrDefault(e => Is(e.StyleId)) ?? all.FirstOrDefault(e => Is(TextOf(e))) ?? all.FirstOrDefault(e => Has(TextOf(e)));
    }

    static void Tap(string key, List<Element> scope)
    {
        if (key.StartsWith('#') && int.TryParse(key[1..], out var row))
        {
            var list = scope.SelectMany(Visible).OfType<ItemsHost>().FirstOrDefault(l => l.ItemViews.Count > row);
            if (list != null) Activate(list.ItemViews[row]);
            else Console.WriteLine($"[phone] no row {key}");
            return;
        }
        var target = Find(key, scope);
        if (target != null) Activate(target);
        else if (Shell.Current?.CurrentItem?.Items.FirstOrDefault(t => t.Title?.Equals(key, StringComparison.OrdinalIgnoreCase) == true) is { } tab)
            Shell.Current.CurrentItem.CurrentItem = tab;
        else Console.WriteLine($"[phone] nothing called '{key}' on the screen");
    }

    /// <summary>A finger on the element: the nearest thing under it that reacts (button, gesture, row, menu entry, pin).</summary>
    static void Activate(Element target)
    {
        for (var e = target; e != null && e is not Page; e = e.Parent)
        {
            switch (e)
            {
                case Button b: b.SendClicked(); return;
                case ImageButton ib: ib.SendClicked(); return;
                case CheckBox cb: cb.IsChecked = !cb.IsChecked; return;
                case Pin pin: pin.SendMarkerClick(); return;
                case MenuItem m:
                    if (Shell.Current is { FlyoutIsPresented: true } s) s.FlyoutIsPresented = false;
                    m.SendClicked();
                    return;
                case ShellItem shellItem when shellItem.Parent is Shell shell:
                    shell.FlyoutIsPresented = false;
                    shell.CurrentItem = shellItem;
                    return;
                case View v when v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() is { Count: > 0 } taps:
                    taps.ForEach(t => t.SendTapped(v));
                    return;
                case View row when row.Parent is ItemsHost list && list.ItemViews.Contains(row):
                    var item = list.GetItemOfView(row);
                    if (list is ListView lv) lv.SendItemTapped(item);
                    else if (list is SelectableItemsView { SelectionMode: not SelectionMode.None } sel) sel.SelectedItem = item;
                    else continue;
                    return;
            }
        }
        Console.WriteLine($"[phone] '{TextOf(target) ?? target.StyleId}' does not react to a tap");
    }

    // ---- the screen as text

    static void Show()
    {
        var shell = Shell.Current;
        var page = CurrentPage();
        var sb = new StringBuilder();
        sb.AppendLine($"== {page?.Title} [{page?.GetType().Name}] ==");
        if (shell != null && page != null && Shell.GetTabBarIsVisible(page) && shell.CurrentItem?.Items.Count > 1)
            sb.AppendLine("tabs: " + string.Join("  ", shell.CurrentItem.Items.Select((t, i) => t == shell.CurrentItem.CurrentItem ? $"[{i} {t.Title}]" : $"{i} {t.Title}")));
        if (page?.ToolbarItems.Count > 0)
            sb.AppendLine("toolbar: " + string.Join("  ", page.ToolbarItems.Select(t => $"({t.Text ?? t.StyleId ?? t.IconImageSource?.ToString()})")));
        if (page != null) Describe(page, sb, 1);
        if (shell?.FlyoutIsPresented == true)
        {
            sb.AppendLine("-- menu --");
            if (shell.FlyoutHeader is Element header) Describe(header, sb, 1);
            foreach (var item in shell.FlyoutItems)
                sb.AppendLine($"  MenuItem \"{(item is MenuShellItem m ? m.MenuItem.Text : item.Title)}\"");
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
        foreach (var c in e.LogicalChildren)
            if (c is View v) DescribeView(v, sb, depth);
    }

    static void DescribeView(View v, StringBuilder sb, int depth)
    {
        if (!v.IsVisible) return;
        var line = LineOf(v);
        if (line != null) sb.Append(' ', depth * 2).AppendLine(line);
        if (v is ItemsHost list)
        {
            var rows = list.ItemViews;
            foreach (var (row, i) in rows.Take(30).Select((r, i) => (r, i)))
                sb.Append(' ', depth * 2 + 2).AppendLine($"#{i} {string.Join(" | ", Visible(row).Select(Short).Where(t => t != null))}");
            if (rows.Count > 30) sb.Append(' ', depth * 2 + 2).AppendLine($"... {rows.Count - 30} more");
            foreach (var empty in list.LogicalChildren.OfType<View>().Where(x => !rows.Contains(x)))
                DescribeView(empty, sb, depth + 1);
        }
        else if (v is not Map) Describe(v, sb, line != null ? depth + 1 : depth);
    }

    static string Short(Element e) => e switch
    {
        VisualElement { IsVisible: false } => null,
        Label or Button or InputView => Quote(TextOf(e)) is { } t ? (e is Button ? $"[{t}]" : t) : null,
        ImageButton ib => $"[{ib.StyleId ?? ib.Source?.ToString()}]",
        _ => null,
    };

    static string Quote(string s) => string.IsNullOrWhiteSpace(s) ? null : $"\"{s.Trim().Replace("\n", " ")}\"";

    static string LineOf(View v)
    {
        var name = v.StyleId == null ? "" : $" #{v.StyleId}";
        var text = v switch
        {
            Label l => Quote(TextOf(l)) ?? (name == "" ? null : "\"\""),
            Button b => Quote(b.Text) ?? "",
            ImageButton ib => $"({ib.Source})",
            Entry { IsPassword: true } en => string.IsNullOrEmpty(en.Text) ? $"placeholder {Quote(en.Placeholder)}" : "\"****\"",
            InputView i => string.IsNullOrEmpty(i.Text) ? $"placeholder {Quote(i.Placeholder)}" : Quote(i.Text),
            CheckBox cb => cb.IsChecked ? "[x]" : "[ ]",
            Picker p => $"{Quote(p.Title)}: {p.SelectedItem}",
            Slider s => s.Value.ToString(CultureInfo.InvariantCulture),
            ActivityIndicator a => a.IsRunning ? "(running)" : null,
            Map m => $"{m.Pins.Count} pins: {string.Join(", ", m.Pins.Select(p => p.Label))}; {m.MapElements.Count} lines",
            ItemsHost h => h.ItemViews.Count == 0 ? "(empty)" : $"{h.ItemViews.Count} rows",
            Image when name != "" => "",
            _ when name != "" || v.GetType().Assembly != typeof(View).Assembly => "",
            _ => null,
        };
        if (text == null) return null;
        var tap = v.GestureRecognizers.OfType<TapGestureRecognizer>().Any() ? " (tap)" : "";
        var off = v.IsEnabled ? "" : " (disabled)";
        return $"{v.GetType().Name}{name} {text}{tap}{off}".Replace("  ", " ").TrimEnd();
    }
}

/// <summary>The phone's UI thread: one queue of work run in order on the main thread; awaits on it come back to it.</summary>
sealed class UiLoop : SynchronizationContext
{
    public readonly BlockingCollection<Action> Work = new();
    public readonly Thread Thread = Thread.CurrentThread;

    public void Add(Action action) => Work.Add(action);

    public override void Post(SendOrPostCallback d, object state) => Work.Add(() => d(state));

    public override void Send(SendOrPostCallback d, object state)
    {
        if (Thread.CurrentThread == Thread) { d(state); return; }
        using var done = new ManualResetEventSlim();
        Work.Add(() => { try { d(state); } finally { done.Set(); } });
        done.Wait();
    }

    public override SynchronizationContext CreateCopy() => this;

    public void Run(Action action)
    {
        try { action(); }
        catch (Exception ex) { Console.WriteLine($"[phone] the app threw: {ex}"); }
    }

    /// <summary>Runs queued work until nothing new comes for a moment (async HTTP answers included), at most maxMs.</summary>
    public void Drain(int minMs = 0, int idleMs = 700, int maxMs = 15000)
    {
        var clock = Stopwatch.StartNew();
        while (clock.ElapsedMilliseconds < maxMs)
        {
            var wait = Math.Max(idleMs, minMs - (int)clock.ElapsedMilliseconds);
            if (!Work.TryTake(out var action, wait)) break;
            Run(action);
        }
    }
}
