/*
 * Holds one season's episodes as an observable group, with labels and the share of episodes
 * already watched.
 */
using System.Collections.ObjectModel;

namespace AlveRex.Catalog.ViewModels;

public class SeasonGroupVm : ObservableCollection<EpisodeItemVm>
{
    public int SeasonNumber { get; }

    public string SeasonTitle => $"الموسم {SeasonNumber}";

    public string EpisodeCountLabel => $"{Count} حلقات";

    /// <summary>
    /// An empty season gives 0; 3 watched out of 4 gives 0.75.
    /// </summary>
    public double WatchedFraction => Count == 0
        ? 0.0
        : (double)this.Count(e => e.IsWatched) / Count;

    public SeasonGroupVm(int seasonNumber) => SeasonNumber = seasonNumber;
}
