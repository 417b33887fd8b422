/*
 * Sends a byte array to a BLE characteristic as a series of plain 20-byte writes.
 * SendLongDataAsync checks the input, SplitData cuts it into slices, and SendChunksAsync writes
 * them in order, retrying each slice and pausing after each write. Failures and cancellation are
 * logged to the console and rethrown to the caller.
 */
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System.Linq;

namespace DevOpt
{
    /// <summary>
    /// Static sender shared by all callers: the settings live in static fields, and each send
    /// passes its own characteristic down, so concurrent sends each write to their own.
    /// </summary>
    public class BleLongDataSender
    {
        private static ICharacteristic _characteristic;
        private static int _mtuSize = 23; // 默认MTU
        private const int ChunkHeaderSize = 2; // 分片头：[总包数][当前索引]
        private static int ProtocolOverhead = 3;
        /// <summary>
        /// RetryCount is the total number of write attempts per slice, not extra attempts after the
        /// first. With 3 attempts and a 1000 ms delay, a slice that keeps failing costs three
        /// writes and two 1000 ms waits before SendChunksAsync gives up.
        /// </summary>
        private static int RetryCount = 3; // 发送重试次数
        private static int RetryDelayMs = 1000; // 重试间隔

        // 发送入口（确保调用时使用正确的特征对象）
        public static async Task SendLongDataAsync(ICharacteristic characteristic, byte[] data, CancellationToken cancellationToken = default)
        {
            // An empty array is rejected as well as null, so a send that gets past this check
            // always produces at least one write.
            if (data == null || data.Length == 0)
                throw new ArgumentException("数据不能为空", nameof(data));

            // Both handlers only log and rethrow with a bare throw, so the caller receives the
            // original exception. The cancellation handler comes first, so a cancelled send is
            // logged apart from other failures.
            try
            {
                // The characteristic is stored for NegotiateMtuAsync; SendChunksAsync takes this
                // send's own as a parameter.
                _characteristic = characteristic;
                var chunks = SplitData(data);
                await SendChunksAsync(characteristic, chunks, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                Console.WriteLine("发送被取消");
                throw;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"发送失败: {ex.Message}");
                throw;
            }
        }
        private static async Task NegotiateMtuAsync()
        {
            try
            {
                // 请求MTU（iOS需要517+以支持~512字节）
                _mtuSize = await _characteristic.Service.Device.RequestMtuAsync(517);

            }
            catch (Exception)
            {
                // 若设备不支持MTU协商，使用默认值
                _mtuSize = 23; // GATT_MTU_SIZE_DEFAULT
            }
        }

        // 数据拆分为分片（每个分片带[总包数][当前索引]头）
        private static List<byte[]> SplitDataIntoChunks(byte[] data, int maxDataPerChunk)
        {
            var chunks = new List<byte[]>();
            int totalChunks = (int)Math.Ceiling((double)data.Length / maxDataPerChunk);
            for (int i = 0; i < totalChunks; i++)
            {
                int start = i * maxDataPerChunk;
                int chunkLength = Math.Min(maxDataPerChunk, data.Length - start);
                byte[] chunk = new byte[ChunkHeaderSize + chunkLength];
                chunk[0] = (byte)totalChunks;
                chunk[1] = (byte)i;
                Array.Copy(data, start, chunk, ChunkHeaderSize, chunkLength);
                chunks.Add(chunk);
            }
            return chunks;
        }
        /// <summary>
        /// Cuts data into consecutive 20-byte slices with no header, and the last slice holds the
        /// remainder. Example: 45 bytes gives 45 / 20 = 2 full slices plus a remainder of 5, so the
        /// slices are 20, 20 and 5 bytes. 40 bytes gives a remainder of 0, so there are two slices
        /// and the last one stays a full 20 bytes.
        /// </summary>
        private static List<byte[]> SplitData(byte[] data)
        {
            var result = new List<byte[]>();
            int bytesPerPacket = 20;
            int sjpackets = data.Length / bytesPerPacket;
            int sjlenByte = data.Length % bytesPerPacket;
            //如果有余数，总包数+1
            if (sjlenByte > 0)
                sjpackets += 1;
            //判断每一个包里面有多少数据
            for (int i = 0; i < sjpackets; i++)
            {
                //截取多少数据放在每一个小包,从哪一个下标开始截取
                int sjnum = i * bytesPerPacket;
                //判断小包应该是20或者拆分后剩余字节数
                //最后一个数据包
                if (i == sjpackets - 1)
                {
                    // The last slice starts out as a full 20 bytes, which is correct only when the
                    // length divides evenly. Otherwise it is replaced by an array of exactly the
                    // remainder, so no zero padding is sent.
                    byte[] sjarr1 = new byte[bytesPerPacket];
                    if (sjlenByte > 0)
                        sjarr1 = new byte[sjlenByte];

                    Array.Copy(data, sjnum, sjarr1, 0, sjarr1.Length);
                    result.Add(sjarr1);

                }
                else
                {
                    //不是最后一个数据包，填满20个有效数据
                    byte[] sjarr2 = new byte[bytesPerPacket];
                    Array.Copy(data, sjnum, sjarr2, 0, sjarr2.Length);
                    result.Add(sjarr2);
                }
            }
            return result;
        }

        // 发送所有分片（带重试机制）
        private static async Task SendChunksAsync(ICharacteristic characteristic, List<byte[]> chunks, CancellationToken cancellationToken)
        {
            // Slices go out strictly in order, and the next one starts only after the current one
            // succeeds. Cancellation is checked before each slice, so a cancel stops the send
            // between slices.
            for (int i = 0; i < chunks.Count; i++)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var chunk = chunks[i];
                bool success = false;
                int retry = 0;

                while (!success && retry < RetryCount)
                {
                    try
                    {
                        string hex = ByteToString(chunk, chunk.Length);
                        var str = DateTime.Now.ToString("HH:mm:ss:fff") + "发送分片:" + "\r\n" + hex;
                        Console.WriteLine(str);

                        await characteristic.WriteAsync(chunk, cancellationToken);
                        success = true;

                        // 控制发送节奏，避免接收端缓冲区溢出
                        await Task.Delay(5, cancellationToken); // 5ms延迟
                    }
                    catch (Exception ex)
                    {
                        retry++;
                        Console.WriteLine($"分片 {i + 1} 发送失败（第 {retry} 次重试）: {ex.Message}");
                        // No wait is added after the final attempt, so the exception below is
                        // thrown right after the last failure.
                        if (retry < RetryCount)
                        {
                            await Task.Delay(RetryDelayMs, cancellationToken);
                        }
                    }
                }

                if (!success)
                {
                    // A plain Exception is thrown here. SendLongDataAsync logs its message and
                    // passes it on, and no later slices are sent.
                    throw new Exception($"分片 {i + 1} 达到最大重试次数，发送失败");
                }
            }
        }
        /// <summary>
        /// Formats the first len bytes as two-digit uppercase hex, each followed by a space. For
        /// example, {0x55, 0x0A} gives "55 0A ". len must not exceed b.Length.
        /// </summary>
        public static string ByteToString(byte[] b, int len)
        {
            string ret = "";
            for (int i = 0; i < len; i++)
            {
                ret = ret + b[i].ToString("X2") + " ";
            }
            return ret;
        }

    }
}
