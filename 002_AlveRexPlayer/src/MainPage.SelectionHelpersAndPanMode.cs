/*
 * Nested helpers for MainPage: two selection helpers that each return the input paired with true,
 * and the modes a pan gesture can take.
 */
namespace AlveRex.Player;

public partial class MainPage : ContentPage, IQueryAttributable
{
    private sealed partial class SelectionHelpers
    {
        private static (string, bool) Select(string value)
        {
            return (value, true);
        }

        private static (string, bool) SelectAlternate(string value)
        {
            return (value, true);
        }
    }

    private enum VideoPanMode
    {
        /// <summary>
        /// Zero is the default value, so an unset mode reads as Undecided.
        /// </summary>
        Undecided = 0,
        HorizontalSeek = 1,
        VerticalAdjustment = 2,
    }
}
