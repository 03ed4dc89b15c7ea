using AlveRex.Catalog.Services;
using AlveRex.Shared.Dtos;
using Microsoft.Extensions.DependencyInjection;

namespace AlveRex.Catalog;

/// <summary>
/// يعرض رسالة الصيانة إذا علمنا (من GeneralSettingsService) إن بيئة الإنتاج في maintenance mode.
/// يعيد المحاولة عند الضغط على الزرار — لو رجع السيرفر، يحمّل الشل.
/// </summary>
public partial class MaintenancePage : ContentPage
{
    private const string DefaultMessage = "التطبيق تحت الصيانة دلوقتي، هنرجع قريب — جرّب تاني بعد شوية.";

    private readonly GeneralSettingsService _generalSettingsService;
    private readonly IServiceProvider _services;
    private bool _checking;

    public MaintenancePage(GeneralSettingsService generalSettingsService, IServiceProvider services, string? message = null)
    {
        InitializeComponent();
        _generalSettingsService = generalSettingsService;
        _services = services;
        MessageLabel.Text = string.IsNullOrWhiteSpace(message) ? DefaultMessage : message;
    }

    private async void OnRetryClicked(object? sender, EventArgs e)
    {
        // Stops a second tap from starting another fetch while one is still awaited. The flag is
        // cleared in the finally block, so a throwing fetch still re-enables retry.
        if (_checking) return;
        _checking = true;
        try
        {
            var settings = await _generalSettingsService.FetchAndCacheAsync();
            // A null result counts as maintenance being off, so the shell opens in that case too.
            if (settings is not null && settings.MaintenanceEnabled)
            {
                MessageLabel.Text = string.IsNullOrWhiteSpace(settings.MaintenanceMessage)
                    ? DefaultMessage
                    : settings.MaintenanceMessage;
                // Stays on this page and only refreshes the text; a blank server message falls
                // back to the default.
                return;
            }

            // مفيش صيانة → حمّل الشل الرئيسي.
            var appShell = _services.GetRequiredService<AppShell>();
            // Replaces the first window's root page. If there is no window, nothing is shown.
            if (Application.Current?.Windows.Count > 0)
                Application.Current.Windows[0].Page = appShell;
        }
        catch (Exception)
        {
            // A failed fetch leaves the wall as it is, so the user can retry.
        }
        finally
        {
            _checking = false;
        }
    }
}
