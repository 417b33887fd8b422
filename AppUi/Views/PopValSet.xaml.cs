/*
 * A popup for picking a number between a minimum and a maximum, shown in a label with a set count
 * of decimal places and a unit. The slider tBar holds the value in hundredths as an integer. Add
 * and reduce buttons move the value by Step, clamped to the range. Setting Value updates the
 * slider and label together, so set Places and Unit before Value. Dragging and button clicks both
 * raise ValueChanged.
 */
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics.Text;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace AppUi.Views;

public partial class PopValSet :CommunityToolkit.Maui.Views.Popup
{
    /// <summary>
    /// The defaults give the range -40 to 15, starting at -40, with step 1 and one decimal place.
    /// </summary>
    private float _value = -40;
    private float _maxValue = 15;
    private float _minValue = -40;
    private int _places = 1;
    private string _unit = "";
    private float _step = 1;
    public PopValSet()
    {
        InitializeComponent();

        Shell.SetNavBarIsVisible(this, false);

        var mainDisplayInfo = DeviceDisplay.Current.MainDisplayInfo;
        var width = mainDisplayInfo.Width / mainDisplayInfo.Density;
        var heigth = mainDisplayInfo.Height / mainDisplayInfo.Density;
        Size = new Size(400, 200);

    }

    public string Title
    {
        get => lbl_Title.Text;
        set { lbl_Title.Text = value; }
    }
    public string Text
    {
        get => lbl_Text.Text;
        set { lbl_Text.Text = value; }
    }
    /// <summary>
    /// A negative count is ignored and the previous count is kept.
    /// </summary>
    public virtual int Places
    {
        get { return _places; }
        set
        {
            if (value < 0)
            {
                return;
            }
            _places = value;
        }
    }
    /// <summary>
    /// The label is not refreshed here; the unit shows at the next formatting.
    /// </summary>
    public string Unit
    {
        get => _unit;
        set
        {
            _unit = value;
        }

    }
    public float Value
    {
        get
        {
            return _value;
        }
        set
        {
            _value = value;
            // The slider works in hundredths, so 2.5 becomes 250.
            this.tBar.Value = Convert.ToInt32(_value * 100);
            // Places 1 gives "0.0" and Places 2 gives "0.00".
            string fmt = "0.".PadRight(_places + 2, '0');
            string str = _value.ToString(fmt);
            lbl_Val.Text = str + _unit;
        }
    }
    public float MaxValue
    {
        get { return _maxValue; }
        set
        {
            _maxValue = value;
            this.tBar.Maximum = Convert.ToInt32(_maxValue * 100);
            // This clamps through the Value setter so that the slider and label follow.
            if (Value > _maxValue) { Value = _maxValue; }

        }
    }
    public float MinValue
    {
        get { return _minValue; }
        set
        {
            _minValue = value;
            this.tBar.Minimum = Convert.ToInt32(_minValue * 100);
            if (Value < _minValue) { Value = _minValue; }
        }
    }
    public float Step
    {
        get { return _step; }
        set { _step = value; }
    }
    private async void btn_Close_Clicked(object sender, EventArgs e)
    {
        await CloseAsync();
    }

    public event EventHandler<EventArgs> ValueChanged;
    private void tBar_ValueChanged(object sender, EventArgs e)
    {
        string fmt = "0.".PadRight(_places + 2, '0');
        // With Places 1, a slider value of 1234 gives 12.34, shown as "12.3". Parsing that text
        // makes _value match the label.
        string str = (tBar.Value / 100f).ToString(fmt);
        _value = float.Parse(str);
        lbl_Val.Text = str + _unit;
        ValueChanged?.Invoke(this, e);
    }

    private void btn_Add_Clicked(object sender, EventArgs e)
    {
        float v = _value + _step;
        // With value 14.5, step 1 and max 15, the result is 15.
        if (v > _maxValue) { v = _maxValue; }
        Value = v;

        // The slider reports only a drag (setting its Value raises nothing), so the click's change
        // is raised here, once.
        ValueChanged?.Invoke(this, e);
    }

    private void btn_Red_Clicked(object sender, EventArgs e)
    {
        float v = _value - _step;
        if (v < _minValue) { v = _minValue; }
        Value = v;

        ValueChanged?.Invoke(this, e);
    }
}
