using AlsaNex.Managers;
using AlsaNex.Models;
using Microsoft.Extensions.Caching.Memory;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AlsaNex.UserControls.TournamentDuration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TournamentInfoUserControl : ContentView
    {
    }
}
