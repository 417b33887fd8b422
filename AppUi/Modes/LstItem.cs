/*
 * Carries a list entry's text, byte index, input and output number strings, and an optional id.
 */
namespace AppUi.Modes;

internal class LstItem
{
    public string Text { get; set; }
    public byte Idx { get; set; }
    public string InputNum { get; set; }
    public string OutputNum { get; set; }
    public ushort? ProId { get; set; }
}
