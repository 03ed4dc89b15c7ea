namespace AlveRex.Catalog;

public partial class MainPage : ContentPage
{
}
