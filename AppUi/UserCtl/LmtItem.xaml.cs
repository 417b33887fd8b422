/*
 * A numeric stepper view. The plus and minus touch handlers change Value by the step, keep it
 * within the min/max range and raise ValueChanged. While a button stays held, a repeating timer
 * keeps stepping in the direction stored in _cbtn. The timer callback runs on the UI dispatcher
 * and shortens its interval once the hold passes one second, and the touch-cancel handlers stop it
 * and clear the direction. In Auto mode the caption is greyed, the value label is disabled and
 * touches are ignored.
 */
using System.ComponentModel;
using Microsoft.Maui.Controls;

namespace AppUi.UserCtl;

public partial class LmtItem : ContentView, IViewEx
{
    #region 结构与变量
    /// <summary>
    /// 定时器
    /// </summary>
    TimerEx _tm;

    /// <summary>
    /// 控件值
    /// </summary>
    float _value = -40;

    /// <summary>
    /// Set on each touch-down; the timer compares the current time against it to detect a hold
    /// longer than one second.
    /// </summary>
    internal DateTime mouseDownTime;
    /// <summary>
    /// 加减标识
    /// </summary>
    internal int _cbtn;

    /// <summary>
    /// 最大值
    /// </summary>
    float _maxValue = 15;
    float _minValue = -40;

    /// <summary>
    /// 步进
    /// </summary>
    float _step = 1;

    /// <summary>
    /// 小数点后保留位数
    /// </summary>
    int _places = 1;

    /// <summary>
    /// 单位标识
    /// </summary>
    string _unit = "";

    /// <summary>
    /// 输出，FIO中的IO
    /// </summary>
    string _output = "Out0";

    /// <summary>
    /// 是否自动
    /// </summary>
    bool _auto = true;
    #endregion
    /// <summary>
    /// 构造
    /// </summary>
    public LmtItem()
	{
		InitializeComponent();
        // Created with a 150 ms interval, so the first hold repeats at that rate; the cancel
        // handlers later reset it to 200 ms.
        _tm = new TimerEx();
        _tm.Interval = 150;
        _tm.AutoReset = true;
        _tm.Elapsed += _tm_Elapsed;
    }
    /// <summary>
    /// 最大值
    /// </summary>
    public float MaxValue
    {
        get => _maxValue;
        set
        {
            _maxValue = value;
            // Lowering the maximum below the current value pulls Value down through its setter,
            // which refreshes the label but does not raise ValueChanged.
            if (Value > _maxValue)
                Value = _maxValue;
        }
    }
    /// <summary>
    /// 最小值
    /// </summary>
    [Description("最小值")]
    [Category("附加属性")]
    public float MinValue
    {
        get => _minValue;
        set
        {
            _minValue = value;
            // Raising the minimum above the current value likewise pulls Value up without raising
            // ValueChanged.
            if (Value < _minValue)
                Value = _minValue;
        }
    }
    /// <summary>
    /// 控件值
    /// </summary>
    [Description("控件滑块的值")]
    [Category("附加属性")]
    public float Value
    {
        get => _value;
        set
        {
            // The setter neither clamps nor raises ValueChanged, so callers clamp first and raise
            // the event themselves. The label shows the value rounded to a whole number followed
            // by the unit, e.g. 12.6 with unit "V" shows "13V".
            _value = value;
            lbl_Value.Text = _value.ToString("0") + _unit;

        }
    }
    /// <summary>
    /// 值变化事件
    /// </summary>
    public event EventHandler<EventArgs>? ValueChanged;
    /// <summary>
    /// 保留小数点位数
    /// </summary>
    public virtual int Places
    {
        get => _places;
        set
        {
            // Negative counts are ignored and the previous value is kept.
            if (value < 0)
                return;
            _places = value;
        }
    }
    /// <summary>
    /// 单位
    /// </summary>
    public string Unit
    {
        get => _unit;
        set => _unit = value;
    }
    /// <summary>
    /// 标签文字
    /// </summary>
    public string Text { get => lbl_Text.Text; set => lbl_Text.Text = value; }
    /// <summary>
    /// 输出IO
    /// </summary>
    public string Output { get => _output; set => _output = value; }
    /// <summary>
    /// 是否自动
    /// </summary>
    public bool Auto
    {
        get => _auto;
        set
        {
            _auto = value;
            // Auto mode greys the caption and disables the value label; the touch handlers also
            // return early while _auto is set, so the value cannot be stepped by hand.
            if (_auto)
            {
                lbl_Text.Background = Color.FromRgb(82, 82, 82);
                lbl_Text.TextColor = Color.FromRgb(168, 168, 168);
                lbl_Value.IsEnabled = false;
            }
            else
            {
                // Manual mode paints the caption with a horizontal orange gradient and re-enables
                // the value label.
                LinearGradientBrush grBrush;
                grBrush = new LinearGradientBrush
                {
                    //设置渐变起始点
                    StartPoint = new Point(0, 0.5),

                    //设置渐变结束点
                    EndPoint = new Point(1, 0.5),
                };

                grBrush.GradientStops = new GradientStopCollection
                            {
                                //设置渐变开始颜色
                                new GradientStop
                                {
                                    Color = Color.FromRgb(255, 73, 14),
                                    Offset = 0.1f
                                },
                
                                //设置渐变结束颜色
                                new GradientStop
                                {
                                    Color = Color.FromRgb(255, 119, 76),
                                    Offset = 1f
                                }
                            };

                lbl_Text.Background = grBrush;
                lbl_Text.TextColor = Colors.White;
                lbl_Value.IsEnabled = true;
            }

        }
    }
    public string Name { get; set; }
    public object Tag { get; set; }
    #region 私有方法

