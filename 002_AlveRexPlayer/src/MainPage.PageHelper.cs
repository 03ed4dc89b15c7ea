using Microsoft.Maui.Storage;
#if ANDROID
using AlveRex.Shared.Models;
using AlveRex.Shared.Services;
#endif

namespace AlveRex.Player;

public partial class MainPage : ContentPage, IQueryAttributable
{
    private sealed partial class PageHelper
    {
        /// <summary>
        /// Creating a PageHelper runs no setup and has no side effects.
        /// </summary>
        public PageHelper()
        {
        }
    }
}
