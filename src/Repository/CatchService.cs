/*
 * Wraps the backend REST API used by a fishing-tournament app: catches, fish types, tournaments,
 * standings, user accounts, logins and statistics. Each public method builds a fresh HttpClient
 * through CreateClient, which reads credentials, API key and base address from Settings. It sends
 * one request to a relative path and, on a 2xx status, deserializes the JSON body with Json.NET. A
 * 401 makes most methods publish an UnAuthorized message through MessagingCenter. Any exception,
 * whether network failure, timeout or bad JSON, publishes GlobalError with the localized
 * connection-error text, and the method then falls back to a default such as false, 0, null or an
 * empty sequence. Shared state is limited to Settings, read on every call, and AppCache, which
 * holds the win and fish counts; SaveCatch clears the fish count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

using AlsaNex.Common;
using AlsaNex.Common.Helpers;
using AlsaNex.Localization;
using AlsaNex.Model.Contract;

using Newtonsoft.Json;

using Xamarin.Forms;

namespace AlsaNex.Repository
{
    /// <summary>
    /// Holds no fields. Every request reads its headers from Settings at call time, so a login or
    /// logout that changes Settings affects the next call without recreating the service. Failures
    /// reach callers only as fallback return values and as the GlobalError or UnAuthorized
    /// messages.
    /// </summary>
    public class CatchService : ICatchService
    {
        /// <summary>
        /// Nothing to initialise, because no state is kept between calls.
        /// </summary>
        public CatchService()
        {
        }

        /// <summary>
        /// Posts the email, new password and recovery code as a SetPassword JSON body to the v2
        /// password endpoint. Any 2xx status gives true. A 401 raises UnAuthorized, and every other
        /// status or exception gives false.
        /// </summary>
        public async Task<bool> SetNewPassword(string email, string newPassword, int recoveryCode)
        {
            try
            {
                var client = this.CreateClient();

                var postdata = JsonConvert.SerializeObject(
                    new SetPassword
                    {
                        Email = email,
                        Password = newPassword,
                        Recoverycode = recoveryCode
                    });

                // StringContent with UTF-8 and application/json sends a Content-Type of
                // application/json with a utf-8 charset. Every JSON-posting method here builds its
                // body this way.
                var content = new StringContent(postdata, Encoding.UTF8, "application/json");

                // A relative path, resolved against the BackendBaseUri that CreateClient sets as
                // BaseAddress.
                var url = "api/v2/user/login/password";

                // ConfigureAwait(false) lets the rest of the method resume on a pool thread. The
                // UnAuthorized and GlobalError messages can therefore be sent off the UI thread,
                // so subscribers that touch UI must marshal back themselves.
                var response = await client.PostAsync(url, content).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return true;
                }

                // A 401 only notifies listeners; execution then falls through to return false.
                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                // Caught exceptions include the TaskCanceledException raised after the 60-second
                // client timeout.
                this.ShowGlobalError();
            }

            return false;
        }

        /// <summary>
        /// The code and email travel only in the query string, the email URL-encoded so that a '+'
        /// or '&amp;' in it reaches the server as typed.
        /// </summary>
        public async Task<bool> IsRecoverycodeValid(int recoveryCode, string email)
        {
            try
            {
                var client = this.CreateClient();

                var url = $"api/v2/user/login/validate/recoverycode?email={WebUtility.UrlEncode(email)}&recoverycode={recoveryCode}";

                // Validity is decided by the status code alone; the response body is never read.
                var response = await client.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return true;
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return false;
        }

        /// <summary>
        /// Sends a ResetPassword body with only Email filled. True means a 2xx reply.
        /// RestoreAccount posts the same body shape to a different endpoint with PUT.
        /// </summary>
        public async Task<bool> RequestRecovercode(string email)
        {
            try
            {
                var client = this.CreateClient();

                var postdata = JsonConvert.SerializeObject(
                    new ResetPassword
                    {
                        Email = email
                    });

                var content = new StringContent(postdata, Encoding.UTF8, "application/json");

                var url = "api/v2/user/login/recovercode";

                var response = await client.PostAsync(url, content).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return true;
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return false;
        }

        /// <summary>
        /// The catch id fills the path segment after tournament/. The response is checked only for
        /// 401, so the caller gets no signal of success or rejection; the only other feedback is
        /// GlobalError when the request throws.
        /// </summary>
        public async Task LikeCatch(int catchId)
        {
            try
            {
                var client = this.CreateClient();
                var url = $"api/v1/tournament/{catchId}/like";

                var response = await client.GetAsync(url).ConfigureAwait(false);

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }
        }

        /// <summary>
        /// On failure the result is an empty sequence, the same as a genuinely empty list. Only the
        /// GlobalError or UnAuthorized message tells the two apart.
        /// </summary>
        public async Task<IEnumerable<FishType>> GetAvailableFishTypesAsync()
        {
            try
            {
                var client = this.CreateClient();
                var uri = "api/v1/fishtype";

                var response = await client.GetAsync(uri).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    // The body is read as a string and then parsed by Json.NET. A literal JSON
                    // null body would come back as null, not as an empty sequence.
                    return JsonConvert.DeserializeObject<IEnumerable<FishType>>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return Enumerable.Empty<FishType>();
        }

        /// <summary>
        /// Returns 0 both for a real count of zero and for any failure.
        /// </summary>
        public async Task<int> GetTournamentCatchesCountNotMe(int tournamentId)
        {
            try
            {
                var client = this.CreateClient();
                var url = $"api/v1/tournament/{tournamentId}/catches/count";

                var response = await client.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    // The body must be a bare JSON number such as 12.
                    return JsonConvert.DeserializeObject<int>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return 0;
        }

        public async Task<IEnumerable<Catch>> GetUserTopFishes(int tournamentId, int catcherId)
        {
            try
            {
                var client = this.CreateClient();
                // Both ids go into the path, tournament first and catcher second, e.g. tournament
                // 3 and catcher 9 give api/v1/tournament/3/9/topresult.
                var url = $"api/v1/tournament/{tournamentId}/{catcherId}/topresult";

                var response = await client.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<IEnumerable<Catch>>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return Enumerable.Empty<Catch>();
        }

        public async Task<IEnumerable<Catch>> GetTournamentCatchesAsync(int tournamentId, int page, int pageSize)
        {
            try
            {
                var client = this.CreateClient();
                // Paging values are passed through unchecked; page 2 with pageSize 20 gives
                // .../catches?page=2&pageSize=20.
                var url = $"api/v1/tournament/{tournamentId}/catches?page={page}&pageSize={pageSize}";

                var response = await client.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<IEnumerable<Catch>>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return Enumerable.Empty<Catch>();
        }

        public async Task<IEnumerable<Catch>> GetLatestAsync(int tournamentId, int count)
        {
            try
            {
                var client = this.CreateClient();
                // Count is sent as a query value; the server decides how many catches actually
                // come back.
                var url = $"api/v1/tournament/{tournamentId}/latest?count={count}";

                var response = await client.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<IEnumerable<Catch>>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return Enumerable.Empty<Catch>();
        }

        public async Task<IEnumerable<StandingModel>> GetStandingAsync(int tournamentId)
        {
            try
            {
                var client = this.CreateClient();
                // The scoreboard rows are deserialized as StandingModel items.
                var url = $"api/v1/tournament/{tournamentId}/scoreboard";

                var response = await client.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<IEnumerable<StandingModel>>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return Enumerable.Empty<StandingModel>();
        }

        /// <summary>
        /// Returns null on any non-2xx status, 401 included, and on exceptions, so callers must
        /// null-check.
        /// </summary>
        public async Task<Tournament> GetTournament(int tournamentId)
        {
            try
            {
                var client = this.CreateClient();
                var url = $"api/v1/tournament/{tournamentId}";

                var response = await client.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<Tournament>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return null;
        }

        public async Task<IEnumerable<Tournament>> GetUserTournamentAsync(bool filterOutClosedTournaments)
        {
            try
            {
                var client = this.CreateClient();
                // A C# bool interpolates as True or False, so true gives ?filteroutClosed=True.
                var url = $"api/v1/tournament/user?filteroutClosed={filterOutClosedTournaments}";

                var response = await client.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<IEnumerable<Tournament>>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return Enumerable.Empty<Tournament>();
        }

        /// <summary>
        /// Serializes the whole RegisterModel and posts it to the tournament-less catch path. The
        /// overload below adds the tournament id to the path.
        /// </summary>
        public async Task<bool> SaveCatch(RegisterModel model)
        {
            try
            {
                var client = this.CreateClient();

                var postdata = JsonConvert.SerializeObject(model);

                var content = new StringContent(postdata, Encoding.UTF8, "application/json");

                var url = "api/v1/tournament/catch";

                var response = await client.PostAsync(url, content).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    // Removing TotalFishCount makes the next TotalFishCount call fetch a count
                    // that includes this catch, rather than serving one cached for up to 60
                    // minutes. The wins count is left alone.
                    AppCache.Instance.Delete("TotalFishCount");
                    return true;
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return false;
        }

        /// <summary>
        /// Same as the overload above, except the tournament id is part of the path. It also clears
        /// the cached fish count on success.
        /// </summary>
        public async Task<bool> SaveCatch(RegisterModel model, int tournamentId)
        {
            try
            {
                var client = this.CreateClient();

                var postdata = JsonConvert.SerializeObject(model);

                var content = new StringContent(postdata, Encoding.UTF8, "application/json");

                var url = $"api/v1/tournament/{tournamentId}/catch";

                var response = await client.PostAsync(url, content).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    AppCache.Instance.Delete("TotalFishCount");
                    return true;
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return false;
        }

        /// <summary>
        /// PUTs the serialized model to the v2 catch path keyed by catchId.
        /// </summary>
        public async Task<bool> UpdateCatch(UpdateCatchModel model, int? tournamentId, int catchId)
        {
            try
            {
                var client = this.CreateClient();

                var postdata = JsonConvert.SerializeObject(model);

                var content = new StringContent(postdata, Encoding.UTF8, "application/json");

                var url = $"api/v2/tournament/catch/{catchId}";

                var response = await client.PutAsync(url, content).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return true;
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return false;
        }

        /// <summary>
        /// PUTs the whole serialized tournament. Every non-success status, 401 included, returns
        /// false here without an UnAuthorized message.
        /// </summary>
        public async Task<bool> UpdateTournamentAsync(Tournament tournament)
        {
            try
            {
                var client = this.CreateClient();

                var postdata = JsonConvert.SerializeObject(tournament);

                var content = new StringContent(postdata, Encoding.UTF8, "application/json");

                var url = "api/v1/tournament/update";

                var response = await client.PutAsync(url, content).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return false;
        }

        /// <summary>
        /// Deletion is a PUT with no body to a delete path. The response status is never checked,
        /// so the only feedback is GlobalError when the request throws.
        /// </summary>
        public async Task DeleteTournament(int tournamentId)
        {
            try
            {
                var client = this.CreateClient();

                var url = $"api/v1/tournament/{tournamentId}/delete";

                // A null HttpContent sends the PUT without a body.
                await client.PutAsync(url, null).ConfigureAwait(false);
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }
        }

        /// <summary>
        /// Json.NET writes the byte[] image as a base64 string inside the JSON. Returns the
        /// UpdateProfile the server sends back. Any non-success status, 401 included, or any
        /// exception gives null, and no UnAuthorized message is raised.
        /// </summary>
        public async Task<UpdateProfile> UpdateProfileAsync(string firstname, string lastname, string email, byte[] newImage)
        {
            try
            {
                var profile = new UpdateProfile();

                profile.Firstname = firstname;
                profile.Lastname = lastname;
                profile.Email = email;
                profile.ProfileImage = newImage;

                var client = this.CreateClient();

                var postdata = JsonConvert.SerializeObject(profile);

                var content = new StringContent(postdata, Encoding.UTF8, "application/json");

                var url = "api/v1/user/profile";

                var response = await client.PostAsync(url, content).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<UpdateProfile>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return null;
        }

        /// <summary>
        /// Creates a tournament and returns a pair of strings. On 2xx, Item1 is the JSON string
        /// from the body and Item2 is empty. On 406, Item1 is the customInvitationCode passed in
        /// and Item2 is the localized already-exists text. Every other outcome, including 401 and
        /// exceptions, returns two empty strings.
        /// </summary>
        public async Task<Tuple<string, string>> SaveTournamentAsync(FishType fishtype, TournamentType tournamentType, string name, bool catchlocationVisible, string customInvitationCode, bool isLocked, DateTime? startTime, DateTime? endTime, string tournamentInformation, string tournamentRules, bool useMultipleSpecies)
        {
            try
            {
                var tournament = new Tournament();

                // With useMultipleSpecies set, the passed fishtype is ignored in favour of the one
                // FishTypeHelper builds. IsMultipleSpecies is set from the same flag below, so the
                // two fields agree.
                tournament.TournamentFishType = useMultipleSpecies ? FishTypeHelper.CreateMultipleSpeciesFishtype() : fishtype;
                tournament.TournamentType = tournamentType;
                tournament.Name = name;
                // A newly created tournament is always sent as not closed.
                tournament.IsClosed = false;
                tournament.IsLocked = isLocked;
                tournament.CatchLocationVisible = catchlocationVisible;
                // An empty or null custom code becomes null, so the JSON carries null rather than
                // an empty string.
                tournament.CustomInvitationCode = string.IsNullOrEmpty(customInvitationCode) ? null : customInvitationCode;
                tournament.StartTime = startTime;
                tournament.EndTime = endTime;
                tournament.Information = tournamentInformation;
                tournament.Rules = tournamentRules;
                tournament.IsMultipleSpecies = useMultipleSpecies;

                var client = this.CreateClient();

                var postdata = JsonConvert.SerializeObject(tournament);

                var content = new StringContent(postdata, Encoding.UTF8, "application/json");

                var url = "api/v1/tournament/create";

                var response = await client.PostAsync(url, content).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    // The body is parsed as a JSON string, so the server must send a quoted string
                    // value.
                    return new Tuple<string, string>(
                        JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync().ConfigureAwait(false)),
                        string.Empty);
                }

                // After a 401 the 406 check cannot match, so control reaches the empty-pair return
                // at the end.
                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();

                // Only 406 maps to the already-exists message. Any other failure status ends in
                // the empty pair.
                if (response.StatusCode == HttpStatusCode.NotAcceptable)
                {
                    return new Tuple<string, string>(
                        customInvitationCode,
                        AppResources.CustomInvitationcodeAlreadyExist);
                }
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return new Tuple<string, string>(string.Empty, string.Empty);
        }

        /// <summary>
        /// The cached count is dropped only by AppCache.Clear (at logout and on the login page). It
        /// can be up to 60 minutes stale, and it is not refreshed after a win.
        /// </summary>
        public async Task<int> TotalWinsCount()
        {
            try
            {
                // A cached 0 still has a value, so it is returned without a fetch until the entry
                // is removed or expires.
                var cachedVal = AppCache.Instance.Get<int?>("TotalWinsCount");

                // return it from cache if not null
                if (cachedVal.HasValue)
                {
                    return cachedVal.Value;
                }

                var client = this.CreateClient();
                var url = "api/v1/tournament/statistic/winscount";

                var response = await client.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    var result = JsonConvert.DeserializeObject<int>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                    // The expiry is absolute, 60 minutes from now in local time: a count fetched
                    // at 10:15 is served from cache until 11:15.
                    AppCache.Instance.Set("TotalWinsCount", result, DateTime.Now.AddMinutes(60));
                    return result;
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch
            {
                this.ShowGlobalError();
            }

            return 0;
        }

        /// <summary>
        /// Uses the same cache scheme as TotalWinsCount, under its own key.
        /// </summary>
        public async Task<int> TotalFishCount()
        {
            try
            {
                var cachedVal = AppCache.Instance.Get<int?>("TotalFishCount");

                // return it from cache if not null
                if (cachedVal.HasValue)
                {
                    return cachedVal.Value;
                }

                var client = this.CreateClient();
                var url = "api/v1/tournament/statistic/fishcount";

                var response = await client.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    var result = JsonConvert.DeserializeObject<int>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                    // The key must match the one both SaveCatch overloads delete. Otherwise a new
                    // catch stays out of the count until the entry expires.
                    AppCache.Instance.Set("TotalFishCount", result, DateTime.Now.AddMinutes(60));
                    return result;
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch
            {
                this.ShowGlobalError();
            }

            return 0;
        }

        /// <summary>
        /// Returns three shapes. On 2xx it returns a pair of the Catcher and OK. On 401 it returns
        /// null after raising UnAuthorized. On any other status it returns a pair with a null
        /// Catcher and that status, so callers can branch on it. On an exception it returns null.
        /// Callers must therefore null-check the pair before reading Item2.
        /// </summary>
        public async Task<Tuple<Catcher, HttpStatusCode>> SignUp(Signup signup)
        {
            try
            {
                var client = this.CreateClient();

                var postdata = JsonConvert.SerializeObject(signup);

                var content = new StringContent(postdata, Encoding.UTF8, "application/json");

                var url = "api/v1/user/signup";

                var response = await client.PostAsync(url, content).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    // OK is fixed here, so a 201 or any other 2xx reaches the caller as OK.
                    return new Tuple<Catcher, HttpStatusCode>(
                        JsonConvert.DeserializeObject<Catcher>(await response.Content.ReadAsStringAsync().ConfigureAwait(false)),
                        HttpStatusCode.OK);
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    HandleUnAuthorized();
                    return null;
                }

                return new Tuple<Catcher, HttpStatusCode>(null, response.StatusCode);
            }
            catch
            {
                this.ShowGlobalError();
            }

            return null;
        }

        /// <summary>
        /// The invitation code is appended URL-encoded. An empty string means failure.
        /// </summary>
        public async Task<string> JoinTournamentAsync(string invitationcode)
        {
            try
            {
                var client = this.CreateClient();

                var url = $"api/v2/tournament/join?invitationCode=" + WebUtility.UrlEncode(invitationcode);

                var response = await client.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    // The body must be a JSON string, which is returned as received. An empty
                    // string is still the failure value.
                    return JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return string.Empty;
        }

        /// <summary>
        /// Sends the token as the access_token query value and returns the Catcher in the body, or
        /// null on failure. CreateClient may also attach a stored token as the Bearer header.
        /// </summary>
        public async Task<Catcher> RefreshFacebookLogin(string token)
        {
            try
            {
                var client = this.CreateClient();

                var url = $"api/v1/user/login/refresh?access_token=" + token;

                var response = await client.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<Catcher>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return null;
        }

        /// <summary>
        /// Same flow as RefreshFacebookLogin, using the refreshToken query value on the Apple
        /// refresh path.
        /// </summary>
        public async Task<Catcher> RefreshAppleLogin(string token)
        {
            try
            {
                var client = this.CreateClient();

                var url = $"api/v1/user/login/apple/refresh?refreshToken=" + token;

                var response = await client.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<Catcher>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return null;
        }

        /// <summary>
        /// Fetches user info with whatever credentials CreateClient finds in Settings, so they must
        /// be stored before the call. A stored Facebook token or Apple refresh token takes
        /// precedence over Email and Password. Any non-success status, 401 included, returns null
        /// without UnAuthorized. This is the same request GetUserProfile makes.
        /// </summary>
        public async Task<Catcher> LoginWithCredentialAsync()
        {
            try
            {
                var client = this.CreateClient();

                var url = $"api/v1/user/info";

                var response = await client.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<Catcher>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return null;
        }

        /// <summary>
        /// Exchanges the token for a Catcher, sent as the access_token query value on the login
        /// path. Returns null on failure.
        /// </summary>
        public async Task<Catcher> FacebookLogin(string token)
        {
            try
            {
                var client = this.CreateClient();

                var url = $"api/v1/user/login?access_token=" + token;

                var response = await client.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<Catcher>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return null;
        }

        /// <summary>
        /// The name parts are URL-encoded, so spaces or '&amp;' in a name leave the query as it is.
        /// </summary>
        public async Task<Catcher> AppleLogin(string identityCode, string firstname, string lastname)
        {
            try
            {
                var client = this.CreateClient();

                // WebUtility.UrlEncode turns a space into '+', so a firstname of "a b" is sent as
                // a+b.
                var url = $"api/v1/user/login/apple?identityCode={WebUtility.UrlEncode(identityCode)}&firstname={WebUtility.UrlEncode(firstname)}&lastname={WebUtility.UrlEncode(lastname)}";

                var response = await client.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<Catcher>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return null;
        }

        /// <summary>
        /// Builds a new HttpClient for each call from the current Settings. Authorization follows a
        /// fixed precedence: a stored Facebook access token is sent as Bearer with X-authprovider
        /// facebook; otherwise an Apple refresh token as Bearer with provider apple; otherwise
        /// Email and Password, when both are non-empty, as Basic; otherwise no Authorization header
        /// at all. The remaining settings below apply in every case.
        /// </summary>
        private HttpClient CreateClient()
        {
            var httpClient = new HttpClient();

            if (!string.IsNullOrEmpty(Settings.Default.LongLivedFacebookAccessToken))
            {
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.Default.LongLivedFacebookAccessToken);
                httpClient.DefaultRequestHeaders.Add("X-authprovider", "facebook");
            }
            else if (!String.IsNullOrEmpty(Settings.Default.AppleRefreshToken))
            {
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Settings.Default.AppleRefreshToken);
                httpClient.DefaultRequestHeaders.Add("X-authprovider", "apple");
            }
            else if (!string.IsNullOrEmpty(Settings.Default.Email) && !string.IsNullOrEmpty(Settings.Default.Password))
            {
                // Basic credentials are the base64 of "email:password"; see ConvertToBase64.
                var authToken = this.ConvertToBase64(Settings.Default.Email, Settings.Default.Password);
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", authToken);
            }

            // The API key header is sent on every request, even when no Authorization header was
            // set.
            httpClient.DefaultRequestHeaders.Add("X-alsanexapikey", Settings.Default.FishforgoldApiKey);
            // Under standard Uri rules, the base must end with '/' for its last path segment to
            // survive when the relative paths are resolved against it.
            httpClient.BaseAddress = new Uri(Settings.Default.BackendBaseUri);
            // A response larger than 256000 bytes makes the request throw. The calling method
            // catches it, shows GlobalError and returns its fallback.
            httpClient.MaxResponseContentBufferSize = 256000;
            // 60000 ms is 60 seconds. A request that runs longer is cancelled with an exception
            // that the callers catch.
            httpClient.Timeout = TimeSpan.FromMilliseconds(60000);
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            return httpClient;
        }

        /// <summary>
        /// Sends "UnAuthorized" with this service as sender and no payload. Subscribers must
        /// subscribe with CatchService as the sender type and this exact string to receive it.
        /// </summary>
        private void HandleUnAuthorized()
        {
            MessagingCenter.Send<CatchService>(this, "UnAuthorized");
        }

        /// <summary>
        /// The usual convention is reversed here. Null means success, or an exception after
        /// GlobalError. A non-null string is the raw, unparsed response body of a failed request. A
        /// 401 comes back like any other failure body, without UnAuthorized.
        /// </summary>
        public async Task<string> RestoreAccount(string email)
        {
            try
            {
                var client = this.CreateClient();

                var postdata = JsonConvert.SerializeObject(
                    new ResetPassword
                    {
                        Email = email
                    });

                var content = new StringContent(postdata, Encoding.UTF8, "application/json");

                var url = $"api/v2/user/login/restore/";

                var response = await client.PutAsync(url, content);

                if (response.IsSuccessStatusCode)
                {
                    // Success carries no data, so null signals it.
                    return null;
                }
                else
                {
                    return await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return null;
        }

        /// <summary>
        /// Issues an HTTP DELETE on the same path GetCatch reads from. Every non-2xx status returns
        /// false, with no UnAuthorized message.
        /// </summary>
        public async Task<bool> DeleteCatch(int catchId)
        {
            try
            {
                var client = this.CreateClient();

                var url = $"api/v1/tournament/catch/{catchId}";

                var response = await client.DeleteAsync(url);

                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return false;
        }

        public async Task<bool> DisqualifyCatch(int catchId, bool disqualify)
        {
            try
            {
                var client = this.CreateClient();

                // The same endpoint works in both directions, with the flag as True or False in
                // the path: catch 7 with disqualify false gives .../disqualified/7/False. The PUT
                // carries no body, and any non-2xx status returns false.
                var url = $"api/v1/tournament/catch/disqualified/{catchId}/{disqualify}";

                var response = await client.PutAsync(url, null);

                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return false;
        }

        public async Task<IEnumerable<Catcher>> GetTournamentParticipants(int tournamentId)
        {
            try
            {
                var client = this.CreateClient();

                // Here the tournament id goes in the query string rather than the path.
                var url = $"api/v1/tournament/participant?tournamentId={tournamentId}";

                var response = await client.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<IEnumerable<Catcher>>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return Enumerable.Empty<Catcher>();
        }

        /// <summary>
        /// The payload is the localized ConnectionError text. It is sent for any exception,
        /// including JSON parse errors, not only for connection problems.
        /// </summary>
        private void ShowGlobalError()
        {
            MessagingCenter.Send<CatchService, string>(this, "GlobalError", AppResources.ConnectionError);
        }

        /// <summary>
        /// Joins the two values with ':' and base64-encodes the UTF-8 bytes. User "u" and password
        /// "p" give "u:p", which encodes to dTpw.
        /// </summary>
        private string ConvertToBase64(string username, string password)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password));
        }

        /// <summary>
        /// The search term is URL-encoded.
        /// </summary>
        public async Task<IEnumerable<Catcher>> SearchCatcher(string searchterm)
        {
            try
            {
                var client = this.CreateClient();

                // On failure the result is an empty sequence, the same as a search with no
                // matches.
                var url = $"api/v1/user/search?searchterm=" + WebUtility.UrlEncode(searchterm);

                var response = await client.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<IEnumerable<Catcher>>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return Enumerable.Empty<Catcher>();
        }

        /// <summary>
        /// Per-catcher statistics for one tournament, or an empty sequence on failure.
        /// </summary>
        public async Task<IEnumerable<CatcherStats>> GetStatsFishcount(int tournamentId)
        {
            try
            {
                var client = this.CreateClient();
                var url = $"api/v1/tournament/{tournamentId}/stats";

                var response = await client.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<IEnumerable<CatcherStats>>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return Enumerable.Empty<CatcherStats>();
        }

        /// <summary>
        /// The same user-info request as LoginWithCredentialAsync. Any non-success status returns
        /// null without UnAuthorized.
        /// </summary>
        public async Task<Catcher> GetUserProfile()
        {
            try
            {
                var client = this.CreateClient();

                var url = $"api/v1/user/info";

                var response = await client.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<Catcher>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return null;
        }

        /// <summary>
        /// The feed takes no parameters; its content depends only on the credentials CreateClient
        /// attaches.
        /// </summary>
        public async Task<IEnumerable<Catch>> GetFeedAsync()
        {
            try
            {
                var client = this.CreateClient();
                var url = "api/v1/tournament/feed";
                var response = await client.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<IEnumerable<Catch>>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return Enumerable.Empty<Catch>();
        }

        /// <summary>
        /// Returns null on any failure, so callers must null-check.
        /// </summary>
        public async Task<Catch> GetCatch(int catchId)
        {
            try
            {
                var client = this.CreateClient();
                var url = $"api/v1/tournament/catch/{catchId}";

                var response = await client.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<Catch>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return null;
        }

        public async Task<IEnumerable<CatchTournament>> GetUserLog(int page, int pageSize)
        {
            try
            {
                var client = this.CreateClient();
                // Paged variant: page and pageSize go into the query unchecked.
                var url = $"api/v1/log/userlog?page={page}&pageSize={pageSize}";

                var response = await client.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<IEnumerable<CatchTournament>>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return Enumerable.Empty<CatchTournament>();
        }

        public async Task<IEnumerable<CatchTournament>> GetUserLog()
        {
            try
            {
                var client = this.CreateClient();
                // Unpaged variant on a different path, log/user, not log/userlog.
                var url = "api/v1/log/user";

                var response = await client.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<IEnumerable<CatchTournament>>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return Enumerable.Empty<CatchTournament>();
        }

        public async Task<Forecast> GetForecast(double lat, double lon)
        {
            try
            {
                var client = this.CreateClient();
                // double.ToString follows the current culture, so under a comma-decimal culture
                // 59.91 first prints as 59,91 and Replace turns it back into 59.91. A negative
                // value such as -10,5 likewise becomes -10.5.
                var url = $"api/v1/tournament/forecast?lat=" + lat.ToString().Replace(",", ".") + "&lon=" + lon.ToString().Replace(",", ".");

                var response = await client.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<Forecast>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return null;
        }

        /// <summary>
        /// Tournament types arrive as bare ints. Unlike the other list methods, failure returns
        /// null instead of an empty sequence, so callers must null-check.
        /// </summary>
        public async Task<IEnumerable<int>> GetAvailableTournamentTypes()
        {
            try
            {
                var client = this.CreateClient();
                var uri = "api/v1/tournament/types";

                var response = await client.GetAsync(uri).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<IEnumerable<int>>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }

                if (response.StatusCode == HttpStatusCode.Unauthorized) HandleUnAuthorized();
            }
            catch (Exception)
            {
                this.ShowGlobalError();
            }

            return null;
        }
    }
}
