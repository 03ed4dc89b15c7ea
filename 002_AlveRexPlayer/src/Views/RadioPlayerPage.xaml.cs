using System.Collections.Generic;
using AlveRex.Player.Services;
using AlveRex.Player.ViewModels;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace AlveRex.Player.Views;

/// <summary>
/// صفحة مشغّل الراديو: تعرض عنوان البث وحالته مع زر التشغيل والإيقاف.
/// </summary>
public partial class RadioPlayerPage : ContentPage, IQueryAttributable
{
    public RadioPlayerPage()
    {
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // الخروج التلقائي من وضع الفيديو عند فتح مشغّل الراديو.
        try
        {
            // A null or non-MainActivity current activity skips the mode switch without error.
            if (Platform.CurrentActivity is MainActivity activity)
            {
                activity.ExitPlayerMode();
            }
        }
        catch
        {
            // لا نريد أن يمنع فشل تغيير النافذة عرض صفحة الراديو.
        }
    }

    /// <summary>
    /// استقبال السياق: PlayerViewModel. لازم تنستعمل في صفحة الراديو، قبل ما
    /// الربط بالأعضاء العامة يكون مفيد (مثل `Title`, `StatusMessage`...).
    /// </summary>
    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.TryGetValue("Player", out var value))
        {
            // Any other value under "Player" is ignored, so the previous BindingContext and its
            // bindings stay in place.
            if (value is PlayerViewModel vm)
            {
                BindingContext = vm;
            }
        }
    }

    private void OnBackClicked(object? sender, System.EventArgs e)
    {
        // Back is handed to the host through the bridge; with no handler attached, the tap does
        // nothing.
        PlayerLifecycleBridge.BackRequested?.Invoke();
    }
}
