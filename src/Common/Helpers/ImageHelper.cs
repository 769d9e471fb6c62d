/*
 * Builds profile picture URLs. A stored custom image name is appended to a fixed image storage
 * base. Without one, the Facebook Graph picture endpoint is used with the user's Facebook id.
 */
using System;

namespace AlsaNex.Common.Helpers
{
    public class ImageHelper
    {
        public enum ImageSize
        {
            Square,
            Small,
            Normal,
            Large
        }

        public const long FacebookTestUserId = 115613315608732;

        public static string GetCurrentUserProfileImageUrl()
        {
            if (string.IsNullOrEmpty(Settings.Default.CurrentUserCustomProfileImage))
            {
                // A user without a Facebook id falls back to FacebookTestUserId, so a URL is
                // always produced.
                var facebookUserId = Settings.Default.CurrentUserFacebookUserId ?? FacebookTestUserId;
                // The current user's picture uses a fixed 110 by 110 size instead of an ImageSize.
                return $"{Settings.FacebookApiBaseUrl}{facebookUserId}/picture?height=110&width=110";
            }
            else
            {
                return "https://storage.example/images/" + Settings.Default.CurrentUserCustomProfileImage;
            }
        }

        public static string GetOtherUserProfileImageUrl(string userCustomImage, long? facebookUserId, ImageSize imageSize)
        {
            if (!string.IsNullOrEmpty(userCustomImage)) return "https://storage.example/images/" + userCustomImage;

            // The lowercased enum name becomes the type parameter; for example, ImageSize.Large
            // gives type=large.
            var imageSizeName = Enum.GetName(imageSize.GetType(), imageSize)?.ToLower();
            if (facebookUserId != null)
            {
                return $"{Settings.FacebookApiBaseUrl}{facebookUserId}/picture?type={imageSizeName}";
            }
            else
            {
                return $"{Settings.FacebookApiBaseUrl}{FacebookTestUserId}/picture?type={imageSizeName}";
            }
        }
    }
}
