/*
 * Shows one saved entry: Text and CreateTime write straight through to the two labels, Path is
 * held only in code, and each button handler re-raises its click with the item itself as sender,
 * so a listener can read that item's Path.
 */
namespace AppUi.UserCtl;

public partial class PstItem : ContentView
{
    string _path = "";
    public PstItem()
	{
		InitializeComponent();
	}

	public string Path { get => _path; set => _path = value; }
	public string Text { get => lbl_Text.Text; set => lbl_Text.Text = value; }
    public string CreateTime { get => lbl_Date.Text; set => lbl_Date.Text = value; }

    public event EventHandler? LoadClicked;
    private void btn_Load_Clicked(object sender, EventArgs e) => LoadClicked?.Invoke(this, e);

    public event EventHandler? ViewClicked;
    private void btn_View_Clicked(object sender, EventArgs e) => ViewClicked?.Invoke(this, e);

    public event EventHandler? DelClicked;
    private void btn_Del_Clicked(object sender, EventArgs e) => DelClicked?.Invoke(this, e);
}
