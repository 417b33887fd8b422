/*
 * Asks the user for the permission BLE scanning needs on the current platform and returns the
 * resulting status. Android versions below 12 request location instead of Bluetooth permission,
 * and platforms other than Android and iOS report granted without prompting.
 */
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;

namespace DevOpt
{
    public class BlePermission
    {
        public static async Task<PermissionStatus> CheckAndRequestAsync()
        {
            PermissionStatus status;
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                // The comparison uses the OS major version number, so Android 12.0 takes the
                // Bluetooth branch and 11.x takes the location branch.
                if (DeviceInfo.Version.Major >= 12)
                {
                    // Android 12 API 31
                    status = await Permissions.RequestAsync<Permissions.Bluetooth>();
                }
                else
                {
                    status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                }
            }
            else if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                status = await Permissions.RequestAsync<Permissions.Bluetooth>();
            }
            else
            {
                status = PermissionStatus.Granted;
            }
            return status;
        }
    }
}
