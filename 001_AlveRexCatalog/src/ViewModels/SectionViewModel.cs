using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;

namespace AlveRex.Catalog.ViewModels;

/// <summary>
/// One home section as MainPage lists it: the section handed on to SectionItemsPage when its title
/// is tapped, and MainViewModel's ItemTappedCommand, which its title and items run.
/// </summary>
public abstract class SectionViewModel : ObservableObject
{
    public SectionVm Section { get; }

    public string Title => Section.Title;

    public ICommand ItemTappedCommand { get; }

    protected SectionViewModel(SectionVm section, ICommand itemTapped)
    {
        Section = section;
        ItemTappedCommand = itemTapped;
    }
}
