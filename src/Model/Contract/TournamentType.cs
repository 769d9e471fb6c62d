/*
 * Lists the tournament scoring modes. They are serialized by data contract with explicit numbers,
 * so each number is a stored or transmitted value and must not change.
 */
using System.Runtime.Serialization;

namespace AlsaNex.Model.Contract
{
    [DataContract]
    public enum TournamentType
    {
        [EnumMember]
        None = 0,
        [EnumMember]
        MaxWeight = 1,
        [EnumMember]
        MaxLength = 2,
        [EnumMember]
        TotalLengthTop5 = 3,
        [EnumMember]
        TotalWeightTop5 = 4,
        [EnumMember]
        MaxCount = 5,
        /// <summary>
        /// The numbers do not follow the top count. Top5 uses 3 and 4, and from 6 on each count
        /// takes a length-then-weight pair, with Top3 placed before Top2.
        /// </summary>
        [EnumMember]
        TotalLengthTop3 = 6,
        [EnumMember]
        TotalWeightTop3 = 7,
        [EnumMember]
        TotalLengthTop2 = 8,
        [EnumMember]
        TotalWeightTop2 = 9,
        [EnumMember]
        TotalLengthTop4 = 10,
        [EnumMember]
        TotalWeightTop4 = 11,
        [EnumMember]
        TotalLengthTop6 = 12,
        [EnumMember]
        TotalWeightTop6 = 13,
        [EnumMember]
        TotalLengthTop7 = 14,
        [EnumMember]
        TotalWeightTop7 = 15,
        [EnumMember]
        TotalLengthTop8 = 16,
        [EnumMember]
        TotalWeightTop8 = 17
    }
}
