using System;

namespace GarnoNo
{
    /// <summary>
    /// Carries an integer type code and an index for curve events; neither value is checked.
    /// </summary>
    public class CurveEventArgs : EventArgs
    {
        /// <summary>
        /// 类型
        /// </summary>
        public int Type;
        /// <summary>
        /// 索引
        /// </summary>
        public int Index;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="tp">类型</param>
        /// <param name="idx">索引</param>
        public CurveEventArgs(int tp, int idx)
        {
            Type = tp;
            Index = idx;
        }
    }
}
