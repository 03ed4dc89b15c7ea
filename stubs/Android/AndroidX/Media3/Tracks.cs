// Stands in for AndroidX.Media3.Common.Tracks (which track types the current media holds).
namespace AndroidX.Media3.Common;

/// <summary>The tracks of the current media.</summary>
public sealed class Tracks(params int[] trackTypes)
{
    public static readonly Tracks Empty = new();
    public bool IsEmpty => trackTypes.Length == 0;
    public bool ContainsType(int trackType) => trackTypes.Contains(trackType);
}
