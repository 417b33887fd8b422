using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System;
using System.Linq;

namespace GarnoNo
{
    /// <summary>
    /// The editable EQ graph: EqShow plus touch editing. Pressing on or near a drawn point selects
    /// it (Type 0 = EQ band, 1 = high-pass, 2 = low-pass) and raises PressedCallback; dragging
    /// moves it on the scales EqShow draws and raises ValueChanged; a press and release on no
    /// point raises ClickedCallback.
    /// </summary>
    public class EqList : EqShow
    {
        public event EventHandler<CurveEventArgs> ValueChanged;
        public event EventHandler<CurveEventArgs> ClickedCallback;
        public event EventHandler<CurveEventArgs> PressedCallback;
        /// <summary>
        /// Raised once, when the first size allocation has laid out the scales.
        /// </summary>
        public event EventHandler<CurveEventArgs> InitiCallback;

        /// <summary>
        /// The ScrollView holding the graph.
        /// </summary>
        public ScrollView Slv { get; set; }

        public EqList()
        {
            TouchDown += onTouchDown;
            TouchMove += onTouchMove;
            TouchUp += onTouchUp;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            bool wasInit = _isinit;
            base.OnSizeAllocated(width, height);
            if (!wasInit && _isinit)
                InitiCallback?.Invoke(this, new CurveEventArgs(-1, -1));
        }

        /// <summary>
        /// The x pixel of a frequency, as setEq places a band there.
        /// </summary>
        public float GetOffsetX(float fc)
        {
            return TableLeft + ((float)Math.Log10(fc) - 1f) * _offsetX - _pStepList[0];
        }

        /// <summary>
        /// Adds an overlay filter pair (high-pass, low-pass) under key, for SetOtherHlp to fill.
        /// </summary>
        public void AddHlpList(int key)
        {
            AddHlpList(key, new[] { new Hlp { Type = CurveHead.HLP_TYPE_H, Bypass = 1, Fc = 20 }, new Hlp { Type = CurveHead.HLP_TYPE_L, Bypass = 1, Fc = 20000 } });
        }

        private void onTouchDown(object sender, Point p)
        {
            // The nearest drawn point within one marker width is taken.
            var items = (IsDrawItem ? EqItems : Enumerable.Empty<Item>()).Concat(IsDrawHlpItem ? HlpItems : Enumerable.Empty<Item>());
            Item hit = items.Where(i => i.Visible && p.Distance(new Point(i.X, i.Y)) <= EqWidth)
                .OrderBy(i => p.Distance(new Point(i.X, i.Y))).FirstOrDefault();
            SelectItem = hit;
            if (hit == null)
                return;
            _seletType = hit.Type;
            if (hit.Type == 0)
            {
                _currEqIndex = hit.Index;
                _isEqDown = true;
            }
            else
            {
                _isHlpDown = true;
            }
            HoldScroll(true);
            Invalidate();
            PressedCallback?.Invoke(this, new CurveEventArgs(hit.Type, hit.Index));
        }

        private void onTouchMove(object sender, Point p)
        {
            if (!_isEqDown && !_isHlpDown)
                return;
            // Inverse of setEq's x mapping, kept on the 20 Hz .. 20 kHz axis.
            float fc = Math.Clamp((float)Math.Pow(10, (p.X - TableLeft + _pStepList[0]) / _offsetX + 1), 20f, 20000f);
            if (_isEqDown)
            {
                Eq eq = MainPeqList[_currEqIndex];
                // Inverse of setEq's y mapping, kept within the allowed gain.
                float gain = _maxTickGain - (float)(p.Y - TableTop) * Math.Abs(_maxTickGain - _minTickGain) / _tableHeight;
                // OprateType 1 is the fixed-frequency graph (Pg005's labelled bands): gain only.
                setEq(_currEqIndex, eq.Type, OprateType == 1 ? (float)eq.Fc : fc, Math.Clamp(gain, _minGain, _maxGain), eq.Q, eq.Bypass);
            }
            else
            {
                Hlp hlp = MainHLpList[SelectItem.Type - 1];
                setHlp(SelectItem.Type, fc, (byte)hlp.Slope, hlp.Bypass);
            }
            ValueChanged?.Invoke(this, new CurveEventArgs(SelectItem.Type, SelectItem.Index));
        }

        private void onTouchUp(object sender, Point p)
        {
            if (SelectItem == null)
            {
                ClickedCallback?.Invoke(this, new CurveEventArgs(-1, -1));
                return;
            }
            _isEqDown = false;
            _isHlpDown = false;
            HoldScroll(false);
        }
    }
}
