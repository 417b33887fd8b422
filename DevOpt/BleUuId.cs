/*
 * Holds the fixed GUIDs of the service and of the write and read characteristics that
 * connection-time discovery looks up.
 */
using System;

namespace DevOpt
{
    public class BleUuId
    {
        // 定义服务ID和特征ID
        public static readonly Guid ServiceId = Guid.Parse("0000ae30-0000-1000-8000-00805f9b34fb");
        public static readonly Guid CharacteristicwriteId = Guid.Parse("0000ae01-0000-1000-8000-00805f9b34fb");
        public static readonly Guid CharacteristicreadId = Guid.Parse("0000ae02-0000-1000-8000-00805f9b34fb");
    }
}
