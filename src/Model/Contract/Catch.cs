/*
 * Carries one recorded catch as a data contract: who caught it, its weight and length, when and
 * where, species, bait and note, weather readings, up to two images with pixel sizes, a Facebook
 * image, its likes and a disqualified flag. Every property is a [DataMember], so each one is
 * included when serialized. Nullable numbers stay null when a reading was not recorded.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AlsaNex.Model.Contract
{
    [DataContract]
    public class Catch
    {
    [DataMember]
    public int Id { get; set; }

    [DataMember]
    public int UserId { get; set; }

    [DataMember]
    public string Usernickname { get; set; }

    /// <summary>
    /// PersonalLogFeedItem shows the weight when present and falls back to the length, so a catch
    /// may carry either or both.
    /// </summary>
    [DataMember]
    public int? Weight { get; set; }

    [DataMember]
    public int? Length { get; set; }

    [DataMember]
    public DateTime Registered { get; set; }

    [DataMember]
    public string FishtypeName { get; set; }

    [DataMember]
    public FishType Fishtype { get; set; }

    [DataMember]
    public decimal? Lat { get; set; }

    [DataMember]
    public decimal? Long { get; set; }

    [DataMember]
    public string Bait { get; set; }

    [DataMember]
    public string Note { get; set; }

    [DataMember]
    public decimal? Temperature { get; set; }
    [DataMember]
    public decimal? WindDirection { get; set; }
    /// <summary>
    /// PersonalLogFeedItem multiplies this by 0.44704, the miles-per-hour to metres-per-second
    /// factor, and shows no weather at all when it is null.
    /// </summary>
    [DataMember]
    public decimal? WindSpeed { get; set; }
    [DataMember]
    public decimal? WindGust { get; set; }
    [DataMember]
    public decimal? Humidity { get; set; }
    [DataMember]
    public decimal? Cloudiness { get; set; }
    [DataMember]
    public decimal? Pressure { get; set; }


    [DataMember]
    public string Image { get; set; }

    [DataMember]
    public int? ImageHeight { get; set; }

    [DataMember]
    public int? ImageWidth { get; set; }

    [DataMember]
    public string Image2 { get; set; }

    [DataMember]
    public int? Image2Height { get; set; }

    [DataMember]
    public int? Image2Width { get; set; }

    [DataMember]
    public string FacebookImage { get; set; }

    [DataMember]
    public List<CatchLike> Likes { get; set; }

        [DataMember]
        public bool Disqualified { get; set; }
    }
}
