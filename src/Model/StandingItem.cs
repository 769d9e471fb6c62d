/*
 * Holds one participant's row in a tournament standing and formats it for display. The constructor
 * fixes the identity, scores and placing, upper-cases the nickname and resolves the profile image
 * URL once. Description, DescriptionWithoutFishType and ScoreBehindDescription all go through
 * GetDescription, which picks weight, length or count formatting by TournamentMode.
 * TopFishDescription instead lists the individual fish counted in aggregated modes. Placing and
 * the medal flags read CurrentPlacing, where -1 means no placing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AlsaNex.Common.Extensions;
using AlsaNex.Common.Helpers;
using AlsaNex.Model.Contract;
using AlsaNex.Localization;

namespace AlsaNex.Model
{
    public class StandingItem
    {
        /// <summary>
        /// nickname must not be null, because ToUpper is called on it.
        /// </summary>
        public StandingItem(
            string nickname, 
            int count, 
            int maxValue, 
            int currentPlacing, 
            TournamentType tournamentMode, 
            long facebookUserId, 
            string fishtype, 
            string userCustomImage, 
            List<int> topFishes, 
            int catcherId, 
            int scoreBehind,
            List<FishResult> topFishesDetailed,
            bool isMultiSpecies)
        {
            CatcherId = catcherId;
            ScoreBehind = scoreBehind;
            Nickname = nickname.ToUpper();
            Count = count;
            MaxValue = maxValue;
            CurrentPlacing = currentPlacing;
            TournamentMode = tournamentMode;

            // Computed once here at Large size, from the custom image and the Facebook user id.
            ImageUrl = ImageHelper.GetOtherUserProfileImageUrl(userCustomImage, facebookUserId, ImageHelper.ImageSize.Large);
            Fishtype = fishtype;
            TopFishes = topFishes;
            TopFishesDetailed = topFishesDetailed;
            IsMultipleSpecies = isMultiSpecies;
        }

        public int CatcherId{ get; }

        public int ScoreBehind { get; }

        public TournamentType TournamentMode { get; set; }

        public string Nickname{get;}

        public int Count { get; }

        /// <summary>
        /// -1 means there is no result; GetDescription then returns "-" or an empty string.
        /// </summary>
        public int MaxValue { get; }

        public int CurrentPlacing { get; }

        public string ImageUrl { get; }

        public string Fishtype { get; }

        /// <summary>
        /// Both lists must be non-null in aggregated modes, where TopFishDescription calls Any on
        /// each. TopFishes feeds the single-species layout and TopFishesDetailed the multi-species
        /// one.
        /// </summary>
        public List<int> TopFishes { get; set; }
        public List<FishResult> TopFishesDetailed { get; set; }

        public bool IsMultipleSpecies{get; set; }

        public string TopFishDescription
        {
            get
            {
                if (TournamentMode.IsAggregatedTournament())
                {
                    // If either list is empty the text is suppressed, even though each layout
                    // reads only one of the two lists.
                    if (!TopFishes.Any() || !TopFishesDetailed.Any())
                    {
                        return string.Empty; ;
                    }

                    if (IsMultipleSpecies)
                    {
                        StringBuilder sb = new StringBuilder();
                        // Multi-species: one line per fish type, values joined with " | ", e.g.
                        // "Pike: 3000 g | 2000 g".
                        foreach (var subGrp in TopFishesDetailed.GroupBy(f => f.FishType.Id).ToList())
                        {
                            var fishname = subGrp.First().FishType.ToLocalFishname();
                            sb.Append(fishname + ": ");

                            // Values are joined with " | " by comparing each fish with its group's
                            // last fish, so a one-fish group gets no separator. Every group, the
                            // final one included, ends with a newline.
                            FishResult lastfish = subGrp.Last();
                            FishResult firstFish = subGrp.First();
                            foreach (var f in subGrp)
                            {
                                // IsRequireLength selects a length in the chosen unit; otherwise
                                // the result is formatted as a weight.
                                string outValue = !TournamentMode.IsRequireLength() ? ((int?)f.Result).WeightToLocal() : ((int?)f.Result).ToInch().ToString().WithLengthUnit();
                                if (f.Equals(lastfish) && f.Equals(firstFish))
                                {
                                    sb.Append(outValue ?? "");
                                } 
                                else if (!f.Equals(lastfish))
                                {
                                    sb.Append(outValue + " | ");
                                }
                                else
                                {
                                    sb.Append(outValue ?? "");
                                }

                            }

                            sb.Append("\n");
                        }

                        return sb.ToString();
                    }
                    else
                    {
                        StringBuilder sb = new StringBuilder();
                        // Always prints FishCount slots; missing or zero entries show as "-", e.g.
                        // "3000 g | 2000 g | - ".
                        for (int i = 0; i < TournamentMode.FishCount(); i++)
                        {
                            // ElementAtOrDefault yields 0 past the end of TopFishes, so a shorter
                            // list is padded with "-", and TopFishes[i] is only indexed when i is
                            // in range.
                            string outValue = TopFishes.ElementAtOrDefault(i) != 0
                                ? (!TournamentMode.IsRequireLength()
                                    ? ((int?)TopFishes[i]).WeightToLocal()
                                    : ((int?)TopFishes[i]).ToInch().ToString().WithLengthUnit())
                                : "-";

                            if (i == 0)
                            {
                                sb.Append(outValue ?? "");
                            }
                            else
                            {
                                sb.Append(" | " + outValue + " ");
                            }
                        }

                        return sb.ToString();
                    }
                    
                }

                return string.Empty;
            }
        }

        public string ScoreBehindDescription
        {
            // Only a negative ScoreBehind is shown; zero or a positive value gives empty text, and
            // so does a MaxValue of -1.
            get { return ScoreBehind < 0 ? GetDescription(string.Empty, string.Empty, ScoreBehind, false) : string.Empty; }
        }

        public string Description
        {
            get
            {
                // For example, MaxCount with Fishtype "Pike" and MaxValue 7 gives "Pike : 7 "
                // followed by the localized pieces text. The total postfix appears only for the
                // TotalLength and TotalWeight types.
                return GetDescription(Fishtype + " : ", "(" + AppResources.Total + ")", MaxValue, true);
            }
        }

        public string DescriptionWithoutFishType
        {
            get
            {
                return GetDescription(string.Empty, string.Empty, MaxValue, false);
            }
        }

        public string Placing
        {
            get
            {
                if (CurrentPlacing == -1)
                {
                    return "# -";
                }

                return string.Format("#{0}", CurrentPlacing);
            }
        }

        public bool ShowGold
        {
            get { return CurrentPlacing == 1; }
        }

        public bool ShowSilver
        {
            get { return CurrentPlacing == 2; }
        }

        public bool ShowBronze
        {
            get { return CurrentPlacing == 3; }
        }

        /// <summary>
        /// The -1 test is on MaxValue, not on value, so it also blanks ScoreBehindDescription.
        /// showMissingAsDash chooses between "-" and empty text, and any type not listed below
        /// gives empty text.
        /// </summary>
        private string GetDescription(string prefix, string postfix, int value, bool showMissingAsDash)
        {
            if (MaxValue == -1)
            {
                return showMissingAsDash ? "-" : "";
            }

            switch (TournamentMode)
            {
                case TournamentType.None:
                case TournamentType.MaxWeight:
                    return prefix + ((int?)value).WeightToLocal();
                case TournamentType.MaxLength:
                    return prefix + ((int?)value).ToInch().ToString().WithLengthUnit();
                case TournamentType.TotalLengthTop2:
                case TournamentType.TotalLengthTop3:
                case TournamentType.TotalLengthTop4:
                case TournamentType.TotalLengthTop5:
                case TournamentType.TotalLengthTop6:
                case TournamentType.TotalLengthTop7:
                case TournamentType.TotalLengthTop8:
                    return prefix + ((int?)value).ToInch().ToString().WithLengthUnit() + postfix;
                case TournamentType.TotalWeightTop2:
                case TournamentType.TotalWeightTop3:
                case TournamentType.TotalWeightTop4:
                case TournamentType.TotalWeightTop5:
                case TournamentType.TotalWeightTop6:
                case TournamentType.TotalWeightTop7:
                case TournamentType.TotalWeightTop8:
                    return prefix + ((int?)value).WeightToLocal() + postfix;
                case TournamentType.MaxCount:
                    return string.Format("{0}{1} {2}", prefix, value, AppResources.Pcs);
                default:
                    return string.Empty;
            }
        }
    }
}
