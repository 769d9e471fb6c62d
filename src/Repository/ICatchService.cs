/*
 * Declares the asynchronous contract for the app's backend operations on catches, tournaments,
 * accounts, profiles, statistics and forecasts. Every member returns a Task, so callers await
 * results. How calls reach a server and how failures surface is up to the implementation.
 */
namespace AlsaNex.Repository
{
    using AlsaNex.Model;
    using AlsaNex.Model.Contract;
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Threading.Tasks;


    public interface ICatchService
    {

        Task<bool> SetNewPassword(string email, string newPassword, int recoveryCode);

        Task<bool> IsRecoverycodeValid(int recoveryCode, string email);

        Task<bool> RequestRecovercode(string email);

        Task<Tournament> GetTournament(int tournamentId);

        Task<bool> DisqualifyCatch(int catchId, bool disqualify);

        Task LikeCatch(int catchId);

        Task<int> GetTournamentCatchesCountNotMe(int tournamentId);

        /// <summary>
        /// Paging takes a page number and a page size. Whether numbering starts at zero or one is
        /// decided by the implementation.
        /// </summary>
        Task<IEnumerable<Catch>> GetTournamentCatchesAsync(int tournamentId, int page, int pageSize);

        Task<IEnumerable<Catch>> GetUserTopFishes(int tournamentId, int catcherId);

        Task<Catch> GetCatch(int catchId);

        /// <summary>
        /// tournamentId is nullable, so callers may pass a catch id with no tournament.
        /// </summary>
        Task<bool> UpdateCatch(UpdateCatchModel model, int? tournamentId, int catchId);

        Task DeleteTournament(int tournamentId);

        Task<UpdateProfile> UpdateProfileAsync(string firstname, string lastname, string email, byte[] newImage);

        Task<IEnumerable<CatchTournament>> GetUserLog();

        Task<string> RestoreAccount(string email);

        Task<IEnumerable<Tournament>> GetUserTournamentAsync(bool filterOutClosedTournaments);

        Task<IEnumerable<StandingModel>> GetStandingAsync(int tournamentId);

        /// <summary>
        /// The default of 500 is compiled into each call site that omits count. Changing it here
        /// affects those callers only after they are rebuilt.
        /// </summary>
        Task<IEnumerable<Catch>> GetLatestAsync(int tournamentId, int count = 500);

        Task<IEnumerable<Catch>> GetFeedAsync();

        /// <summary>
        /// Paged overload of the parameterless GetUserLog, with the same element type.
        /// </summary>
        Task<IEnumerable<CatchTournament>> GetUserLog(int page, int pageSize);

        /// <summary>
        /// One SaveCatch overload ties the catch to a tournament id, and the other takes the model
        /// alone.
        /// </summary>
        Task<bool> SaveCatch(RegisterModel model, int tournamentId);

        Task<bool> SaveCatch(RegisterModel model);

        Task<IEnumerable<FishType>> GetAvailableFishTypesAsync();

        Task<bool> UpdateTournamentAsync(Tournament tournament);

        Task<bool> DeleteCatch(int catchId);

        /// <summary>
        /// Returns a pair of strings whose meaning the implementation defines. Start and end times
        /// accept null.
        /// </summary>
        Task<Tuple<string, string>> SaveTournamentAsync(FishType fishtype, TournamentType tournamentType, string name, bool catchlocationVisible, string customInvitationCode, bool isLocked, DateTime? startTime, DateTime? endTime, string tournamentInformation, string tournamentRules, bool useMultipleSpecies);

        Task<string> JoinTournamentAsync(string invitationcode);

        Task<Catcher> FacebookLogin(string token);

        Task<Catcher> AppleLogin(string identityCode, string firstname, string lastname);

        Task<Catcher> RefreshFacebookLogin(string token);

        Task<Catcher> RefreshAppleLogin(string token);

        Task<IEnumerable<Catcher>> GetTournamentParticipants(int tournamentId);

        Task<Catcher> LoginWithCredentialAsync();

        /// <summary>
        /// Returns the HTTP status code next to the catcher, so callers can branch on the server's
        /// response.
        /// </summary>
        Task<Tuple<Catcher, HttpStatusCode>> SignUp(Signup signup);

        Task<int> TotalFishCount();

        Task<int> TotalWinsCount();

        Task<IEnumerable<Catcher>> SearchCatcher(string searchterm);

        Task<IEnumerable<CatcherStats>> GetStatsFishcount(int tournamentId);

        Task<Catcher> GetUserProfile();

        Task<Forecast> GetForecast(double lat, double lon);

        /// <summary>
        /// Types come back as plain ints rather than TournamentType values.
        /// </summary>
        Task<IEnumerable<int>> GetAvailableTournamentTypes();
    }
}
