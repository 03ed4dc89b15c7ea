using CommunityToolkit.Mvvm.ComponentModel;

namespace AlveRex.Player.ViewModels;

/// <summary>
/// One row of the source menu: the position of a source in PlayerViewModel.Sources and whether it
/// is the one playing.
/// </summary>
public sealed partial class PlayerSourceItem : ObservableObject
{
    public PlayerSourceItem(int index, string name)
    {
        Index = index;
        Name = name;
    }

    public int Index { get; }
    public string Name { get; }

    [ObservableProperty]
    private bool isActive;

    public override string ToString() => IsActive ? $"▶ {Name}" : Name;
}
