// Host example for the player (002): does the platform's part and no more. Installs the dispatcher and Essentials,
// plays the Android system around MainActivity (application, activity lifecycle, intents, keys, dialogs), creates
// the shown Shell content as a renderer would, and prints what the page shows and what the renderer was given.
// Usage: dotnet run --project examples/PlayerHost [alverexplayer://play?...]   then commands on stdin (see Help).
using System.Reflection;
using System.Windows.Input;
using AlveRex.MauiHost;
using AlveRex.Player;
using AlveRex.Player.ViewModels;
using Android.App;
using Android.Content;
using Android.Views;
using AndroidX.Media3.ExoPlayer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Application = Microsoft.Maui.Controls.Application;
using View = Microsoft.Maui.Controls.View;
using Window = Microsoft.Maui.Controls.Window;

const string Help = "commands: link <uri> | key <Keycode> | back | go <route> | tap <n> | type <n> <text> | cmd <Command> " +
    "| answer <text> | click <positive|negative|neutral> | pause | resume | pip | wait <ms> | show | quit";
// The build number comes from PLAYER_BUILD, or "1" when that variable is not set.
HeadlessHost.Install("com.alverex.player", "1.0.0", Environment.GetEnvironmentVariable("PLAYER_BUILD") ?? "1");
var answers = new Queue<string>();
// Dialogs take queued answers as they stand, with no cancel marker; with none queued, each dialog
// gets its last button, or null if it has none.
HeadlessHost.Answer = (_, _, _, buttons) => answers.Count > 0 ? answers.Dequeue() : buttons.LastOrDefault();
// Native dialogs are printed when shown; the click command presses a button on the last one.
AlertDialog.AnyShown += d => Console.WriteLine($"[android dialog] {d.Title} | {d.Message} | {string.Join(" / ", d.Buttons.Select(b => b.Text))}");
Java.Lang.JavaSystem.ExitRequested += status => Console.WriteLine($"[exit {status}]");

// The system: create the application (MauiProgram.CreateMauiApp), then the activity with the launch intent.
var system = new Instrumentation();
var app = new MainApplication();
system.CallApplicationOnCreate(app);
// The intent is set before OnCreate, so a link given on the command line arrives as a VIEW intent
// at launch; without one, the activity starts with MAIN.
var activity = new MainActivity { Intent = args.Length > 0 ? new Intent(Intent.ActionView, Android.Net.Uri.Parse(args[0])) : new Intent(Intent.ActionMain) };
system.CallActivityOnCreate(activity, null);
var window = (Window)activity.MauiWindow!;
// The platform's native window: answers MAUI dialogs, draws shown pages and creates shell content.
HeadlessHost.Attach(window, app.Services);
system.CallActivityOnStart(activity);
system.CallActivityOnResume(activity);
await Settle(800);
Show();

