using System;

namespace GarnoNo
{
    /// <summary>
    /// 曲线头类
    /// </summary>
    public class CurveHead
    {
        /// <summary>
        /// PEQ类型
        /// </summary>
        public const Byte PEQ_TYPE_PEQ = 0;
        public const Byte PEQ_TYPE_LOWSLV = 1;
        public const Byte PEQ_TYPE_HIGHSLV = 2;
        public const Byte PEQ_TYPE_ALLPASS1 = 3;
        public const Byte PEQ_TYPE_ALLPASS2 = 4;
        public const int HLP_TYPE_H = 0;
        public const int HLP_TYPE_L = 1;

        #region 滤波器阶数
        /// <summary>
        /// Slope codes are not ordered by steepness, so compare them only for equality, never by
        /// range.
        /// </summary>
        public const int BW_06 = 0;//6dB的BW
        public const int BW_12 = 2;//12dB的BW
        public const int BW_18 = 5;//18dB的BW
        public const int BW_24 = 7;//24dB的BW
        public const int BW_30 = 16;//30dB的BW
        public const int BW_36 = 10;//36dB的BW
        public const int BW_42 = 17;//42dB的BW
        public const int BW_48 = 13;//48dB的BW

        public const int BL_06 = 1;//6dB的Bil
        public const int BL_12 = 3;//12dB的Bil
        public const int BL_18 = 6;//18dB的Bil
        public const int BL_24 = 8;//24dB的Bil
        public const int BL_30 = 18;//30dB的Bil
        public const int BL_36 = 11;//36dB的Bil
        public const int BL_42 = 19;//42dB的Bil
        public const int BL_48 = 14;//48dB的Bil


        /// <summary>
        /// Linkwitz codes start at 12 dB; there is no 6 dB entry.
        /// </summary>
        public const int LK_12 = 4;//12dB的linkwitze
        public const int LK_18 = 20;//18dB的linkwitze
        public const int LK_24 = 9;//24dB的linkwitze
        public const int LK_30 = 21;//30dB的linkwitze
        public const int LK_36 = 12;//36dB的linkwitze
        public const int LK_42 = 22;//42dB的linkwitze
        public const int LK_48 = 15;//48dB的linkwitze
        #endregion
        /// <summary>
        /// 曲线起点
        /// </summary>
        public static double CurveDotStart = Math.Log10(20);
        /// <summary>
        /// 曲线终点
        /// </summary>
        public static double CurveDotEnd = Math.Log10(22000);
        /// <summary>
        /// 采样率
        /// </summary>
        public static double Fs = 48000.0;
        /// <summary>
        /// PI
        /// </summary>
        public static double Pi = 3.141592653589793;
    }
}
