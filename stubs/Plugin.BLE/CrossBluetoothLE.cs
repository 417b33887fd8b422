// Stand-in for Plugin.BLE 3.x: the entry point BleService calls. Bluetooth is on, and the adapter
// finds one peripheral when it scans: the stand-in amplifier (Amplifier.cs).
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        /// <summary>The amplifier in range, reachable from tests.</summary>
        public static Amplifier Amplifier { get; } = new Amplifier();

        public static IBluetoothLE Current { get; } = new BluetoothLE();

        /// <summary>The phone's Bluetooth switch, for a test: turning it off ends the link.</summary>
        public static void Switch(bool on) => ((BluetoothLE)Current).Switch(on);
    }

    class BluetoothLE : IBluetoothLE
    {
        public BluetoothState State { get; private set; } = BluetoothState.On;
        public IAdapter Adapter { get; } = new Adapter();
        public event EventHandler<BluetoothStateChangedArgs> StateChanged;

        public void Switch(bool on)
        {
            State = on ? BluetoothState.On : BluetoothState.Off;
            StateChanged?.Invoke(this, new BluetoothStateChangedArgs());
        }
    }

    class Adapter : IAdapter
    {
        public event EventHandler<DeviceEventArgs> DeviceDiscovered;
        public event EventHandler<DeviceEventArgs> DeviceConnected;
        public event EventHandler<DeviceEventArgs> DeviceDisconnected;

        // The scan reports the amplifier once and ends.
        public Task StartScanningForDevicesAsync()
        {
            DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = CrossBluetoothLE.Amplifier });
            return Task.CompletedTask;
        }

        public Task StopScanningForDevicesAsync() => Task.CompletedTask;

        public Task ConnectToDeviceAsync(IDevice device)
        {
            CrossBluetoothLE.Amplifier.Connect();
            DeviceConnected?.Invoke(this, new DeviceEventArgs { Device = device });
            return Task.CompletedTask;
        }

        public Task DisconnectDeviceAsync(IDevice device)
        {
            DeviceDisconnected?.Invoke(this, new DeviceEventArgs { Device = device });
            return Task.CompletedTask;
        }
    }
}