Console.WriteLine(Help);
while (Console.ReadLine() is { } line)
{
    // Blank lines and lines starting with # are skipped before echoing, so a commented script can
    // be piped in.
    var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
    if (parts.Length == 0 || parts[0].StartsWith('#')) continue;
    var arg = parts.Length > 1 ? parts[1].Trim() : "";
    Console.WriteLine($"> {line.Trim()}");
    try
    {
        switch (parts[0])
        {
            // A link sent while running goes to OnNewIntent of the existing activity, not to a new
            // one.
            case "link": system.CallActivityOnNewIntent(activity, new Intent(Intent.ActionView, Android.Net.Uri.Parse(arg))); break;
            // Key names parse case-insensitively, e.g. "key back" gives Keycode.Back.
            case "key": system.SendKeyDownUpSync(Enum.Parse<Keycode>(arg, true)); break;
            case "back": system.SendKeyDownUpSync(Keycode.Back); break;
            case "go": await Shell.Current.GoToAsync(arg); break;
            // Targets are rebuilt at this point and numbered from 0, as in the tap: line that Show
            // prints.
            case "tap": Targets()[int.Parse(arg)].Tap(); break;
            // "type 2 hello" sets the text of target 2, which must be an input view or the cast
            // throws; with no text given, the field is cleared.
            case "type": var t = arg.Split(' ', 2); ((InputView)Targets()[int.Parse(t[0])].Element).Text = t.ElementAtOrDefault(1) ?? ""; break;
            // "cmd Play" executes the view model's PlayCommand with a null parameter; an unknown
            // name fails on the missing property and is printed as an error.
            case "cmd": ((ICommand)ViewModel()!.GetType().GetProperty(arg + "Command")!.GetValue(ViewModel())!).Execute(null); break;
            case "answer": answers.Enqueue(arg); break;
            // The name parses case-insensitively into DialogButtonType and is passed to GetButton
            // as its number.
            case "click": AlertDialog.LastShown!.GetButton((int)Enum.Parse<DialogButtonType>(arg, true))!.PerformClick(); break;
            // IsResumed guards pause and resume, so repeating either command does not run the
            // lifecycle twice.
            case "pause": if (activity.IsResumed) { system.CallActivityOnPause(activity); system.CallActivityOnStop(activity); } break;
            case "resume": if (!activity.IsResumed) { system.CallActivityOnStart(activity); system.CallActivityOnResume(activity); } break;
            case "pip": activity.EnterPictureInPictureMode(new PictureInPictureParams.Builder().Build()); break;
            case "wait": await Task.Delay(int.Parse(arg)); break;
            case "show": break;
            case "quit": return;
            // Unknown commands print the help and skip settling and showing.
            default: Console.WriteLine(Help); continue;
        }
    }
    catch (Exception e) { Console.WriteLine($"! {e.GetType().Name}: {e.Message}"); }
    await Settle(400);
    Show();
}

// Renders, waits the given time, then renders again, so what changed during the wait is drawn
// before Show reads the page.
async Task Settle(int ms) { HeadlessHost.Render(window); await Task.Delay(ms); HeadlessHost.Render(window); }

// Returns the current page's PlayerViewModel if it has one, else the first PlayerViewModel bound
// to any created page among the shell's contents; null when there is none.
object? ViewModel() => PageText.Current(window)?.BindingContext as PlayerViewModel
    ?? (window.Page as Shell)?.Items.SelectMany(i => i.Items).SelectMany(s => s.Items)
        .Select(c => ((IShellContentController)c).Page?.BindingContext).OfType<PlayerViewModel>().FirstOrDefault();

void Show()
{
    var page = PageText.Current(window);
    Console.WriteLine(string.Join("\n", PageText.Describe(page).Select(l => "  " + l)));
    var targets = Targets();
    if (targets.Count > 0) Console.WriteLine("  tap: " + string.Join("  ", targets.Select((x, i) => $"{i}={x.Name}")));
    if (ViewModel() is PlayerViewModel vm)
        Console.WriteLine($"  vm: title={vm.Title} status={vm.StatusMessage} playing={vm.IsPlaying} buffering={vm.IsBuffering} audioOnly={vm.IsAudioOnly} " +
            $"sources={string.Join(",", vm.SourceItems.Select(s => (s.IsActive ? "*" : "") + s.Name))} quality={vm.CurrentQualityLabel} " +
            $"muted={vm.IsMuted} locked={vm.IsLocked} fullscreen={vm.IsFullscreen} landscape={vm.IsLandscapeOrientation} popup={vm.IsAnyPopupOpen}");
    // Printed only once a player has been built and given a media item; LastCreated is the newest
    // player, so an older one is no longer shown.
    if (StandInExoPlayer.LastCreated is { CurrentMediaItem: { } item } p)
        Console.WriteLine($"  renderer: {item.Uri} mime={item.MimeType} start={(p.RequestedStartPositionMs < -1 ? "live" : p.RequestedStartPositionMs + "ms")} " +
            $"state={p.PlaybackState} playing={p.IsPlaying} volume={p.Volume} type={p.ContentType} headers=[{string.Join("; ", p.RequestHeaders.Select(h => $"{h.Key}: {h.Value}"))}]" +
            $" subtitles=[{string.Join(" ", item.SubtitleConfigurations.Select(c => c.Uri))}] audioLanguage=[{string.Join(" ", p.TrackSelectionParameters.PreferredAudioLanguages)}]" +
            (p.PlayerError is { } e ? $" error={e.ErrorCodeName}: {e.Message}" : ""));
    Console.WriteLine($"  activity: orientation={activity.RequestedOrientation} keepScreenOn={activity.Window!.Flags.HasFlag(WindowManagerFlags.KeepScreenOn)} " +
        $"pip={activity.IsInPictureInPictureMode} finishing={activity.IsFinishing} dialog={(AlertDialog.LastShown is { IsShowing: true } d ? d.Title : "-")}");
}

