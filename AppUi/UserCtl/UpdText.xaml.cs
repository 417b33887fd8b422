/*
 * A numeric up/down control: a label shows Value with Places decimals and Unit appended, and two
 * buttons step Value by Step within MinValue and MaxValue. Touch-down on either button applies one
 * clamped step at once, raises ValueChanged, records the direction and press time, and starts a
 * repeating timer. Touch-cancel stops the timer. While the button is held, each timer tick keeps
 * stepping in the recorded direction on the UI dispatcher. Clicking the label raises ValueClicked.
 */
using Microsoft.Maui.Layouts;
using System.ComponentModel;
using System.Timers;

namespace AppUi.UserCtl;

public partial class UpdText : ContentView
{
    /// <summary>
    /// Count of decimal digits shown. The Places setter keeps it at zero or above.
    /// </summary>
    int _places;
    TimerEx _tm;
    /// <summary>
    /// The time of the press; the timer compares against it to switch to fast repeat.
    /// </summary>
    internal DateTime mouseDownTime;
    /// <summary>
    /// Hold direction read by the timer: 1 adds, -1 subtracts, 0 leaves the value alone.
    /// </summary>
    internal int _cbtn;

    public UpdText ()
    {
        InitializeComponent();

        // The timer is created disabled with a 150 ms auto-repeat and is enabled only by a
        // touch-down.
        _tm = new TimerEx();
        _tm.Interval = 150;
        _tm.AutoReset = true;
        _tm.Elapsed += _tm_Elapsed;
    }

    float _value = -40;    // 值
    float _maxValue = 15;    // 最大值
    float _minValue = -40;    // 最小值
    float _step = 1;      // 步长
    string _unit = "";    // 单位
    
    public float MaxValue
    {
        get { return _maxValue; }
        set 
        { 
            // Lowering the maximum below the current value pulls Value down through its setter, so
            // the label refreshes, but ValueChanged is not raised.
            _maxValue = value;
            if (Value > _maxValue )
            {
                Value = _maxValue;
            }
        }
    }

    [Description("最小值")]
    [Category("附加属性")]
    public float MinValue
    {
        get { return _minValue; }
        set 
        { 
            _minValue = value;
            if (Value < _minValue)
            {
                Value = _minValue;
            }
        }
    }

    [Description("控件滑块的值")]
    [Category("附加属性")]
    public float Value     // 值（会成为文本框的值）
    {
        get { return _value; }
        set
        {
            _value = value;

            // With Places 2 the format is "0.00", so a value of -40 with Unit "°C" shows
            // "-40.00°C".
            var fmt = "0.".PadRight(_places + 2, '0');
            var s = _value.ToString(fmt) ;

            lbl_Text.Text = s + _unit;
        }
    }




    /// <summary>
    /// 显示的小数位数
    /// </summary>
    public virtual int Places
    {
        get
        {
            return _places;
        }

        set
        {
            // Negative values are ignored and the previous count is kept. A new count shows up
            // only on the next Value assignment.
            if (value < 0)
                return;

            _places = value;
        }
    }

    /// <summary>
    /// 单位
    /// </summary>
    public string Unit { get { return _unit; } set { _unit = value; } }

    /// <summary>
    /// 步长
    /// </summary>
    public float Step
    {
        get { return _step; }
        set { _step = value; }
    }

    public event EventHandler<EventArgs> ValueChanged;

    private void btn_Add_TouchDown(object sender, Microsoft.Maui.Graphics.Point e)
    {
        // The first step happens on press, not on the first tick, so a short tap still moves the
        // value exactly once.
        var v = _value + _step;
        if (v > _maxValue)
        {
            v = _maxValue;
        }
        Value = v;

        ValueChanged?.Invoke(this, new EventArgs());

        _cbtn = 1;
        mouseDownTime = DateTime.Now;
        _tm.Enabled = true;
    }

    private void btn_Add_TouchCancel(object sender, Microsoft.Maui.Graphics.Point e)
    {
        _tm.Enabled = false;
        // Resets the interval after a fast hold. Every later press therefore repeats at 200 ms,
        // not the constructor's 150 ms.
        _tm.Interval = 200;
        _cbtn = 0;
    }



    private void btn_Red_TouchDown(object sender, Microsoft.Maui.Graphics.Point e)
    {
        var v = _value - _step;
        if (v < _minValue)
        {
            v = _minValue;
        }
        Value = v;

        ValueChanged?.Invoke(this, new EventArgs());

        _cbtn = -1;
        mouseDownTime = DateTime.Now;
        _tm.Enabled = true;
    }

    private void btn_Red_TouchCancel(object sender, Microsoft.Maui.Graphics.Point e)
    {
        _tm.Enabled = false;
        _tm.Interval = 200;
        _cbtn =0;
    }

    private void _tm_Elapsed(object sender, ElapsedEventArgs e)
    {
        // Timer ticks can arrive off the UI thread, so the label update and event run through the
        // dispatcher.
        Dispatcher.Dispatch(() =>
        {
            var ts = new TimeSpan(DateTime.Now.Ticks - mouseDownTime.Ticks);

            // After one second of holding, the interval drops to 20 ms. A 1.2 s hold of the add
            // button with Step 1 speeds up to 50 steps per second.
            if (ts.TotalMilliseconds > 1000)
            {
                _tm.Interval = 20;
            }
            var v = _value;
            if (_cbtn == 1)
            {
                v = _value + _step;
                if (v > _maxValue)
                {
                    v = _maxValue;
                }
            }
            else if (_cbtn == -1)
            {
                v = _value - _step;
                if (v < _minValue)
                {
                    v = _minValue;
                }
            }
            // At a limit the clamped value equals the current one, so no repeated ValueChanged
            // events fire while the button stays held.
            if (v != _value)
            {
                Value = v;
                ValueChanged?.Invoke(this, e);
            }
        });
    }

    public event EventHandler<EventArgs> ValueClicked;
    private void lbl_Text_Clicked(object sender, EventArgs e)
    {
        ValueClicked?.Invoke (this,e);
    }
}