    #region 加号
    #region 按住加号
    private void btn_Add_TouchDown(object sender, Point e)
    {
        if (_auto)
            return;
        // One immediate step on press, clamped to the maximum, before the timer starts repeating;
        // e.g. value 14, step 1, max 15 gives 15.
        var value = _value + _step;
        if (value > _maxValue)
            value = _maxValue;
        Value = value;
        ValueChanged?.Invoke(this, new EventArgs());
        _cbtn = 1;
        mouseDownTime = DateTime.Now;
        // Holding the button keeps stepping through the timer until the cancel handler stops it.
        _tm.Enabled = true;
    }
    private void btn_Add_TouchCancel(object sender, Point e)
    {
        _tm.Enabled = false;
        // Sets 200 ms as the starting interval for the next hold, since a long hold may have sped
        // the timer up to 20 ms.
        _tm.Interval = 200;
        _cbtn = 0;
    }
    private void btn_Red_TouchDown(object sender, Point e)
    {
        if (_auto)
            return;
        // Mirror of the plus press, clamped to the minimum.
        var value = _value - _step;
        if (value < _minValue)
            value = _minValue;
        Value = value;
        ValueChanged?.Invoke(this, new EventArgs());
        _cbtn = -1;
        mouseDownTime = DateTime.Now;
        _tm.Enabled = true;
    }
    private void btn_Red_TouchCancel(object sender, Point e)
    {
        _tm.Enabled = false;
        _tm.Interval = 200;
        _cbtn = 0;
    }
    #endregion
    private void _tm_Elapsed(object? sender, System.Timers.ElapsedEventArgs e)
    {
        // The timer's Elapsed handler is dispatched to the UI thread because it reads the shared
        // fields and writes the label.
        Dispatcher.Dispatch(() => 
        {
            //判定按键持续时间
            if (new TimeSpan(DateTime.Now.Ticks - mouseDownTime.Ticks).TotalMilliseconds > 1000)
                _tm.Interval = 20;
            //增加按键
            float value = _value;
            if (_cbtn == 1)
            {
                value = _value + _step;
                if (value > _maxValue)
                    value = _maxValue;
            }
            //减少按键
            else if (_cbtn == -1)
            {
                value = _value - _step;
                if (value < _minValue)
                    value = _minValue;
            }

            // The event is raised only when the value actually moved; at a limit, e.g. 15 with max
            // 15, the clamped result equals the current value, and with _cbtn at 0 nothing
            // changes, so both ticks are silent.
            if (value != _value)
            {
                Value = value;
                // Passes the timer's ElapsedEventArgs as the event arguments.
                ValueChanged?.Invoke(this, e);
            }
        });
    }
    /// <summary>
    /// 值按键点击
    /// </summary>
    public event EventHandler<EventArgs> ValueClicked;
    private void lbl_Value_Clicked(object sender, EventArgs e)
    {
        // Only forwards the tap; the value itself is not changed here.
        ValueClicked?.Invoke(this, e);
    }




    #endregion
    #endregion
}
