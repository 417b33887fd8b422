/*
 * Plain holders for device-wide settings and readings, each made of byte, short or ushort fields.
 * Most have a Copy that returns a member-wise clone, which is a full copy because their fields are
 * value types. M_SrcVols instead clones its Vols array, so the copy does not share it. M_Info,
 * M_Pw, M_Fc, M_State, M_Clip and M_Vol have no Copy.
 */
using System.Text;

namespace DevOpt
{
    public class M_Info
    {
        public ushort ProId { get; set; }
        public byte Addr { get; set; }
        public byte Ver1 { get; set; }
        public byte Ver2 { get; set; }
        public byte Ver3 { get; set; }
        public byte Year { get; set; }
        public byte Month { get; set; }
        public byte Date { get; set; }
        /// <summary>
        /// Joins the three version bytes with dots in decimal, e.g. 1, 2 and 10 give "1.2.10";
        /// Year, Month and Date take no part.
        /// </summary>
        public string FirVer() => $"{Ver1}.{Ver2}.{Ver3}";
    }

    public class M_Pw
    {
        /// <summary>
        /// GetPw decodes the whole array and then trims zero bytes from both ends only, so a zero
        /// byte inside the text stays in the string.
        /// </summary>
        public byte[] PwChars { get; set; } = new byte[8];
        /// <summary>The password as text: UTF-8 without the zero padding ("" when unset).</summary>
        public string GetPw() => Encoding.UTF8.GetString(PwChars).Trim('\0');
    }

    public class M_Gain
    {
        public short Gain { get; set; }
        public byte Mute { get; set; }
        public byte Phase { get; set; }
        public M_Gain Copy() => (M_Gain)MemberwiseClone();
    }

    public class M_Booster
    {
        public byte Index { get; set; }
        public short Value { get; set; }
        public M_Booster Copy() => (M_Booster)MemberwiseClone();
    }

    public class M_RemDelay
    {
        public short TimeOn { get; set; }
        public short TimeOff { get; set; }
        public M_RemDelay Copy() => (M_RemDelay)MemberwiseClone();
    }

    public class M_NoiseGate
    {
        public short Thd { get; set; }
        public byte Bypass { get; set; }
        public M_NoiseGate Copy() => (M_NoiseGate)MemberwiseClone();
    }

    public class M_InSrc
    {
        public byte InSrc1 { get; set; }
        public byte InSrc2 { get; set; }
        public M_InSrc Copy() => (M_InSrc)MemberwiseClone();
    }

    public class M_SrcVols
    {
        public short[] Vols { get; set; }
        /// <summary>
        /// A null Vols gives a copy whose Vols is also null rather than throwing.
        /// </summary>
        public M_SrcVols Copy() => new M_SrcVols { Vols = (short[])Vols?.Clone() };
    }

    public class M_SrcAtten
    {
        public byte Value { get; set; }
        public M_SrcAtten Copy() => (M_SrcAtten)MemberwiseClone();
    }

    public class M_AsternVol
    {
        public byte Vol { get; set; }
        public M_AsternVol Copy() => (M_AsternVol)MemberwiseClone();
    }

    public class M_SubVol
    {
        public short Vol { get; set; }
        public M_SubVol Copy() => (M_SubVol)MemberwiseClone();
    }

    /// <summary>Front-panel key learning: the 2-byte state of each of 16 keys.</summary>
    public class M_Fc
    {
        /// <summary>
        /// Sixteen entries by default; the setter can replace the array with one of any length.
        /// </summary>
        public ushort[] BtnStates { get; set; } = new ushort[16];
    }

    public class M_State
    {
        public byte State { get; set; }
    }

    public class M_Clip
    {
        public byte State { get; set; }
    }

    public class M_Vol
    {
        public ushort Vol { get; set; }
    }
}
