namespace AlveRex.Catalog.ViewModels;

/// <summary>
/// The two team names of a match as the match detail page's home/away switch shows them.
/// </summary>
public record MatchSidesVm(string Title, string AwayTitle);
