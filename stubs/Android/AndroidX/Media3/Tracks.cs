// Stands in for AndroidX.Media3.Common.Tracks and Tracks.Group (the current media's track groups by type), Format (a
// track's label and language) and TrackSelectionParameters with its Builder (the preferred audio language).
namespace AndroidX.Media3.Common;

/// <summary>The tracks of the current media.</summary>
public sealed class Tracks(params Tracks.Group[] groups)
{
    public static readonly Tracks Empty = new();
    public IList<Group> Groups => groups;
    public bool IsEmpty => groups.Length == 0;
    public bool ContainsType(int trackType) => groups.Any(g => g.Type == trackType);

    /// <summary>Tracks of one type.</summary>
    public sealed class Group(int type, params Format[] formats)
    {
        public int Type => type;
        public int Length => formats.Length;
        public Format GetTrackFormat(int trackIndex) => formats[trackIndex];
    }
}

public sealed class Format(string? label, string? language)
{
    public string? Label => label;
    public string? Language => language;
}

/// <summary>What the player prefers when it selects tracks.</summary>
public sealed class TrackSelectionParameters(IList<string> preferredAudioLanguages)
{
    public static readonly TrackSelectionParameters Default = new([]);
    public IList<string> PreferredAudioLanguages => preferredAudioLanguages;
    public Builder BuildUpon() => new(preferredAudioLanguages);

    public sealed class Builder(IList<string> preferredAudioLanguages)
    {
        public Builder SetPreferredAudioLanguage(string? language) { preferredAudioLanguages = language is null ? [] : [language]; return this; }
        public TrackSelectionParameters Build() => new(preferredAudioLanguages);
    }
}
