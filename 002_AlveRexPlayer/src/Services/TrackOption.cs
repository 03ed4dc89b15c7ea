using CommunityToolkit.Mvvm.ComponentModel;

namespace AlveRex.Player.Services;

/// <summary>
/// One audio or subtitle choice of the playing stream, as listed in the tracks menu. Kind is
/// "audio" or "text"; a text option with no Url turns subtitles off.
/// </summary>
public sealed partial class TrackOption : ObservableObject
{
    public TrackOption(string kind, string label, string? language = null, string? url = null)
    {
        Kind = kind;
        Label = label;
        Language = language;
        Url = url;
    }

    public string Kind { get; }
    public string Label { get; }
    public string? Language { get; }
    public string? Url { get; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DisplayLabel))]
    private bool isSelected;

    /// <summary>
    /// The label with its language in brackets when one is known, marked when selected.
    /// </summary>
    public string DisplayLabel => (IsSelected ? "✓ " : "") + (string.IsNullOrEmpty(Language) ? Label : $"{Label} ({Language})");

    public override string ToString() => DisplayLabel;
}
