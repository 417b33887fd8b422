/*
 * Lets the user pick phase 0 or phase 180 with two image buttons. Pressing one sets Phase, which
 * swaps the button images and highlights the matching label, then raises ValueChanged. Setting
 * Phase from code restyles the control but raises no event.
 */
namespace AppUi.UserCtl;

public partial class PhaseItem : ContentView
{
	/// <summary>
	/// The constructor never runs the Phase setter, so the markup sets the look until Phase is
	/// first assigned.
	/// </summary>
	private byte _phase=0;
	private string _output="Out0";
	public PhaseItem()
	{
		InitializeComponent();
	}

	//Events
	public event EventHandler<EventArgs>? ValueChanged;
	
	//Propiedades
	public string Text
	{
		get{return lbl_Text.Text;}
		set{lbl_Text.Text = value;}
	}
	
	public byte Phase
	{
		get{return _phase;}
		set
		{
			_phase = value;
			// Only 0 selects the 0 side; any other value, such as 2, takes the 180 branch while
			// the getter still returns 2.
			if(_phase == 0)
			{
				btn_Phase0.Source = "phase0";
				btn_Phase180.Source = "phase180dis";
				
				// The chosen label gets an orange gradient with white text, and the other turns
				// flat grey.
				lbl_Text0.Background = new LinearGradientBrush
                {
                    GradientStops = new GradientStopCollection
                    {
                        new GradientStop { Color = Color.FromRgb(255, 73, 14), Offset = 0.1f },
                        new GradientStop { Color = Color.FromRgb(255, 119, 76), Offset = 1.0f }
                    },
                    StartPoint = new Point(0, 0.5),
                    EndPoint = new Point(1, 0.5)
                };
				lbl_Text0.TextColor = Colors.White;
				
				lbl_Text180.Background = Color.FromRgb(82, 82, 82);
				lbl_Text180.TextColor = Color.FromRgb(169, 169, 169);
			}
			else
			{
				btn_Phase0.Source = "phase0dis";
				btn_Phase180.Source = "phase180";
				
				lbl_Text180.Background = new LinearGradientBrush
                {
                    GradientStops = new GradientStopCollection
                    {
                        new GradientStop { Color = Color.FromRgb(255, 73, 14), Offset = 0.1f },
                        new GradientStop { Color = Color.FromRgb(255, 119, 76), Offset = 1.0f }
                    },
                    StartPoint = new Point(0, 0.5),
                    EndPoint = new Point(1, 0.5)
                };
				lbl_Text180.TextColor = Colors.White;
				
				lbl_Text0.Background = Color.FromRgb(82, 82, 82);
				lbl_Text0.TextColor = Color.FromRgb(169, 169, 169);
			}
		}
	}
	
	/// <summary>
	/// Kept for callers; nothing in this class reads it.
	/// </summary>
	public string Output
	{
		get{return _output;}
		set{_output = value;}
	}

	//Eventos
	private void btn_Phase0_Pressed(object sender, EventArgs e)
	{
		// Phase is set first so ValueChanged handlers read the new value.
		Phase = 0;
		ValueChanged?.Invoke(this, e);
	}
	
	private void btn_Phase180_Pressed(object sender, EventArgs e)
	{
		Phase = 1;
		ValueChanged?.Invoke(this, e);
	}
}
