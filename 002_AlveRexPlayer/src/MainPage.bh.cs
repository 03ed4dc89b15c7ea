/*
 * Adds a private nested partial class with an empty public parameterless constructor to MainPage.
 */
namespace AlveRex.Player;

public partial class MainPage : ContentPage, IQueryAttributable
{
    private sealed partial class bh
    {
        public bh()
        {
        }
    }
}
