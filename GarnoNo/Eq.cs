using System;

namespace GarnoNo
{
    /// <summary>
    /// 参量EQ
    /// </summary>
    public class Eq
    {
        /// <summary>
        /// 中心频率
        /// </summary>
        public double Fc;
        /// <summary>
        /// 增益
        /// </summary>
        public float Gain;
        /// <summary>
        /// Q值
        /// </summary>
        public float Q;
        /// <summary>
        /// 0: peq; 1: ls; 2: hs; 3: all pass1; 4: all pass2
        /// </summary>
        public Byte Type;
        /// <summary>
        /// Clone copies these bytes too, so a copy keeps the bypass flag and the reserved values.
        /// </summary>
        public Byte Bypass;
        public Byte Unused1;
        public Byte Unused2;

        /// <summary>
        /// Every field is a value type, so the copy shares no state with the original.
        /// </summary>
        public Eq Clone()
        {
            Eq Eqs = new Eq();
            {
                Eqs.Gain = Gain;
                Eqs.Bypass = Bypass;
                Eqs.Fc = Fc;
                Eqs.Q = Q;
                Eqs.Type = Type;
                Eqs.Unused1 = Unused1;
                Eqs.Unused2 = Unused2;
            }
            return Eqs;
        }
    }
}
