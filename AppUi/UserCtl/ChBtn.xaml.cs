/*
 * Combines a button and a check control from the XAML part into one control, passing text, colours
 * and visibility through to them and re-raising their events with itself as sender.
 */
namespace AppUi.UserCtl;

public partial class ChBtn
{
    /// <summary>
    /// Only stored and returned; no code shown here uses it.
    /// </summary>
    string _channel = "Out0";

    public ChBtn()
    {
        InitializeComponent();
    }

    public Color ChkColor {
        get { return chk.Color; }
        set {
            chk.Color = value;
        }
    }

    public string Text {
        get { return btn.Text; }
        set { btn.Text = value; }
    }

    public Brush BackColor
    {
        get { return btn.Background; }
        set { btn.Background = value; }
    }

    public Color TextColor
    {
        get { return btn.TextColor; }
        set { btn.TextColor = value; }
    }

    public string Channel
    {
        get { return _channel; }
        set
        {
            _channel = value;
        }
    }

    public bool ChkIsVisible
    {
        get { return chk.IsVisible; }
        set
        {
            chk.IsVisible = value;
            // Hiding the check also zeroes the button's padding, and showing it again does not
            // restore it.
            if (!chk.IsVisible)
                btn.Padding = 0;
        }
    }

    public bool IsChecked
    {
        get { return chk.IsChecked; }
    }

    public event EventHandler<EventArgs> Clicked;

    void btn_Pressed(object sender, EventArgs e)
    {
        Clicked?.Invoke(this, e);
    }

    public event EventHandler<EventArgs> CheckedChanged;

    void chk_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        // The original args are passed on, so handlers can cast them back to
        // CheckedChangedEventArgs.
        CheckedChanged?.Invoke(this, e);
    }
}
