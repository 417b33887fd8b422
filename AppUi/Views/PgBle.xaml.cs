/*
 * A page that lists nearby Bluetooth LE devices from the shared Ble.Devices collection, scans
 * while it is shown, and navigates back once a device connects. The _isScanning flag lets
 * selection, the scan toggle and the close button stop an active scan first. The connected handler
 * is attached in OnAppearing and detached on disappearing or close.
 */
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using static DevOpt.BleOpt;
using DevOpt;

namespace AppUi.Views;

public partial class PgBle : ContentPage
{
    /// <summary>
    /// True only between a successful StartScanningAsync and the next stop made from this page.
    /// </summary>
    private bool _isScanning;

    public PgBle()
    {
        InitializeComponent();
        // The list binds straight to the shared collection, so devices the scan adds appear
        // without copying.
        DevicesListView.ItemsSource = Ble.Devices;
    }

    private async void OnDeviceConnected(object? sender, DeviceEventArgs e)
    {
        await Shell.Current.GoToAsync("..");
    }

    private async void OnDeviceSelected(object? sender, SelectedItemChangedEventArgs e)
    {
        if (e.SelectedItem is IDevice device)
        {
            try
            {
                // Clearing the flag with the stop keeps a later OnScan call starting a scan rather
                // than stopping one.
                if (_isScanning)
                {
                    await Ble.StopScanningAsync();
                    _isScanning = false;
                }
                await Ble.ConnectToDeviceAsync(device);
            }
            catch (Exception ex)
            {
                await DisplayAlert("Connection failed", ex.Message, "OK");
            }
        }
    }

    /// <summary>
    /// Toggles scanning; a denied permission shows a warning and opens the app's settings page
    /// instead of scanning.
    /// </summary>
    private async Task OnScan()
    {
        if (_isScanning)
        {
            await Ble.StopScanningAsync();
            _isScanning = false;
        }
        else
        {
            try
            {
                if (await DevOpt.BlePermission.CheckAndRequestAsync() is PermissionStatus.Granted)
                {
                    await Ble.StartScanningAsync();
                    _isScanning = true;
                }
                else
                {
                    await DisplayAlert("Warning", "Bluetooth permission is required to continue", "Settings");
                    AppInfo.ShowSettingsUI();
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // The page waits for a connection while it is shown, however it is left (back button,
        // connection or system back), so a closed page is let go.
        Ble.OnDeviceConnected += OnDeviceConnected;
        // Clearing first keeps devices from an earlier visit out of the new scan's list.
        Ble.Devices.Clear();
        await OnScan();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        Ble.OnDeviceConnected -= OnDeviceConnected;
    }

    private async void OnCloseModalClicked(object sender, EventArgs e)
    {
        if (_isScanning)
        {
            await Ble.StopScanningAsync();
            _isScanning = false;
        }
        Ble.Devices.Clear();
        // Detached before navigating so a connection arriving now does not start a second
        // GoToAsync.
        Ble.OnDeviceConnected -= OnDeviceConnected;
        await Shell.Current.GoToAsync("..");
    }
}
