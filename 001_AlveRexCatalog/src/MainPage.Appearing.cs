namespace AlveRex.Catalog;

public partial class MainPage : ContentPage
{
    /// <summary>Loads the home sections the first time the page shows.</summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        if (BindingContext is ViewModels.MainViewModel { Sections.Count: 0 } home)
            home.LoadCommand.Execute(null);
    }
}
