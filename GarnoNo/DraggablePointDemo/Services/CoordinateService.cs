/*
 * Converts points between an outer coordinate space and a control's local space, using the summed
 * offsets of the control and its VisualElement ancestors and a display density. On any exception
 * both conversions return the input point unconverted.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System;

namespace DraggablePointDemo.Services;

public class CoordinateService : ICoordinateService
{
    public float DisplayDensity => _displayDensity;
    /// <summary>
    /// Stays 1.0, since nothing in this class assigns it, so scaling leaves values unchanged.
    /// </summary>
    private float _displayDensity = 1.0f;

    public PointF ScreenToControlCoordinates(VisualElement control, Point screenPoint)
    {
        try
        {
            var controlPosition = GetControlScreenPosition(control);
            var density = DisplayDensity;
            
            // Screen point (150, 80) with control offset (100, 50) at density 1 gives (50, 30).
            var x = (float)(screenPoint.X - controlPosition.X) / density;
            var y = (float)(screenPoint.Y - controlPosition.Y) / density;
            
            return new PointF(x, y);
        }
        catch (Exception)
        {
            return new PointF((float)screenPoint.X, (float)screenPoint.Y);
        }
    }

    public Point ControlToScreenCoordinates(VisualElement control, PointF controlPoint)
    {
        try
        {
            var controlPosition = GetControlScreenPosition(control);
            var x = controlPosition.X + (controlPoint.X * DisplayDensity);
            var y = controlPosition.Y + (controlPoint.Y * DisplayDensity);
            
            return new Point(x, y);
        }
        catch (Exception)
        {
            return new Point(controlPoint.X, controlPoint.Y);
        }
    }

    public float GetScaledValue(float value)
    {
        return value * DisplayDensity;
    }

    public float GetUnscaledValue(float value)
    {
        return value / DisplayDensity;
    }

    public void Initialize()
    {

    }

    /// <summary>
    /// Stops at the first Parent that is not a VisualElement; summing each element's
    /// parent-relative X and Y gives its offset from that outermost element.
    /// </summary>
    private Point GetControlScreenPosition(VisualElement element)
    {
        var absoluteX = 0.0;
        var absoluteY = 0.0;
        var currentElement = element;

        while (currentElement != null)
        {
            absoluteX += currentElement.X;
            absoluteY += currentElement.Y;
            currentElement = currentElement.Parent as VisualElement;
        }

        return new Point(absoluteX, absoluteY);
    }

}
