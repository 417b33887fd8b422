/*
 * A pill-shaped switch between AUTO and MANUAL states, backed by _auto. A tap or an image press
 * goes through SetState, which flips _auto, swaps the grid columns of the knob and the label,
 * reweights the columns, updates the image and text, and raises SwitchChanged. Setting Auto
 * directly updates the image, text and knob alignment, but it leaves the columns unchanged and
 * raises no event. OnSizeAllocated rounds the outer border into a pill and makes the knob a circle
 * as tall as the control.
 */
using Microsoft.Maui.Graphics.Text;

namespace AppUi.UserCtl;
public partial class LmtSwt : ContentView
{
	private bool _auto = true;
	public LmtSwt()
	{
		InitializeComponent();
	}
	public bool Auto
	{
		get { return _auto; }
		set
		{
			_auto = value;
			btn_State.Source = (_auto) ? "auto" : "disauto";
			lbl_Text.Text = (_auto) ? "AUTO" : "MANUAL";
			bdbtn.HorizontalOptions = (_auto) ? LayoutOptions.End : LayoutOptions.Start;
		}
	}
	protected override void OnSizeAllocated(double width, double height)
	{
		base.OnSizeAllocated(width, height);
		// Skips resizing while the outer border reference is still null.
		if (bddr == null) return;

		bddr.WidthRequest = width;
		bddr.HeightRequest = height;
		// Half the height rounds the ends fully; for example, a height of 40 gives a radius of 20.
		var cornerRadius = (float)height / 2;
		bddr.StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = new Microsoft.Maui.CornerRadius(cornerRadius, cornerRadius, cornerRadius, cornerRadius) };

		// Every size pass puts the knob back on the side of the current state, as SetState does.
		bdbtn.HorizontalOptions = (_auto) ? LayoutOptions.End : LayoutOptions.Start;
		bdbtn.VerticalOptions = LayoutOptions.Center;
		bdbtn.ClearValue(VisualElement.WidthProperty);
		bdbtn.ClearValue(VisualElement.HeightProperty);
		// A square knob the height of the control, with the same radius, draws as a circle.
		bdbtn.WidthRequest = height;
		bdbtn.HeightRequest = height;
		bdbtn.StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = new Microsoft.Maui.CornerRadius(cornerRadius, cornerRadius, cornerRadius, cornerRadius) };
	}
	public event EventHandler<EventArgs> SwitchChanged;
	private void btn_State_Pressed(object sender, EventArgs e)
	{
		SetState(e);
	}
	private void SetState(EventArgs e)
	{
		if (_auto)
		{
			_auto = false;
			grd.SetColumn(bdbtn, 0);
			grd.SetColumn(lbl_Text, 1);
		}
		else
		{
			_auto = true;
			grd.SetColumn(bdbtn, 1);
			grd.SetColumn(lbl_Text, 0);
		}
		btn_State.Source = (_auto) ? "auto" : "disauto";
		lbl_Text.Text = (_auto) ? "AUTO" : "MANUAL";

		// In AUTO the label's column 0 gets 1* and the knob's column 1 gets 0.5*, so the label
		// takes two thirds of the width; MANUAL mirrors this.
		grd.ColumnDefinitions[0].Width = (_auto) ? new GridLength(1, GridUnitType.Star) : new GridLength(0.5, GridUnitType.Star);
		grd.ColumnDefinitions[1].Width = (_auto) ? new GridLength(0.5, GridUnitType.Star) : new GridLength(1, GridUnitType.Star);
		bdbtn.HorizontalOptions = (_auto) ? LayoutOptions.End : LayoutOptions.Start;
		// Subscribers receive the original tap or press arguments.
		SwitchChanged?.Invoke(this, e);
	}

	private void OnTapped(object sender, TappedEventArgs e)
	{
		SetState(e);
	}
}
