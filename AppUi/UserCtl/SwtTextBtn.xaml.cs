/*
 * Shows a two-state switch: a byte of 0 gives an orange ON button, and other values give a gray
 * OFF button, with the button and label swapping grid columns. Presses and taps both go through
 * SetState, which toggles the state and raises ValueChanged. OnSizeAllocated turns the border into
 * a capsule and fits the button into half of it.
 */
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;


namespace AppUi.UserCtl;

public partial class SwtTextBtn : ContentView
{
    byte _on;
    public SwtTextBtn()
    {
        InitializeComponent();
    }
    public byte On
    {
        get => _on;
        set
        {
            _on = value;
            btn_State.Background = _on == 0 ? Color.FromRgb(255, 72, 14) : Color.FromRgb(82, 82, 82);
            btn_State.Text = _on == 0 ? "ON" : "OFF";
            lbl_Text.Text = _on == 1 ? "ON" : "OFF";
            // Setting On leaves HorizontalOptions untouched and does not raise ValueChanged.
            if (_on == 0)
            {
                Grid.SetColumn(btn_State, 1);
                Grid.SetColumn(lbl_Text, 0);
            }
            else
            {
                Grid.SetColumn(btn_State, 0);
                Grid.SetColumn(lbl_Text, 1);
            }
        }
    }
    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        if (bddr is null) return;
        bddr.HeightRequest = height;
        bddr.WidthRequest = width;
        // Half the height gives fully rounded ends; a 100x40 control gets radius 20 and a 46x36
        // button with corner radius 18.
        float r = (float)height / 2;
        bddr.StrokeShape=new RoundRectangle { CornerRadius=new CornerRadius(r,r, r, r)};
        bddr.Padding = new Thickness(2.0);
        btn_State.HorizontalOptions =LayoutOptions.End;
        btn_State.VerticalOptions=LayoutOptions.Center;
        btn_State.WidthRequest=width/2-bddr.Padding.Left*2;
        btn_State.HeightRequest = height - bddr.Padding.Left * 2;
        btn_State.CornerRadius = (int)btn_State.HeightRequest/2;
    }
    public event EventHandler<EventArgs> ValueChanged;

    private void btn_State_Pressed(object sender, EventArgs e)
    {
        SetState(e);
    }
    void SetState(EventArgs e)
    {
        // Only 1 turns to 0; any other value, 0 included, turns to 1.
        if (_on == 1)
        {
            _on = 0;
            Grid.SetColumn(btn_State, 1);
            Grid.SetColumn(lbl_Text, 0);
        }
        else
        {
            _on = 1;
            Grid.SetColumn(btn_State, 0);
            Grid.SetColumn(lbl_Text, 1);
        }
        btn_State.Text = _on == 0 ? "ON" : "OFF";
        lbl_Text.Text = _on == 1 ? "ON" : "OFF";
        btn_State.Background = _on == 0 ? Color.FromRgb(255, 72, 14) : Color.FromRgb(82, 82, 82);
        btn_State.HorizontalOptions = _on == 1 ? LayoutOptions.Start : LayoutOptions.End;
        // Passes on the caller's press or tap arguments rather than new ones.
        ValueChanged?.Invoke(this, e);
    }

    private void OnTapped(object sender, TappedEventArgs e)
    {
        SetState(e);
    }
}
