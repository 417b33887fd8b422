using System;
using Android.Views;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace GarnoNo
{
    /// <summary>
    /// A GraphicsView that raises down, move and up events in device-independent units. It works
    /// only on Android, where a native touch listener is attached.
    /// </summary>
    public class TouchGraphicsView : GraphicsView
    {
        public event EventHandler<Point> TouchDown;
        public event EventHandler<Point> TouchMove;
        public event EventHandler<Point> TouchUp;
        int n;
        public TouchGraphicsView()
        {
            // The native view exists only once a handler is assigned, so the listener is attached
            // on HandlerChanged rather than in the constructor.
            this.HandlerChanged += OnHandlerChanged;
        }

        private void OnHandlerChanged(object sender, EventArgs e)
        {
            // Runs again on every handler change; when the handler is removed, PlatformView is
            // null and nothing is attached.
            if (this.Handler?.PlatformView is Android.Views.View pfView)
            {
                pfView.SetOnTouchListener(new TouchListener(this));
            }
        }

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
    }

    /// <summary>
    /// Touch events pass a bare Point, not this type.
    /// </summary>
    public class TouchEventArgs(Point position) : EventArgs
    {
        public Point Position { get; } = position;
    }
}
