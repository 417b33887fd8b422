/*
 * Value holders for processing settings: gain, delay, delay mode, filters, EQ points, effect id,
 * mix gain, output mode, limiter and phase angle. Each of these has a Copy made by
 * MemberwiseClone. All their fields are value types except P_OutMode.UsrName, a string, which the
 * copy shares but which cannot be changed in place. P_Info has no Copy.
 */
namespace DevOpt
{
    public class P_Gain
    {
        public short Gain { get; set; }
        public byte Mute { get; set; }
        public byte Phase { get; set; }
        public P_Gain Copy() => (P_Gain)MemberwiseClone();
    }

    public class P_Delay
    {
        public ushort Time { get; set; }
        public byte Bypass { get; set; }
        public P_Delay Copy() => (P_Delay)MemberwiseClone();
    }

    public class P_DelayMode
    {
        public short X { get; set; }
        public short Y { get; set; }
        public byte Mode { get; set; }
        public P_DelayMode Copy() => (P_DelayMode)MemberwiseClone();
    }

    public class P_Hlp
    {
        public ushort Fc { get; set; }
        public byte Type { get; set; }
        public byte Bypass { get; set; }
        public P_Hlp Copy() => (P_Hlp)MemberwiseClone();
    }

    public class P_Eq
    {
        public ushort Fc { get; set; }
        public short Gain { get; set; }
        public short Q { get; set; }
        public byte Type { get; set; }
        public byte Bypass { get; set; }
        public P_Eq Copy() => (P_Eq)MemberwiseClone();
    }

    public class P_EqEff
    {
        public byte EffId { get; set; }
        public P_EqEff Copy() => (P_EqEff)MemberwiseClone();
    }

    public class P_Mix
    {
        public byte Gain { get; set; }
        public P_Mix Copy() => (P_Mix)MemberwiseClone();
    }

    public class P_OutMode
    {
        public byte Site { get; set; }
        public byte Side { get; set; }
        public byte Spk { get; set; }
        public string UsrName { get; set; }
        public P_OutMode Copy() => (P_OutMode)MemberwiseClone();
    }

    public class P_Limit
    {
        public short Thrd { get; set; }
        public short Attack { get; set; }
        public short Release { get; set; }
        public P_Limit Copy() => (P_Limit)MemberwiseClone();
    }

    public class P_PhaseAng
    {
        public ushort Ang { get; set; }
        public P_PhaseAng Copy() => (P_PhaseAng)MemberwiseClone();
    }

    /// <summary>Memory bookkeeping: Valid, the device's 16-bit mask of used memories, sets one flag
    /// per memory in Valids, bit 15 = memory 0 (MSB first, as AppCommon.UInt16ToByteArr).</summary>
    public class P_Info
    {
        public byte StartUp { get; set; }
        public byte Current { get; set; }
        /// <summary>
        /// The Valid setter writes indexes 0 to 15, so replacing Valids with a shorter array makes
        /// that setter throw IndexOutOfRangeException.
        /// </summary>
        public byte[] Valids { get; set; } = new byte[16];
        /// <summary>
        /// Write-only: the mask cannot be read back, and only Valids keeps it.
        /// </summary>
        public ushort Valid
        {
            set
            {
                // Shift binds tighter than &, so this is (value >> (15 - i)) & 1. For 0x8001, i =
                // 0 shifts by 15 and gives 1, and i = 15 shifts by 0 and gives 1; every other flag
                // is 0.
                for (int i = 0; i < 16; i++)
                    Valids[i] = (byte)(value >> (15 - i) & 1);
            }
        }
    }
}
