/*
 * Wraps the XAML-defined button btn in a reusable view whose Text and BackColor properties read
 * and write that button directly.
 */
namespace AppUi.UserCtl;

public partial class DownBtn : ContentView
{
    public DownBtn()
    {
        InitializeComponent();
    }
    public string Text
    {
        set
        {
            btn.Text = value;
        }
        get=>btn.Text;
    }

    public Color BackColor
    {
        set
        {
            btn.BackgroundColor = value;
        }
        get => btn.BackgroundColor;
    }

    public object Tag { set; get; }
    public event EventHandler<EventArgs> Clicked;
    private void btn_Pressed(object sender, EventArgs e)
    {
        // Passes this view rather than btn as sender, so handlers can read its Tag.
        Clicked?.Invoke(this, e);
    }
}
