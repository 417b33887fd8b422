/*
 * Runs a one-request-at-a-time command exchange with a BLE device. Callers enqueue complete frames
 * in DataList. The Send loop takes one frame, writes it through BleLongDataSender, and polls until
 * OnDataReceived reports a valid reply or a per-command timeout runs out; for most commands it
 * then resends once and finally marks the device offline. OnDataReceived rebuilds frames from
 * notification packets in a shared 1024-byte buffer and checks the 0x55 header, declared length
 * and checksum. AnalData then passes the reply to a parser chosen by command id and raises
 * DataReceived. The loop and the handler coordinate only through the static fields write,
 * enableWrite, _resucc, buffer and received_count.
 */
using DevOpt;
using static DevOpt.CCommon;
using Plugin.BLE.Abstractions;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using static DevOpt.AmAnalFun;

namespace DevOpt
{
    public class BleOpt
    {
        /// <summary>
        /// Event signature used by all three events: the frame last sent, the reply frame (null
        /// when no reply arrived), and the command id.
        /// </summary>
        public delegate void IoEvents(byte[] write, byte[] recdata, UInt16 comId);//事件委托
        #region 属性
        private static BleService _ble;
        private bool _isScanning;
        /// <summary>
        /// The setter stores the service and attaches OnBluetoothStateChanged and OnDataReceived to
        /// it; until it is set, the Send loop only waits. Handlers attached to an earlier service
        /// are not detached.
        /// </summary>
        public static BleService Ble
        {
            get { return BleOpt._ble; }
            set
            {
                BleOpt._ble = value;
                _ble.BluetoothStateChanged += OnBluetoothStateChanged;
                _ble.DataReceived += OnDataReceived;
            }
        }
        #endregion
       //===========变量
        static bool _stop = false;
        static bool _iswork = false;
        /// <summary>
        /// Reply wait in milliseconds for the frame being sent. Send overwrites it for each command
        /// before every write, so the initial 1000 only matches the default case.
        /// </summary>
        static int timeout = 1000;
        /// <summary>
        /// Set by OnDataReceived after a frame passes its checksum, and by SetOnlineState. Send
        /// clears it before each write and polls it to end its wait.
        /// </summary>
        static bool _resucc = false;
        /// <summary>
        /// Write gate: cleared when a frame goes out, set again by a valid reply, a reply timeout,
        /// an offline mark, a dropped heartbeat or Stop = false.
        /// </summary>
        static bool enableWrite = false;
      
        /// <summary>
        /// The frame most recently dequeued by Send. It stays set after its exchange ends, and
        /// DataReceived, DevLeaved and FctrLearnFail all report it as the frame they belong to.
        /// </summary>
        static byte[] write = null;
        /// <summary>
        /// Guards only the dequeue in Send. Code that adds to DataList needs the same lock, because
        /// Queue itself is not synchronized.
        /// </summary>
        static object _lck = new object(); 
        static UInt16 _fid = 0;
        /// <summary>
        /// received_count is the number of bytes of the current frame held in buffer, starting at
        /// the 0x55 byte found in the first packet. Send clears both before each write, so
        /// leftovers from an earlier reply are discarded.
        /// </summary>
        private static int received_count = 0;
        /// <summary>
        /// Frames are sent in the order they were queued. Each must be a complete frame of at least
        /// six bytes, since Send reads the command id from bytes 4 and 5.
        /// </summary>
        public static Queue<byte[]> DataList = new Queue<byte[]>();
        static byte[] buffer = new byte[1024];

        //=============事件函数
        public static event IoEvents DataReceived; 
        /// <summary>
        /// DevLeaved is raised by SetOnlineState with a null reply. FctrLearnFail is raised only
        /// when a 0x2502 request gets no reply in time.
        /// </summary>
        public static event IoEvents DevLeaved;
        public static event IoEvents FctrLearnFail;

        /// <summary>
        /// Setting Stop to true closes the write gate and ends the Send loop once the current
        /// exchange finishes. Setting it back to false reopens the gate but does not restart the
        /// loop; that needs SendStart.
        /// </summary>
        public static bool Stop
        {
            set
            {
                _stop = value;
                enableWrite = !_stop;
            }
            get { return _stop; }
        }
        public static bool IsWork { get { return _iswork; } }

