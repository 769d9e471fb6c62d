// Stand-in for the Plugin.FacebookClient package (Facebook sign-in): signing in always completes for the
// stand-in user and gives a fresh random URL-safe access token, which the stand-in backend accepts.
using System;
using System.Threading.Tasks;

namespace Plugin.FacebookClient
{
    public enum FacebookActionStatus { Completed, Canceled, Error }
    public enum FacebookPermissionType { Read }

    public class FacebookResponse<T>
    {
        public FacebookResponse(FacebookActionStatus status) => Status = status;
        public FacebookActionStatus Status { get; }
    }

    public static class CrossFacebookClient
    {
        public static FacebookClientImplementation Current { get; } = new FacebookClientImplementation();
    }

    public class FacebookClientImplementation
    {
        public string ActiveToken { get; private set; }
        public bool IsLoggedIn => ActiveToken != null;
        public void Logout() => ActiveToken = null;

        public Task<FacebookResponse<bool>> LoginAsync(string[] permissions, FacebookPermissionType permissionType)
        {
            ActiveToken = Guid.NewGuid().ToString("N");
            return Task.FromResult(new FacebookResponse<bool>(FacebookActionStatus.Completed));
        }
    }
}
