// Stand-in device: the amplifier in range of the Plugin.BLE stand-in. Service AE30 holds the write
// characteristic AE01 and the notify characteristic AE02. Frames written to AE01 (in 20-byte pieces)
// are joined by their length field, kept in Received, and each is answered on AE02:
// the broadcast (0x0003) with the identity, a read with its own code, and anything else with 0x0001.
// Frame: 55 FF | dev u16 | func u16 | len u16 | payload[len] | chk u16, little-endian,
// chk = (ushort)(~sum(payload) + 1).
using System.Buffers.Binary;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE
{
    public class Amplifier : IDevice
    {
        static readonly Guid ServiceId = Guid.Parse("0000ae30-0000-1000-8000-00805f9b34fb");
        static readonly Guid WriteId = Guid.Parse("0000ae01-0000-1000-8000-00805f9b34fb");
        static readonly Guid NotifyId = Guid.Parse("0000ae02-0000-1000-8000-00805f9b34fb");

        // The function codes whose replies BleOpt.AnalData hands to an AmAnalFun parser (0x0003 aside).
        static readonly HashSet<ushort> Reads = new()
        {
            0x0005, 0x0109, 0x0101, 0x0103, 0x0104, 0x0201, 0x0202, 0x0401, 0x0402, 0x0403,
            0x0601, 0x0602, 0x0604, 0x0605, 0x0801, 0x0802, 0x0A01, 0x0A02, 0x0C05, 0x0C06,
            0x0E01, 0x0E02, 0x1001, 0x1003, 0x1004, 0x1201, 0x1401, 0x1601, 0x1801, 0x1802,
            0x1B01, 0x1D01, 0x1D02, 0x1F01, 0x1F02, 0x1F03, 0x2001, 0x2002, 0x2501, 0x2701,
            0x2D01, 0x2D02,
        };

        // Zero bytes after a read's own payload: more than the longest parser takes (0x0602 with 31
        // bands takes 4 + 31*8), and the whole reply stays well inside BleOpt's 1024-byte buffer.
        const int ZeroTail = 300;

        readonly List<byte> _pending = new();
        readonly List<byte[]> _received = new();
        Service _service;
        // The amplifier's own radio: replies go out from its own thread, in the order the frames came.
        readonly System.Collections.Concurrent.BlockingCollection<byte[]> _replies = new();

        // Each connection has its own GATT service, so notifications subscribed on an earlier
        // connection end with it.
        internal void Connect() => _service = new Service(this);

        public Amplifier()
        {
            new Thread(() => { foreach (var reply in _replies.GetConsumingEnumerable()) _service.Notify.Update(reply); })
                { IsBackground = true, Name = "Amplifier" }.Start();
        }

        public Guid Id { get; } = Guid.Parse("00000000-0000-0000-0000-0000000000a1");
        public string Name => "DSP AMP";
        public int Rssi => -60;

        /// <summary>Product id sent in the broadcast reply and as the device id of every reply.</summary>
        public ushort ProductId { get; set; } = 0xF183;

        /// <summary>Out of range (a test sets it), what is written to it is lost and it answers nothing.</summary>
        public bool InRange { get; set; } = true;

        /// <summary>The frames received so far, in order.</summary>
        public IReadOnlyList<byte[]> Received { get { lock (_received) return _received.ToArray(); } }

        public void ClearReceived() { lock (_received) _received.Clear(); }

        public Task<IService> GetServiceAsync(Guid id) => Task.FromResult<IService>(id == ServiceId ? _service : null);

        public Task<int> RequestMtuAsync(int requestValue) => Task.FromResult(23);

        void Write(byte[] data)
        {
            if (!InRange) return;
            lock (_received)
            {
                _pending.AddRange(data);
                while (_pending.Count >= 8 && _pending.Count >= (_pending[6] | _pending[7] << 8) + 10)
                {
                    byte[] frame = _pending.GetRange(0, (_pending[6] | _pending[7] << 8) + 10).ToArray();
                    _pending.RemoveRange(0, frame.Length);
                    _received.Add(frame);
                    Console.WriteLine("Amplifier received: " + BitConverter.ToString(frame).Replace('-', ' '));
                    // Notified after WriteAsync has returned.
                    _replies.Add(Answer(frame));
                }
            }
        }

        byte[] Answer(byte[] frame)
        {
            ushort func = BinaryPrimitives.ReadUInt16LittleEndian(frame.AsSpan(4));
            if (func == 0x0003)
            {
                // ProId, Addr 1, version 1.0.0, date 25-10-11
                byte[] info = new byte[9] { 0, 0, 1, 1, 0, 0, 25, 10, 11 };
                BinaryPrimitives.WriteUInt16LittleEndian(info, ProductId);
                return Frame(func, info);
            }
            if (Reads.Contains(func))
                return Frame(func, [.. frame.AsSpan(8, frame.Length - 10), .. new byte[ZeroTail]]);
            return Frame(0x0001, []);
        }

        byte[] Frame(ushort func, byte[] payload)
        {
            byte[] f = new byte[payload.Length + 10];
            f[0] = 0x55;
            f[1] = 0xFF;
            BinaryPrimitives.WriteUInt16LittleEndian(f.AsSpan(2), ProductId);
            BinaryPrimitives.WriteUInt16LittleEndian(f.AsSpan(4), func);
            BinaryPrimitives.WriteUInt16LittleEndian(f.AsSpan(6), (ushort)payload.Length);
            payload.CopyTo(f, 8);
            ushort sum = 0;
            foreach (byte b in payload) sum += b;
            BinaryPrimitives.WriteUInt16LittleEndian(f.AsSpan(f.Length - 2), (ushort)(~sum + 1));
            return f;
        }

        class Service : IService
        {
            public readonly Characteristic Write, Notify;

            public Service(Amplifier amp)
            {
                Device = amp;
                Write = new Characteristic(this, amp.Write);
                Notify = new Characteristic(this, null);
            }

            public IDevice Device { get; }

            public Task<ICharacteristic> GetCharacteristicAsync(Guid id) =>
                Task.FromResult<ICharacteristic>(id == WriteId ? Write : id == NotifyId ? Notify : null);
        }

        class Characteristic : ICharacteristic
        {
            readonly Action<byte[]> _onWrite;

            public Characteristic(IService service, Action<byte[]> onWrite) { Service = service; _onWrite = onWrite; }

            public IService Service { get; }
            public byte[] Value { get; private set; }
            public bool CanRead => _onWrite == null;
            public bool CanWrite => _onWrite != null;
            public bool CanUpdate => _onWrite == null;
            public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

            public Task<int> WriteAsync(byte[] data, CancellationToken cancellationToken = default)
            {
                if (_onWrite == null) throw new InvalidOperationException("not writable");
                _onWrite(data);
                return Task.FromResult(0);
            }

            public Task<(byte[] data, int resultCode)> ReadAsync(CancellationToken cancellationToken = default) =>
                Task.FromResult((Value, 0));

            public Task StartUpdatesAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;

            public void Update(byte[] value)
            {
                Value = value;
                ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this));
            }
        }
    }
}
