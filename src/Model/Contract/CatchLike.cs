/*
 * Records one catcher liking one catch, with its creation time and, once a notification has gone
 * out, the send time.
 */
using System;

namespace AlsaNex.Model.Contract
{
    public class CatchLike
    {
        public int CatchLikeId { get; set; }

        public int CatchLikerCatcherId { get; set; }

        public string CatchLikerCatcherName { get; set; }

        public int CatchId { get; set; }

        public DateTime CreatedUtc { get; set; }
        public DateTime? NotificationSentUtc { get; set; }
    }
}
