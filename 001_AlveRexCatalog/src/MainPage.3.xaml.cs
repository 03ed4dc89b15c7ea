using AlveRex.Catalog.ViewModels;
using Microsoft.Maui.Controls;

namespace AlveRex.Catalog;

public partial class MainPage : ContentPage
{
}
