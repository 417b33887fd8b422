/*
 * Holds a display text, type and slope strings, and two byte index values.
 */
namespace AppUi.Modes;

internal class HlpType
{
    public string Text { get; set; }
    public string Type { get; set; }
    public string Slope { get; set; }
    public byte EqIdx { get; set; }
    public byte McuIdx { get; set; }
}