// Tappable things on the current page, in tree order: buttons, entries, tap gestures, list items (realised from templates).
List<Target> Targets()
{
    var list = new List<Target>();
    void Walk(Element e, object? item)
    {
        if (e is VisualElement { IsVisible: false }) return;
        switch (e)
        {
            case Button b: list.Add(new(b.Text, e, () => ((IButtonController)b).SendClicked())); return;
            // Named after the view-model command property bound to it, without the Command suffix;
            // otherwise named by its source string without "File: ".
            case ImageButton ib: list.Add(new(CommandName(ib.Command) ?? ib.Source?.ToString()?.Replace("File: ", ""), e, () => ((IButtonController)ib).SendClicked())); return;
            // Fields are listed by placeholder for the type command; tapping one does nothing.
            case InputView iv: list.Add(new($"<{(iv as Entry)?.Placeholder}>", e, () => { })); return;
            // Ends with break rather than return, so the view's children are walked too and their
            // own buttons follow it. The tap is labelled by the enclosing list item, else by the
            // view's type name.
            case View v when v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } tap:
                list.Add(new($"'{item ?? v.GetType().Name}'", e, () => typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(tap, [v, null])));
                break;
            // Every item is realised, with no limit. Templated content is walked with the item's
            // description as its label; otherwise a selectable list gets a target that selects the
            // item, and other lists add nothing for it.
            case ItemsView items when items.ItemsSource is System.Collections.IEnumerable source:
                foreach (var it in source.Cast<object>())
                {
                    var template = items.ItemTemplate is DataTemplateSelector s ? s.SelectTemplate(it, items) : items.ItemTemplate;
                    if (template?.CreateContent() is View content) { content.BindingContext = it; Walk(content, Describe(it)); }
                    else if (items is SelectableItemsView sel) list.Add(new($"'{Describe(it)}'", e, () => sel.SelectedItem = it));
                }
                return;
        }
        foreach (var child in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>()) Walk(child, item);
    }
    if (PageText.Current(window) is { } page) Walk(page, null);
    return list;
}

// Returns the first non-null of Title, DisplayLabel, Label and Name, in that order, else ToString;
// e.g. an item with only Name "HD" gives "HD".
string Describe(object item) => new[] { "Title", "DisplayLabel", "Label", "Name" }.Select(n => item.GetType().GetProperty(n)?.GetValue(item)?.ToString())
    .FirstOrDefault(v => v != null) ?? item.ToString()!;

// Matches by reference among the view model's …Command properties and drops the 7-letter suffix,
// so PlayCommand gives "Play". Returns null without a command, a view model or a match.
string? CommandName(ICommand? command) => command is null || ViewModel() is not { } vm ? null
    : vm.GetType().GetProperties().FirstOrDefault(p => p.Name.EndsWith("Command") && ReferenceEquals(p.GetValue(vm), command))?.Name[..^7];

record Target(string? Name, Element Element, Action Tap);
