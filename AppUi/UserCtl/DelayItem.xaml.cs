
/*
 * A delay control pairs a slider with minus and plus buttons. It holds a value clamped between 0
 * and MaxValue and shows it in the chosen unit. The slider works on MsToMm of the value times ten,
 * so each Value change pushes a scaled position to the slider, and slider moves convert back.
 * Holding a button starts a repeating timer that keeps stepping the value, and it speeds up to 20
 * ms ticks after one second. Release stops the timer.
 */
namespace AppUi.UserCtl;

public partial class DelayItem : ContentView
{
    float _value;
    float _maxValue = 20;
    public float MaxValue
    {
        get => _maxValue;
        set
        {
            _maxValue = value;
            // The slider maximum uses the same times-ten scale as SetVal, so the slider can reach
            // the new limit.
            tBar.Maximum = AppCommon.MsToMm(_maxValue) * 10;
            // Lowering the limit clamps the value through the Value setter, so the slider and
            // label refresh too.
            if (Value > _maxValue) Value = _maxValue;
        }
    }
    [System.ComponentModel.Category("附加属性"), System.ComponentModel.Description("控件滑块的值")]
    public float Value
    {
        get => _value;
        set
        {
            _value = value;
            SetVal();
        }
    }
    string _unit = "mm";
    public string Unit
    {
        get => _unit;
        set
        {
            _unit = value;
            SetVal();
        }
    }
    public string Text
    {
        get => lbl_Text.Text;
        set => lbl_Text.Text = value;
    }
    string _output = "Out0";
    public string Output
    {
        get => _output;
        set => _output = value;
    }
    public ScrollView Slv
    {
        get => tBar.Slv;set => tBar.Slv = value;
    }
    /// <summary>
    /// This runs on every Value or Unit change and rewrites both the slider position and the label.
    /// An unrecognised unit leaves the string empty, so only the unit text shows.
    /// </summary>
    void SetVal()
    {
        tBar.Value = AppCommon.MsToMm(Value) * 10;
        string str = "";
        switch (_unit)
        {
            case "ms":
                str = Value.ToString("0.000");
                break;
            case "mm":
                str = AppCommon.MsToMm(Value).ToString("0.0");
                break;
            case "inch":
                str = AppCommon.MsToOther(Value, "in").ToString("0.00");
                break;
        }
        lbl_Value.Text = str + _unit;
    }
    /// <summary>
    /// Each press or timer tick moves the value by this amount, in the same units as Value.
    /// </summary>
    float _step = 0.021f;
    public DelayItem()
    {
        InitializeComponent();
        _tm = new TimerEx();
        _tm.Interval = 150;
        _tm.AutoReset = true;
        _tm.Elapsed += _tm_Elapsed;
    }
    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        if (bd == null) return;
        bd.HeightRequest = height / 2;
        var strokeCornerRadius = (float)bd.HeightRequest / 2f;
        bd.StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
        {
            CornerRadius = new Microsoft.Maui.CornerRadius(strokeCornerRadius, strokeCornerRadius, strokeCornerRadius, strokeCornerRadius)
        };
    }
    public event EventHandler<EventArgs>? ValueChanged;
    private void tBar_ValueChanged(object? sender, EventArgs e)
    {
        // Dividing by ten undoes the scaling applied in SetVal.
        Value = AppCommon.MmtoMs(tBar.Value / 10);
        ValueChanged?.Invoke(this, new EventArgs());
    }
    private void btn_Red_Pressed(object? sender, EventArgs e)
    {
        var val = _value - _step;
        if (val < 0) val = 0;
        Value = val;
        ValueChanged?.Invoke(this, new EventArgs());
        // _cbtn gives the held direction to the timer: 1 up, -1 down, 0 idle.
        _cbtn = -1;
        mouseDownTime = DateTime.Now;
        _tm.Enabled = true;
    }

    private void btn_Add_Pressed(object? sender, EventArgs e)
    {
        var val = _value + _step;
        if (val > _maxValue) val = _maxValue;
        Value = val;
        ValueChanged?.Invoke(this, new EventArgs());
        _cbtn = 1;
        mouseDownTime = DateTime.Now;
        _tm.Enabled = true;
    }

    private void btn_Add_Released(object? sender, EventArgs e)
    {
        _tm.Enabled = false;
        // The first hold ticks at the constructor's 150 ms, and every later hold starts at 200 ms.
        _tm.Interval = 200;
        _cbtn = 0;
    }

    private void btn_Red_Released(object? sender, EventArgs e)
    {
        _tm.Enabled = false;
        _tm.Interval = 200;
        _cbtn = 0;
    }
    internal DateTime mouseDownTime;
    TimerEx _tm;
    internal int _cbtn;
    private void _tm_Elapsed(object? sender, System.Timers.ElapsedEventArgs e)
    {
        // The step runs on the control's dispatcher because it updates the slider and label.
        Dispatcher.Dispatch(() =>
        {
            if (new TimeSpan(DateTime.Now.Ticks - mouseDownTime.Ticks).TotalMilliseconds > 1000)
            {
                _tm.Interval = 20;
            }
            var v = _value;
            if (_cbtn == 1)
            {
                v = _value + _step;
                if (v > _maxValue) v = _maxValue;
            }
            else if (_cbtn == -1)
            {
                v = _value - _step;
                if (v < 0) v = 0;
            }
            // A tick that is already clamped at 0 or MaxValue raises no event, unlike the press
            // handlers, which always raise one.
            if (v != _value)
            {
                Value = v;
                ValueChanged?.Invoke(this, e);
            }
        });

    }

    private void OnButtonTapped(object sender, TappedEventArgs e)
    {

    }

}
