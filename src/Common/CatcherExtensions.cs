using AlsaNex.Model.Contract;

namespace AlsaNex.Common
{
    public static class CatcherExtensions
    {
        /// <summary>
        /// The name shown for a user: the nickname, else first and last name, else the account name.
        /// </summary>
        public static string ToNickname(this Catcher catcher)
        {
            if (!string.IsNullOrWhiteSpace(catcher.Nickname))
            {
                return catcher.Nickname;
            }

            var fullName = $"{catcher.Firstname} {catcher.Lastname}".Trim();
            return fullName.Length > 0 ? fullName : catcher.Name ?? "";
        }
    }
}
