/*
 * Read-only holder for a user id, username and password; all three are set once in the
 * constructor.
 */
namespace AlsaNex.Model
{
    public class LoginCredentials
    {
        public int UserId { get; }
        public string Username { get; }
        public string Password { get; }

        public LoginCredentials(int userId, string username, string password)
        {
            UserId = userId;
            Username = username;
            Password = password;
        }
    }
}
