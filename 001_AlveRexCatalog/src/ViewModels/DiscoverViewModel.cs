/*
 * Declares enums for choosing a list-row or bento layout and each section's display kind.
 */
namespace AlveRex.Catalog.ViewModels;

public enum DiscoverLayoutStyle
{
    ListRows,
    Bento
}

public enum SectionDisplayMode
{
    Cards,
    Matches,
    Placeholder,
    Ad,
    ContinueWatching
}
