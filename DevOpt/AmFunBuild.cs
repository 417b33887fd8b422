/*
 * Builds the byte frames the app sends to a device and hands them to the shared BleOpt.DataList
 * queue. Most methods build the same layout in a fresh List<byte>: the header 0x55 0xFF, a 16-bit
 * device number, a 16-bit function code, a 16-bit payload length, the payload, and a 16-bit
 * checksum. CalculateCRC derives that checksum from the payload bytes alone. The simplest requests
 * skip the last three fields and append four zero bytes, which are exactly a zero length and the
 * zero checksum of an empty payload. Multi-byte fields come from BitConverter.GetBytes, so they
 * follow the machine's byte order, low byte first on little-endian hosts. Most methods return the
 * finished frame through the ref parameter and queue it only when CSysMess.Dm.Online and their
 * send argument are both true; SendBroadcast and SendOnlineTest queue unconditionally and return
 * nothing.
 */
using static DevOpt.BleOpt;

namespace DevOpt
{
    public class AmFunBuild
    {
        /// <summary>
        /// Queues a fixed ten-byte frame, 55 FF FF FF 03 00 00 00 00 00 on a little-endian host. It
        /// takes no device number and computes no checksum. Unlike the methods below, it has no
        /// send flag or ref output and does not check CSysMess.Dm.Online, so the frame is queued on
        /// every call and the caller never sees the bytes.
        /// </summary>
        public static void SendBroadcast()
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();

            // 添加数据包头
            sendByte.Add(0x55);
            // 0x55 followed by 0xFF is the two-byte header that every frame in this class starts
            // with. These two bytes are added one at a time, so their order does not depend on
            // BitConverter or the host's byte order.
            sendByte.Add(0xff);

            // 添加功能码 (0xFFFF)
            byte[] bt = BitConverter.GetBytes((UInt16)0xFFFF);
            // 0xFFFF encodes as FF FF in either byte order. Compared with the other frames here,
            // it sits where they carry the device number, and the 3 written next sits where they
            // carry the function code.
            sendByte.AddRange(bt);

            // 添加数据长度
            bt = BitConverter.GetBytes((UInt16)3);
            // BitConverter gives 03 00 on a little-endian host. The four bytes that follow are
            // zero whatever this value is, and nothing below is derived from it.
            sendByte.AddRange(bt);

            // 添加数据 (可以根据需要动态添加数据)
            sendByte.Add(0);
            sendByte.Add(0);
            sendByte.Add(0);
            sendByte.Add(0);

            // Hands a separate copy of the whole frame and its byte count to CCommon.ByteToString;
            // whatever that call returns is not kept. The array queued below is a second ToArray
            // copy.
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            BleOpt.DataList.Enqueue(sendByte.ToArray());

        }

        /// <summary>
        /// Queues a ten-byte frame with function code 2 for the given device: 55 FF, then pId low
        /// and high bytes on a little-endian host, then 02 00, then four zeros. Like SendBroadcast,
        /// it queues the frame whether or not CSysMess.Dm.Online is set and returns no copy to the
        /// caller.
        /// </summary>
        public static void SendOnlineTest(UInt16 pId)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();

            // 添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);

            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            // The device number is two bytes in machine order, so pId 0x0102 becomes 02 01 on a
            // little-endian host.
            sendByte.AddRange(bt);

            // 添加功能码 (0x0002)
            bt = BitConverter.GetBytes((UInt16)2);
            sendByte.AddRange(bt);

            // 添加数据 (可以根据需要动态添加数据)
            sendByte.Add(0);
            // In the framed methods a length, payload and checksum would follow here. These four
            // zero bytes equal a zero length plus the zero checksum that CalculateCRC returns for
            // an empty payload, so the frame matches a framed request with nothing in it.
            sendByte.Add(0);
            sendByte.Add(0);
            sendByte.Add(0);

