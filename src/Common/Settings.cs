/*
 * Holds the app's settings on one shared instance, Settings.Default. Most persisted values live in
 * the Xamarin.Forms Application.Current.Properties dictionary, each under a fixed string key. A
 * getter returns a default when its key is missing or holds null. A setter inserts or replaces the
 * entry, then starts SavePropertiesAsync without awaiting it, while the async methods further down
 * await their save. The password alone goes to Xamarin.Essentials secure storage. List settings
 * (baits, hidden tournaments, per-tournament catch counts) are stored as JSON strings and rebuilt
 * with Json.NET on each read, so a returned list is a fresh object and edits to it are not saved.
 */
using AlsaNex.Common.Helpers;
using AlsaNex.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AlsaNex.Common
{
	/// <summary>
	/// Application settings. Persisted values are kept in the application's properties,
	/// all laid out the same way with getters and setters.
	/// </summary>
	public class Settings
	{
        /// <summary>
        /// Compile-time constant, unlike the instance members below, so it is read as
        /// Settings.FacebookApiBaseUrl without going through Default.
        /// </summary>
        public const string FacebookApiBaseUrl = "https://graph.facebook.com/v11.0/";

        /// <summary>
        /// Auto-properties such as this one are held only on the instance in memory; nothing here
        /// writes them to Properties, so on a new Settings instance they start at their type's
        /// default.
        /// </summary>
        public string FirebasePushRefreshToken { get; set; }

        public bool? IsPremiumUser { get; set; }

        public bool LatestPageFaceBook { get; set; }

        public bool IsLastActivePageEnterRecoveryCode { get; set; }

        /// <summary>
        /// Both parts sit in one immutable Tuple, so changing either the DateTime or the count
        /// means assigning a new Tuple.
        /// </summary>
        public Tuple<DateTime, int> TotalWinsCount
        {
            get;
            set;
        }


        public string IosDeviceToken { get; set; }

        public string IosDeviceTokenV2
        {
            get;
            set;
        }

        /// <summary>
        /// Getter-only properties like this one return the same text on every read and have no
        /// setter, so their values can change only in code.
        /// </summary>
        public string ToTagPrefix { get { return "to_userid:"; } }

        public string NotificationHubName { get { return "AlsanexNH"; } }

        public string NotificationAccessKey { get { return "Endpoint=sb://notifications.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<NOTIFICATION_HUB_ACCESS_KEY>"; } }


        public string FishforgoldApiKey { get { return "<BACKEND_API_KEY>"; } }

        /// <summary>
        /// Evaluated on every read: when the environment variable exists its value is used,
        /// otherwise the built-in address, since ?? only replaces null.
        /// </summary>
        public string BackendBaseUri { get { return Environment.GetEnvironmentVariable("ALSANEX_BACKEND_URI") ?? "https://backend.example/"; } }

        public string BingAPIKey { get { return "<BING_MAPS_API_KEY>"; } }

        public string GoogleMapsAPIKey { get { return "<GOOGLE_MAPS_API_KEY>"; } }

        public DateTime? LastUpdatedItem { get; set; }

        public DateTime? LastRequestedReview
        {
            // Stored as a boxed DateTime. Assigning a DateTime? that has a value boxes the
            // DateTime itself, and assigning null stores a null entry, so this either returns null
            // early or the cast succeeds.
            get
            {
                if (!Application.Current.Properties.ContainsKey("LastRequestedReview") || Application.Current.Properties["LastRequestedReview"] == null)
                {
                    return null;
                }
                return (DateTime)Application.Current.Properties["LastRequestedReview"];
            }
            
            // Pattern shared by every persisted setter: replace the entry if the key exists, else
            // add it, then start SavePropertiesAsync. Properties changes before the setter
            // returns, so a read right after sees the new value even though the save itself
            // finishes later.
            set
            {
                if (Application.Current.Properties.ContainsKey("LastRequestedReview"))
                    Application.Current.Properties["LastRequestedReview"] = value;
                else
                    Application.Current.Properties.Add(new KeyValuePair<string, object>("LastRequestedReview", value));
                Application.Current.SavePropertiesAsync();
            }
        }
        
        public bool ShowAds
        {
            // A missing key or null entry reads as false, so ads stay off until true has been
            // stored.
            get
            {
                if(!Application.Current.Properties.ContainsKey("ShowAds") || Application.Current.Properties["ShowAds"] == null)
                {
                    return false;
                }
                return (bool)Application.Current.Properties["ShowAds"];
            }
            
            set
            {
                if (Application.Current.Properties.ContainsKey("ShowAds"))
                    Application.Current.Properties["ShowAds"] = value;
                else
                    Application.Current.Properties.Add(new KeyValuePair<string, object>("ShowAds", value));
                Application.Current.SavePropertiesAsync();
            }
        }

        public bool FilterOutClosedTournaments
        {
            // Defaults to false when nothing is stored, so closed tournaments are listed until the
            // filter is switched on.
            get
            {
                if (!Application.Current.Properties.ContainsKey("FilterOutClosedTournaments") || Application.Current.Properties["FilterOutClosedTournaments"] == null)
                {
                    return false;
                }
                return (bool)Application.Current.Properties["FilterOutClosedTournaments"];
            }

            set
            {
                if (Application.Current.Properties.ContainsKey("FilterOutClosedTournaments"))
                    Application.Current.Properties["FilterOutClosedTournaments"] = value;
                else
                    Application.Current.Properties.Add(new KeyValuePair<string, object>("FilterOutClosedTournaments", value));
                Application.Current.SavePropertiesAsync();
            }
        }

        public long? CurrentUserFacebookUserId
        {
            // Parsed from the entry's text instead of unboxed, so a stored 1234L and a stored
            // "1234" both read back as 1234.
            get
            {
                if (!Application.Current.Properties.ContainsKey("CurrentUserFacebookUserId") || Application.Current.Properties["CurrentUserFacebookUserId"] == null)
                {
                    return null;
                }
                return long.Parse(Application.Current.Properties["CurrentUserFacebookUserId"].ToString());
            }

            set
            {
                // Assigning null keeps the key with a null entry, which the getter turns back into
                // null.
                if (Application.Current.Properties.ContainsKey("CurrentUserFacebookUserId"))
                    Application.Current.Properties["CurrentUserFacebookUserId"] = value;
                else
                    Application.Current.Properties.Add(new KeyValuePair<string, object>("CurrentUserFacebookUserId", value));
                Application.Current.SavePropertiesAsync();
            }
        }

        public long? LastUsedFacebookUserId
        {
            get
            {
                if (!Application.Current.Properties.ContainsKey("LastUsedFacebookUserId") || Application.Current.Properties["LastUsedFacebookUserId"] == null)
                {
                    return null;
                }
                return long.Parse(Application.Current.Properties["LastUsedFacebookUserId"].ToString());
            }

            set
            {
                if (Application.Current.Properties.ContainsKey("LastUsedFacebookUserId"))
                    Application.Current.Properties["LastUsedFacebookUserId"] = value;
                else
                    Application.Current.Properties.Add(new KeyValuePair<string, object>("LastUsedFacebookUserId", value));
                Application.Current.SavePropertiesAsync();
            }
        }

        public string AppleIdentityCode
        {
            // String settings of this kind read back null when absent, unlike Email, the profile
            // image and the tokens further down, which read back string.Empty.
            get
            {
                if (!Application.Current.Properties.ContainsKey("AppleIdentityCode") || Application.Current.Properties["AppleIdentityCode"] == null)
                {
                    return null;
                }
                return Application.Current.Properties["AppleIdentityCode"].ToString();
            }
            
            set
            {
                if (Application.Current.Properties.ContainsKey("AppleIdentityCode"))
                    Application.Current.Properties["AppleIdentityCode"] = value;
                else
                    Application.Current.Properties.Add(new KeyValuePair<string, object>("AppleIdentityCode", value));
                Application.Current.SavePropertiesAsync();
            }
        }

        public string AppleUserFirstname
        {
            get
            {
                if (!Application.Current.Properties.ContainsKey("AppleUserFirstname") || Application.Current.Properties["AppleUserFirstname"] == null)
                {
                    return null;
                }
                return Application.Current.Properties["AppleUserFirstname"].ToString();
            }

            set
            {
                if (Application.Current.Properties.ContainsKey("AppleUserFirstname"))
                    Application.Current.Properties["AppleUserFirstname"] = value;
                else
                    Application.Current.Properties.Add(new KeyValuePair<string, object>("AppleUserFirstname", value));
                Application.Current.SavePropertiesAsync();
            }
        }

        public string AppleUserLastname
        {
            get
            {
                if (!Application.Current.Properties.ContainsKey("AppleUserLastname") || Application.Current.Properties["AppleUserLastname"] == null)
                {
                    return null;
                }
                return Application.Current.Properties["AppleUserLastname"].ToString();
            }

            set
            {
                if (Application.Current.Properties.ContainsKey("AppleUserLastname"))
                    Application.Current.Properties["AppleUserLastname"] = value;
                else
                    Application.Current.Properties.Add(new KeyValuePair<string, object>("AppleUserLastname", value));
                Application.Current.SavePropertiesAsync();
            }
        }

        public string LastUsedBait
        {
            // Holds a single bait text; the list of every bait entered is kept by SaveBait under
            // its own StoredBaits key.
            get
            {
                if (!Application.Current.Properties.ContainsKey("LastUsedBait") || Application.Current.Properties["LastUsedBait"] == null)
                {
                    return null;
                }
                return Application.Current.Properties["LastUsedBait"].ToString();
            }

            set
            {
                if (Application.Current.Properties.ContainsKey("LastUsedBait"))
                    Application.Current.Properties["LastUsedBait"] = value;
                else
                    Application.Current.Properties.Add(new KeyValuePair<string, object>("LastUsedBait", value));
                Application.Current.SavePropertiesAsync();
            }
        }

        public string CurrentUserName
        {
            get
            {
                if (!Application.Current.Properties.ContainsKey("CurrentUserName") || Application.Current.Properties["CurrentUserName"] == null)
                {
                    return null;
                }
                return Application.Current.Properties["CurrentUserName"].ToString();
            }

            set
            {
                if (Application.Current.Properties.ContainsKey("CurrentUserName"))
                    Application.Current.Properties["CurrentUserName"] = value;
                else
                    Application.Current.Properties.Add(new KeyValuePair<string, object>("CurrentUserName", value));
                Application.Current.SavePropertiesAsync();
            }
        }

        public bool? UseImperialUnits
        {
            // Nullable, so a setting never stored reads as null and can be told apart from an
            // explicit false.
            get
            {
                if (!Application.Current.Properties.ContainsKey("UseImperialUnits") || Application.Current.Properties["UseImperialUnits"] == null)
                {
                    return null;
                }
                return (bool)Application.Current.Properties["UseImperialUnits"];
            }

            set
            {
                if (Application.Current.Properties.ContainsKey("UseImperialUnits"))
                    Application.Current.Properties["UseImperialUnits"] = value;
                else
                    Application.Current.Properties.Add(new KeyValuePair<string, object>("UseImperialUnits", value));
                Application.Current.SavePropertiesAsync();
            }
        }

        public int? CurrentUserId
        {
            // The only getter here that reaches Application.Current through ?., so it returns null
            // rather than throwing when no Application exists yet or Properties is null. The
            // setter has no such check.
            get
            {

                if(Application.Current?.Properties == null)
                {
                    return null;
                }

                if (!Application.Current.Properties.ContainsKey("CurrentUserId") || Application.Current.Properties["CurrentUserId"] == null)
                {
                    return null;
                }
                // A direct unbox, unlike the int.Parse used for LatestSelectedTournament: the
                // entry must hold a boxed int, which is what the setter stores for a non-null
                // value.
                return (int)Application.Current.Properties["CurrentUserId"];
            }
            set
            {
                if (Application.Current.Properties.ContainsKey("CurrentUserId"))
                    Application.Current.Properties["CurrentUserId"] = value;
                else
                    Application.Current.Properties.Add(new KeyValuePair<string, object>("CurrentUserId", value));
                Application.Current.SavePropertiesAsync();
            }
        }

        public bool AllowPosition
        {
            // The one bool setting that defaults to true: a missing or null entry counts as
            // allowed until false is stored.
            get
            {
                if (!Application.Current.Properties.ContainsKey("AllowPosition") || Application.Current.Properties["AllowPosition"] == null)
                {
                    return true;
                }
                return (bool)Application.Current.Properties["AllowPosition"];
            }

            set
            {
                if (Application.Current.Properties.ContainsKey("AllowPosition"))
                    Application.Current.Properties["AllowPosition"] = value;
                else
                    Application.Current.Properties.Add(new KeyValuePair<string, object>("AllowPosition", value));
                Application.Current.SavePropertiesAsync();
            }
        }

        /// <summary>
        /// Kept only in memory, while the long-lived token below is persisted under its own key.
        /// </summary>
        public string ShortLivedFacebookAccessToken
        {
            get;
            set;
        }

        public string Password
        {
            get
            {
                // Kept in the platform's secure storage, not in the plain application properties.
                // A missing or null value reads back as an empty string, not as null like the
                // string settings above. Email and CurrentUserCustomProfileImage follow the same
                // rule.
                string password = string.Empty;
                // .Result blocks the calling thread until the secure-storage read finishes, which
                // keeps this getter synchronous for its callers.
                string storedValue = Xamarin.Essentials.SecureStorage.GetAsync("Password").Result;
                if (storedValue != null)
                {
                    password = storedValue;
                }
                return password;
            }
            set
            {
                // A plain copy left by an earlier version goes too.
                Application.Current.Properties.Remove("Password");
                // Null or empty clears the secure entry rather than storing an empty string; any
                // other value is written, and .Wait() blocks until that write completes, so a read
                // straight after returns it.
                if (string.IsNullOrEmpty(value))
                    Xamarin.Essentials.SecureStorage.Remove("Password");
                else
                    Xamarin.Essentials.SecureStorage.SetAsync("Password", value).Wait();
                // Saves Properties so that removing the plain Password key above is persisted too.
                Application.Current.SavePropertiesAsync();
            }
        }

        public string Email
        {
            get
            {
                string email = string.Empty;
                var properties = Application.Current.Properties;
                // Properties is checked for null before the key lookup; any stored object is
                // turned into text with ToString.
                if (properties != null && Application.Current.Properties.ContainsKey("Email")) 
                {
                    object storedValue = Application.Current.Properties["Email"];
                    if (storedValue != null)
                    {
                        email = storedValue.ToString();
                    }
                }
                return email;
            }
            set
            {
                // Kept in plain Properties, unlike Password.
                if (Application.Current.Properties.ContainsKey("Email"))
                    Application.Current.Properties["Email"] = value;
                else
                    Application.Current.Properties.Add(new KeyValuePair<string, object>("Email", value));
                Application.Current.SavePropertiesAsync();
            }
        }

        public string CurrentUserCustomProfileImage
        {
            get
            {
                string profileImage = string.Empty;
                var properties = Application.Current.Properties;
                // Same read as Email: any stored object reads back as its ToString text, and a
                // missing key or null entry gives string.Empty.
                if (properties != null && Application.Current.Properties.ContainsKey("CurrentUserCustomProfileImage"))
                {
                    object storedValue = Application.Current.Properties["CurrentUserCustomProfileImage"];
                    if (storedValue != null)
                    {
                        profileImage = storedValue.ToString();
                    }
                }
                return profileImage;
            }
            set
            {
                if (Application.Current.Properties.ContainsKey("CurrentUserCustomProfileImage"))
                    Application.Current.Properties["CurrentUserCustomProfileImage"] = value;
                else
                    Application.Current.Properties.Add(new KeyValuePair<string, object>("CurrentUserCustomProfileImage", value));
                Application.Current.SavePropertiesAsync();
            }
        }

        public string LongLivedFacebookAccessToken
        {
            get
            {
                var properties = Application.Current.Properties;
                if (properties != null)
                {
                    // The key is spelled LonglivedFacebookToken, not after the property name;
                    // getter and setter must keep this exact spelling to find values already
                    // saved.
                    if (Application.Current.Properties.ContainsKey("LonglivedFacebookToken"))
                    {
                        object storedValue = Application.Current.Properties["LonglivedFacebookToken"];
                        if (storedValue != null)
                        {
                            return storedValue.ToString();
                        }
                    }
                }
                return string.Empty;
            }
            set
            {
                if (Application.Current.Properties.ContainsKey("LonglivedFacebookToken"))
                    Application.Current.Properties["LonglivedFacebookToken"] = value;
                else
                    Application.Current.Properties.Add(new KeyValuePair<string, object>("LonglivedFacebookToken", value));
                Application.Current.SavePropertiesAsync();
            }
        }

        public string AppleRefreshToken
        {
            // Returns string.Empty, not null, when nothing is stored, so a null test alone does
            // not show that no token is saved.
            get
            {
                var properties = Application.Current.Properties;
                if (properties != null)
                {
                    if (Application.Current.Properties.ContainsKey("AppleRefreshToken"))
                    {
                        object storedValue = Application.Current.Properties["AppleRefreshToken"];
                        if (storedValue != null)
                        {
                            return storedValue.ToString();
                        }
                    }
                }
                return string.Empty;
            }
            set
            {
                if (Application.Current.Properties.ContainsKey("AppleRefreshToken"))
                    Application.Current.Properties["AppleRefreshToken"] = value;
                else
                    Application.Current.Properties.Add(new KeyValuePair<string, object>("AppleRefreshToken", value));
                Application.Current.SavePropertiesAsync();
            }
        }

        public List<string> HiddenTournaments
        {
            get
            {
                // Each read deserializes the stored JSON into a new list, so adding to or removing
                // from the returned list is not saved; use HideTournament and ShowAllTournaments
                // to change the stored set.
                return GetStoredCollection("HiddenTournaments");
            }
        }

        public void SaveBait(string bait)
        {
            // Null and empty text is ignored, and a bait already present is skipped. The match is
            // exact and case-sensitive: with ["worm"] stored, SaveBait("Worm") leaves ["worm",
            // "Worm"].
            if (string.IsNullOrEmpty(bait))
            {
                return;
            }

            List<string> storedBaits = GetStoredBaits();

            if (storedBaits.Contains(bait))
            {
                return;
            }

            // New baits go to the end, so the list keeps the order in which baits were first
            // saved; the whole list is then written back as one JSON string.
            storedBaits.Add(bait);

            string baitJson = JsonConvert.SerializeObject(storedBaits);

            if (Application.Current.Properties.ContainsKey("StoredBaits"))
                Application.Current.Properties["StoredBaits"] = baitJson;
            else
                Application.Current.Properties.Add(new KeyValuePair<string, object>("StoredBaits", baitJson));
            // Not awaited, unlike in HideTournament, so this method returns before the save
            // finishes.
            Application.Current.SavePropertiesAsync();
        }

        public List<string> GetStoredBaits()
        {
            // Same steps as GetStoredCollection("StoredBaits"): a missing key or null entry gives
            // a new empty list, otherwise the JSON text is deserialized into a fresh list.
            if(Application.Current.Properties != null && Application.Current.Properties.ContainsKey("StoredBaits"))
            {
                object baitWrapped = Application.Current.Properties["StoredBaits"];

                if (baitWrapped == null)
                {
                    return new List<string>();
                }


                return JsonConvert.DeserializeObject<List<string>>(baitWrapped.ToString());
            }

            return new List<string>();
        }

        /// <summary>
        /// In case users selects more than one tournament, we cannot use full list of tournaments as target (probably)
        /// Therefore use last so we don't need to select tournament from the beginng everytime
        /// </summary>
        public int? LatestSelectedTournament
        {
            // Read by parsing the entry's text, so a boxed int and a numeric string both work; a
            // missing key or null entry gives null.
            get
            {
                if (!Application.Current.Properties.ContainsKey("LatestSelectedTournament") || Application.Current.Properties["LatestSelectedTournament"] == null)
                {
                    return null;
                }
                return int.Parse(Application.Current.Properties["LatestSelectedTournament"].ToString());
            }
            // Assigning null stores a null entry, which clears the remembered tournament on the
            // next read.
            set
            {
                if (Application.Current.Properties.ContainsKey("LatestSelectedTournament"))
                    Application.Current.Properties["LatestSelectedTournament"] = value;
                else
                    Application.Current.Properties.Add(new KeyValuePair<string, object>("LatestSelectedTournament", value));
                Application.Current.SavePropertiesAsync();
            }
        }

        /// <summary>
        /// Do not use if it's fish group
        /// </summary>
        public int? LatestSelectedFishtype
        {
            get
            {
                if (!Application.Current.Properties.ContainsKey("LatestSelectedFishtype") || Application.Current.Properties["LatestSelectedFishtype"] == null)
                {
                    return null;
                }
                return int.Parse(Application.Current.Properties["LatestSelectedFishtype"].ToString());
            }
            set
            {
                // Multi-species fish types are ignored, and the type stored before stays. Null
                // clears the setting.
                if (value.HasValue && FishTypeHelper.IsMultipleSpeciesFishType(value.Value))
                {
                    return;
                }

                // Reached only for null or a type that FishTypeHelper does not class as multiple
                // species.
                if (Application.Current.Properties.ContainsKey("LatestSelectedFishtype"))
                    Application.Current.Properties["LatestSelectedFishtype"] = value;
                else
                    Application.Current.Properties.Add(new KeyValuePair<string, object>("LatestSelectedFishtype", value));
                Application.Current.SavePropertiesAsync();
            }
        }

        public async Task HideTournament(string tournamentId)
        {
            // Null or empty ids, and ids already in the list, return without writing or saving
            // anything.
            if (string.IsNullOrEmpty(tournamentId))
            {
                return;
            }

            List<string> hiddenTournaments = GetStoredCollection("HiddenTournaments");

            if (hiddenTournaments.Contains(tournamentId))
            {
                return;
            }

            // The id is appended and the whole list is written back as one JSON string; the save
            // is awaited, so when the returned task completes the new hidden set has been saved.
            hiddenTournaments.Add(tournamentId);

            string hiddenTournamentsJson = JsonConvert.SerializeObject(hiddenTournaments);

            if (Application.Current.Properties.ContainsKey("HiddenTournaments"))
                Application.Current.Properties["HiddenTournaments"] = hiddenTournamentsJson;
            else
                Application.Current.Properties.Add(new KeyValuePair<string, object>("HiddenTournaments", hiddenTournamentsJson));

            await Application.Current.SavePropertiesAsync();
        }

        public async Task ShowAllTournaments()
        {
            // With no key stored nothing is hidden, so the method returns without writing or
            // saving.
            if (!Application.Current.Properties.ContainsKey("HiddenTournaments"))
            {
                return;
            }

            // The key is kept and set to an empty JSON array rather than removed: a stored
            // ["12","40"] becomes [], which GetStoredCollection reads as an empty list.
            string emptyList = JsonConvert.SerializeObject(new List<string>());

            Application.Current.Properties["HiddenTournaments"] = emptyList;

            await Application.Current.SavePropertiesAsync();
        }
        
        /// <summary>
        /// Shared reader for the hidden-tournament JSON list: a null Properties, a missing key or a
        /// null entry gives a new empty list; otherwise the entry's text is deserialized into a
        /// fresh list on every call.
        /// </summary>
        private List<string> GetStoredCollection(string key)
        {
            if (Application.Current.Properties != null && Application.Current.Properties.ContainsKey(key))
            {
                object collection = Application.Current.Properties[key];

                if (collection == null)
                {
                    return new List<string>();
                }

                return JsonConvert.DeserializeObject<List<string>>(collection.ToString());
            }

            return new List<string>();
        }

        public List<Model.TournamentViewedSettings> GetNumberOfCatchesLastViewed()
        {
            // Reads the per-tournament catch counts written by UpdatedNumberOfCatchesLastViewed,
            // returning an empty list when nothing is stored. It reads Properties directly,
            // without the main-thread dispatch the update uses.
            if (Application.Current.Properties != null && Application.Current.Properties.ContainsKey("tournamentviewed"))
            {
                object storedSettings = Application.Current.Properties["tournamentviewed"];
                if (!(storedSettings == null))
                {
                    return JsonConvert.DeserializeObject<List<TournamentViewedSettings>>(storedSettings.ToString());
                }
            }
            return new List<Model.TournamentViewedSettings>();
        }

        /// <summary>
        /// Upserts one tournament's count: an entry whose TournamentId matches gets the new
        /// FishCount, otherwise a new entry is appended. Example: with [{5, 2}] stored, a call with
        /// (5, 7) gives [{5, 7}], and a later call with (9, 1) gives [{5, 7}, {9, 1}].
        /// </summary>
        public async Task UpdatedNumberOfCatchesLastViewed(int tournamentId, int fishCount)
        {
            // The deserialize, edit and serialize work runs on the main thread, where the other
            // settings change Properties too. Awaiting the returned task waits until Properties
            // holds the new JSON and is saved.
            await Device.InvokeOnMainThreadAsync(()=> {
                if (Application.Current.Properties != null && Application.Current.Properties.ContainsKey("tournamentviewed"))
                {
                    List<TournamentViewedSettings> viewedSettings = JsonConvert.DeserializeObject<List<TournamentViewedSettings>>(Application.Current.Properties["tournamentviewed"].ToString());

                    // SingleOrDefault throws if two entries share an id; this method keeps at most
                    // one per id, because it appends only when no match exists.
                    TournamentViewedSettings existingSetting = viewedSettings.SingleOrDefault(t => t.TournamentId == tournamentId);

                    if (existingSetting != null)
                    {
                        existingSetting.FishCount = fishCount;
                    }
                    else
                    {
                        viewedSettings.Add(new TournamentViewedSettings { FishCount = fishCount, TournamentId = tournamentId });
                    }

                    Application.Current.Properties["tournamentviewed"] = JsonConvert.SerializeObject(viewedSettings);
                }
                else
                {
                    List<TournamentViewedSettings> newSettings = new List<TournamentViewedSettings>
                        {
                         new TournamentViewedSettings{ FishCount = fishCount, TournamentId = tournamentId}
                        };

                    // First write for this key: it is created holding a one-item list.
                    Application.Current.Properties.Add(new KeyValuePair<string, object>("tournamentviewed", JsonConvert.SerializeObject(newSettings)));
                }
            });
            await Application.Current.SavePropertiesAsync();
        }

        /// <summary>
		/// The shared Settings instance.
		/// </summary>
		public static readonly Settings Default = new Settings();
	}
}
