/*
 * Names menu destinations. Values are implicit and numbered from zero in declaration order, so
 * reordering changes them.
 */
namespace AlsaNex.ViewModel
{
    public enum MenuViewOption
    {
        PersonalView,
        MenuEditTournamentView,
        CreateTournament,
        JoinTournament,
        CatchDetailPage,
        RegisterCatchStandalone,
        EditProfile,
        
    }
}