            // 通过 DataList 队列发送数据
            BleOpt.DataList.Enqueue(sendByte.ToArray());
        }

        /// <summary>
        /// Builds a ten-byte request with function code 5 and no payload, stores it in data, and
        /// queues it only when CSysMess.Dm.Online and send are both true. The overload that takes a
        /// byte index uses code 0x0109 instead and carries that index as a one-byte payload.
        /// </summary>
        public static void PwGet(ushort pId, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0005)
            bt = BitConverter.GetBytes((UInt16)5);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            sendByte.Add(0);
            sendByte.Add(0);
            sendByte.Add(0);
            sendByte.Add(0);
            // data is assigned before the online check. A caller passing send = false, or calling
            // while offline, still receives the complete frame and can queue or inspect it later.
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                // Both conditions must hold: when Online is false nothing is queued, even if send
                // is true. The array assigned to data is the one passed to Enqueue.
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Framed read request with code 0x0109 whose one-byte payload is pIndex. The frame is 10 +
        /// 1 = 11 bytes: header 2, device 2, code 2, length 2, payload 1 and checksum 2.
        /// </summary>
        public static void PwGet(ushort pId, byte pIndex, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0109)
            bt = BitConverter.GetBytes((UInt16)0x0109);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            // The length field is counted from the payload actually built, not written as a
            // constant, so adding fields to tmpBytes keeps it right. Here it is 1, sent as 01 00
            // on a little-endian host.
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            // The checksum covers only the payload bytes in tmpBytes and is appended last. For
            // pIndex 3 the sum is 3 and the checksum is 0xFFFD, so the frame ends 03 FD FF on a
            // little-endian host.
            sendByte.AddRange(bt);

            // As in every framed method here, the frame goes to data before the Online and send
            // check.
            data = sendByte.ToArray();
            // Passes a copy of the frame and its length to CCommon.ByteToString; any return value
            // is discarded.
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write request with code 6 whose payload is pw.PwChars appended as is. There is no
        /// padding and no limit beyond the 16-bit length field. An empty PwChars gives length 0 and
        /// checksum 0. The string overload below uses the same code but pads to at least eight
        /// bytes.
        /// </summary>
        public static void PwSet(ushort pId, M_Pw pw, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0006)
            bt = BitConverter.GetBytes((UInt16)6);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            // AddRange throws ArgumentNullException if PwChars is null, and that happens before
            // anything is assigned to data.
            tmpBytes.AddRange(pw.PwChars);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);

            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write request with code 6 whose payload is the UTF-8 bytes of pw, zero-padded to at
        /// least eight bytes; null or empty input gives eight zero bytes. Longer text is sent
        /// whole, so the payload is not capped at eight bytes and the length field grows to match.
        /// </summary>
        public static void PwSet(ushort pId, string pw, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0006)
            bt = BitConverter.GetBytes((UInt16)6);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            // Null and empty are treated alike: both give eight zero bytes, a length of 8, and a
            // checksum of 0 because the payload sums to zero.
            if (pw == null || pw == "")
            {
                byte[] tmp = new byte[8];
                tmpBytes.AddRange(tmp);
            }
            else
            {
                char[] chr = pw.ToCharArray();
                // UTF-8 encodes ASCII characters as one byte each and other characters as two to
                // four bytes. That is why the padding step below counts bytes, not characters.
                List<byte> tmp = new List<byte>(System.Text.Encoding.UTF8.GetBytes(chr));
                // Padding only adds bytes. "1234" becomes 31 32 33 34 00 00 00 00, while a
                // ten-byte password stays ten bytes and the length field says 10.
                while (tmp.Count < 8)
                    tmp.Add(0x0);
                tmpBytes.AddRange(tmp);
            }
            // For "1234" the payload sums to 0x31+0x32+0x33+0x34 = 0xCA, so the checksum is
            // 0x10000 - 0xCA = 0xFF36 and the frame is 10 + 8 = 18 bytes.
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);

            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Indexed form of the string password write, using code 0x010A. The payload is pIndex
        /// followed by the same zero-padded UTF-8 password, so it is at least nine bytes and the
        /// frame at least 19.
        /// </summary>
        public static void PwSet(ushort pId, byte pIndex, string pw, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x010A)
            bt = BitConverter.GetBytes((UInt16)0x010A);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            // The index is the first payload byte and counts toward both the length and the
            // checksum sum.
            tmpBytes.Add(pIndex);
            if (pw == null || pw == "")
            {
                byte[] tmp = new byte[8];
                tmpBytes.AddRange(tmp);
            }
            else
            {
                char[] chr = pw.ToCharArray();
                List<byte> tmp = new List<byte>(System.Text.Encoding.UTF8.GetBytes(chr));
                while (tmp.Count < 8)
                    tmp.Add(0x0);
                tmpBytes.AddRange(tmp);
            }
            // With pIndex 1 and an empty pw the payload is 01 followed by eight zeros: length 9,
            // sum 1, checksum 0xFFFF.
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);

            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Ten-byte request with code 7 and no payload, built like the fixed PwGet frame. It is
        /// stored in data whatever the connection state and queued only when CSysMess.Dm.Online and
        /// send are both true.
        /// </summary>
        public static void FacReset(ushort pId, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0007)
            bt = BitConverter.GetBytes((UInt16)7);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            sendByte.Add(0);
            sendByte.Add(0);
            sendByte.Add(0);
            sendByte.Add(0);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Ten-byte request with code 0x0101 and no payload, so the four trailing zeros act as
        /// length and checksum. It opens the 0x01xx range that continues through PstInfoSet,
        /// PstNameGet, PstMultiNameGet, PstSave, PstLoad, PstDel, PstCopy and the indexed password
        /// calls.
        /// </summary>
        public static void PstInfoGet(ushort pId, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0101)
            bt = BitConverter.GetBytes((UInt16)0x0101);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            sendByte.Add(0);
            sendByte.Add(0);
            sendByte.Add(0);
            sendByte.Add(0);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Framed write with code 0x0102 and a single payload byte, pIndex, 11 bytes in all. Its
        /// checksum is the 16-bit negation of pIndex, for example 0xFFFE for index 2.
        /// </summary>
        public static void PstInfoSet(ushort pId, byte pIndex, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0102)
            bt = BitConverter.GetBytes((UInt16)0x0102);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);

            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Same layout as PstInfoSet but with code 0x0103: one payload byte pIndex, 11 bytes. For
        /// the same index the two frames have the same payload and checksum and differ only in the
        /// function code.
        /// </summary>
        public static void PstNameGet(ushort pId, byte pIndex, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0103)
            bt = BitConverter.GetBytes((UInt16)0x0103);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);

            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Ten-byte request with code 0x0104. Unlike PstNameGet it takes no index. The frame is
        /// also passed to CCommon.ByteToString before the Online and send check.
        /// </summary>
        public static void PstMultiNameGet(ushort pId, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0104)
            bt = BitConverter.GetBytes((UInt16)0x0104);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            sendByte.Add(0);
            sendByte.Add(0);
            sendByte.Add(0);
            sendByte.Add(0);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x0105 whose payload is pIndex followed by pName as UTF-8, after pName
        /// has been right-padded with spaces to twenty characters. A null pName throws
        /// NullReferenceException at PadRight, before data is assigned.
        /// </summary>
        public static void PstSave(ushort pId, byte pIndex, string pName, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0105)
            bt = BitConverter.GetBytes((UInt16)0x0105);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            // PadRight pads to a character count, not a byte count, and never shortens a string. A
            // 25-character name stays 25 characters, and a name that already has twenty or more
            // characters gains no spaces.
            char[] chr = pName.PadRight(20, ' ').ToCharArray();
            // Each space is 0x20 in UTF-8, but non-ASCII characters encode to several bytes each,
            // so a twenty-character name can give more than twenty bytes.
            byte[] tmp = System.Text.Encoding.UTF8.GetBytes(chr);
            tmpBytes.AddRange(tmp);
            // For the name "Rock" the payload is 1 + 20 = 21 bytes and the frame is 31 bytes. The
            // 16 padding spaces alone add 16 * 0x20 = 0x200 to the checksum sum.
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 264 decimal, which is 0x0108. Its two-byte payload is pIndex then flag.
        /// The frame is 12 bytes, and the checksum is the negation of pIndex + flag.
        /// </summary>
        public static void PstCopy(ushort pId, byte pIndex, byte flag, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0108)
            bt = BitConverter.GetBytes((UInt16)264);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            // flag is copied into the payload as given, with no check on its value.
            tmpBytes.Add(flag);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);

            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 262 decimal (0x0106) whose payload is only pIndex; the frame is 11
        /// bytes. For the same index it differs from PstDel only in the function code.
        /// </summary>
        public static void PstLoad(ushort pId, byte pIndex, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0106)
            bt = BitConverter.GetBytes((UInt16)262);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);

            data = sendByte.ToArray();
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 263 decimal (0x0107), again with only pIndex as payload. Index 0 gives a
        /// payload that sums to zero, so the checksum bytes are 00 00.
        /// </summary>
        public static void PstDel(ushort pId, byte pIndex, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0107)
            bt = BitConverter.GetBytes((UInt16)263);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);

            data = sendByte.ToArray();
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x0201 and payload pIndex, chId. Worked example on a
        /// little-endian host with pId 1, pIndex 2 and chId 5: 55 FF 01 00 01 02 02 00 02 05 F9 FF.
        /// Here 02 00 is the length and F9 FF is 0x10000 - 7. The frame is 12 bytes.
        /// </summary>
        public static void ChGainGet(ushort pId, byte pIndex, byte chId, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0201)
            bt = BitConverter.GetBytes((UInt16)0x0201);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(chId);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            // The length comes before the payload and the checksum after it, so in every framed
            // method here the checksum starts at byte offset 8 + length.
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x0202 whose payload is pIndex and count. count is sent exactly
        /// as given; 0 is not rejected.
        /// </summary>
        public static void ChGainMultiGet(ushort pId, byte pIndex, byte count, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0202)
            bt = BitConverter.GetBytes((UInt16)0x0202);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(count);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x0301. The payload is pIndex, chId, gain.Gain from BitConverter, then
        /// the Mute and Phase bytes. For most features in this file the write code's high byte is
        /// one above the read code's, as with 0x0201 and 0x0301 here.
        /// </summary>
        public static void ChGainSet(ushort pId, byte pIndex, byte chId, P_Gain gain, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0301)
            bt = BitConverter.GetBytes((UInt16)0x0301);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(chId);
            // BitConverter.GetBytes picks its overload from Gain's declared type, so the field's
            // width follows that type. The length below is counted from the bytes actually added,
            // so it stays right whatever that width is.
            bt = BitConverter.GetBytes(gain.Gain);
            tmpBytes.AddRange(bt);
            tmpBytes.Add(gain.Mute);
            tmpBytes.Add(gain.Phase);
            // With a two-byte Gain the payload is 2 + 2 + 1 + 1 = 6 bytes and the frame is 16
            // bytes.
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x0302 carrying one gain record per output: pIndex, the record count,
        /// then Gain, Mute and Phase for keys "Out0", "Out1" and so on up to count - 1. The
        /// dictionary's own enumeration order is never used; records go out strictly in
        /// numbered-key order.
        /// </summary>
        public static void ChGainMultiSet(ushort pId, byte pIndex, Dictionary<string,P_Gain> gainlist, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0302)
            bt = BitConverter.GetBytes((UInt16)0x0302);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            // The count is cast to byte. 256 entries become 0 and take the early return below; 257
            // entries become 1, so only "Out0" is sent.
            byte cc = (byte)gainlist.Keys.Count;
            // An empty dictionary returns here before data is assigned or anything is queued, so
            // the caller's data array is left as it was passed in.
            if (cc == 0)
                return;
            tmpBytes.Add(cc);
            for(int i = 0; i < cc; i++)
            {
                // Keys must run from "Out0" to "Out{count-1}" with no gaps. A dictionary holding
                // "Out0" and "Out2" has count 2, and the lookup of "Out1" throws
                // KeyNotFoundException.
                string k = "Out" + i.ToString();
                bt = BitConverter.GetBytes(gainlist[k].Gain);
                tmpBytes.AddRange(bt);
                tmpBytes.Add(gainlist[k].Mute);
                tmpBytes.Add(gainlist[k].Phase);
            }
            // With four outputs and a two-byte Gain the payload is 1 + 1 + 4 * 4 = 18 bytes and
            // the frame is 28 bytes.
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x0401 and payload pIndex, chId; the frame is 12 bytes. It has
        /// the same shape as ChGainGet with only the function code changed, so for equal arguments
        /// the two share payload and checksum.
        /// </summary>
        public static void ChDelayGet(ushort pId, byte pIndex, byte chId, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0401)
            bt = BitConverter.GetBytes((UInt16)0x0401);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(chId);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x0402 and payload pIndex, count; the delay counterpart of
        /// ChGainMultiGet.
        /// </summary>
        public static void ChDelayMultiGet(ushort pId, byte pIndex, byte count, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0402)
            bt = BitConverter.GetBytes((UInt16)0x0402);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(count);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x0501: pIndex, chId, delay.Time from BitConverter, then the Bypass
        /// byte. The payload is 3 bytes plus the width of Time; a four-byte Time gives 7 bytes and
        /// a 17-byte frame.
        /// </summary>
        public static void ChDelaySet(ushort pId, byte pIndex, byte chId, P_Delay delay, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0501)
            bt = BitConverter.GetBytes((UInt16)0x0501);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(chId);
            bt = BitConverter.GetBytes(delay.Time);
            tmpBytes.AddRange(bt);
            tmpBytes.Add(delay.Bypass);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x0502 carrying Time and Bypass for "Out0" through "Out{count-1}", after
        /// pIndex and the count byte. It has the same byte-cast count, early return on an empty
        /// dictionary and gap-free key rule as ChGainMultiSet, and it also hands the frame to
        /// CCommon.ByteToString.
        /// </summary>
        public static void ChDelayMultiSet(ushort pId, byte pIndex, Dictionary<string, P_Delay> delaylist, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0502)
            bt = BitConverter.GetBytes((UInt16)0x0502);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            byte cc = (byte)delaylist.Keys.Count;
            // Returning here skips both the assignment to data and the queue. A caller that reuses
            // data after this sees whatever array it passed in.
            if (cc == 0)
                return;
            tmpBytes.Add(cc);
            for (int i = 0; i < cc; i++)
            {
                // Records are appended in numbered-key order, so output 0's Time and Bypass always
                // come first no matter what order the dictionary was filled in.
                string k = "Out" + i.ToString();
                bt = BitConverter.GetBytes(delaylist[k].Time);
                tmpBytes.AddRange(bt);
                tmpBytes.Add(delaylist[k].Bypass);
            }
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x0504 that sends only each output's Bypass byte, one per key from
        /// "Out0" on, after pIndex and the count; Time is not read. Eight outputs give a payload of
        /// 10 bytes and a 20-byte frame.
        /// </summary>
        public static void ChDelayMultiBpSet(ushort pId, byte pIndex, Dictionary<string, P_Delay> delaylist, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0504)
            bt = BitConverter.GetBytes((UInt16)0x0504);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            byte cc = (byte)delaylist.Keys.Count;
            if (cc == 0)
                return;
            tmpBytes.Add(cc);
            for (int i = 0; i < cc; i++)
            {
                string k = "Out" + i.ToString();
                // A missing "Out{i}" key throws KeyNotFoundException here, after the header has
                // been built but before data is assigned.
                tmpBytes.Add(delaylist[k].Bypass);
            }
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x0403 whose two-byte payload is pIndex followed by a fixed 0x00.
        /// The zero does not change the sum, so the checksum is the negation of pIndex.
        /// </summary>
        public static void ChDelayModeGet(ushort pId, byte pIndex, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0403)
            bt = BitConverter.GetBytes((UInt16)0x0403);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            // The zero byte counts toward the length, which is therefore 2 rather than 1.
            // ChDelayModeSet writes the same zero in the same position.
            tmpBytes.Add(0x00);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x0503: pIndex, a fixed zero byte, mode.X and mode.Y from BitConverter,
        /// then the Mode byte. Its first two payload bytes therefore match ChDelayModeGet's payload
        /// for the same index.
        /// </summary>
        public static void ChDelayModeSet(ushort pId, byte pIndex, P_DelayMode mode, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0503)
            bt = BitConverter.GetBytes((UInt16)0x0503);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(0x00);
            bt = BitConverter.GetBytes(mode.X);
            tmpBytes.AddRange(bt);
            bt = BitConverter.GetBytes(mode.Y);
            tmpBytes.AddRange(bt);
            tmpBytes.Add(mode.Mode);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x0601 and a four-byte payload: pIndex, chId, eqId and a trailing
        /// zero, 14 bytes in all. For pIndex 0, chId 1 and eqId 2 the sum is 3 and the checksum is
        /// 0xFFFD.
        /// </summary>
        public static void ChEqGet(ushort pId, byte pIndex, byte chId, byte eqId, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0601)
            bt = BitConverter.GetBytes((UInt16)0x0601);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(chId);
            tmpBytes.Add(eqId);
            // The trailing zero makes the payload four bytes long without changing the checksum.
            // ChEqSet writes a zero in the same fourth position before its band fields.
            tmpBytes.Add(0);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x0602 whose payload is pIndex, chId, count and a zero; the frame
        /// is also passed to CCommon.ByteToString. It has ChEqGet's four-byte shape, with count in
        /// place of eqId.
        /// </summary>
        public static void ChEqMultiGet(ushort pId, byte pIndex, byte chId, byte count, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0602)
            bt = BitConverter.GetBytes((UInt16)0x0602);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(chId);
            tmpBytes.Add(count);
            tmpBytes.Add(0);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x0701 for one band: the same four leading bytes as ChEqGet, then Fc,
        /// Gain and Q from BitConverter, then the Type and Bypass bytes. With two-byte Fc, Gain and
        /// Q the payload is 4 + 6 + 2 = 12 bytes and the frame is 22 bytes.
        /// </summary>
        public static void ChEqSet(ushort pId, byte pIndex, byte chId, byte eqId, P_Eq eq, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0701)
            bt = BitConverter.GetBytes((UInt16)0x0701);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(chId);
            tmpBytes.Add(eqId);
            // This zero fills the fourth payload byte, as in ChEqGet, so the band fields always
            // start at payload offset 4.
            tmpBytes.Add(0);
            bt = BitConverter.GetBytes(eq.Fc);
            tmpBytes.AddRange(bt);
            bt = BitConverter.GetBytes(eq.Gain);
            tmpBytes.AddRange(bt);
            bt = BitConverter.GetBytes(eq.Q);
            tmpBytes.AddRange(bt);
            tmpBytes.Add(eq.Type);
            tmpBytes.Add(eq.Bypass);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x0702 for many bands of one channel: pIndex, chId, the band count and a
        /// zero, then Fc, Gain, Q, Type and Bypass for each band in key order 0, 1, 2 and on. It
        /// has no early return, so an empty dictionary still builds, and may queue, a four-byte
        /// payload with a count of 0.
        /// </summary>
        public static void ChEqMultiSet(ushort pId, byte pIndex, byte chId, Dictionary<int,P_Eq> eqlist, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0702)
            bt = BitConverter.GetBytes((UInt16)0x0702);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(chId);
            // The count stays an int for the loop; only the byte written into the frame is
            // truncated. With more than 255 bands every band is still written, while the count
            // byte wraps, for example 256 is written as 0.
            int ct = eqlist.Keys.Count;
            tmpBytes.Add((byte)ct);
            tmpBytes.Add(0);
            // Keys must be exactly 0 to count - 1. A dictionary holding keys 1 to 10 fails with
            // KeyNotFoundException on key 0.
            for (int i = 0; i < ct; i++)
            {
                bt = BitConverter.GetBytes(eqlist[i].Fc);
                tmpBytes.AddRange(bt);
                bt = BitConverter.GetBytes(eqlist[i].Gain);
                tmpBytes.AddRange(bt);
                bt = BitConverter.GetBytes(eqlist[i].Q);
                tmpBytes.AddRange(bt);
                tmpBytes.Add(eqlist[i].Type);
                tmpBytes.Add(eqlist[i].Bypass);
            }
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x0703 that sends only each band's Bypass byte: pIndex, chId, count,
        /// then one byte per band. There is no zero byte after the count here, unlike ChEqMultiSet,
        /// so ten bands give a 13-byte payload and a 23-byte frame.
        /// </summary>
        public static void ChEqMultiBpSet(ushort pId, byte pIndex, byte chId, Dictionary<int, P_Eq> eqlist, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0703)
            bt = BitConverter.GetBytes((UInt16)0x0703);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(chId);
            int ct = eqlist.Keys.Count;
            tmpBytes.Add((byte)ct);
            // Same int loop and byte count as ChEqMultiSet: empty input still gives a three-byte
            // payload, and keys must run from 0 with no gaps.
            for (int i = 0; i < ct; i++)
            {
                tmpBytes.Add(eqlist[i].Bypass);
            }
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x0704 whose payload is only pIndex and chId, with no band data; the
        /// frame is 12 bytes.
        /// </summary>
        public static void ChEqReset(ushort pId, byte pIndex, byte chId, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0704)
            bt = BitConverter.GetBytes((UInt16)0x0704);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(chId);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x0801 and payload pIndex, chId; 12 bytes, the same shape as
        /// ChGainGet and ChDelayGet.
        /// </summary>
        public static void ChHpGet(ushort pId, byte pIndex, byte chId, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0801)
            bt = BitConverter.GetBytes((UInt16)0x0801);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(chId);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x0802 and payload pIndex, count.
        /// </summary>
        public static void ChHpMultiGet(ushort pId, byte pIndex, byte count, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0802)
            bt = BitConverter.GetBytes((UInt16)0x0802);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(count);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x0901 from a P_Hlp record: pIndex, chId, Fc from BitConverter, then
        /// Type and Bypass. ChLpSet takes the same record type and writes the same layout under
        /// code 0x0B01, so one P_Hlp value can feed either call.
        /// </summary>
        public static void ChHpSet(ushort pId, byte pIndex, byte chId, P_Hlp hp, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0901)
            bt = BitConverter.GetBytes((UInt16)0x0901);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(chId);
            bt = BitConverter.GetBytes(hp.Fc);
            tmpBytes.AddRange(bt);
            tmpBytes.Add(hp.Type);
            tmpBytes.Add(hp.Bypass);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x0902 sending Fc, Type and Bypass for each key from "Out0" on, after
        /// pIndex and the count. It shares ChGainMultiSet's byte-cast count, early return when
        /// empty, and gap-free key rule.
        /// </summary>
        public static void ChHpMultiSet(ushort pId, byte pIndex, Dictionary<string,P_Hlp> hplist, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0902)
            bt = BitConverter.GetBytes((UInt16)0x0902);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            byte cc = (byte)hplist.Keys.Count;
            if (cc == 0)
                return;
            tmpBytes.Add(cc);
            for(int i = 0; i < cc; i++)
            {
                // With a two-byte Fc each record is four bytes, so six outputs give a payload of 2
                // + 24 = 26 bytes and a 36-byte frame.
                string k = "Out" + i.ToString();
                bt = BitConverter.GetBytes(hplist[k].Fc);
                tmpBytes.AddRange(bt);
                tmpBytes.Add(hplist[k].Type);
                tmpBytes.Add(hplist[k].Bypass);
            }
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x0A01 and payload pIndex, chId, laid out like ChHpGet.
        /// </summary>
        public static void ChLpGet(ushort pId, byte pIndex, byte chId, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0A01)
            bt = BitConverter.GetBytes((UInt16)0x0A01);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(chId);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x0A02 and payload pIndex, count.
        /// </summary>
        public static void ChLpMultiGet(ushort pId, byte pIndex, byte count, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0A02)
            bt = BitConverter.GetBytes((UInt16)0x0A02);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(count);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x0B01 in exactly ChHpSet's layout: pIndex, chId, Fc, Type, Bypass.
        /// </summary>
        public static void ChLpSet(ushort pId, byte pIndex, byte chId, P_Hlp lp, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0B01)
            bt = BitConverter.GetBytes((UInt16)0x0B01);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(chId);
            bt = BitConverter.GetBytes(lp.Fc);
            tmpBytes.AddRange(bt);
            tmpBytes.Add(lp.Type);
            tmpBytes.Add(lp.Bypass);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x0B02. For the same dictionary its payload is byte for byte the same as
        /// ChHpMultiSet's, so the checksums match and only the function code differs.
        /// </summary>
        public static void ChLpMultiSet(ushort pId, byte pIndex, Dictionary<string,P_Hlp> lplist, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0B02)
            bt = BitConverter.GetBytes((UInt16)0x0B02);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            byte cc = (byte)lplist.Keys.Count;
            if (cc == 0)
                return;
            tmpBytes.Add(cc);
            for (int i = 0; i < cc; i++)
            {
                string k = "Out" + i.ToString();
                bt = BitConverter.GetBytes(lplist[k].Fc);
                tmpBytes.AddRange(bt);
                tmpBytes.Add(lplist[k].Type);
                tmpBytes.Add(lplist[k].Bypass);
            }
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x0C05 and payload pIndex, chId.
        /// </summary>
        public static void OutModeGet(ushort pId, byte pIndex, byte chId, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0c05)
            bt = BitConverter.GetBytes((UInt16)0x0c05);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(chId);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x0C06 and payload pIndex, count; the frame is also handed to
        /// CCommon.ByteToString.
        /// </summary>
        public static void OutModeMultiGet(ushort pId, byte pIndex, byte count, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0c06)
            bt = BitConverter.GetBytes((UInt16)0x0c06);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(count);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x0D05: pIndex, chId, the Site, Side and Spk bytes, then the user name
        /// as GB2312 bytes zero-padded to at least sixteen. Names that encode to more than sixteen
        /// bytes are sent whole, so the payload is 21 bytes or more.
        /// </summary>
        public static void OutModeSet(ushort pId, byte pIndex, byte chId, P_OutMode md, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0d05)
            bt = BitConverter.GetBytes((UInt16)0x0d05);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(chId);
            tmpBytes.Add(md.Site);
            tmpBytes.Add(md.Side);
            tmpBytes.Add(md.Spk);
            // Null and empty names both become sixteen zero bytes, so the payload is exactly 5 +
            // 16 = 21 bytes and the frame is 31 bytes.
            if(string.IsNullOrEmpty(md.UsrName))
            {
                byte[] tmps = new byte[16];
                tmpBytes.AddRange(tmps);
            }
            else
            {
                char[] chr = md.UsrName.ToCharArray();
                // Encoding.GetEncoding("GB2312") must resolve at run time; on .NET Core and later
                // that requires a code-page encoding provider to be registered, otherwise this
                // line throws. GB2312 keeps ASCII characters at one byte and uses two bytes per
                // Chinese character, so eight such characters fill sixteen bytes exactly.
                List<byte> tmpBytes1 = new List<byte>(System.Text.Encoding.GetEncoding("GB2312").GetBytes(chr));
                // Sixteen is a minimum only: a nine-character Chinese name gives 18 bytes, and
                // nothing is truncated.
                while(tmpBytes1.Count < 16)
                    tmpBytes1.Add(0x0);
                tmpBytes.AddRange(tmpBytes1);
            }
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x0D06 carrying, after pIndex and the count, Site, Side, Spk and a
        /// GB2312 name of at least sixteen bytes for each key from "Out0" on. Because any name can
        /// exceed sixteen bytes, records in one frame can differ in size.
        /// </summary>
        public static void OutModeMultiSet(ushort pId, byte pIndex, Dictionary<string,P_OutMode> mdlist, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0d06)
            bt = BitConverter.GetBytes((UInt16)0x0d06);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            byte cc = (byte)mdlist.Keys.Count;
            if (cc == 0)
                return;
            tmpBytes.Add(cc);
            for(int i = 0; i < cc; i++)
            {
                string k = "Out" + i.ToString();
                tmpBytes.Add(mdlist[k].Site);
                tmpBytes.Add(mdlist[k].Side);
                tmpBytes.Add(mdlist[k].Spk);
                // Each record's name is padded separately, so a null name in one output still
                // gives sixteen zeros there while other outputs carry text.
                if (string.IsNullOrEmpty(mdlist[k].UsrName))
                {
                    byte[] tmps = new byte[16];
                    tmpBytes.AddRange(tmps);
                }
                else
                {
                    char[] chr = mdlist[k].UsrName.ToCharArray();
                    List<byte> tmpBytes1 = new List<byte>(System.Text.Encoding.GetEncoding("GB2312").GetBytes(chr));
                    while (tmpBytes1.Count < 16)
                        tmpBytes1.Add(0x0);
                    tmpBytes.AddRange(tmpBytes1);
                }
            }
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x0E01 whose single payload byte is index; 11 bytes.
        /// </summary>
        public static void BoosterGet(ushort pId, byte index, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0E01)
            bt = BitConverter.GetBytes((UInt16)0x0E01);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(index);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x0E02 and an empty payload that still goes through the full
        /// framing path. The length is 0 and CalculateCRC over zero bytes returns 0, so the frame
        /// is 55 FF, the device number, 02 0E, 00 00, 00 00. That is ten bytes, the same shape as
        /// the fixed four-zero requests.
        /// </summary>
        public static void BoosterMultiGet(ushort pId, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0E02)
            bt = BitConverter.GetBytes((UInt16)0x0E02);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Payload: Index followed by Value.
        /// </summary>
        public static void BoosterSet(ushort pId, M_Booster bt, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt1 = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt1);
            // 添加功能码 (0x0F01)
            bt1 = BitConverter.GetBytes((UInt16)0x0F01);
            sendByte.AddRange(bt1);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            // The M_Booster parameter is named bt, so the byte buffer in this method is bt1. Under
            // code 0x0F01, Index goes in as one byte, then Value from BitConverter.
            tmpBytes.Add(bt.Index);
            // A two-byte Value makes the payload three bytes and the frame thirteen bytes.
            bt1 = BitConverter.GetBytes(bt.Value);
            tmpBytes.AddRange(bt1);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt1 = BitConverter.GetBytes(len);
            sendByte.AddRange(bt1);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt1 = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt1);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x0F02 carrying only the count and each booster's Value for byte keys 0
        /// to count - 1. Unlike BoosterSet, it sends no Index bytes and no leading pIndex, so each
        /// entry's place in the frame follows its key.
        /// </summary>
        public static void BoosterMultiSet(ushort pId, Dictionary<byte, M_Booster> btlist, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt1 = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt1);
            // 添加功能码 (0x0F02)
            bt1 = BitConverter.GetBytes((UInt16)0x0F02);
            sendByte.AddRange(bt1);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            // The count is cast to byte. An empty dictionary, or one with exactly 256 entries,
            // returns before data is assigned.
            byte cc = (byte)btlist.Keys.Count;
            if (cc == 0)
                return;
            tmpBytes.Add(cc);
            // The loop variable is a byte compared with a byte count, so it stops at count - 1,
            // which is at most 254, and cannot wrap. Lookup by key i throws KeyNotFoundException
            // if any key from 0 to count - 1 is missing.
            for (byte i = 0; i < cc; i++)
            {
                bt1 = BitConverter.GetBytes(btlist[i].Value);
                tmpBytes.AddRange(bt1);
            }
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt1 = BitConverter.GetBytes(len);
            sendByte.AddRange(bt1);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt1 = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt1);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Ten-byte read request with code 0x1001 and no payload.
        /// </summary>
        public static void MasterVolGet(ushort pId, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x1001)
            bt = BitConverter.GetBytes((UInt16)0x1001);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x1101: Gain from BitConverter, then the Mute and Phase bytes. Unlike
        /// ChGainSet's per-channel record, nothing comes before Gain: no index and no channel.
        /// </summary>
        public static void MasterVolSet(ushort pId, M_Gain gain, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x1101)
            bt = BitConverter.GetBytes((UInt16)0x1101);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            bt = BitConverter.GetBytes(gain.Gain);
            tmpBytes.AddRange(bt);
            tmpBytes.Add(gain.Mute);
            tmpBytes.Add(gain.Phase);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Ten-byte read request with code 0x1201 and no payload.
        /// </summary>
        public static void RemDelayGet(ushort pId, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x1201)
            bt = BitConverter.GetBytes((UInt16)0x1201);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x1301 whose payload is TimeOn then TimeOff, each from BitConverter.
        /// Two-byte values give a four-byte payload and a 14-byte frame.
        /// </summary>
        public static void RemDelaySet(ushort pId, M_RemDelay delay, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x1301)
            bt = BitConverter.GetBytes((UInt16)0x1301);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            bt = BitConverter.GetBytes(delay.TimeOn);
            tmpBytes.AddRange(bt);
            bt = BitConverter.GetBytes(delay.TimeOff);
            tmpBytes.AddRange(bt);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Ten-byte read request with code 0x1401 and no payload.
        /// </summary>
        public static void NoiseGateGet(ushort pId, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x1401)
            bt = BitConverter.GetBytes((UInt16)0x1401);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x1501: Thd from BitConverter, then the Bypass byte.
        /// </summary>
        public static void NoiseGateSet(ushort pId, M_NoiseGate ng, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x1501)
            bt = BitConverter.GetBytes((UInt16)0x1501);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            bt = BitConverter.GetBytes(ng.Thd);
            tmpBytes.AddRange(bt);
            tmpBytes.Add(ng.Bypass);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Ten-byte read request with code 0x1601 and no payload.
        /// </summary>
        public static void InsrcGet(ushort pId, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x1601)
            bt = BitConverter.GetBytes((UInt16)0x1601);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x1701 whose payload is the two bytes InSrc1 then InSrc2; the frame is
        /// 12 bytes and is also passed to CCommon.ByteToString.
        /// </summary>
        public static void InsrcSet(ushort pId, M_InSrc src, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x1701)
            bt = BitConverter.GetBytes((UInt16)0x1701);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(src.InSrc1);
            tmpBytes.Add(src.InSrc2);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x1801 whose only payload byte is chId; the methods in this
        /// 0x18xx and 0x19xx range send no pIndex byte.
        /// </summary>
        public static void MixGet(ushort pId, byte chId, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x1801)
            bt = BitConverter.GetBytes((UInt16)0x1801);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(chId);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x1802 whose payload is a single count byte.
        /// </summary>
        public static void MixMultiGet(ushort pId, byte count, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x1802)
            bt = BitConverter.GetBytes((UInt16)0x1802);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(count);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 6401 decimal (0x1901): chId, the count, then one Gain byte for each
        /// input key from "In0" on. Gain is added as a single byte, so four inputs give a payload
        /// of 6 bytes and a 16-byte frame.
        /// </summary>
        public static void MixSet(ushort pId, byte chId, Dictionary<string,P_Mix> mixlist, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x1901)
            bt = BitConverter.GetBytes((UInt16)6401);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(chId);
            byte cc = (byte)mixlist.Keys.Count;
            if (cc == 0)
                return;
            tmpBytes.Add(cc);
            for (int i = 0; i < cc; i++)
            {
                // Input keys use the "In" prefix, unlike the output-keyed setters, and must run
                // from "In0" with no gaps. The byte-cast count and the early return work as in
                // ChGainMultiSet.
                string k = "In" + i.ToString();
                tmpBytes.Add(mixlist[k].Gain);
            }
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 6402 decimal (0x1902) carrying a whole matrix. It writes the output
        /// count, then, for each "Out{i}", that output's own input count followed by one Gain byte
        /// per "In{j}". Each inner dictionary writes its own count byte, so inner dictionaries may
        /// differ in size.
        /// </summary>
        public static void MixMultiSet(ushort pId, Dictionary<string, Dictionary<string, P_Mix>> mixlist, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x1902)
            bt = BitConverter.GetBytes((UInt16)6402);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            byte cc = (byte)mixlist.Keys.Count;
            if (cc == 0)
                return;
            tmpBytes.Add(cc);
            for(int i = 0; i < cc; i++)
            {
                string k = "Out" + i.ToString();
                // An inner dictionary with no entries writes a 0 count and no gains; only an empty
                // outer dictionary causes an early return. The inner count is truncated to a byte
                // just like the outer one.
                byte cc1 = (byte)mixlist[k].Keys.Count;
                tmpBytes.Add(cc1);
                for (int j = 0; j < cc1; j++)
                {
                    string k1 = "In" + j.ToString();
                    tmpBytes.Add(mixlist[k][k1].Gain);
                }
            }
            // Two outputs with three inputs each give 1 + 2 * (1 + 3) = 9 payload bytes and a
            // 19-byte frame. The length is cast to 16 bits, so it matches the real payload only
            // while the payload stays under 65536 bytes.
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // Passes data itself and its Length: the same bytes that other methods pass as a fresh
            // ToArray copy.
            CCommon.ByteToString(data, data.Length);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Ten-byte read request with code 0x1B01 and no payload.
        /// </summary>
        public static void MainSrcAttenGet(ushort pId, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x1B01)
            bt = BitConverter.GetBytes((UInt16)0x1B01);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x1C01 whose payload is the single byte srcAtt.Value. The checksum is
        /// that byte's negation, so Value 0 gives 00 00.
        /// </summary>
        public static void MainSrcAttenSet(ushort pId, M_SrcAtten srcAtt, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x1C01)
            bt = BitConverter.GetBytes((UInt16)0x1C01);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(srcAtt.Value);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Ten-byte read request with code 0x2501 and no payload.
        /// </summary>
        public static void FctrLearnGet(ushort pId, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x2501)
            bt = BitConverter.GetBytes((UInt16)0x2501);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x2502 whose payload is the single byte keynum; 11 bytes.
        /// </summary>
        public static void FctrLearning(ushort pId, byte keynum, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x2502)
            bt = BitConverter.GetBytes((UInt16)0x2502);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(keynum);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x2601 whose payload is every element of fctr.BtnStates in array order,
        /// each from BitConverter. The payload size is the array length times the element width. An
        /// empty array gives length 0 and checksum 0; a null array throws at .Length.
        /// </summary>
        public static void FctrLearnSave(ushort pId, M_Fc fctr, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x2601)
            bt = BitConverter.GetBytes((UInt16)0x2601);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            // Elements are written in index order with no count prefix, so the length field is the
            // only sign of how many were sent.
            for (int i = 0; i < fctr.BtnStates.Length; i++)
            {
                byte[] tmp = BitConverter.GetBytes(fctr.BtnStates[i]);
                tmpBytes.AddRange(tmp);
            }
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Ten-byte read request with code 0x2701 and no payload.
        /// </summary>
        public static void AsternVolGet(ushort pId, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x2701)
            bt = BitConverter.GetBytes((UInt16)0x2701);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x2801 whose payload is the single byte vol.Vol; 11 bytes.
        /// </summary>
        public static void AsternVolSet(ushort pId, M_AsternVol vol, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x2801)
            bt = BitConverter.GetBytes((UInt16)0x2801);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(vol.Vol);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Ten-byte read request with code 0x1003 and no payload, in the same 0x10xx read range as
        /// MasterVolGet.
        /// </summary>
        public static void SrcVolGet(ushort pId, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x1003)
            bt = BitConverter.GetBytes((UInt16)0x1003);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x1103 whose payload is each entry of vols.Vols, each from BitConverter,
        /// with no count or index prefix. An empty collection gives a ten-byte frame whose length
        /// and checksum are both 0.
        /// </summary>
        public static void SrcVolSet(ushort pId, M_SrcVols vols, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x1103)
            bt = BitConverter.GetBytes((UInt16)0x1103);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            // foreach follows the collection's own enumeration order; for an array or a List that
            // is index order.
            foreach(var i in vols.Vols)
            {
                bt = BitConverter.GetBytes(i);
                tmpBytes.AddRange(bt);
            }
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x1D01 and payload pIndex, chId.
        /// </summary>
        public static void LimitGet(ushort pId, byte pIndex, byte chId, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x1D01)
            bt = BitConverter.GetBytes((UInt16)0x1D01);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(chId);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x1D02 and payload pIndex, count.
        /// </summary>
        public static void LimitMultiGet(ushort pId, byte pIndex, byte count, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x1D02)
            bt = BitConverter.GetBytes((UInt16)0x1D02);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(count);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x1E01: pIndex, chId, then Thrd, Attack and Release, each from
        /// BitConverter, in that order.
        /// </summary>
        public static void LimitSet(ushort pId, byte pIndex, byte chId, P_Limit limit, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x1E01)
            bt = BitConverter.GetBytes((UInt16)0x1E01);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(chId);
            // With two-byte fields the payload is 2 + 6 = 8 bytes and the frame is 18 bytes.
            bt = BitConverter.GetBytes(limit.Thrd);
            tmpBytes.AddRange(bt);
            bt = BitConverter.GetBytes(limit.Attack);
            tmpBytes.AddRange(bt);
            bt = BitConverter.GetBytes(limit.Release);
            tmpBytes.AddRange(bt);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x1E02 sending Thrd, Attack and Release for each key from "Out0" on,
        /// after pIndex and the count. It has the same byte-cast count, empty-dictionary return and
        /// gap-free key rule as ChGainMultiSet.
        /// </summary>
        public static void LimitMultiSet(ushort pId, byte pIndex, Dictionary<string,P_Limit> limitlist, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x1E02)
            bt = BitConverter.GetBytes((UInt16)0x1E02);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            byte cc = (byte)limitlist.Keys.Count;
            if (cc == 0)
                return;
            tmpBytes.Add(cc);
            for (int i = 0; i < cc; i++)
            {
                string k = "Out" + i.ToString();
                bt = BitConverter.GetBytes(limitlist[k].Thrd);
                tmpBytes.AddRange(bt);
                bt = BitConverter.GetBytes(limitlist[k].Attack);
                tmpBytes.AddRange(bt);
                bt = BitConverter.GetBytes(limitlist[k].Release);
                tmpBytes.AddRange(bt);
            }
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x1F01 whose only payload byte is count. ClipsGet (0x1F02) and
        /// ClipStateGet (0x1F03) build the same 11-byte shape.
        /// </summary>
        public static void LimitStaGet(ushort pId, byte count, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x1F01)
            bt = BitConverter.GetBytes((UInt16)0x1F01);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(count);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x1F02 whose payload is a single count byte.
        /// </summary>
        public static void ClipsGet(ushort pId, byte count, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x1F02)
            bt = BitConverter.GetBytes((UInt16)0x1F02);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(count);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }
        /// <summary>
        /// Read request with code 0x2002 whose payload is a single count byte. VoltageGet, code
        /// 0x2001, is the ten-byte variant with no payload.
        /// </summary>
        public static void ChVoltageGet(ushort pId, byte count, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x2002)
            bt = BitConverter.GetBytes((UInt16)0x2002);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(count);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Ten-byte read request with code 0x2001; the frame is also handed to
        /// CCommon.ByteToString.
        /// </summary>
        public static void VoltageGet(ushort pId, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x2001)
            bt = BitConverter.GetBytes((UInt16)0x2001);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            sendByte.Add(0x00);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x1004 whose payload is pIndex alone.
        /// </summary>
        public static void SubVolGet(ushort pId, byte pIndex, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x1004)
            bt = BitConverter.GetBytes((UInt16)0x1004);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }
        /// <summary>
        /// Write with code 0x1104: pIndex, then vol.Vol from BitConverter. A two-byte Vol gives a
        /// three-byte payload; the frame is also passed to CCommon.ByteToString.
        /// </summary>
        public static void SubVolSet(ushort pId, byte pIndex, M_SubVol vol, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x1104)
            bt = BitConverter.GetBytes((UInt16)0x1104);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            bt = BitConverter.GetBytes(vol.Vol);
            tmpBytes.AddRange(bt);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x2D01 and payload pIndex, chId.
        /// </summary>
        public static void PhaseAngGet(ushort pId, byte pIndex, byte chId, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x2D01)
            bt = BitConverter.GetBytes((UInt16)0x2D01);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(chId);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x2D02 and payload pIndex, count.
        /// </summary>
        public static void PhaseAngMultiGet(ushort pId, byte pIndex, byte count, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x2D02)
            bt = BitConverter.GetBytes((UInt16)0x2D02);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(count);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x2E01: pIndex, chId, then ang.Ang from BitConverter.
        /// </summary>
        public static void PhaseAngSet(ushort pId, byte pIndex, byte chId, P_PhaseAng ang, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x2E01)
            bt = BitConverter.GetBytes((UInt16)0x2E01);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(chId);
            bt = BitConverter.GetBytes(ang.Ang);
            tmpBytes.AddRange(bt);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x2E02 carrying each output's Ang for keys from "Out0" on, after pIndex
        /// and the count. Empty input returns before data is set, and a gap in the keys throws
        /// KeyNotFoundException.
        /// </summary>
        public static void PhaseAngMultiSet(ushort pId, byte pIndex, Dictionary<string, P_PhaseAng> anglist, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x2E02)
            bt = BitConverter.GetBytes((UInt16)0x2E02);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            byte cc = (byte)anglist.Keys.Count;
            if (cc == 0)
                return;
            tmpBytes.Add(cc);
            for (int i = 0; i < cc; i++)
            {
                string k = "Out" + i.ToString();
                bt = BitConverter.GetBytes(anglist[k].Ang);
                tmpBytes.AddRange(bt);
            }
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x0603, laid out like ChEqGet: pIndex, chId, eqId, then a zero.
        /// It is the only method here whose device number parameter is a signed short.
        /// </summary>
        public static void InEqGet(short pId, byte pIndex, byte chId, byte eqId, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes((UInt16)pId);
            // The cast reinterprets the sign bit without a check, so -1 is sent as FF FF, while
            // values 0 to 32767 encode exactly as the ushort overloads would.
            sendByte.AddRange(bt);
            // 添加功能码 (0x0603)
            bt = BitConverter.GetBytes((UInt16)0x0603);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(chId);
            tmpBytes.Add(eqId);
            tmpBytes.Add(0);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x0604 with the same four-byte payload shape as ChEqMultiGet:
        /// pIndex, chId, count, zero.
        /// </summary>
        public static void InEqMultiGet(ushort pId, byte pIndex, byte chId, byte count, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0604)
            bt = BitConverter.GetBytes((UInt16)0x0604);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(chId);
            tmpBytes.Add(count);
            tmpBytes.Add(0);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x0705 whose byte layout matches ChEqSet's: a zero in the fourth payload
        /// byte, then Fc, Gain, Q, Type and Bypass.
        /// </summary>
        public static void InEqSet(ushort pId, byte pIndex, byte chId, byte eqId, P_Eq eq, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0705)
            bt = BitConverter.GetBytes((UInt16)0x0705);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(chId);
            tmpBytes.Add(eqId);
            tmpBytes.Add(0);
            bt = BitConverter.GetBytes(eq.Fc);
            tmpBytes.AddRange(bt);
            bt = BitConverter.GetBytes(eq.Gain);
            tmpBytes.AddRange(bt);
            bt = BitConverter.GetBytes(eq.Q);
            tmpBytes.AddRange(bt);
            tmpBytes.Add(eq.Type);
            tmpBytes.Add(eq.Bypass);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x0706 in ChEqMultiSet's layout: int keys from 0, no early return on
        /// empty input, and a count byte that wraps above 255 while every band is still written.
        /// </summary>
        public static void InEqMultiSet(ushort pId, byte pIndex, byte chId, Dictionary<int, P_Eq> eqlist, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0706)
            bt = BitConverter.GetBytes((UInt16)0x0706);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(chId);
            int ct = eqlist.Keys.Count;
            tmpBytes.Add((byte)ct);
            tmpBytes.Add(0);
            for (int i = 0; i < ct; i++)
            {
                bt = BitConverter.GetBytes(eqlist[i].Fc);
                tmpBytes.AddRange(bt);
                bt = BitConverter.GetBytes(eqlist[i].Gain);
                tmpBytes.AddRange(bt);
                bt = BitConverter.GetBytes(eqlist[i].Q);
                tmpBytes.AddRange(bt);
                tmpBytes.Add(eqlist[i].Type);
                tmpBytes.Add(eqlist[i].Bypass);
            }
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            CCommon.ByteToString(sendByte.ToArray(), sendByte.Count);
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x0707 sending pIndex, chId, count and one Bypass byte per band, with no
        /// zero after the count, matching ChEqMultiBpSet.
        /// </summary>
        public static void InEqMultiBpSet(ushort pId, byte pIndex, byte chId, Dictionary<int, P_Eq> eqlist, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0707)
            bt = BitConverter.GetBytes((UInt16)0x0707);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(chId);
            int ct = eqlist.Keys.Count;
            tmpBytes.Add((byte)ct);
            for (int i = 0; i < ct; i++)
            {
                tmpBytes.Add(eqlist[i].Bypass);
            }
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x0708 whose payload is only pIndex and chId, like ChEqReset.
        /// </summary>
        public static void InEqReset(ushort pId, byte pIndex, byte chId, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0708)
            bt = BitConverter.GetBytes((UInt16)0x0708);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(chId);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x1F03 whose payload is a single count byte.
        /// </summary>
        public static void ClipStateGet(ushort pId, byte count, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x1F03)
            bt = BitConverter.GetBytes((UInt16)0x1F03);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(count);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Read request with code 0x0605 whose payload is pIndex alone.
        /// </summary>
        public static void InEqEffGet(ushort pId, byte pIndex, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0605)
            bt = BitConverter.GetBytes((UInt16)0x0605);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Write with code 0x0709 whose payload is pIndex then eqEff.EffId: two bytes and a 12-byte
        /// frame.
        /// </summary>
        public static void InEqEffSet(ushort pId, byte pIndex, P_EqEff eqEff, bool send, ref byte[] data)
        {
            // 创建一个 List<byte> 来存储数据包
            List<byte> sendByte = new List<byte>();
            //添加数据包头
            sendByte.Add(0x55);
            sendByte.Add(0xff);
            // 设定设备编号
            byte[] bt = BitConverter.GetBytes(pId);
            sendByte.AddRange(bt);
            // 添加功能码 (0x0709)
            bt = BitConverter.GetBytes((UInt16)0x0709);
            sendByte.AddRange(bt);
            // 添加数据 (可以根据需要动态添加数据)
            List<byte> tmpBytes = new List<byte>();
            tmpBytes.Add(pIndex);
            tmpBytes.Add(eqEff.EffId);
            UInt16 len = (UInt16)tmpBytes.Count;
            // 添加数据长度 (假设为 len)
            bt = BitConverter.GetBytes(len);
            sendByte.AddRange(bt);
            sendByte.AddRange(tmpBytes);
            // 计算数据校验和
            bt = CalculateCRC(tmpBytes.ToArray(), len);
            sendByte.AddRange(bt);
            data = sendByte.ToArray();
            // 通过 DataList 队列发送数据
            if (CSysMess.Dm.Online && send)
            {
                BleOpt.DataList.Enqueue(data);
            }
        }

        /// <summary>
        /// Returns the 16-bit two's-complement negation of the byte sum of the first size bytes of
        /// frame, so those bytes plus the returned value add to zero modulo 65536. Each caller
        /// passes only its payload, so the header, device number, code and length are not covered.
        /// Example: payload 02 05 sums to 7; ~7 + 1 gives 0xFFF9, returned as F9 FF on a
        /// little-endian host, and 7 + 0xFFF9 = 0x10000.
        /// </summary>
        private static byte[] CalculateCRC(byte[] frame, ushort size)
        {
            ushort sum = 0;
            // size comes from the caller. Each call in this class passes the payload's own count,
            // so the loop reads the whole array and never runs past its end.
            for (int i = 0; i < size; i++)
            {
                // The ushort accumulator wraps modulo 65536 in the default unchecked context, so
                // 300 bytes of 0xFF sum to 76500 - 65536 = 10964.
                sum += frame[i];
            }

            // ~ promotes sum to int, so ~7 is -8 and adding 1 gives -7; the cast keeps the low 16
            // bits, 0xFFF9. A zero sum gives 0, which is why an empty payload ends in 00 00.
            sum = (ushort)(~sum + 0x0001);

            // 将校验和拆分为低字节和高字节
            return BitConverter.GetBytes(sum);
        }
    }
}
