using System.Data;
using System.Text.Json;

namespace DevOpt
{
    public class CSysMess
    {
        public static DevMess Dm { get; set; }
        public static SystemSet SystemSet { get; set; }
        public static string SysLang { get; set; }
        public static string Ver { get; set; }
        public static string VerDate { get; set; }
        public static string Port { get; set; }
        public static int BaudRate { get; set; }
        public static DataTable TextDt { get; set; }
    }

    public class CCommon
    {
        /// <summary>Log text of the first len bytes, e.g. "55 FF 83 F1 ".</summary>
        public static string ByteToString(byte[] data, int len) => BleLongDataSender.ByteToString(data, len);

        /// <summary>Bare hex digits of the first len bytes in the given order, e.g. 00 07 gives "0007".</summary>
        public static string ByteArrToStr(byte[] data, int len) => Convert.ToHexString(data, 0, len);

        /// <summary>Writes CSysMess.SystemSet to Config.ini as UTF-8 JSON without BOM.</summary>
        public static void SaveSystemSet() =>
            File.WriteAllBytes(Path.Combine(FileSystem.AppDataDirectory, "Config.ini"), JsonSerializer.SerializeToUtf8Bytes(CSysMess.SystemSet));
    }

    public class SystemSet
    {
        public bool AutoScanDevice { get; set; }
        public bool AutoSave { get; set; }
        public bool OpenLastFile { get; set; }
        public int BaudRate { get; set; }
        public string Port { get; set; }
        public int AppLanguage { get; set; }
        public int PersonalColor { get; set; }
        public int NetWorkColor { get; set; }
        public string SysLang { get; set; }
        public string SendIp { get; set; }
        public int SendPort { get; set; }
        public int RecPort { get; set; }
    }
}
