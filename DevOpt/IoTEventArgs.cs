/*
 * Event arguments that carry written bytes, received bytes and a function id, stored exactly as
 * passed to the constructor.
 */
using System;

namespace DevOpt
{
    public class IoTEventArgs : EventArgs
    {
        public byte[] wData;
        public byte[] rData;
        public ushort funId;

        public IoTEventArgs(byte[] write,byte[] recdata, ushort fid):base()
        {
            wData = write;
            rData = recdata;   
            funId = fid;    
        }

    }
}
