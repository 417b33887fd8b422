/*
 * Manages Bluetooth LE scanning, a single connection and data exchange through the Plugin.BLE
 * adapter. The constructor subscribes to radio and adapter events. Scanning fills Devices with
 * named devices, and ConnectToDeviceAsync connects and then triggers discovery of one service with
 * a write characteristic and a read characteristic. Once those are resolved, sends go to the write
 * characteristic and notifications from the read one are forwarded as DataReceived. The adapter's
 * disconnect event clears the cached device, service and characteristics, so sends and reads throw
 * until discovery runs again.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Exceptions;

using static DevOpt.BleOpt;

namespace DevOpt
{
    /// <summary>
    /// Wraps the shared CrossBluetoothLE adapter for one connection at a time. The connected
    /// device, service, characteristics and connected flag are cleared again when the adapter
    /// reports a disconnect.
    /// </summary>
    public class BleService
    {
        private readonly IAdapter _adapter;
        private readonly IBluetoothLE _bluetoothLE;
        private IDevice _connectedDevice;
        private IService _targetService;  // 用于存储目标服务
        /// <summary>
        /// Backs IsConnected. It is set only by this class's connect, disconnect and
        /// disconnect-event code and is never read back from the adapter.
        /// </summary>
        private bool _isconnected = false;

        /// <summary>
        /// Both stay null until discovery resolves them. The send methods need the write
        /// characteristic; reads and notifications need the read one.
        /// </summary>
        private ICharacteristic? _targetCharacteristicwrite,_targetCharacteristicread;

        // 暴露蓝牙状态和连接状态的事件
        public event EventHandler<bool> BluetoothStateChanged;
        /// <summary>
        /// Raised with the characteristic's current Value on each notification from the read
        /// characteristic.
        /// </summary>
        public event EventHandler<byte[]> DataReceived;  // 接收到数据时触发事件
        public event EventHandler<DeviceEventArgs> OnDeviceConnected;
        public event EventHandler<DeviceEventArgs> OnDeviceDisconnected;
        /// <summary>
        /// Raised at the end of DiscoverServicesAndCharacteristicsAsync once all lookups have
        /// succeeded.
        /// </summary>
        public event EventHandler<bool> OnInitiCompleted;

        // 可观察的设备列表，用于显示可用设备
        public ObservableCollection<IDevice> Devices { get; } = new ObservableCollection<IDevice>();

        public bool IsConnected
        {
            get => _isconnected;
        }

        public ICharacteristic? CharacteristicWrite
        {
            get => _targetCharacteristicwrite;
        }

        public BleService()
        {
            // Both come from the process-wide CrossBluetoothLE.Current, so every BleService
            // instance shares one adapter and adds its own handlers to it.
            _bluetoothLE = CrossBluetoothLE.Current;
            _adapter = CrossBluetoothLE.Current.Adapter;

            BindEvents();
        }
       
        private void BindEvents()
        {
            // 监听蓝牙状态
            _bluetoothLE.StateChanged += onStateChanged;

            // 监听设备发现事件
            _adapter.DeviceDiscovered += onDeviceDiscovered;

            // 监听设备连接事件
            _adapter.DeviceConnected += onDeviceConnected;

            // 监听设备断开连接事件
            _adapter.DeviceDisconnected += onDeviceDisconnected;
        }

        //监听设备断开事件
        private void onDeviceDisconnected(object sender, DeviceEventArgs e)
        {
            OnDeviceDisconnected?.Invoke(this, e);

            Console.WriteLine($"设备已断开连接: {e.Device.Name}");
            // Clearing every cached handle here makes the send and read methods throw until a new
            // discovery, whichever side started the disconnect.
            _connectedDevice = null;
            _targetService = null;
            _targetCharacteristicwrite = null;
            _targetCharacteristicread = null;
            _isconnected = false;
        }

        //监听设备连接
        private async void onDeviceConnected(object sender, DeviceEventArgs e)
        {
            OnDeviceConnected?.Invoke(this, e);
             
        }
         
        //监听到有设备
        private void onDeviceDiscovered(object sender, DeviceEventArgs e)
        {
            // Nameless devices are never listed. Repeated discovery reports are dropped by
            // Contains, which relies on the collection's equality for IDevice.
            if (string.IsNullOrEmpty(e.Device.Name))
            {
                return; // 过滤无名称设备
            }

            if (!Devices.Contains(e.Device))
            {
                Devices.Add(e.Device);
            }
        }

        //蓝牙状态发生变化.true表示蓝牙开启
        private void onStateChanged(object sender, BluetoothStateChangedArgs e)
        {
            // Sends the adapter's current state, not data from e, so listeners get true only for
            // BluetoothState.On; any other state counts as off.
            BluetoothStateChanged?.Invoke(this, _bluetoothLE.State == BluetoothState.On);
        }

        // 检查蓝牙是否开启
        public bool IsBluetoothOn => _bluetoothLE.State == BluetoothState.On;
         
        // 开始扫描设备
        public async Task StartScanningAsync()
        {
            if (!IsBluetoothOn)
            {
                throw new Exception("Bluetooth is not enabled. Please turn it on first!");
            }

            // Cleared before each scan so the list holds only devices reported since this call.
            Devices.Clear();
            await _adapter.StartScanningForDevicesAsync();
        }

        // 停止扫描设备
        public async Task StopScanningAsync()
        {
            await _adapter.StopScanningForDevicesAsync();
        }

        // 连接到设备
        public async Task ConnectToDeviceAsync(IDevice device)
        {
            try
            {
                _isconnected = false;
                await _adapter.ConnectToDeviceAsync(device);
                _connectedDevice = device;
                // IsConnected turns true before discovery runs. Only a DeviceConnectionException
                // resets it, so an exception from discovery propagates with the flag still true.
                _isconnected = true;
               // Discovery goes through the static BleOpt.Ble with the fixed UUIDs from BleUuId,
               // rather than being called on this instance directly.
               await BleOpt.Ble.DiscoverServicesAndCharacteristicsAsync(BleUuId.ServiceId, BleUuId.CharacteristicwriteId, BleUuId.CharacteristicreadId);
            }
            catch (DeviceConnectionException ex)
            {
                _isconnected = false;
                Console.WriteLine($"连接失败: {ex.Message}");
                throw;
            }
        }

        // 断开连接
        public async Task DisconnectDeviceAsync()
        {
            if (_connectedDevice != null)
            {
                // Only the device and flag are cleared here. The service and characteristics are
                // cleared by onDeviceDisconnected when the adapter raises DeviceDisconnected.
                await _adapter.DisconnectDeviceAsync(_connectedDevice);
                _connectedDevice = null;
                _isconnected = false;
            }
        }

        // 发现服务和特征
        public async Task DiscoverServicesAndCharacteristicsAsync(Guid serviceId, Guid characteristicIdwrite, Guid characteristicIdread)
        {
            // Every branch that sets succ to false throws right after, so OnInitiCompleted is only
            // ever raised with true.
            bool succ = true;
            if (_connectedDevice == null)
            {
                succ = false;
                throw new Exception("There are no connected devices");
            }

            // 获取目标服务
            // Assigned before the null check, so a missing service leaves _targetService null
            // rather than keeping an earlier one.
            _targetService = await _connectedDevice.GetServiceAsync(serviceId);
            if (_targetService == null)
            {
                succ = false;
                throw new Exception($"Service not found: {serviceId}");
            }

            // 获取目标特征
            _targetCharacteristicwrite = await _targetService.GetCharacteristicAsync(characteristicIdwrite);
            // Each characteristic is assigned before its check, so a failed lookup leaves that
            // field null instead of keeping an earlier value.
            if (_targetCharacteristicwrite == null)
            {
                succ = false;
                throw new Exception($"No features found: {characteristicIdwrite}");
            }

            _targetCharacteristicread = await _targetService.GetCharacteristicAsync(characteristicIdread);
            if (_targetCharacteristicread == null)
            {
                succ = false;
                throw new Exception($"No features found: {characteristicIdread}");
            }

            // 如果读取特征支持通知，则订阅数据更新
            if (_targetCharacteristicread.CanUpdate)
            { 
                _targetCharacteristicread.ValueUpdated += OnCharacteristicValueUpdated;  // 监听数据更新
                await _targetCharacteristicread.StartUpdatesAsync();  // 开始接收数据
            }

            OnInitiCompleted?.Invoke(this, succ);
        }

        // 发送数据
        public async Task SendDataAsync(byte[] data)
        {
            if (_targetCharacteristicwrite == null)
            {
                throw new Exception("Uninitialized target features");
            }

            if (!_targetCharacteristicwrite.CanWrite)
            {
                throw new Exception("This feature does not support write operations");
            }

            await _targetCharacteristicwrite.WriteAsync(data);
        }

        /// <summary>
        /// Runs the same checks as SendDataAsync but returns WriteAsync's int result instead of
        /// discarding it.
        /// </summary>
        public async Task<int> SendDataAsyncEx(byte[] data)
        {
            if (_targetCharacteristicwrite == null)
            {
                throw new Exception("Uninitialized target features");
            }

            if (!_targetCharacteristicwrite.CanWrite)
            {
                throw new Exception("This feature does not support write operations");
            }

            return await _targetCharacteristicwrite.WriteAsync(data);
        }

        // 监听数据接收事件
        private void OnCharacteristicValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            DataReceived?.Invoke(this, e.Characteristic.Value);  // 将接收到的数据派发给 View 层
        }

        // 读取数据
        public async Task<byte[]> ReadCharacteristicValueAsync()
        {
            if (_targetCharacteristicread == null)
            {
                throw new Exception("Uninitialized target features");
            }

            if (!_targetCharacteristicread.CanRead)
            {
                throw new Exception("This feature does not support write operations");
            }

            // ReadAsync yields a tuple; only the byte array is returned and the second element is
            // dropped.
            byte[] data;
            (data, _) = await _targetCharacteristicread.ReadAsync();
            return data;
        }
       
    }
}
