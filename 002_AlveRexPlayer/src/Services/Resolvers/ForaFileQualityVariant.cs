using System.Text.RegularExpressions;
using static AlveRex.Player.Services.UniversalStreamExtractor;

namespace AlveRex.Player.Services;

/// <summary>One quality of a ForaFile player link: its label ("720p"), file URL and height (0 when the label has none).</summary>
public sealed record ForaFileQualityVariant(string Label, string Url, int Height);
