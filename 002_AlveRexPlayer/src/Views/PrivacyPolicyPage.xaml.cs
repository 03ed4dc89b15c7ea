namespace AlveRex.Player.Views;

/// <summary>
/// The privacy policy, plain text.
/// </summary>
public partial class PrivacyPolicyPage : ContentPage
{
    public PrivacyPolicyPage()
    {
        InitializeComponent();
    }
}
