using Microsoft.Maui.Graphics;
using GarnoNo;
#if ANDROID
using Android.Views;
#endif
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics.Platform;
using Microsoft.Maui.Platform;
using System.Reflection;
using IImage = Microsoft.Maui.Graphics.IImage;

namespace AppUi.UserCtl
{
    public class TrackBar : TouchGraphicsView, IDrawable
    {
        bool _isdown;
        /// <summary>
        /// Default range is -60 to 15, a span of 75 units.
        /// </summary>
        float _min = -60f, _max = 15;
        float _value;
        Color _trackColor = Color.FromRgb(0,0,0);
        Color _progressColor = Color.FromRgb(255, 255, 255);
        float _trackHeight = 10;
        private IImage _thumbImage;
        private SizeF _thumbSize = new(10, 10);
        float _x;
        /// <summary>
        /// Thumb bounds from the last Draw; TouchDown uses them as the hit area.
        /// </summary>
        RectF _tbRc;
        ScrollView _slv;
        public TrackBar()
        {
            Drawable = this;
            TouchDown += TouchDownEx;
            TouchUp += TouchUpEx;
            TouchMove += TouchMoveEx;            
        }

        public Color TrackColor { get=>_trackColor; set=>_trackColor = value; }
        public Color ProgressColor { get => _progressColor; set => _progressColor = value; }
        public float TrackHeight { get => _trackHeight; set => _trackHeight = value; }
        public float Value { get => _value; set { _value = value;  Invalidate(); } }
        public float Minimum { get => _min; set => _min = value; }
        public float Maximum { get => _max; set => _max = value; }
        public SizeF ThumbSize { get => _thumbSize; set => _thumbSize = value; }
        public ScrollView Slv { get => _slv; set => _slv = value; }
        protected override void OnSizeAllocated(double width, double height)
        {         
            base.OnSizeAllocated(width, height);
            // Reloaded on every size change; null if the embedded track.png is not found under the
            // assembly name.
            _thumbImage = LoadImage();
            Invalidate();
        }
        private IImage LoadImage()
        {
            var assembly = GetType().GetTypeInfo().Assembly;
            var resourceName = assembly.GetName().Name + ".Resources.Images.track.png";
            using var stream = assembly.GetManifestResourceStream(resourceName);
            return stream != null
                ? PlatformImage.FromStream(stream, ImageFormat.Png)
                : null;
        }
        public void Draw(ICanvas canvas, RectF dirtyRect)
        {            
            RectF trackBounds = new(0, (dirtyRect.Height - _trackHeight) / 2, dirtyRect.Width, _trackHeight);
            canvas.FillColor = _trackColor;
            canvas.FillRoundedRectangle(trackBounds, _trackHeight / 2);
            var sz = _max - _min;
            // Maps the value to pixels: with range -60..15 and value 0, cp = 60/75 of the width,
            // 240 on a 300-wide view.
            var cp = (float)(Math.Abs(_value - _min) / sz * Width);
            RectF progressBounds = new(0, (dirtyRect.Height - _trackHeight) / 2, cp, _trackHeight);
            canvas.FillColor = _progressColor;
            canvas.FillRoundedRectangle(progressBounds, _trackHeight / 2);
            // The thumb's right edge sits at the value position, kept at least 0 so it stays
            // inside the view near the minimum.
            float x = cp - _thumbSize.Width;
            if(x<0) x=0;
            float y = (dirtyRect.Height - _thumbSize.Height) / 2;
            _tbRc = new(x, y, _thumbSize.Width, _thumbSize.Height);
            // 绘制拇指 (图片)
            canvas.DrawImage(_thumbImage, x,y,_thumbSize.Width,_thumbSize.Height);
        }
        /// <summary>
        /// Raised only while dragging; setting Value does not raise it.
        /// </summary>
        public event EventHandler<EventArgs> ValueChanged;
        private void TouchMoveEx(object sender, Point e)
        {
            if (_isdown)
            {
                // Stops the parent, for example a ScrollView, from taking the gesture while the
                // thumb is dragged.
#if ANDROID
                if (Handler.PlatformView is Android.Views.View view)
                {
                    if (view.Parent != null)
                        view.Parent.RequestDisallowInterceptTouchEvent(true);
                }
#endif
                // Units per pixel; a 300-wide view with range 75 gives 0.25, so a 40 px move
                // changes the value by 10.
                float sv = (float)((_max - _min) / Width);
                float dx = ((float)e.X - _x) * sv;
                // Clamps the result to Minimum..Maximum.
                if (_value + dx > _max)
                    _value = _max;
                else if (_value + dx < _min)
                    _value = _min;
                else
                    _value += dx;
                // Deltas are measured from the last move, not from the touch-down point.
                _x = (float)e.X;
                Invalidate();
                ValueChanged?.Invoke(this, new EventArgs());
            }
            else
            {
#if ANDROID
                if (Handler.PlatformView is Android.Views.View view)
                {
                    if (view.Parent != null)
                        view.Parent.RequestDisallowInterceptTouchEvent(false);
                }
#endif
            }
        }
        private void TouchUpEx(object sender, Point e)
        {
            _isdown = false;
            // Lets the parent intercept touches again once the finger lifts.
#if ANDROID
            if (Handler.PlatformView is Android.Views.View view)
            {
                if (view.Parent != null)
                    view.Parent.RequestDisallowInterceptTouchEvent(false);
            }
#endif
        }
        private void TouchDownEx(object sender, Point e)
        {
            // A drag only starts when the touch lands on the thumb; touching the bare track does
            // nothing.
            if (!_tbRc.Contains((PointF)e)) return;
            _isdown = true;
            _x = (float)e.X;
        }

    }
}
