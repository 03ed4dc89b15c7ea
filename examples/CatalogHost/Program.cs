// Host example for the catalog app: does the platform's part only (dispatcher, Essentials, window,
// dialogs) and takes plain commands from stdin, printing what the current page shows after each:
//   go <route>      Shell.GoToAsync (e.g. //news, CategoryPage?id=1&title=x)   back
//   tap <n>         the n-th numbered target shown (item, button, switch, picker, toolbar item, refresh)
//   type <text>     types into the first field and presses enter          show   wait <ms>   quit
//   answer <text>   queues the answer to the next dialog (button text or prompt entry; "-" cancels)
// Each URI that the app asks the Launcher to open is printed as "launch: <uri>".
using System.Collections;
using System.Reflection;
using AlveRex.Catalog;
using AlveRex.MauiHost;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

HeadlessHost.Install("com.alverex.catalog");
var answers = new Queue<string>();
// Each dialog takes the oldest queued answer as it stands; "-" means cancel, which picks an
// alert's last button and gives null for other kinds. With nothing queued, an alert gets its first
// button and any other kind gets null.
HeadlessHost.Answer = (kind, _, _, buttons) => answers.TryDequeue(out var a)
    ? (a == "-" ? (kind == "alert" ? buttons.LastOrDefault() : null) : a)
    : kind == "alert" ? buttons.FirstOrDefault() : null;
HeadlessHost.Launcher.UriOpened += uri => Console.WriteLine($"launch: {uri.OriginalString}");
var window = HeadlessHost.Open(MauiProgram.CreateMauiApp());
// Polls every 50 ms, at most 100 times (5 s), until the window shows the Shell or the maintenance
// page; after that it goes on with whatever is shown.
for (var i = 0; i < 100 && window.Page is not (Shell or MaintenancePage); i++) Thread.Sleep(50);
// Holds the actions behind the numbers. Describe refills it on every sample, so tap n always acts
// on the page as Show last printed it.
var targets = new List<Action>();
Show();

while (Console.ReadLine() is { } line)
{
    // Splits into at most two parts, so the text after go, type or answer may hold spaces; an
    // empty line matches no case and just shows the page again.
    var parts = line.Trim().Split(' ', 2);
    var arg = parts.Length > 1 ? parts[1] : "";
    Console.WriteLine($"> {line}");
    try
    {
        switch (parts[0])
        {
            // Waits up to 5 s, then shows the page whether or not navigation has finished; a
            // failure arrives wrapped in AggregateException, hence GetBaseException in the
            // handler.
            case "go": Shell.Current.GoToAsync(arg).Wait(5000); break;
            case "back": Shell.Current.GoToAsync("..").Wait(5000); break;
            case "tap": targets[int.Parse(arg) - 1](); break;
            case "type": Type(arg); break;
            // continue skips Show, so queueing an answer prints only the echoed command.
            case "answer": answers.Enqueue(arg); continue;
            case "wait": Thread.Sleep(int.Parse(arg)); break;
            case "quit": return;
        }
    }
    catch (Exception ex) { Console.WriteLine($"error: {ex.GetBaseException().Message}"); }
    // Kept apart from the command's try, so the page is still shown after a failed command and a
    // failing Describe does not end the loop.
    try { Show(); } catch (Exception ex) { Console.WriteLine($"error: {ex.GetBaseException().Message}"); }
}

// Prints the page once what it shows has stopped changing (loads, debounced searches).
void Show()
{
    string text = "", last;
    var i = 0;
    // Samples every 400 ms until two readings match, at most 15 times (6 s); the first reading
    // never equals the empty start. E.g. text that changes between the first and second reading
    // and then holds stops the loop at the third, after 1.2 s.
    do { last = text; Thread.Sleep(400); text = Describe(); } while (text != last && ++i < 15);
    Console.WriteLine(text);
}

string Describe()
{
    targets.Clear();
    var page = PageText.Current(window);
    var lines = new List<string> { $"# {page?.GetType().Name}: {page?.Title}" };
    foreach (var tool in page?.ToolbarItems ?? [])
        lines.Add(Mark(() => ((IMenuItemController)tool).Activate()) + $"[{tool.Text ?? tool.IconImageSource?.ToString()}]");
    if (page != null) Walk(page, lines, null, "");
    return string.Join("\n", lines) + "\n";
}

// Stores the action and returns its 1-based number as a prefix, e.g. the third target gives "3) ".
string Mark(Action action) { targets.Add(action); return $"{targets.Count}) "; }

