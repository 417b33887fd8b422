/*
 * A pill-shaped toggle: On picks the knob colour, orange for 1 and grey otherwise, and each size
 * allocation rebuilds the border's rounded outline and sizes the knob from the new height.
 */
namespace AppUi.UserCtl;

public partial class SwtBtn : ContentView
{
    byte _on = 1;
    public SwtBtn()
    {
        InitializeComponent();
    }
    public string Text { get => lbl_Text.Text; set => lbl_Text.Text = value; }
    public double FnSize { get => lbl_Text.FontSize; set => lbl_Text.FontSize = value; }

    public byte On
    {
        get => _on;
        set
        {
            _on = value;
            // Only exactly 1 counts as on, so 2 or 255 show the same grey as 0.
            btn_State.Background = _on == 1 ? Color.FromRgb(255, 72, 14) : Color.FromRgb(82, 82, 82);
        }
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        if(bddr == null) return;
        bddr.WidthRequest = width;
        bddr.HeightRequest = height;
        // Half the height turns each end of the border into a semicircle.
        var cornerRadius = (float)height / 2;
        bddr.StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle()
        {
            CornerRadius = new CornerRadius(cornerRadius, cornerRadius, cornerRadius, cornerRadius)
        };
        btn_State.MinimumWidthRequest = 5;
        btn_State.MinimumHeightRequest = 5;
        btn_State.HorizontalOptions = LayoutOptions.End;
        btn_State.VerticalOptions= LayoutOptions.Center;
        bddr.Padding = new Thickness(2);
        btn_State.ClearValue(WidthProperty);
        btn_State.ClearValue(HeightProperty);
        // The knob's side is the height minus three paddings: a 30-high control gives 30 - 2*3 =
        // 24, so the knob is 24 by 24 with corner radius 12, which makes it a circle.
        btn_State.WidthRequest = height - bddr.Padding.Left * 3;
        btn_State.HeightRequest = height - bddr.Padding.Left * 3;
        btn_State.CornerRadius = (int)(btn_State.HeightRequest / 2);
    }

    public event EventHandler<EventArgs>? ValueChanged;
    private void btn_State_Pressed(object sender, EventArgs e)
    {
    }

    private void OnTapped(object sender, TappedEventArgs e)
    {
        
    }
}
