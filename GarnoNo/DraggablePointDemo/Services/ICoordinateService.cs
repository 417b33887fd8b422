using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DraggablePointDemo.Services
{
    /// <summary>
    /// DisplayDensity is the factor GetScaledValue multiplies by and GetUnscaledValue divides by,
    /// so the two should round-trip, e.g. 40 at density 2.5 gives 100 and back to 40.
    /// </summary>
    public interface ICoordinateService
    {
        /// <summary>
        /// Gets the display density ratio between screen pixels and MAUI device-independent units.
        /// </summary>
        float DisplayDensity { get; }

        /// <summary>
        /// Converts screen coordinates to control coordinates.
        /// On Android, accounts for control's screen position and scales from screen pixels to DIs.
        /// </summary>
        /// <param name="control">The control whose coordinate space to convert to.</param>
        /// <param name="screenPoint">Point in screen coordinates (absolute position).</param>
        /// <returns>Point in control coordinate space relative to the control.</returns>
        PointF ScreenToControlCoordinates(VisualElement control, Point screenPoint);

        /// <summary>
        /// Converts control coordinates to screen coordinates.
        /// On Android, accounts for control's screen position.
        /// </summary>
        /// <param name="control">The control whose coordinate space to convert from.</param>
        /// <param name="controlPoint">Point in control coordinate space.</param>
        /// <returns>Point in screen coordinates (absolute position on display).</returns>
        Point ControlToScreenCoordinates(VisualElement control, PointF controlPoint);

        /// <summary>
        /// Gets a scaled dimension value based on device pixel ratio.
        /// Use this for visual element sizing. Do NOT use for touch coordinates - use ScreenToControlCoordinates instead.
        /// </summary>
        /// <param name="value">The value in device-independent units to scale.</param>
        /// <returns>The scaled value in pixels.</returns>
        float GetScaledValue(float value);

        /// <summary>
        /// Gets an unscaled dimension value based on device pixel ratio.
        /// </summary>
        /// <param name="value">The value in pixels to unscale.</param>
        /// <returns>The unscaled value in device-independent units.</returns>
        float GetUnscaledValue(float value);

        /// <summary>
        /// Initializes the service.
        /// </summary>
        void Initialize();
    }
}
