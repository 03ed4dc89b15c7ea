namespace AlveRex.Catalog.ViewModels;

/// <summary>
/// Placeholder avatar for a name without a picture: up to two initials and a colour that is always
/// the same for the same name.
/// </summary>
public static class AvatarIdentity
{
    private static readonly string[] Palette =
        ["#EF4444", "#F97316", "#EAB308", "#22C55E", "#14B8A6", "#3B82F6", "#8B5CF6", "#EC4899"];

    /// <summary>"محمد صلاح" gives "مص"; one word gives its first letter; a blank name gives "?".</summary>
    public static string InitialsFor(string? name)
    {
        var words = (name ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
        return words.Length == 0 ? "?" : string.Concat(words.Take(2).Select(w => char.ToUpperInvariant(w[0])));
    }

    /// <summary>A stable hash of the name (not string.GetHashCode, which changes per run) picks the colour.</summary>
    public static string ColorFor(string? name)
    {
        var hash = 0;
        foreach (var c in name ?? "") hash = unchecked(hash * 31 + c);
        return Palette[(int)((uint)hash % Palette.Length)];
    }
}
