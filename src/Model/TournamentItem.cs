/*
 * Wraps one tournament or personal log for list and menu bindings. The constructor copies every
 * value once, and the derived properties recompute on each read from those stored values. The
 * capability flags combine IsPersonalLog with the participant count or the admin id,
 * TournamenttypeName maps TournamentType to localized text, and the Icon properties return Segoe
 * glyph strings. ShowCatchBadge is the single property that raises a change notification through
 * BindableObject, so it can be toggled after binding.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using AlsaNex.Localization;
using AlsaNex.Common;
using AlsaNex.Common.Const;
using AlsaNex.Common.Extensions;
using AlsaNex.Model.Contract;
using System.Diagnostics.CodeAnalysis;


namespace AlsaNex.Model
{
    public class TournamentItem : BindableObject
    {
        public TournamentItem(
            string title,
            int id,
            bool isClosed,
            FishType tournamentFishtype,
            TournamentType tournamentType,
            bool publicPositions,
            int participantCount,
            int numberOfCatch,
            bool showuserCount,
            bool isPersonalLog,
            string personalImageUrl,
            int? adminUserId,
            string tournamentInvitationCode,
            bool isLocked,
            int numberOfNewCatch,
            int numberOfCatchByCurrentUser,
            string information,
            string rules,
            string apiKey,
            DateTime? start,
            DateTime? end,
            string scoreBoardWidgetCode,
            string scoreBoardApiUrl,
            string scoreboardPageUrl)
        {
            Title = title;
            IsClosed = isClosed;
            Id = id;
            TournamentFishType = tournamentFishtype;
            TournamentType = tournamentType;
            PublicPositions = publicPositions;
            NumberOfParticipant = participantCount;
            NumberOfCatch = numberOfCatch;
            ShowUserCount = showuserCount;
            IsPersonalLog = isPersonalLog;
            PersonalImageUrl = personalImageUrl;
            AdminUserId = adminUserId;
            TournamentInvitationCode = tournamentInvitationCode;
            IsLocked = isLocked;
            NumberOfNewCatch = numberOfNewCatch;
            NumberOfCatchByCurrentUser = numberOfCatchByCurrentUser;
            Information = information;
            Rules = rules;
            ApiKey = apiKey;
            Start = start;
            End = end;
            ScoreBoardWidgetCode = scoreBoardWidgetCode;
            ScoreBoardApiUrl = scoreBoardApiUrl;
            ScoreboardPageUrl = scoreboardPageUrl;
            // The badge is derived from NumberOfNewCatch only here; later assignments to
            // NumberOfNewCatch do not update it.
            ShowCatchBadge = NumberOfNewCatch > 0;
        }

        private bool _showCatchBadge;

        /// <summary>
        /// Raises a notification on every set, even when the value is unchanged. Other properties
        /// that change after binding are not announced to bound views.
        /// </summary>
        public bool ShowCatchBadge
        {
            get { return _showCatchBadge; }
            set
            {
                _showCatchBadge = value;
                OnPropertyChanged("ShowCatchBadge");
            }
        }

        public int NumberOfCatchByCurrentUser { get; }

        public int NumberOfNewCatch { get; set; }

        public bool IsLocked { get; }

        /// <summary>
        /// IsPossibleToEdit compares this value with the signed-in user's id.
        /// </summary>
        public int? AdminUserId { get; set; }

        public string TournamentInvitationCode { get; }

        public string PersonalImageUrl { get; }

        public int NumberOfCatch { get; set; }

        public int NumberOfParticipant { get; }
               
        /// <summary>
        /// Not set by the constructor, so it stays null until assigned.
        /// </summary>
        public IEnumerable<Catcher> Participants { get; set; }
        
        public bool PublicPositions { get; }

        public string Title { get; }

        public int Id { get; set; }

        public bool IsClosed { get; }

        public bool ShowUserCount { get; }

        public bool IsPersonalLog { get; }

        public FishType TournamentFishType { get; }

        public TournamentType TournamentType { get; }

        public string ScoreBoardWidgetCode { get; }

        public string ScoreboardPageUrl { get; }

        public string ScoreBoardApiUrl { get; }

        public string Information { get; }

        public string Rules { get; }

        public string ApiKey { get; }

        public DateTime? Start { get; }

        public DateTime? End { get; }

        public bool IsMultipleSpecies
        {
            get
            {
                // Fish type id 999 marks a multi-species tournament; false when
                // TournamentFishType is null.
                return this.TournamentFishType?.Id == 999;
            }
        }

        public bool IsPossibleToDelete
        {
            get
            {
                // Deletable only when there is exactly one participant. A personal log can never
                // be deleted, edited, hidden or shared.
                return this.NumberOfParticipant == 1 && !IsPersonalLog;
            }
        }

        public bool IsPossibleToEdit
        {
            get {
                // Editing requires the stored admin id to equal the signed-in user's id from
                // Settings.
                return AdminUserId == Settings.Default.CurrentUserId && !IsPersonalLog; } 
        }

        public bool IsPossibleToHide
        {
            get{ return !IsPersonalLog; }
        }

        public bool IsPossibleToShare
        {
            get { return !IsPersonalLog; }
        }

        public string MenuItemIconText
        {
            get
            {
                // Returns "||" for shared tournaments on platforms other than Android, and empty
                // text for personal logs and on Android.
                return !IsPersonalLog && Device.RuntimePlatform != Device.Android
                ? "||"
                : string.Empty;
            }
        }

        [SuppressMessage("ReSharper", "StringLiteralTypo", Justification = "Icon")]
        public string FishTypeName
        {
            get
            {
                // A null fish type gives empty text, which TournamentDescription treats as a
                // personal log.
                return TournamentFishType == null ? string.Empty : TournamentFishType.ToLocalFishname();
            }
        }

        public string TournamentDescription
        {
            get
            {
                // Whenever FishTypeName is empty, this falls back to the fixed text "My personal
                // log" rather than a localized resource.
                return string.IsNullOrEmpty(FishTypeName) ? "My personal log" : FishTypeName ?? "";
            }
        }

        public string TournamenttypeName
        {
            get
            {
                // None gives empty text, and any value not listed falls back to the max-weight
                // text.
                switch (TournamentType)
                {
                    case TournamentType.None:
                        return string.Empty;
                    case TournamentType.MaxWeight:
                        return AppResources.MaxWeight;
                    case TournamentType.MaxLength:
                        return AppResources.MaxLength;
                    case TournamentType.MaxCount:
                        return AppResources.TotalCount;
                    case TournamentType.TotalLengthTop2:
                        return AppResources.Top2Length;
                    case TournamentType.TotalWeightTop2:
                        return AppResources.Top2Weight;
                    case TournamentType.TotalLengthTop3:
                        return AppResources.Top3Length;
                    case TournamentType.TotalWeightTop3:
                        return AppResources.Top3Weight;
                    case TournamentType.TotalLengthTop4:
                        return AppResources.Top4Length;
                    case TournamentType.TotalWeightTop4:
                        return AppResources.Top4Weight;
                    case TournamentType.TotalLengthTop5:
                        return AppResources.Top5Length;
                    case TournamentType.TotalWeightTop5:
                        return AppResources.Top5Weight;
                    case TournamentType.TotalLengthTop6:
                        return AppResources.Top6Length;
                    case TournamentType.TotalWeightTop6:
                        return AppResources.Top6Weight;
                    case TournamentType.TotalLengthTop7:
                        return AppResources.Top7Length;
                    case TournamentType.TotalWeightTop7:
                        return AppResources.Top7Weight;
                    case TournamentType.TotalLengthTop8:
                        return AppResources.Top8Length;
                    case TournamentType.TotalWeightTop8:
                        return AppResources.Top8Weight;
                    default:
                        return AppResources.MaxWeight;
                }
            }
        }
        /// <summary>
        /// Segoe glyphs; the open and closed states use different code points.
        /// </summary>
        public string IconClosed
        {
            get { return !IsClosed ? IconFontsSegoe.ActiveTournament : IconFontsSegoe.ClosedTournament; }
        }

        public string IconPoint
        {
            // A fixed glyph, the same for every item, as is IconParticipants.
            get { return IconFontsSegoe.Point; }
        }

        public string IconPublicPositions
        {
            // The map glyph appears only when positions are public; otherwise the text is empty,
            // so no icon shows.
            get { return PublicPositions ? IconFontsSegoe.Map : string.Empty; }
        }

        public string IconParticipants
        {
            get { return IconFontsSegoe.Participant; }
        }
    }
}
