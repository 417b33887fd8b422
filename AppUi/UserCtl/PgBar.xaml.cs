/*
 * Draws a horizontal level bar on its own canvas and lets the user drag it to change the value
 * between Min and Max. The control is its own IDrawable, so Draw runs after each Invalidate from
 * Value, from size changes and from touch moves. Touch down records the starting X. Each move
 * converts the pixel distance since the last point into value units, clamps the result and raises
 * ValueChanged. Optional parameter, value and percent labels are painted over the fill.
 */
using System;

using GarnoNo;

using M = Microsoft.Maui.Graphics;
using Font = Microsoft.Maui.Graphics.Font;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace AppUi.UserCtl
{
    public class PgBar : TouchGraphicsView, IDrawable
    {
        bool _isdown;
        float _value = 0;
        float _x;
        bool _showValText = false;
        bool _showPecText = false;
        bool _showParText = false;
        /// <summary>
        /// With the defaults the range runs from -60 to 15, a span of 75 units.
        /// </summary>
        float _min = -60;
        float _max = 15;
        Color _valColor = Color.FromRgb(82, 82, 82);
        float _fnsize = 16;
        string _unit = "";
        Color _textColor = Colors.White;

        string _parText = "";
        public PgBar()
        {
            Drawable = this;
            TouchDown += TouchDownEx;
            TouchUp += TouchUpEx;
            TouchMove += TouchMoveEx;
        }

        public string ParText
        {
            get
            {
                return _parText;
            }

            set
            {
                _parText = value;
            }
        }

        public bool ShowValText
        {
            get
            {
                return _showValText;
            }

            set
            {
                _showValText = value;
            }
        }

        public bool ShowPecText
        {
            get
            {
                return _showPecText;
            }

            set
            {
                _showPecText = value;
            }
        }

        public bool ShowParText
        {
            get
            {
                return _showParText;
            }

            set
            {
                _showParText = value;
            }
        }

        public string Unit
        {
            get
            {
                return _unit;
            }

            set
            {
                _unit = value;
            }
        }

        public float Value
        {
            get
            {
                return _value;
            }

            set
            {
                _value = value;
                // Setting Value in code repaints the bar but does not raise ValueChanged; only
                // dragging raises it.
                Invalidate();
            }
        }

        public float Min
        {
            get
            {
                return _min;
            }

            set
            {
                _min = value;
            }
        }

        public float Max
        {
            get
            {
                return _max;
            }

            set
            {
                _max = value;
            }
        }

        public float FnSize
        {
            get
            {
                return _fnsize;
            }

            set
            {
                _fnsize = value;
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            Invalidate();
        }


        public void Draw(ICanvas canvas, RectF dirtyRect)
        {
            float cha = _max - _min;
            // The fill width is the value's distance from Min as a fraction of the span; with the
            // defaults and a value of 0 it is 60/75, or 0.8 of Width.
            float val_width = (float)(Math.Abs(_value - _min) / cha * Width);

            M.RectF rt = new RectF(0, 0, val_width, (float)Height);
            canvas.FillColor = _valColor;
            canvas.FillRectangle(rt);

            canvas.FontSize = _fnsize;
            canvas.FontColor = _textColor;

            if (_showParText && _parText!= "")
            {
                M.SizeF size = canvas.GetStringSize(_parText, Font.Default, _fnsize + 2, M.HorizontalAlignment.Left, M.VerticalAlignment.Center);
                // The parameter label sits 5 units from the left edge, centred vertically with a
                // 1-unit upward nudge and 2 extra units of height.
                canvas.DrawString(_parText, 5, (float)(Height - size.Height) / 2f - 1, size.Width, size.Height + 2, M.HorizontalAlignment.Right, M.VerticalAlignment.Center);
            }
            if (_showValText)
            {
                // The value is rounded to a whole number and Unit is appended, so 12.6 becomes
                // "13" followed by the unit text.
                string text = _value.ToString("0") + _unit;
                M.SizeF size = canvas.GetStringSize(text, Font.Default, _fnsize + 2, M.HorizontalAlignment.Center, M.VerticalAlignment.Center);
                canvas.DrawString(text, (float)(Width - size.Width) / 2f, (float)(Height - size.Height) / 2f - 1, size.Width, size.Height + 2, M.HorizontalAlignment.Right, M.VerticalAlignment.Center);

            }

            if (_showPecText)
            {
                // Shows the percentage of the range covered; with the defaults a value of 0 gives
                // "80%", Min gives "0%" and Max gives "100%".
                string text = ((_value - _min) / (_max - _min) * 100).ToString("0") + "%";
                M.SizeF size = canvas.GetStringSize(text, Font.Default, _fnsize + 2, M.HorizontalAlignment.Right, M.VerticalAlignment.Center);
                // The percent label is right-aligned, inset from the right edge by half the
                // control's height.
                canvas.DrawString(text, (float)(Width - size.Width - Height / 2), (float)(Height - size.Height) / 2f - 1, size.Width, size.Height + 2, M.HorizontalAlignment.Right, M.VerticalAlignment.Center);
            }
        }

        public event EventHandler<EventArgs> ValueChanged;

        void TouchMoveEx(object sender, M.Point e)
        {
            // Gives value units per pixel; with the default span across 300 pixels this is 0.25,
            // so a 40-pixel drag moves the value by 10.
            float v_fw = (float)((_max - _min) / Width);
            float dx = ((float)e.X - _x) * v_fw;

            // A step that would pass either bound sets the value to that bound instead of adding
            // the step.
            if (_value + dx > _max)
            {
                _value = _max;
            }
            else if (_value + dx < _min)
            {
                _value = _min;
            }
            else
            {
                _value += dx;
            }
            // Moving the reference X to the current point means each move adds only the change
            // since the previous event.
            _x = (float)e.X;
            Invalidate();
            ValueChanged?.Invoke(this, new EventArgs());
        }

        void TouchUpEx(object sender, M.Point e)
        {
            _isdown = false;
        }

        void TouchDownEx(object sender, M.Point e)
        {
            _isdown = true;
            // Storing the touch point makes the first move measure from where the finger went
            // down.
            _x = (float)e.X;
        }
    }
}
