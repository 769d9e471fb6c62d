/*
 * Shows one tournament as a tabbed page. The constructor binds a TabRootViewModel. On first
 * appearance the page loads participants through that view model, stores them on the shared
 * TournamentItem, and then adds four tabs whose view models all take that same item and catch
 * service.
 */
using AlsaNex.Model;
using AlsaNex.Repository;
using AlsaNex.ViewModel.Tournament;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlsaNex.View.Tournament
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TournamentTabRoot : TabbedPage
	{
		private readonly TabRootViewModel _viewModel;
		private readonly TournamentItem _tournamentModel;
		private readonly ICatchService _catchService;

		private bool _firstLoad = true;

		public TournamentTabRoot(TournamentItem tournamentModel, ICatchService catchService)
		{
			InitializeComponent();

            Title = tournamentModel.Title;
			_tournamentModel = tournamentModel;
			_catchService = catchService;

			_viewModel = new TabRootViewModel(_tournamentModel);
			BindingContext = _viewModel;
		}

		protected async override void OnAppearing()
		{
			// Participants and tabs load only on first display, so returning to this page neither
			// reloads them nor adds the tabs again, even while the first load is still running.
			if (_firstLoad)
			{
				_firstLoad = false;
				var participants = await _viewModel.GetTournamentParticipants();
				// The list is stored before any tab is built, so each tab's view model gets a
				// tournament that already has its participants.
				_tournamentModel.Participants = participants;

                // Tabs appear in the order they are added here.
                Children.Add(new LatestCatchView(new LatestCatchViewModel(_tournamentModel, _catchService)));
                Children.Add(new StandingsView(new StandingsViewModel(_tournamentModel, _catchService)));
                Children.Add(new MapView(new MapViewModel(_tournamentModel, _catchService), _tournamentModel));
                Children.Add(new StatsView(new StatsViewModel(_tournamentModel, _catchService)));
			}

			// On first display this call runs only after the awaited load and the tab additions
			// finish.
			base.OnAppearing();

		}
	}
}
