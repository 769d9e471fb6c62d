/*
 * Requests runtime permissions one at a time on Android and reports whether all of them ended up
 * granted. Other platforms get true with no check.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace AlsaNex.Common.Helpers
{
    public class PermissionHelper
    {
        public static async Task<bool> RequestPermissions(List<Permission> permissions)
        {
            if(Device.RuntimePlatform != Device.Android)
            {
                return true;
            }

            try
            {
                // Stops at the first permission that is not granted; an empty list returns true.
                foreach(var permission in permissions)
                {
                    var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
                    if (status != PermissionStatus.Granted)
                    {
                        // When the platform says a rationale should be shown, the method returns
                        // false without prompting, and no later permission in the list is checked.
                        if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(permission))
                        {
                            return false;
                        }
                        var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { permission });
                        status = results[permission];
                    }

                    if (status != PermissionStatus.Granted)
                    {
                        return false;
                    }

                    if (status == PermissionStatus.Unknown)
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
