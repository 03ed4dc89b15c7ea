using AlveRex.Shared.Dtos;
using CommunityToolkit.Mvvm.ComponentModel;

namespace AlveRex.Catalog.ViewModels;

/// <summary>A team in the team picker and whether it is picked.</summary>
public partial class TeamOptionVm : ObservableObject
{
    public TeamDto Team { get; }

    [ObservableProperty] private bool isSelected;

    public TeamOptionVm(TeamDto team, bool isSelected)
    {
        Team = team;
        this.isSelected = isSelected;
    }
}
