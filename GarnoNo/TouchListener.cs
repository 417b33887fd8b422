#if ANDROID
using Android.Views;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

namespace GarnoNo
{
    /// <summary>
    /// Forwards Android touch events on one view to the owning TouchGraphicsView.
    /// </summary>
    public class TouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        private readonly TouchGraphicsView _graphicsView;

        public TouchListener(TouchGraphicsView graphicsView)
        {
            _graphicsView = graphicsView;
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            // Android reports pixels; dividing by density converts them to MAUI units. For
            // example, 300 px at density 2.0 gives 150.
            double density = DeviceDisplay.Current.MainDisplayInfo.Density;
            Point point = new Point(e.GetX() / density, e.GetY() / density);

            // Action includes pointer-index bits, so secondary-finger events do not match these
            // cases and are ignored.
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    _graphicsView.OnTouchDown(point);
                    break;
                case MotionEventActions.Move:
                    _graphicsView.OnTouchMove(point);
                    break;
                case MotionEventActions.Up:
                    _graphicsView.OnTouchUp(point);
                    break;
                case MotionEventActions.Cancel: // 取消触摸，应当做与抬手一样的终止处理
                    _graphicsView.OnTouchUp(point);
                    break;
            }
            // Returning true consumes the gesture so that later move and up events keep arriving.
            return true;
        }
    }
}
#endif
