using System;
#if ANDROID
using Android.Views;
#endif
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace GarnoNo
{
    /// <summary>
    /// A GraphicsView that raises down, move and up events in device-independent units. On Android
    /// a native touch listener is attached; elsewhere GraphicsView's own interactions feed them.
    /// </summary>
    public class TouchGraphicsView : GraphicsView
    {
        public event EventHandler<Point> TouchDown;
        public event EventHandler<Point> TouchMove;
        public event EventHandler<Point> TouchUp;
        int n;
        public TouchGraphicsView()
        {
#if ANDROID
            // The native view exists only once a handler is assigned, so the listener is attached
            // on HandlerChanged rather than in the constructor.
            this.HandlerChanged += OnHandlerChanged;
#else
            // The interaction points are already in this view's device-independent units.
            StartInteraction += (s, e) => OnTouchDown(e.Touches[0]);
            DragInteraction += (s, e) => OnTouchMove(e.Touches[0]);
            EndInteraction += (s, e) => OnTouchUp(e.Touches[0]);
#endif
        }

#if ANDROID
        private void OnHandlerChanged(object sender, EventArgs e)
        {
            // Runs again on every handler change; when the handler is removed, PlatformView is
            // null and nothing is attached.
            if (this.Handler?.PlatformView is Android.Views.View pfView)
            {
                pfView.SetOnTouchListener(new TouchListener(this));
            }
        }
#endif

        internal void OnTouchDown(Point point)
        {
            TouchDown?.Invoke(this, point);
        }

        internal void OnTouchMove(Point point)
        {
            n++;
            TouchMove?.Invoke(this, point);
        }

        internal void OnTouchUp(Point point)
        {
            TouchUp?.Invoke(this, point);
        }

        ScrollOrientation? _slvOrientation;
        /// <summary>
        /// Keeps slv, the ScrollView holding this view, from taking the gesture while a touch is held
        /// (hold) and gives it back on release. On Android the native parent is told not to intercept:
        /// Orientation Neither would move the content to another native parent mid-touch and cancel
        /// the drag. Elsewhere slv stops scrolling and gets its orientation back.
        /// </summary>
        protected void HoldScroll(ScrollView slv, bool hold)
        {
#if ANDROID
            (Handler?.PlatformView as Android.Views.View)?.Parent?.RequestDisallowInterceptTouchEvent(hold);
#else
            if (slv == null || hold == (_slvOrientation != null)) return;
            if (hold) _slvOrientation = slv.Orientation;
            slv.Orientation = hold ? ScrollOrientation.Neither : _slvOrientation.Value;
            if (!hold) _slvOrientation = null;
#endif
        }
    }

    /// <summary>
    /// Touch events pass a bare Point, not this type.
    /// </summary>
    public class TouchEventArgs(Point position) : EventArgs
    {
        public Point Position { get; } = position;
    }
}
