/*
 * Builds the match detail page in code, with the view model taken from the app's service provider
 * as its binding context. Query attributes supply the match number that starts loading. The
 * lineup, events and info sections are stacked together, and each one's visibility is bound to a
 * tab flag on the view model. Data triggers hide parts whose bound data is null and bold the
 * selected side's button. A one-second dispatcher timer advances the view model's clock when there
 * is one.
 */
using AlveRex.Catalog.ViewModels;

namespace AlveRex.Catalog;

public partial class MatchDetailPage : ContentPage, IQueryAttributable
{
    private readonly MatchDetailViewModel _viewModel;

    public MatchDetailPage()
    {
        InitializeComponent();
        // The view model is kept in the field and is also the binding context, so every binding
        // path in BuildDetailSections is resolved against it.
        BindingContext = _viewModel = MauiProgram.Services.GetRequiredService<MatchDetailViewModel>();
        DetailSectionsHost.Content = BuildDetailSections();
        _clockTimer = Dispatcher.CreateTimer();
        _clockTimer.Interval = TimeSpan.FromSeconds(1);
        // Clock may be null, and in that case a tick does nothing.
        _clockTimer.Tick += (_, _) => _viewModel.Clock?.Tick();
    }

    /// <summary>Ticks the live clock once a second while the page shows.</summary>
    private readonly IDispatcherTimer _clockTimer;

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // Stopping the timer here means the clock gets no ticks while the page is hidden.
        _clockTimer.Stop();
    }

    /// <summary>
    /// Takes the match from "id" (or "matchId"); the labels load on appearing, the tabs here.
    /// </summary>
    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // "id" is tried first, so it wins when both keys exist. The value is turned into a string
        // and then parsed, so a string "42" and a boxed 42 both give 42. A missing or non-numeric
        // value loads nothing.
        if ((query.TryGetValue("id", out var id) || query.TryGetValue("matchId", out id)) && int.TryParse(id?.ToString(), out var matchId))
        {
            MatchId = matchId;
            // The returned task is discarded, so this method does not wait for the load and does
            // not observe its failures.
            _ = _viewModel.LoadAsync(matchId);
        }
    }

    private View BuildDetailSections()
    {
        var lineupSection = new VerticalStackLayout();
        lineupSection.SetBinding(IsVisibleProperty, nameof(MatchDetailViewModel.IsLineupTab));

        var sideSwitch = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition() }
        };
        // Each button sends its side ("Home" or "Away") as the command parameter, and the same
        // string drives its bold trigger.
        sideSwitch.Add(CreateSideButton("Match.Title", "Home"), 0);
        sideSwitch.Add(CreateSideButton("Match.AwayTitle", "Away"), 1);
        lineupSection.Add(sideSwitch);

        var lineupContent = new VerticalStackLayout();
        // The whole lineup body collapses while no lineup is selected.
        lineupContent.Triggers.Add(CreateHiddenWhenNull(typeof(VerticalStackLayout), nameof(MatchDetailViewModel.SelectedSideLineup)));

        var teamName = new Label();
        teamName.SetBinding(Label.TextProperty, nameof(MatchDetailViewModel.SelectedSideTeamName));
        lineupContent.Add(teamName);

        var formation = new Label();
        // Dotted paths walk nested properties, and a null link along the way leaves the label
        // empty.
        formation.SetBinding(Label.TextProperty, "SelectedSideLineup.Formation");
        lineupContent.Add(formation);

        var coach = new Label();
        coach.SetBinding(Label.TextProperty, "SelectedSideLineup.Coach.Name");
        coach.Triggers.Add(CreateHiddenWhenNull(typeof(Label), "SelectedSideLineup.Coach.Name"));
        lineupContent.Add(coach);

        var starting = new CollectionView { ItemTemplate = LineupPlayerTemplate };
        starting.SetBinding(ItemsView.ItemsSourceProperty, "SelectedSideLineup.Starting");
        lineupContent.Add(starting);

        var substitutes = new CollectionView { ItemTemplate = LineupPlayerTemplate };
        substitutes.SetBinding(ItemsView.ItemsSourceProperty, "SelectedSideLineup.Substitutes");
        substitutes.Triggers.Add(CreateHiddenWhenNull(typeof(CollectionView), "SelectedSideLineup.Substitutes"));
        lineupContent.Add(substitutes);

        lineupSection.Add(lineupContent);

        var eventsSection = new VerticalStackLayout();
        eventsSection.SetBinding(IsVisibleProperty, nameof(MatchDetailViewModel.IsEventsTab));

        var events = new CollectionView { ItemTemplate = EventTemplate };
        events.SetBinding(ItemsView.ItemsSourceProperty, "Details.Events");
        events.Triggers.Add(CreateHiddenWhenNull(typeof(CollectionView), "Details.Events"));
        eventsSection.Add(events);

        var infoSection = new VerticalStackLayout();
        infoSection.SetBinding(IsVisibleProperty, nameof(MatchDetailViewModel.IsInfoTab));

        var info = new CollectionView { ItemTemplate = InfoTemplate };
        info.SetBinding(ItemsView.ItemsSourceProperty, "Details.Info");
        infoSection.Add(info);

        // All three sections are always present in the layout, and only their bound visibility
        // flags decide which ones show.
        return new VerticalStackLayout { lineupSection, eventsSection, infoSection };
    }

    private static Button CreateSideButton(string titlePath, string side)
    {
        var button = new Button { CommandParameter = side };
        button.SetBinding(Button.TextProperty, titlePath);
        button.SetBinding(Button.CommandProperty, nameof(MatchDetailViewModel.SelectLineupSideCommand));

        // If SelectedLineupSide equals "Away", only the second button matches and turns bold.
        var selected = new DataTrigger(typeof(Button))
        {
            Binding = new Binding(nameof(MatchDetailViewModel.SelectedLineupSide)),
            Value = side
        };
        selected.Setters.Add(new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold });
        button.Triggers.Add(selected);

        return button;
    }

    private static DataTrigger CreateHiddenWhenNull(Type targetType, string path)
    {
        // With Value null, the trigger fires while the bound value is null and sets IsVisible to
        // false. Once the value becomes non-null, the setter is withdrawn and the element's own
        // visibility comes back.
        var trigger = new DataTrigger(targetType)
        {
            Binding = new Binding(path),
            Value = null
        };
        trigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
        return trigger;
    }
}
