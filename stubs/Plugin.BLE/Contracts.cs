// Stand-in for Plugin.BLE 3.x (not served here): the contracts that BleService, BleLongDataSender
// and PgBle call, with the same names and namespaces.
namespace Plugin.BLE.Abstractions.Contracts
{
    /// <summary>
    /// Declares only the Plugin.BLE interfaces, event arguments and exception used here, as bare
    /// members with no behavior of their own.
    /// </summary>
    public enum BluetoothState { Unknown, Unavailable, Unauthorized, TurningOn, On, TurningOff, Off }

    public interface IBluetoothLE
    {
        BluetoothState State { get; }
        IAdapter Adapter { get; }
        event EventHandler<EventArgs.BluetoothStateChangedArgs> StateChanged;
    }

    public interface IAdapter
    {
        event EventHandler<EventArgs.DeviceEventArgs> DeviceDiscovered;
        event EventHandler<EventArgs.DeviceEventArgs> DeviceConnected;
        event EventHandler<EventArgs.DeviceEventArgs> DeviceDisconnected;
        Task StartScanningForDevicesAsync();
        Task StopScanningForDevicesAsync();
        Task ConnectToDeviceAsync(IDevice device);
        Task DisconnectDeviceAsync(IDevice device);
    }

    public interface IDevice
    {
        Guid Id { get; }
        string Name { get; }
        int Rssi { get; }
        Task<IService> GetServiceAsync(Guid id);
        Task<int> RequestMtuAsync(int requestValue);
    }

    public interface IService
    {
        IDevice Device { get; }
        Task<ICharacteristic> GetCharacteristicAsync(Guid id);
    }

    public interface ICharacteristic
    {
        IService Service { get; }
        byte[] Value { get; }
        bool CanRead { get; }
        bool CanWrite { get; }
        bool CanUpdate { get; }
        event EventHandler<EventArgs.CharacteristicUpdatedEventArgs> ValueUpdated;
        Task<int> WriteAsync(byte[] data, CancellationToken cancellationToken = default);
        Task<(byte[] data, int resultCode)> ReadAsync(CancellationToken cancellationToken = default);
        Task StartUpdatesAsync(CancellationToken cancellationToken = default);
    }
}

namespace Plugin.BLE.Abstractions.EventArgs
{
    using Plugin.BLE.Abstractions.Contracts;

    /// <summary>
    /// Carries no data in this stub, whereas Plugin.BLE's version reports the old and new Bluetooth
    /// state.
    /// </summary>
    public class BluetoothStateChangedArgs : System.EventArgs
    {
    }

    public class DeviceEventArgs : System.EventArgs
    {
        public IDevice Device;
    }

    public class CharacteristicUpdatedEventArgs : System.EventArgs
    {
        public ICharacteristic Characteristic { get; set; }
        public CharacteristicUpdatedEventArgs(ICharacteristic characteristic) { Characteristic = characteristic; }
    }
}

namespace Plugin.BLE.Abstractions.Exceptions
{
    public class DeviceConnectionException : Exception
    {
        public DeviceConnectionException(string message) : base(message) { }
    }
}
