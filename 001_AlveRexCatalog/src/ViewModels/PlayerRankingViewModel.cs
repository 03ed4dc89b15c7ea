using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AlveRex.Catalog.Helpers;
using AlveRex.Catalog.Services;

namespace AlveRex.Catalog.ViewModels;

/// <summary>
/// جدول ترتيب لاعبي مجموعة واحدة — يجلب بيانات المجموعة ويعرض الصفوف بترتيبها.
/// </summary>
public partial class PlayerRankingViewModel : ObservableObject
{
    private readonly ApiService _api;
    /// <summary>
    /// Only the load whose token is still stored here may clear IsBusy in its finally block.
    /// </summary>
    private CancellationTokenSource? _loadCts;

    public ObservableCollection<PlayerRankingRowVm> Rows { get; } = new();

    [ObservableProperty] private int groupId;
    [ObservableProperty] private string groupTitle = "";
    /// <summary>عنوان عمود القيمة (مثلاً "ختمات") — يأتي من الباك.</summary>
    [ObservableProperty] private string valueLabel = "";
    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private bool hasError;

    public PlayerRankingViewModel(ApiService api) { _api = api; }

    public bool HasNothing => !IsBusy && !HasError && Rows.Count == 0;

    [RelayCommand]
    private async Task LoadAsync()
    {
        // A non-positive id means no group is chosen, so nothing loads and the current rows stay.
        if (GroupId <= 0) return;

        // نُلغي أي تحميل سابق معلّق ونبدأ واحداً جديداً — يمنع أن يصل استدعاء قديم بعد
        // تغيّر GroupId (عند فتح صفحة أخرى / العودة السريعة) فيكتب صفوفاً خاطئة.
        _loadCts?.Cancel();
        _loadCts?.Dispose();
        // The local copy keeps pointing at this load's token after a newer load replaces the
        // field.
        var cts = _loadCts = new CancellationTokenSource();
        var requestedGroupId = GroupId;

        IsBusy = true;
        HasError = false;
        try
        {
            var detail = await _api.GetPlayerRankingGroupAsync(requestedGroupId, cts.Token);
            // GroupId can change without a new load starting, so both the token and the id must
            // still match.
            if (cts.IsCancellationRequested || requestedGroupId != GroupId) return; // نتيجة قديمة أو مُلغاة

            if (detail is not null)
            {
                // A title that is already set is kept, and the server name only fills an empty
                // one.
                if (string.IsNullOrWhiteSpace(GroupTitle)) GroupTitle = detail.Name;
                ValueLabel = detail.ValueLabel;
                // Rank is the 1-based position in server order, so the third row gets 3. Equal
                // values are not merged.
                var rank = 0;
                var rows = new List<PlayerRankingRowVm>();
                foreach (var r in detail.Rows)
                {
                    rank++;
                    rows.Add(new PlayerRankingRowVm(rank, r.PlayerName, r.TeamName, r.PhotoUrl, r.Value));
                }
                Rows.ReplaceAll(rows);
            }
            else
            {
                HasError = true;
            }
        }
        catch (OperationCanceledException) { /* تم استبدال التحميل بآخر — لا شيء */ }
        catch
        {
            // A failure after cancellation belongs to a replaced load and must not show an error.
            if (!cts.IsCancellationRequested) HasError = true;
        }
        finally
        {
            // Without this check, an older load that finishes late would hide the busy state of
            // the newer one.
            if (ReferenceEquals(_loadCts, cts))
            {
                IsBusy = false;
                OnPropertyChanged(nameof(HasNothing));
            }
        }
    }

    /// <summary>يُستدعى عند مغادرة الصفحة لإسقاط أي تحميل معلّق باكراً.</summary>
    public void CancelLoad()
    {
        _loadCts?.Cancel();
        _loadCts?.Dispose();
        _loadCts = null;
        IsBusy = false;
        OnPropertyChanged(nameof(HasNothing));
    }
}
