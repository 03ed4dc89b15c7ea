// Stands in for Android.Net.Uri (an immutable URI reference kept as its string form).
namespace Android.Net;

/// <summary>A URI as Android parses it: any string is accepted and kept as given.</summary>
public sealed class Uri
{
    private readonly string _text;
    private Uri(string text) => _text = text;

    public static Uri Parse(string uriString) => new(uriString ?? throw new ArgumentNullException(nameof(uriString)));
    public override string ToString() => _text;
}
