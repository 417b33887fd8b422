/*
 * A gain control that keeps a float value in step with an integer slider, tBar, scaled by 100. It
 * shows the rounded value plus Unit in lbl_Value and picks a speaker image by value band unless
 * muted. Setting Value from code pushes the value to the slider. Moving the slider updates _value
 * and raises ValueChanged. The mute button toggles Mute and raises MuteClicked.
 */
using System.ComponentModel;
using Microsoft.Maui.Controls.Shapes;

namespace AppUi.UserCtl;

public partial class GainItem : ContentView
{
    private float _value;
    private byte _mute = 0;
    private float _maxValue=6;
    private float _minValue = -60;
    private int _places = 1;
    private string _unit = "";
    private string _channel = "Out0";

    public float MaxValue
    {
        get => _maxValue;
        set
        {
            _maxValue = value;
            // The slider works in hundredths, so 6 becomes 600; the current value is then clamped
            // down to the new limit.
            tBar.Maximum = Convert.ToInt32(_maxValue * 100);
            if (Value > _maxValue)
                Value = _maxValue;
        }
    }

    [Description("最小值"), Category("附加属性")]
    public float MinValue
    {
        get => _minValue;
        set
        {
            _minValue = value;
            // Same hundredths scaling as MaxValue, e.g. -60 becomes -6000, with the current value
            // clamped up.
            tBar.Minimum = Convert.ToInt32(_minValue * 100);
            if (Value < _minValue)
                Value = _minValue;
        }
    }

    [Description("控件滑块的值"), Category("附加属性")]
    public float Value
    {
        get => _value;
        set
        {
            _value = value;
            tBar.Value = Convert.ToInt32(_value * 100);
            var rounded = (float)Math.Round(_value, _places);
            var text = rounded + _unit;
            // Rounding a small negative value, such as -0.04 at one place, gives negative zero,
            // which prints with a minus sign; both checks show it as plain zero.
            if (text == "-0" + _unit)
                text = "0" + _unit;
            if (text == "-0.0" + _unit)
                text = "0.0" + _unit;
            lbl_Value.Text = text;
            //加载图片
            if (_mute == 0)
            {
                // Bands: at or below -40 gives spk1, above -40 up to -20 gives spk2, and above -20
                // up to MaxValue gives spk3.
                if (_value <= -40f) btn_Mute.Source = "spk1";
                if (_value > -40f && _value <= -20f) btn_Mute.Source = "spk2";
                if (_value > -20f && _value <= MaxValue) btn_Mute.Source = "spk3";
            }
        }
    }
    public short DevValue
    {
        // -12.5 gives -1250; values outside roughly ±327 overflow short and throw.
        get => Convert.ToInt16(_value * 100);
        set => Value = value / 100.0f;
    }
    public byte Mute
    {
        get => _mute;
        set
        {
            _mute = value;
            //加载图片
            if (_mute == 0)
            {
                if (_value <= -40f) btn_Mute.Source = "spk1";
                if (_value > -40f && _value <= -20f) btn_Mute.Source = "spk2";
                if (_value > -20f && _value <= MaxValue) btn_Mute.Source = "spk3";
            }
            else
                btn_Mute.Source = ImageSource.FromFile("ismute");
        }
    }

    public virtual int Places
    {
        get => _places;
        set
        {
            // Math.Round rejects negative digit counts, so these are ignored.
            if (value < 0) return;
            _places = value;
        }
    }

    public string Unit
    {
        get => _unit;
        set => _unit = value;
    }
    public new string Text { get => lbl_Text.Text; set => lbl_Text.Text = value; }
    public string Channel { get => _channel; set => _channel = value; }
    public ScrollView Slv { get => tBar.Slv; set => tBar.Slv = value; }

    public GainItem()
	{
		InitializeComponent();       
    }
    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        if (bd == null) return;
        // Half-height border with a radius of half that gives a pill shape, e.g. height 40 gives
        // 20 and radius 10.
        bd.HeightRequest = height / 2;
        var cornerRadius = (float)bd.HeightRequest / 2;
        bd.StrokeShape = new RoundRectangle()
        {
            CornerRadius = new CornerRadius(cornerRadius, cornerRadius, cornerRadius, cornerRadius),
        };
    }
    public event EventHandler MuteClicked;
    private void btn_Mute_Pressed(object sender, EventArgs e)
    {
        // Any nonzero value other than 1 becomes 1.
        if (Mute == 0x01)
            Mute = 0;
        else
            Mute = 1;
        if (MuteClicked != null)
            MuteClicked(this, new EventArgs());
    }
    public event EventHandler<EventArgs> ValueChanged;
    private void tBar_ValueChanged(object sender, EventArgs e)
    {
        // Slider hundredths are converted back and rounded to Places, e.g. -1234 with one place
        // gives -12.3; tBar is not written back.
        _value = (float)Math.Round(tBar.Value / 100f, _places);
        //加载图片
        if (_mute == 0)
        {
            if (_value <= -40f) btn_Mute.Source = "spk1";
            if (_value > -40f && _value <= -20f) btn_Mute.Source = "spk2";
            if (_value > -20f && _value <= MaxValue) btn_Mute.Source = "spk3";
        }
        var text = _value + _unit;
        if (text == "-0" + _unit)
            text = "0" + _unit;
        if (text == "-0.0" + _unit)
            text = "0.0" + _unit;
        lbl_Value.Text = text;
        if (ValueChanged != null)
            ValueChanged(this, new EventArgs());
    }
}
