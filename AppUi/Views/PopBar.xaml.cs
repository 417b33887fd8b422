/*
 * A popup that shows settable text and closes itself when its close button is clicked.
 */
using CommunityToolkit.Maui.Views;

namespace AppUi.Views;

public partial class PopBar : Popup
{
	public PopBar()
	{
		InitializeComponent();
	}
	
	/// <summary>
	/// Passes straight through to lbl_Text, so it only works after InitializeComponent has run.
	/// </summary>
	public string Text
	{
		get => lbl_Text.Text;
		set => lbl_Text.Text = value;
	}

	private async void btn_Close_Clicked(object sender, EventArgs e)
	{
		await CloseAsync();
	}
}
