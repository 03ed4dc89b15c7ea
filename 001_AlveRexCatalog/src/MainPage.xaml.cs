/*
 * Declares part of the main content page, nesting a sealed helper class.
 */
namespace AlveRex.Catalog;

public partial class MainPage : ContentPage
{
    private sealed partial class PageHelper
    {
        /// <summary>
        /// Empty, so creating a PageHelper does no setup here.
        /// </summary>
        public PageHelper()
        {
        }
    }
}
