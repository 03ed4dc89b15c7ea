/*
 * Shows one match's details: each time the page appears it starts the clock timer, fetches the
 * match for the stored MatchId from the match details service, and fills the header labels and the
 * goal and lineup lists. The row templates are static and built once per type. Each template's
 * factory runs for every row, and every binding reads from that row's item.
 */
using AlveRex.Shared.Dtos;

namespace AlveRex.Catalog;

public partial class MatchDetailPage : ContentPage, IQueryAttributable
{
    /// <summary>
    /// Both team lineups share this template, so each row shows number, name and position label,
    /// left to right.
    /// </summary>
    static readonly DataTemplate LineupPlayerTemplate = new(() =>
    {
        var numberLbl = new Label();
        numberLbl.SetBinding(Label.TextProperty, static (MatchLineupPlayerDto p) => p.Number);

        var nameLbl = new Label();
        nameLbl.SetBinding(Label.TextProperty, static (MatchLineupPlayerDto p) => p.Name);

        var positionLbl = new Label();
        positionLbl.SetBinding(Label.TextProperty, static (MatchLineupPlayerDto p) => p.PositionLabel);

        return new HorizontalStackLayout { Children = { numberLbl, nameLbl, positionLbl } };
    });

    /// <summary>A row of the events tab: minute, type, player and second player.</summary>
    static readonly DataTemplate EventTemplate = new(() =>
    {
        var minuteLbl = new Label();
        minuteLbl.SetBinding(Label.TextProperty, static (MatchEventDto e) => e.Minute);

        var typeLbl = new Label();
        typeLbl.SetBinding(Label.TextProperty, static (MatchEventDto e) => e.Type);

        var playerLbl = new Label();
        playerLbl.SetBinding(Label.TextProperty, static (MatchEventDto e) => e.Player);

        var player2Lbl = new Label();
        player2Lbl.SetBinding(Label.TextProperty, static (MatchEventDto e) => e.Player2);

        return new HorizontalStackLayout { Children = { minuteLbl, typeLbl, playerLbl, player2Lbl } };
    });

    /// <summary>A row of the info tab: key and value.</summary>
    static readonly DataTemplate InfoTemplate = new(() =>
    {
        var keyLbl = new Label();
        // Info items must be string pairs, since the bindings are typed to KeyValuePair<string,
        // string>.
        keyLbl.SetBinding(Label.TextProperty, static (KeyValuePair<string, string> i) => i.Key);

        var valueLbl = new Label();
        valueLbl.SetBinding(Label.TextProperty, static (KeyValuePair<string, string> i) => i.Value);

        return new HorizontalStackLayout { Children = { keyLbl, valueLbl } };
    });

    /// <summary>
    /// Stays 0 until set, and OnAppearing reads it at each appearance.
    /// </summary>
    int _matchId;
    public int MatchId { get => _matchId; set => _matchId = value; }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // The timer starts before the fetch, so it runs even when no match is found.
        _clockTimer.Start();

        var svc = MauiProgram.Services.GetRequiredService<IMatchDetailsService>();
        var m = await svc.GetDetailsAsync(_matchId);
        // With no match, the labels and lists keep whatever they showed before.
        if (m == null) return;

        TitleLbl.Text         = m.TeamNameA;
        TeamNameALbl.Text     = m.TeamNameA;
        TeamNameBLbl.Text     = m.TeamNameB;
        // For example, scores 2 and 1 give "2 - 1".
        ScoreLbl.Text         = $"{m.ScoreTeamA} - {m.ScoreTeamB}";
        // The month and weekday names come from the current culture.
        DateLbl.Text          = m.MatchDate.ToString("dddd, MMMM d, yyyy");
        StadiumLbl.Text       = m.StadiumName;
        DescriptionLbl.Text   = m.Description;

        GoalsCollection.ItemsSource    = m.Goals;
        PlayersATeam.ItemTemplate      = LineupPlayerTemplate;
        PlayersBTeam.ItemTemplate      = LineupPlayerTemplate;
        PlayersATeam.ItemsSource       = m.LineupTeamA;
        PlayersBTeam.ItemsSource       = m.LineupTeamB;
    }

    async void OnGoToPlayer(object sender, System.EventArgs e)
    {
        // Navigates only when the selected item is a goal, and passes its player id as the query
        // value playerId.
        if (GoalsCollection.SelectedItem is MatchGoalDto goal)
            await Shell.Current.GoToAsync($"//{nameof(PlayerDetailPage)}?playerId={goal.PlayerId}");
    }
}
