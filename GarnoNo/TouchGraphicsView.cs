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
        int _moveCount;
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
            _moveCount++;
            TouchMove?.Invoke(this, point);
        }

        internal void OnTouchUp(Point point)
        {
            TouchUp?.Invoke(this, point);
        }

        /// <summary>
        /// Keeps the parent of this view, for example a ScrollView, from taking the gesture while a
        /// touch is held (hold) and gives it back on release.
        /// </summary>
        protected void HoldScroll(bool hold)
        {
#if ANDROID
            (Handler?.PlatformView as Android.Views.View)?.Parent?.RequestDisallowInterceptTouchEvent(hold);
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
