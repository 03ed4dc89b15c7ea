/*
 * Selectable season chip: SeasonNumber is fixed at construction, and IsSelected raises change
 * notifications for bound views.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace AlveRex.Catalog.ViewModels;

public partial class SeasonPillVm : ObservableObject
{
    public int SeasonNumber { get; }

    [ObservableProperty]
    private bool isSelected;

    public string Title => $"الموسم {SeasonNumber}";

    public SeasonPillVm(int seasonNumber) => SeasonNumber = seasonNumber;
}
