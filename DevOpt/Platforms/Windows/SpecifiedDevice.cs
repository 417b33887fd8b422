using System;
using System.Runtime.InteropServices;
using DevOpt;

namespace DevOpt.Platforms.Windows
{
    public class HIDDeviceException : ApplicationException
    {
        public HIDDeviceException(string strMessage)
            : base(strMessage)
        { }
        /// <summary>
        /// Reads the last Win32 error when called, so call it right after the failing API call. The
        /// code is shown as 8 hex digits.
        /// </summary>
        public static HIDDeviceException GenerateWithWinError(string strMessage)
        {
            return new HIDDeviceException(String.Format("Msg:{0} WinEr:{1:X8}", strMessage, Marshal.GetLastWin32Error()));
        }
        public static HIDDeviceException GenerateError(string strMessage)
        {
            return new HIDDeviceException(String.Format("Msg:{0}", strMessage));
        }
    }

    /// <summary>
    /// Specified Device-specific data recieved event arguments class
    /// </summary>
    public class DataRecievedEventArgs : EventArgs
    {
        public readonly byte[] data;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="newData"></param>
        public DataRecievedEventArgs(byte[] newData)
        {
            // report ID strip 
            this.data = new byte[newData.Length - 1];
            for (int i = 0; i < this.data.Length; ++i)
            {
                this.data[i] = newData[i + 1];
            }
        }
    }

    /// <summary>
    /// Specified Device-specific HIDDevice class.
    /// </summary>
    public class SpecifiedDevice : HIDDevice
    {
        // The application does not need to use or process the report ID as
        // a data byte, so the output buffer transfers <Output Report Length> - 1
        // user-specific bytes after the report ID.

        private byte[] outputReportBuffer;

        /// <summary>
        /// Specified Device-specific data recieved event 
        /// </summary>
        public event DataRecievedEventHandler DataRecieved;
        /// <summary>
        /// Specified Device-specific data send event
        /// </summary>
        public event DataSendEventHandler DataSend;

        public static SpecifiedDevice FindSpecifiedDevice(int vendor_id,
                                                          int product_id,
                                                          int pref_interface)
        {
            // A null result from FindDevice casts to null, so callers must check for it.
            return (SpecifiedDevice)SpecifiedDevice.FindDevice(vendor_id, product_id, pref_interface, typeof(SpecifiedDevice));
        }

        /// <summary>
        /// Specified Device-specific HID data event handler.
        /// Raises the DataRecieved event with the HID data received from the device.
        /// </summary>
        /// <param name="oInRep">An array containing HID data received from the device.</param>
        protected override void HandleDataReceived(byte[] oInRep)
        {
            if (DataRecieved != null)
            {
                DataRecieved?.Invoke(this, new DataRecievedEventArgs(oInRep));
            }
        }

        /// <summary>
        /// Specified Device-specific function. Sends data from outputReportBuffer to a device. 
        /// </summary>
        public void SendData(byte[] data)
        {
            // Stuffs the report buffer from index 1; index 0 holds the report ID. Shorter data
            // leaves the rest zero.
            outputReportBuffer = new byte[OutputReportLength];
            for(int i = 0; i< (OutputReportLength - 1) && i < data.Length;i++)
            {
                 outputReportBuffer[i + 1] = data[i]; 
            }

            // A failed write (HIDDeviceException) reaches the caller; other errors are printed.
            // DataSend is raised only after the write.
            try
            {
                Write(outputReportBuffer);

                if (DataSend != null)
                {
                    DataSend(this, EventArgs.Empty);
                }
            }
            catch (HIDDeviceException e)
            {
                throw;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// 指定されたバイト配列を送信用バッファに書き込む
        /// </summary>
        /// <param name="data"></param>
        public void WriteData(byte[] data)
        {
            try
            {
                outputReportBuffer = new byte[OutputReportLength];

                int length = data.Length;
                // The report ID takes one byte, so each report carries OutputReportLength - 1 data
                // bytes. An OutputReportLength of 1 makes this 0, and the modulo below throws
                // DivideByZeroException, which is caught and printed.
                int reportSize = OutputReportLength - 1;
                // 指定されたdataのサイズOutputReportLength-1の倍数になるようにする
                // 余りはからである配列を付加し、reportSize分ごとに送信する
                while ((length % reportSize) != 0)
                {
                    length++;
                }

                // One buffer is reused for every chunk; each is sent once its last slot is filled.
                // Empty data writes nothing, yet DataSend is still raised.
                for (int i = 0; i < length; ++i)
                {
                    int writeIndex = i % reportSize;
                    if (i < data.Length)
                    {
                        outputReportBuffer[writeIndex + 1] = data[i];
                    }
                    else
                    {
                        // Padding overwrites any leftover bytes from the previous chunk with
                        // zeros.
                        outputReportBuffer[writeIndex + 1] = 0;
                    }

                    if ((i + 1) % reportSize == 0)
                    {
                        Write(outputReportBuffer);
                    }
                }

                if (DataSend != null)
                {
                    DataSend(this, EventArgs.Empty);
                }
            }
            catch (HIDDeviceException e)
            {
                throw;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }

        }

        public int ReadData(ref byte[] outdata)
        {
            return Read(ref outdata);
        }

        protected override void Dispose(bool bDisposing)
        {
            base.Dispose(bDisposing);
        }
    }
}
