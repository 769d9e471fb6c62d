/*
 * Classifies tournament types by what a catch must record and by how many fish count toward a
 * score. The aggregated types come in length and weight pairs for two to eight fish. MaxLength and
 * MaxWeight need a length or a weight but are not aggregated.
 */
using AlsaNex.Model.Contract;

namespace AlsaNex.Common.Extensions
{
    public static class TournamentTypeExtensions
    {
        /// <summary>
        /// True only for the fourteen TotalLength and TotalWeight types with a Top2 to Top8 suffix;
        /// MaxLength, MaxWeight and any other value give false.
        /// </summary>
        public static bool IsAggregatedTournament(this TournamentType tournamentType)
        {
            switch (tournamentType)
            {
                case TournamentType.TotalLengthTop2:
                case TournamentType.TotalWeightTop2:
                case TournamentType.TotalLengthTop3:
                case TournamentType.TotalWeightTop3:
                case TournamentType.TotalLengthTop4:
                case TournamentType.TotalWeightTop4:
                case TournamentType.TotalLengthTop5:
                case TournamentType.TotalWeightTop5:
                case TournamentType.TotalLengthTop6:
                case TournamentType.TotalWeightTop6:
                case TournamentType.TotalLengthTop7:
                case TournamentType.TotalWeightTop7:
                case TournamentType.TotalLengthTop8:
                case TournamentType.TotalWeightTop8:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// True for the seven TotalLength types and MaxLength; no type returns true from both this
        /// and IsRequireWeight.
        /// </summary>
        public static bool IsRequireLength(this TournamentType tournamentType)
        {
            switch (tournamentType)
            {
                case TournamentType.TotalLengthTop8:
                case TournamentType.TotalLengthTop7:
                case TournamentType.TotalLengthTop6:
                case TournamentType.TotalLengthTop5:
                case TournamentType.TotalLengthTop4:
                case TournamentType.TotalLengthTop3:
                case TournamentType.TotalLengthTop2:
                case TournamentType.MaxLength:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Weight counterpart of IsRequireLength: true for the seven TotalWeight types and
        /// MaxWeight.
        /// </summary>
        public static bool IsRequireWeight(this TournamentType tournamentType)
        {
            switch (tournamentType)
            {
                case TournamentType.TotalWeightTop8:
                case TournamentType.TotalWeightTop7:
                case TournamentType.TotalWeightTop6:
                case TournamentType.TotalWeightTop5:
                case TournamentType.TotalWeightTop4:
                case TournamentType.TotalWeightTop3:
                case TournamentType.TotalWeightTop2:
                case TournamentType.MaxWeight:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns the N of a TopN type, the same for its length and weight variants; for example,
        /// TotalWeightTop5 gives 5.
        /// </summary>
        public static int FishCount(this TournamentType tournamentType)
        {
            switch (tournamentType)
            {
                case TournamentType.TotalLengthTop2:
                case TournamentType.TotalWeightTop2:
                    return 2;
                case TournamentType.TotalLengthTop3:
                case TournamentType.TotalWeightTop3:
                    return 3;
                case TournamentType.TotalLengthTop4:
                case TournamentType.TotalWeightTop4:
                    return 4;
                case TournamentType.TotalLengthTop5:
                case TournamentType.TotalWeightTop5:
                    return 5;
                case TournamentType.TotalLengthTop6:
                case TournamentType.TotalWeightTop6:
                    return 6;
                case TournamentType.TotalLengthTop7:
                case TournamentType.TotalWeightTop7:
                    return 7;
                case TournamentType.TotalLengthTop8:
                case TournamentType.TotalWeightTop8:
                    return 8;
                default:
                    // Every non-aggregated type, MaxLength and MaxWeight included, falls back to
                    // 3, so this value alone cannot tell a Top3 type apart from them.
                    return 3;
            }
        }
    }
}
