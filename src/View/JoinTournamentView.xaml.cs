/*
 * Page code-behind that creates its own view model and binds the XAML markup to it.
 */
using AlsaNex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlsaNex.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class JoinTournamentView : ContentPage
	{
		private readonly JoinTournamentViewModel _viewModel;
		public JoinTournamentView ()
		{
			_viewModel = new JoinTournamentViewModel();
			// Set before InitializeComponent, so bindings built from the XAML already find this
			// view model.
			BindingContext = _viewModel;
			InitializeComponent ();
		}
	}
}