        /// <summary>
        /// Opens the write gate so the first queued frame can go out, then starts Send on the
        /// thread pool without waiting for it.
        /// </summary>
        public static void SendStart()
        {
            enableWrite = true;
            Task.Run(() => { Send(); });
        }
        //发送线程
        public static async void Send()
        {
            try
            {
                // Guards against a second loop; the flag is cleared when Stop ends the loop, so a
                // later SendStart starts a new one.
                if (_iswork) { return; }//一次启动
                _iswork = true;
                // Each pass sends at most one frame and waits for its reply before the next
                // dequeue. The three checks below only sleep and retry, so frames queued while
                // disconnected stay queued until the link is up.
                while (!_stop)
                {
                    if (_ble == null || !_ble.IsConnected)
                    {
                        Thread.Sleep(10);
                        continue;
                    }
                    if (DataList.Count == 0) { Thread.Sleep(5); continue; }//无指令时主动等待，降低CPU占用
                    if(!enableWrite) { Thread.Sleep(2); continue; }  //等待允许发送

                    lock (_lck) { if (DataList.Count > 0) write = DataList.Dequeue(); }
                    if (write == null) { Thread.Sleep(1); continue; }
                    enableWrite = false;
                    // Bytes 4 and 5 of the outgoing frame hold the command id. On a little-endian
                    // platform, 0x03, 0x00 at those positions gives 0x0003.
                    var idBytes = new byte[2] { write[4], write[5] };
                    UInt16 comId = BitConverter.ToUInt16(idBytes, 0);
                    _fid = comId;

                    // A heartbeat is dropped unsent while the device is online, and the gate opens
                    // again for the next frame.
                    if (comId == 0x0003) { timeout = 150; if (CSysMess.Dm!=null && CSysMess.Dm.Online) { enableWrite = true; continue; } }//心跳超时不重发
                    else if (comId == 0x0002) { timeout = 300; }//设备地址
                    else if (comId == 0x0106) { timeout = 5000; }//写入功率探头
                    else if (comId == 0x0108) { timeout = 5000; }//写入探头名称变长
                    else if (comId == 0x0702) { timeout = 5000; }//写入探头名称变长
                    else if (comId == 0x1904) { timeout = 5000; }//设置余弦校准
                    else if (comId == 0x2502) { timeout = 10000; }//获取出厂数据
                    else if (comId == 0x0007) { timeout = 5000; }
                    else { timeout = 1000; }

                    // The receive state is reset before the write, so bytes from an earlier
                    // incomplete or unanswered reply cannot be joined with this frame's reply.
                    received_count = 0;
                    //检验写入通道是否接受
                    Array.Clear(buffer, 0, 1024);
                    _resucc = false;
                    bool istimeout = true;
                    var str = CCommon.ByteToString(write, write.Length);
                    try
                    {
                        // A write that still fails after its retries goes to SetOnlineState, which
                        // sets _resucc. The wait below then ends on its first poll, and the frame
                        // is neither resent nor waited for again.
                        await BleLongDataSender.SendLongDataAsync(Ble.CharacteristicWrite, write);
                    }
                    catch
                    {
                        SetOnlineState();
                    }
                    DateTime time = DateTime.Now;
                    // Polls about once a millisecond with Thread.Sleep, which blocks the thread
                    // running the loop. The start time is taken after the write returns, so the
                    // wait lasts timeout milliseconds from then.
                    while (time.AddMilliseconds(timeout) > DateTime.Now)
                    {
                        Thread.Sleep(1);
                        if (_resucc) { istimeout = false; break; }//收到有效应答帧结束
                    }
                    // Any frame that passes the checksum counts as the reply, because
                    // OnDataReceived does not compare the reply's command id with comId.
                    if (!_resucc)
                    {
                        enableWrite = true;//超时后允许发送下一帧
                        // Factory-data requests are not resent and do not mark the device offline.
                        // The missing reply is reported through FctrLearnFail instead.
                        if (comId == 0x2502)
                        {
                            if (istimeout) { if (FctrLearnFail != null) FctrLearnFail(write, null, comId); }
                            continue;
                        }
                        else if (comId == 0x0003 || comId == 0x0002)
                        {
                            // Heartbeat and address frames are neither resent nor treated as a
                            // lost device. The gate is already open, so the next queued frame goes
                            // out straight away.
                            Thread.Sleep(1);
                            continue;//可等操作按键响应心跳和设备地址
                        }

                        //没收到有效响应重发一次
                        try
                        {
                            // Second and last attempt for every other command, with the same
                            // timeout as the first.
                            await BleLongDataSender.SendLongDataAsync(Ble.CharacteristicWrite, write);
                        }
                        catch
                        {
                            SetOnlineState();
                        }
                        DateTime time1 = DateTime.Now;
                        while (time1.AddMilliseconds(timeout) > DateTime.Now)
                        {
                            Thread.Sleep(1);
                            if (_resucc) { istimeout = false; break; }//收到有效应答帧结束
                        }
                    }
                    // _resucc is still false here only when both attempts timed out.
                    // SetOnlineState then marks the device offline and raises DevLeaved, but the
                    // loop carries on with the next queued frame.
                    if (!_resucc)//没收到可执行命令应答
                    {
                        if (istimeout == true)
                        {
                            var str1 = CCommon.ByteToString(write, write.Length);
                        }
                        SetOnlineState(); //主动设置限制
                    }
                    Thread.Sleep(2);
                }
                _iswork = false;//循环结束后允许再次启动
            }
            catch (Exception)
            {               
            }
        }
        //设置连接状态
        public static void SetOnlineState()
        {
            // Setting _resucc ends any wait in progress and the gate opens, so the send loop moves
            // on at once.
            if (CSysMess.Dm != null) CSysMess.Dm.Online = false;//实际设备掉线
            // The command id comes from bytes 4 and 5 of the last frame sent, as in Send, and
            // stays 0 when nothing has been sent yet. DevLeaved receives that frame, a null reply
            // and the id.
            UInt16 comId = 0;
            _resucc = true;
            enableWrite = true;
            if (write != null) comId = BitConverter.ToUInt16(write, 4);
            if (DevLeaved != null) DevLeaved(write, null, comId);
        }