void Walk(Element e, List<string> lines, List<string>? texts, string indent)
{
    if (e is VisualElement { IsVisible: false }) return;
    // Inside a list item (texts given), parts are collected unindented for Item to join onto one
    // line; otherwise each part becomes its own indented line.
    void Add(string s) => (texts ?? lines).Add((texts == null ? indent : "") + s);
    // The first tap gesture's number is taken before the switch; a label shows it in front of its
    // text, and a plain layout shows it as (tap) below.
    var mark = e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } tap ? Mark(() => Tap(tap, v)) : "";
    switch (e)
    {
        case Label l when !string.IsNullOrWhiteSpace(l.Text ?? l.FormattedText?.ToString()): Add(mark + (l.Text ?? l.FormattedText!.ToString())); return;
        // Shows Text, else a font icon's glyph, else the image source's string; when all are null
        // the case fails and the button is walked like a layout.
        case Button b when (!string.IsNullOrWhiteSpace(b.Text) ? b.Text : (b.ImageSource as FontImageSource)?.Glyph ?? b.ImageSource?.ToString()) is { } text: Add(Mark(() => ((IButton)b).Clicked()) + $"[{text}]"); return;
        case Switch s: Add(Mark(() => s.IsToggled = !s.IsToggled) + (s.IsToggled ? "{on}" : "{off}")); return;
        // Each tap moves to the next item and wraps: with 3 items, index 2 goes to 0, and no
        // selection (-1) goes to 0.
        case Picker p: Add(Mark(() => p.SelectedIndex = (p.SelectedIndex + 1) % p.Items.Count) + $"{{{p.SelectedItem}}}"); return;
        case InputView i: if (!string.IsNullOrWhiteSpace(i.Text)) Add($"<{i.Text}>"); return;
        // A list nested in an item is indented two more spaces, and its lines go straight into
        // lines, below the item's own line.
        case ItemsView items: Items(items, lines, texts == null ? indent : indent + "  "); return;
    }
    if (mark != "") Add(mark + "(tap)");
    if (e is RefreshView r) Add(Mark(() => r.Command?.Execute(r.CommandParameter)) + "(pull to refresh)");
    foreach (var child in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>()) Walk(child, lines, texts, indent);
}

void Items(ItemsView view, List<string> lines, string indent)
{
    if (view is StructuredItemsView { Header: Element header })
    {
        header.Parent ??= view;
        Walk(header, lines, null, indent);
    }
    if (view.ItemsSource is not IEnumerable source) return;
    // Takes at most 30 entries, and 30 per group: 3 groups of 50 print 3 headings and 90 items.
    // Strings are enumerable but are never taken for groups.
    foreach (var item in source.Cast<object>().Take(30))
        if (item is IEnumerable group and not string && view is GroupableItemsView { IsGrouped: true })
        {
            lines.Add($"{indent}== {item}");
            foreach (var inner in group.Cast<object>().Take(30)) Item(view, inner, lines, indent);
        }
        else Item(view, item, lines, indent);
}

void Item(ItemsView view, object item, List<string> lines, string indent)
{
    var template = view.ItemTemplate is DataTemplateSelector s ? s.SelectTemplate(item, view) : view.ItemTemplate;
    // Reserves the item's line before walking, so lines that a nested list adds land below it.
    var at = lines.Count;
    lines.Add("");
    var texts = new List<string>();
    if (view is SelectableItemsView { SelectionMode: not SelectionMode.None } list)
        texts.Add(Mark(() => list.SelectedItem = item) + "(select)");
    if (template?.CreateContent() is Element content)
    {
        // Parented to its list, so bindings to the page (RelativeSource ancestor) resolve.
        content.BindingContext = item;
        content.Parent = view;
        Walk(content, lines, texts, indent);
    }
    else texts.Add(item.ToString() ?? "");
    lines[at] = $"{indent}- {string.Join(" · ", texts)}";
}

void Tap(TapGestureRecognizer tap, View view)
{
    // A command takes precedence; otherwise SendTapped is invoked by reflection, with the view as
    // first argument and each further parameter's default, or null.
    if (tap.Command != null) { tap.Command.Execute(tap.CommandParameter); return; }
    var send = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)!;
    send.Invoke(tap, send.GetParameters().Select((p, i) => i == 0 ? view : p.HasDefaultValue ? p.DefaultValue : null).ToArray());
}

void Type(string text)
{
    // Takes the first visible field in tree order, list headers included; a page with none gives
    // an error line.
    var field = Find<InputView>(PageText.Current(window)!) ?? throw new InvalidOperationException("no field on this page");
    field.Text = text;
    // Setting Text does not press enter; Completed and SearchButtonPressed then act as the enter
    // key for an entry or a search bar.
    if (field is IEntry entry) entry.Completed();
    if (field is ISearchBar bar) bar.SearchButtonPressed();
}

T? Find<T>(Element e) where T : Element
{
    if (e is VisualElement { IsVisible: false }) return null;
    if (e is T t) return t;
    if (e is StructuredItemsView { Header: Element h } && Find<T>(h) is { } inHeader) return inHeader;
    return ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>().Select(Find<T>).FirstOrDefault(x => x != null);
}
