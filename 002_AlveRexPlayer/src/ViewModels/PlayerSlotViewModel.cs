using AlveRex.Shared.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;

namespace AlveRex.Player.ViewModels;

/// <summary>
/// One extra tile of the multi-view grid: the channel it shows and whether its sound is the one
/// heard.
/// </summary>
public sealed partial class PlayerSlotViewModel : ObservableObject
{
    public PlayerSlotViewModel(string title, PlaySourceDto source)
    {
        Title = title;
        Source = source;
    }

    public string Title { get; }
    public PlaySourceDto Source { get; }

    [ObservableProperty]
    private bool isAudioFocused;
}
