using System;
using System.ComponentModel;

namespace AlveRex.Catalog.ViewModels;

#region LiveMatchClock

/// <summary>
/// Modello reattivo per l'orologio Live.
/// Il "clock" viene ricalcolato a ogni tick usando il tempo trascorso dalla sincronizzazione.
/// </summary>
public sealed class LiveMatchClock : INotifyPropertyChanged
{
    #region Constructor

    /// <summary>
    /// Constructs a LiveMatchClock instance from the current live clock state (minute + period + synced timestamp).
    /// </summary>
    public LiveMatchClock(
        int? minuteBase,
        string? period,
        DateTime? syncedAt)
    {
        MinuteBase = minuteBase;
        Period = period;
        SyncedAt = syncedAt;
    }

    #endregion

    #region Proprieties

    public int? MinuteBase { get; }
    public string? Period { get; }
    public DateTime? SyncedAt { get; }

    public bool HasPeriod =>
        !string.IsNullOrWhiteSpace(Period);

    public string PeriodText =>
        Period ?? string.Empty;

    public string ClockText
    {
        get
        {
            // The clock shows nothing unless both a minute and a sync time are present.
            if (MinuteBase is not int baseMinute ||
                SyncedAt is not DateTime syncedAt)
                return string.Empty;

            var elapsed = DateTime.Now - syncedAt;

            // A sync time ahead of the device clock would make the elapsed time negative, so
            // clamping holds the display at the synced minute.
            if (elapsed < TimeSpan.Zero)
                elapsed = TimeSpan.Zero;

            // With base minute 45 and 90.7 s elapsed, this gives 2700 + 90 = 2790 s, shown as
            // "46:30". Fractional seconds are dropped, not rounded.
            int totalSeconds = baseMinute * 60 + (int)elapsed.TotalSeconds;

            int minutes = totalSeconds / 60;
            int seconds = totalSeconds % 60;

            return $"{minutes:00}:{seconds:00}";
        }
    }

    #endregion

    #region INotifyPropertyChanged

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Notifies UI that time has advanced
    /// </summary>
    public void Tick()
    {
        // Only ClockText is raised because the other properties never change after construction.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ClockText)));
    }

    #endregion

    #region Equality

    public override bool Equals(object? obj)
    {
        return obj is LiveMatchClock other &&
            MinuteBase == other.MinuteBase &&
            Period == other.Period &&
            SyncedAt == other.SyncedAt;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(
            MinuteBase,
            Period,
            SyncedAt);
    }

    #endregion
}

#endregion
