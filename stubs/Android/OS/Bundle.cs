// Stands in for Android.OS.Bundle (saved instance state; the player never reads one).
namespace Android.OS;

/// <summary>Saved state handed to OnCreate.</summary>
public sealed class Bundle { }
