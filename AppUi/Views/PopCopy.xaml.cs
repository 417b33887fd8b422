using CommunityToolkit.Maui.Views;
using CommunityToolkit.Maui.Core;
using AppUi.UserCtl;

namespace AppUi.Views;

public partial class PopCopy : Popup
{
	private string _fromchn = "";
	private List<string> _toList = new List<string>();
    private int _chNum = 8;
    public PopCopy()
    {
		InitializeComponent();

#if ANDROID
        Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.Window.SetFlags(Android.Views.WindowManagerFlags.LayoutNoLimits, Android.Views.WindowManagerFlags.LayoutNoLimits);
#endif
        DisplayInfo displayInfo = DeviceDisplay.Current.MainDisplayInfo;
        double w = displayInfo.Width / displayInfo.Density;
        double h = displayInfo.Height / displayInfo.Density;
		this.Size = new Microsoft.Maui.Graphics.Size((float)(w)/3,(float)(h));
    }

    public string FromChn
    {
        get { return _fromchn; }
    }

	public Page ParentPage { get; set; }

	public List<string> ToChnList
	{
		get { return _toList; }
    }

	public int ChNum
	{
		get { return _chNum; }
		set { _chNum = value;
			for (int i =0; i< _chNum; i++)
			{
				string outname = "Out" + (i).ToString();
				string name = "CH  " + (i + 1).ToString();
				if ((i + 1) >=10)
				{
					name = "CH" + (i + 1).ToString();
				}
				CheckBoxEx cbfrom = new CheckBoxEx();
				cbfrom.Text = name;
				cbfrom.Channel = outname;
                cbfrom.CheckedChanged += chk_CheckedChanged;
                cbfrom.HorizontalOptions = LayoutOptions.Center;
                vls_from.Children.Add(cbfrom);

				CheckBoxEx cbto = new CheckBoxEx();
				cbto.Text = name;
				cbto.Channel = outname;
                cbto.HorizontalOptions = LayoutOptions.Center;
                vls_to.Children.Add(cbto);
			}
		}
	}

    private void chk_CheckedChanged(object sender, EventArgs e)
    {
        CheckBoxEx cb = (CheckBoxEx)sender;
		foreach (var v in vls_to.Children)
		{
			if (v is CheckBoxEx)
			{
				CheckBoxEx cbto = (CheckBoxEx)v;
				if (cb.IsChecked)
				{
					if (cbto.Channel == cb.Channel)
					{
						cbto.IsChecked = false;
					}
					cbto.Enable = cb.Channel != cbto.Channel;
				}
				else
				{
					cbto.Enable = true;
				}
				
			}
		}

		foreach (var v in vls_from.Children)
		{
			if (v is CheckBoxEx)
			{
				CheckBoxEx cbfrom = (CheckBoxEx)v;
				if (cbfrom.Channel == cb.Channel)
					continue;
				cbfrom.IsChecked = false;
			}
		}
    }

    private async void btn_Close_Clicked(object sender, EventArgs e)
    {
        await CloseAsync("NO");
    }

    private async void btn_Ok_Clicked(object sender, EventArgs e)
    {
		_fromchn = "";
		_toList.Clear();
		foreach (var v in vls_from.Children)
		{
			if (v is CheckBoxEx)
			{
				CheckBoxEx cb = (CheckBoxEx)v;
				if (cb.IsChecked)
				{
					_fromchn = cb.Channel;
					break;
                }
			}
		}
        foreach (var v in vls_to.Children)
        {
            if (v is CheckBoxEx)
            {
                CheckBoxEx cb = (CheckBoxEx)v;
                if (cb.IsChecked)
                {
					_toList.Add(cb.Channel);
                }
            }
        }
		if (_fromchn == "" || _toList.Count==0)
		{
			await ParentPage.DisplayAlert("Tips", "Please select the copy source channel and target channel.", "OK");
			return;
		}

        await CloseAsync("OK");
    }
}