        // 辅助函数：用长度校验截取指点长度并反转字节序
        public static byte[] GetByteData(byte[] frame, int startIndex, int len)
        {
            // Copies len bytes from startIndex in reverse order, so a little-endian field reads as
            // big-endian; returns null when the frame is too short.
            byte[] recdata = new byte[len];
            // Example: frame bytes 0x05, 0x00 at startIndex with len 2 come back as {0x00, 0x05}.
            // A frame too short for startIndex + len gives null, which callers treat as malformed.
            if (frame.Length < startIndex + len)
                return null;
            for (int i = 0; i < len; i++)
            {
                recdata[len - 1 - i] = frame[startIndex + i];
            }
            return recdata;
        }
        
        //校验数据帧
        static bool VerifyCheckSum(byte[] frame)
        {
            // Any parse or index error makes the frame count as invalid instead of reaching
            // OnDataReceived.
            try
            {
                UInt16 sum = 0;
                string str;
                UInt16 _dataLen;
                byte[] _payLoad;

                //校验1.取得数据部分大小
                str = CCommon.ByteArrToStr(GetByteData(frame, 6, 2), 2);
                // The length field is bytes 6 and 7 reversed and parsed as a base-16 number. For
                // example, 0x03, 0x00 in the frame means a 3-byte payload starting at byte 8.
                _dataLen = Convert.ToUInt16(str, 16);//反转字节序

                sum = 0;
                _payLoad = GetByteData(frame, 8, _dataLen);
                if (_payLoad == null)
                    return false;

                for (int i = 0; i < _dataLen; i++)
                {
                    sum += _payLoad[i];
                }
                // The check value is the two's complement of the 16-bit sum of the payload bytes,
                // wrapping on overflow. Example: payload 01 02 03 sums to 6, and ~6 + 1 gives
                // 0xFFFA. That must match the frame's last two bytes reversed, so they must be FA
                // FF.
                sum = (UInt16)((~sum) + 1);
                // The checksum is read from the end of the array, not from 8 + length, so the
                // caller must pass exactly one frame. OnDataReceived trims recdata to the declared
                // length for this reason.
                byte[] _check = GetByteData(frame, frame.Length - 2, 2);
                if (_check == null)
                    return false;
                str = CCommon.ByteArrToStr(_check, 2);
                if (sum == Convert.ToUInt16(str, 16))
                    return true;
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }
        //接收数据事件
        private static void OnDataReceived(object sender, byte[] data)
        {
            try {
                // A null notification is treated as a reset, and the partly assembled frame is
                // dropped.
                if (data == null)
                {
                    var str = CCommon.ByteToString(write, write.Length);
                    Array.Clear(buffer, 0, buffer.Length);//清空接收缓冲
                    received_count = 0;//重置接收计数
                    return;
                }
                else{
                    var str = CCommon.ByteToString(data, data.Length);
                    var str1 = DateTime.Now.ToString("HH:mm:ss:fff") + "收到数据:" + "\r\n" + str;
                    Console.WriteLine(str1);
                }

                // 检查缓冲区剩余空间
                if (received_count + data.Length > buffer.Length)
                {
                    var str = CCommon.ByteToString(write, write.Length);
                    Array.Clear(buffer, 0, buffer.Length);  // 清空缓冲区
                    received_count = 0;                     // 重置计数器
                    return;
                }

                // On the first packet of a frame, bytes before the first 0x55 are skipped. A
                // packet with no 0x55 is ignored and received_count stays 0. Later packets are
                // appended whole with no header search.
                if (received_count == 0)//首包
                {
                    //查找帧头
                    int headerIndex = Array.IndexOf(data, Convert.ToByte("55", 16));
                    if (headerIndex >= 0)
                    {
                        Array.Copy(data, headerIndex, buffer, received_count, data.Length - headerIndex);
                        received_count += data.Length - headerIndex;
                    }
                }
                else
                {
                    Array.Copy(data, 0, buffer, received_count, data.Length);
                    received_count += data.Length;
                }
                // The incoming array is zeroed after its bytes are copied, so the array passed by
                // the service no longer holds the data once this handler has run.
                Array.Clear(data, 0, data.Length);

                //收到数据（理论上最小应答数据=00 00 + CFH +07 00+ 00 +00 1 0+ 2BH =10 个字节）
                if (received_count < 10) return;//数据未收完整
                if (buffer[0] != 0x55)
                {
                    var str0 = CCommon.ByteToString(write, write.Length);
                    var str = CCommon.ByteToString(buffer, received_count);
                    Array.Clear(buffer, 0, buffer.Length); //清空接收缓冲
                    received_count = 0;//重置接收计数
                    return;
                }
                //截取帧长度判断是否收完
                byte[] lenBytes = BleOpt.GetByteData(buffer, 6, 2);
                if (lenBytes == null) { var str0 = CCommon.ByteToString(write, write.Length); var str = CCommon.ByteToString(buffer, received_count);
                    return; }
                // The total frame size is the payload length plus 10: the 8 bytes before the
                // payload and the 2 checksum bytes. Example: length bytes 0x03, 0x00 give 3 + 10 =
                // 13, so the frame is complete once 13 bytes are buffered.
                UInt16 datalen = (UInt16)(Convert.ToUInt16(CCommon.ByteArrToStr(lenBytes, 2), 16) + 10);
                if (datalen > (UInt16)received_count) return;//一帧数据未接收完整
                //正常接收到一帧数据
                byte[] recdata = new byte[datalen];
                // Only the first datalen bytes form the frame. Any bytes after it in the buffer
                // are cleared with it in either branch below.
                Array.Copy(buffer, 0, recdata, 0, datalen);
                if (VerifyCheckSum(recdata) == true)
                {
                    // The reply is parsed and listeners are notified before _resucc is set, so
                    // Send moves on only after they return. If a parser or handler throws, the
                    // catch below swallows the exception, _resucc stays unset and Send waits out
                    // its timeout.
                    AnalData(recdata);
                    Array.Clear(buffer, 0, buffer.Length); //清空接收缓冲
                    received_count = 0;//重置接收计数
                    //检查一次收到数据帧后才能发指令
                    _resucc = true;
                    enableWrite = true;
                }
                else
                {
                    // A checksum failure drops the frame without setting _resucc. Send keeps
                    // waiting, then resends or gives up when its timeout expires.
                    Array.Clear(buffer, 0, buffer.Length); //清空接收缓冲
                    received_count = 0;//重置接收计数
                    var str = CCommon.ByteToString(recdata, datalen);
                   var  str0 = CCommon.ByteToString(write, write.Length);
                }
            }
            catch (Exception) { }
        }
        //链接断开事件
        private static void OnBluetoothStateChanged(object sender, bool isOn)
        {
            // Only a false state is acted on. SetOnlineState marks the device offline, raises
            // DevLeaved and ends any wait in progress in Send.
            if (isOn == false) SetOnlineState();//链接断开此
        }
        #region===========按命令字解析

        private static void AnalData(byte[] recdata)//应答帧解析
        {
            // The command id is read from bytes 4 and 5 of the reply, the same position as in
            // outgoing frames. Each reply is routed by its own id, not by the id of the frame
            // sent.
            UInt16 CmdType = BitConverter.ToUInt16(recdata, 4);
            // The first group of ids is acknowledgements. They end the exchange in OnDataReceived
            // but raise no DataReceived event, so listeners never see these replies.
            switch (CmdType)//接收的数据都是反转字节序列后的字节数据
            {
                //无需解析的应答帧
                case 0x0002: break;
                case 0x0004: break;
                case 0x0102: break;
                case 0x0603: break;
                case 0x1002: break;

                case 0x0001://无需解析，直接通知
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;

                //获取分析部分
                case 0x0003://获取设备类型   
                    // For parsed ids, the parser runs first and DataReceived is raised after it
                    // returns. If a parser throws, the event is skipped and the exception ends in
                    // OnDataReceived's catch.
                    AnalInfo(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x0005://获取开机状态
                    AnalPw(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x0109://读取探头功率
                    AnalPstPw(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x0101://全套获取主信息+探头信息
                    AnalPstInfo(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x0103: //读取探头名称数组
                    AnalPstName(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x0104: //读取探头名称数组
                    CCommon.ByteToString(recdata, recdata.Length);
                    AnalPstNames(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x0201://读取通道增益
                    AnalChGain(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x0202://读取通道增益(无响应)
                    AnalChGains(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x0401://读取通道延迟
                    AnalChDelay(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x0402://读取通道延迟(无响应)
                    AnalChDelays(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x0403://读取通道延迟模式
                    AnalChDelayMode(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x0601://读取EQ
                    AnalEq(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x0602://读取EQ（无响应）
                    AnalEqs(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x0801://读取通道高通
                    AnalChHp(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x0802://读取通道高通（无响应）   
                    AnalChHps(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x0A01://读取通道低通
                    AnalChLp(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x0A02://读取通道低通（无响应）
                    CCommon.ByteToString(recdata, recdata.Length);
                    AnalChLps(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x0C05://读取输出类型
                    AnalOutMode(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x0C06://读取输出类型（无响应）
                    AnalOutModes(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x0E01://读取Booster开关
                    AnalBooster(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x0E02://（无响应）
                    AnalBoosters(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x1001://主增益
                    AnalMainGain(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x1003://获取源端音量
                    AnalSrcVol(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x1004://读取Sub音量
                    AnalSubVol(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x0604://读取总EQ（无响应）
                    AnalInEqs(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x0605://读取总EQ效果
                    AnalInEqEff(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x2501://通道校准
                    AnalFctr(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                // Factory-data replies are not parsed here. Listeners receive the raw frame, and
                // its arrival ends the 10 s wait Send uses for this command.
                case 0x2502: //获取出厂数据
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x1201:
                    AnalRemDelay(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x2701:
                    AmAnalFun.AnalAsternVol(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x1401: //读取噪声门
                    AmAnalFun.AnalNoiseGate(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x1601:
                    AmAnalFun.AnalInSrc(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x1801: //读取混看模式
                    AmAnalFun.AnalMix(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x1802: //读取混看模式（无响应）
                    AmAnalFun.AnalMixs(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x1B01://全通道衰减
                    AmAnalFun.AnalSrcAtten(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                //不是执行命令帧
                case 0x1D01:
                    AmAnalFun.AnalLimit(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x1D02:
                    AmAnalFun.AnalLimits(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x1F01:
                    AmAnalFun.AnalLimitSta(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x2001:
                    AmAnalFun.AnalVol(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x2002:
                    AmAnalFun.AnalVols(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x1F02:
                    AmAnalFun.AnalClipsSta(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x2D01: //测量定向
                    AmAnalFun.AnalPhaseAng(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x2D02: //测量定向（无响应）
                    AmAnalFun.AnalPhaseAngs(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                case 0x1F03:
                    AmAnalFun.AnalInClipsSta(recdata);
                    if (BleOpt.DataReceived != null) BleOpt.DataReceived(BleOpt.write, recdata, CmdType);
                    break;
                // Ids not listed raise no event, yet the frame still counted as a valid reply in
                // OnDataReceived.
                default: break;
            }
        }
        #endregion
    }
}
