/*
 * An image button with a caption. Source and Text pass straight through to the child image and
 * label, and both the tap gesture and the image click raise OnClicked. With Square on, which is
 * the default, each size pass makes the border a square.
 */
namespace AppUi.UserCtl;
public partial class MenuBtn : ContentView
{
	private bool _square = true;
	public MenuBtn()
	{
		InitializeComponent();
	}
	public ImageSource Source
	{
		get { return btn.Source; }
		set { btn.Source = value;}
	}
	public string Text
	{
		get { return lbl_Text.Text; }
		set { lbl_Text.Text = value; }
	}
	public bool Square
	{
		get { return _square; }
		// A change takes effect at the next size allocation.
		set { _square = value; }
	}
	protected override void OnSizeAllocated(double width, double height)
	{
		base.OnSizeAllocated(width, height);
		if (bd == null) return;
		if (_square)
		{
			// The smaller side wins; for example, 120×80 gives an 80×80 border.
			var val = Math.Min(width, height);
			bd.WidthRequest = val;
			bd.HeightRequest = val;
		}
	}
	public event EventHandler<EventArgs> OnClicked;
	private void OnTapped(object sender, TappedEventArgs e)
	{
		OnClicked?.Invoke(this, e);
	}

	private void btn_Clicked(object sender, EventArgs e)
	{
		OnClicked?.Invoke(this, e);
	}
}
