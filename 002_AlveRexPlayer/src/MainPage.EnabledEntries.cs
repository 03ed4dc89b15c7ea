/*
 * Two private static helpers each pair the given string with a true flag.
 */
using Microsoft.Maui.Controls;

namespace AlveRex.Player;

public partial class MainPage : ContentPage, IQueryAttributable
{
    private sealed partial class EnabledEntries
    {
        private static (string, bool) AsEnabled(string value)
        {
            // Null passes through unchanged, and the flag is always true.
            return (value, true);
        }

        private static (string, bool) AsEnabledEntry(string value)
        {
            return (value, true);
        }
    }
}
