#nullable disable
namespace GarnoNo;

#if ANDROID
using Android.Views;
using Android.Views.Animations;
#endif
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;
using System;

/// <summary>
///     An ImageButton that provides Android platform-specific touch event handling.
/// </summary>
public class TouchImageButton : ImageButton
{
    /// <summary>
    ///     Occurs when the button is initially touched (finger down).
    /// </summary>
    public event EventHandler<Microsoft.Maui.Graphics.Point> TouchDown;

    /// <summary>
    ///     Occurs when the finger moves across the button while it is pressed.
    /// </summary>
    public event EventHandler<Microsoft.Maui.Graphics.Point> TouchMove;

    /// <summary>
    ///     Occurs when the finger is lifted from the button (normal release).
    /// </summary>
    public event EventHandler<Microsoft.Maui.Graphics.Point> TouchUp;

    /// <summary>
    ///     Occurs when the touch sequence is cancelled (e.g., by the system or parent layout).
    /// </summary>
    public event EventHandler<Microsoft.Maui.Graphics.Point> TouchCancel;

#if ANDROID
    /// <summary>
    ///     Called when the underlying platform handler is changed.
    ///     Attaches the Android touch listener to the native view.
    /// </summary>
    protected override void OnHandlerChanged()
    {
        // The base call runs first so Handler reflects the new handler; when the handler is
        // removed PlatformView is null and no listener is attached.
        base.OnHandlerChanged();

        // Attach native touch listener when platform view is available
        (Handler?.PlatformView as Android.Views.View)?.SetOnTouchListener(new TouchListener(this));
    }
#else
    /// <summary>
    ///     Off Android, ImageButton's own Pressed and Released carry no position, so the centre
    ///     of the button (device-independent units, as on Android) is passed.
    /// </summary>
    public TouchImageButton()
    {
        Pressed += (s, e) => InvokeTouchEvent(new Point(Width / 2, Height / 2), TouchAction.Down);
        Released += (s, e) => InvokeTouchEvent(new Point(Width / 2, Height / 2), TouchAction.Up);
    }
#endif

    /// <summary>
    ///     Invokes the appropriate touch event with the given screen position.
    /// </summary>
    /// <param name="rawPoint">
    ///     The touch position in device-independent units (relative to the screen or window).
    /// </param>
    /// <param name="action">The type of touch action that occurred.</param>
    private void InvokeTouchEvent(Microsoft.Maui.Graphics.Point rawPoint, TouchAction action)
    {
        // Defensive check — skip invalid sizes
        if (Width <= 0 || Height <= 0)
            return;

        // The event argument is the raw point passed in; it is not converted into this control's
        // coordinate space here.
        switch (action)
        {
            // Handlers are read once through the null-conditional invoke, so a Down with no
            // subscribers is silently dropped.
            case TouchAction.Down:
                TouchDown?.Invoke(this, rawPoint);
                break;

            case TouchAction.Move:
                TouchMove?.Invoke(this, rawPoint);
                break;

            case TouchAction.Up:
                TouchUp?.Invoke(this, rawPoint);
                break;

            case TouchAction.Cancel:
                TouchCancel?.Invoke(this, rawPoint);
                break;
        }
    }

#if ANDROID
    /// <summary>
    ///     Native Android touch listener wrapper.
    ///     Bridges Android <see cref="MotionEventActions" /> into MAUI touch events.
    /// </summary>
    private class TouchListener : Java.Lang.Object, Android.Views.View.IOnTouchListener
    {
        /// <summary>
        /// Holding the control strongly ties its lifetime to the Java listener registered on the
        /// native view.
        /// </summary>
        private readonly TouchImageButton _view;

        /// <summary>
        ///     Creates a new touch listener instance for the given <see cref="TouchImageButton" />.
        /// </summary>
        /// <param name="view">The <see cref="TouchImageButton" /> to handle touch events for.</param>
        public TouchListener(TouchImageButton view)
        {
            _view = view;
        }

        /// <summary>
        ///     Handles native Android touch events and converts them into MAUI touch actions.
        /// </summary>
        /// <param name="v">The native Android view receiving the event.</param>
        /// <param name="e">The Android motion event describing the touch action.</param>
        /// <returns>
        ///     <see langword="false" /> so the event continues to propagate to other Android views
        ///     (e.g. containers or gesture detectors).
        /// </returns>
        public bool OnTouch(Android.Views.View v, MotionEvent e)
        {
            // Events arriving before layout gives the control a size are ignored, and returning
            // false still leaves them to other views.
            if (e == null || _view.Width <= 0 || _view.Height <= 0 || v == null)
                return false;

            // GetX and GetY are in physical pixels relative to v; dividing by density gives
            // device-independent units, e.g. 300 px at density 2.5 becomes 120.
            var density = DeviceDisplay.Current.MainDisplayInfo.Density;
            var position = new Microsoft.Maui.Graphics.Point(e.GetX() / density, e.GetY() / density);

            // ActionMasked strips the pointer index bits, so PointerDown and PointerUp from extra
            // fingers match none of these cases and are dropped.
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    _view.InvokeTouchEvent(position, TouchAction.Down);
                    break;

                case MotionEventActions.Move:
                    _view.InvokeTouchEvent(position, TouchAction.Move);
                    break;

                case MotionEventActions.Up:
                    _view.InvokeTouchEvent(position, TouchAction.Up);
                    break;

                // Cancel must be forwarded so handlers can end a drag the parent took over;
                // otherwise a Down would never be paired with an end.
                case MotionEventActions.Cancel:
                    _view.InvokeTouchEvent(position, TouchAction.Cancel);
                    break;
            }

            // Return false so the event continues propagating (important for drag gestures)
            return false;
        }
    }
#endif

    /// <summary>
    ///     Represents the type of touch interaction detected by the button.
    /// </summary>
    private enum TouchAction
    {
        /// <summary>Finger touched the button.</summary>
        Down,

        /// <summary>Finger moved while touching the button.</summary>
        Move,

        /// <summary>Finger lifted off the button.</summary>
        Up,

        /// <summary>Touch was cancelled (system or parent intercepted).</summary>
        Cancel
    }
}
