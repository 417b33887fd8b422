using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using System;
using System.Globalization;

namespace AppUi.Views;
public partial class PopKeyBoard : Popup
{
	private IView _triView;
	private float _value = -40f;
	private float _maxValue = 15f;
	private float _minValue = -40f;
	private int _places =1;
	private string _unit = "";
	private bool _first = true;
    private string _optType = "";
    public PopKeyBoard()
	{
        InitializeComponent();
        // 設置最頂層
#if ANDROID
        Platform.CurrentActivity.Window.SetFlags(Android.Views.WindowManagerFlags.LayoutInScreen, Android.Views.WindowManagerFlags.LayoutInScreen);
#endif

        // 設置大小
        var display = DeviceDisplay.Current.MainDisplayInfo;
        double width = display.Width / display.Density;
        double height = display.Height / display.Density;

        this.Size = new Size(width / 2, height / 5 * 4);
    }

    public virtual int Places
	{
		get { return _places; }
		set
		{
			if (value < 0)
				return;

			_places = value;
		}
	}
	public string Unit
	{
		get { return _unit; }
		set { _unit = value; }
	}
	public float Value
	{
		get { return _value; }
		set
		{

			_value = value;
			
			// Formatted value
			string fmt = "0.".PadRight(_places + 2, '0');
			string val=_value.ToString(fmt);

			// Propagate
			lbl_Value.Text = val + _unit;
        }
	}


	public float MaxValue
	{
		get { return _maxValue; }
		set
		{
			_maxValue = value;

            if (Value > _maxValue)
				Value = _maxValue;
		}
	}

	public float MinValue
	{
		get { return _minValue; }
		set
		{
			_minValue = value;

			if (Value < _minValue)
				Value = _minValue;
		}
	}

	public IView TriView
	{
		get { return _triView; }
		set
		{
			_triView = value;
		}
	}
    public string OptType
    {
        get { return _optType; }
        set
        {
            _optType = value;
        }
    }
    private async void btn_Close_Clicked(object sender, EventArgs e)
    {
		// Reset so the next opening replaces the shown text again.
		_first = true;
        await CloseAsync(result: null);
    }

	public event EventHandler<EventArgs> ValueChanged;

	private void btn_Del_Clicked(object sender, EventArgs e)
	{
        string val = lbl_Value.Text;
		if (val.Equals(""))
			return;

		val = val.Substring(0, val.Length - 1);
        lbl_Value.Text = val;
    }

	private async void btn_OK_Clicked(object sender, EventArgs e)
    {
        string text = lbl_Value.Text;

		// An empty entry or a lone minus is not a number, so OK does nothing and the popup stays
		// open.
		if (text.Equals("") || text.Equals("-"))
			return;

        float val = _value;
        // The shown text may use the current culture's decimal comma, so it becomes a dot before
        // invariant parsing. If nothing was typed, the text still carries the unit and the parse
        // fails, so the old value stays.
        if (!float.TryParse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out val))
            val = _value;

        if (val > _maxValue)
			val = _maxValue;

		if (val < _minValue)
			val = _minValue;

		_value = val;

		// _value is set before raising the event, so handlers read the clamped value.
		ValueChanged?.Invoke(this, e);

        _first = true;
        await CloseAsync(result: null);
    }

	private void btn_Dec_Clicked(object sender, EventArgs e)
	{
		if (_minValue >= 0f)
			return;

		string t = lbl_Value.Text;

        if (_first)
        {
            t = "";
            _first = false;
        }

		// A minus is accepted only as the first character.
		if (t.Length > 0)
			return;

		t += "-";

		lbl_Value.Text = t;
	}

	private void key_Clicked(object sender, EventArgs e)
	{
		Button b = (Button)sender;

        string t = lbl_Value.Text;

        // The first key replaces the preformatted value instead of appending to it.
        if (_first) { 
			t = "";
			_first = false;
		}

		string k = b.Text;

		if (k.EndsWith("."))
		{
			// Only one .
			if (t.Contains("."))
				return;

			// A decimal point needs a digit before it.
			if (t.Equals(""))
				return;

			t += k;
		}
		else t += k;

		lbl_Value.Text = t;
    }
}
