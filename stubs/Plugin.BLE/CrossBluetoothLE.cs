// Stand-in for Plugin.BLE 3.x: the entry point BleService calls.
namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        public static Abstractions.Contracts.IBluetoothLE Current => throw new NotImplementedException();
    }
}
