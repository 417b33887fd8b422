using CommunityToolkit.Maui.Views;
using DevOpt;
using System.Collections.Generic;
using System.Timers;



namespace AppUi.Views;


public partial class Pg001 : ContentPage
{
	private Dictionary<string,string> inputnames;
	Dictionary<ushort, string> _tList = new Dictionary<ushort, string>();
	private UserCtl.MixItem? _curitem;
	private UserCtl.TimerEx _tm;

	public Pg001()
	{
		InitializeComponent();
		_tm = new UserCtl.TimerEx();
		_tm.Interval = 150;
		_tm.AutoReset = true;
        _tm.Elapsed += new ElapsedEventHandler(tm_Elapsed);
        

#if ANDROID
        Platform.CurrentActivity.Window.SetFlags(Android.Views.WindowManagerFlags.LayoutNoLimits, Android.Views.WindowManagerFlags.LayoutNoLimits);
#endif
    }


	private async Task InitiMix()
	{
		await MainThread.InvokeOnMainThreadAsync(async () =>
		{
			_tList.Clear();
			// Each entry has the form "proid:names", and entries are separated by ';'. A duplicate
			// or non-numeric proid throws here.
			string[] entries = AppCommon.GetText("C0001").Split(';');
			foreach (var item in entries)
			{
				string[] info = item.Split(':');
				ushort pid = ushort.Parse(info[0]);
				_tList.Add(pid, info[1]);
			}


			if (inputnames == null)
			{
				inputnames = new Dictionary<string, string>();
				// Names for this product have the form "In0-name|In1-name"; a product id missing
				// from the list throws.
				entries = _tList[DevOpt.CSysMess.Dm.DevInfo.ProId].Split("|");
				foreach (var item in entries)
				{
					string[] info = item.Split('-');
					inputnames.Add(info[0], info[1]);
				}
			}


			// An unknown product leaves the spinner running and the list hidden.
			if (AppCommon.DeviceDt.Select($"proid='{CSysMess.Dm.DevInfo.ProId}'").Length == 0) { return; }


			int inum = int.Parse(AppCommon.DeviceDt.Select($"proid='{CSysMess.Dm.DevInfo.ProId}'")[0]["innum"].ToString());

			// Shown again (a page over it closed), the rows are built anew.
			vsl.Children.Clear();

			var count = CSysMess.Dm.ChGainList.Count;
			for (int i = 0; i < count; i++)
			{
				UserCtl.ChCnt chcon = new UserCtl.ChCnt();
				string chid = "Out" + i;
				string chtitle = "CH " + (i + 1);
				for (int k = 0; k < inum; k++)
				{
					string inchid = "In" + k;
					UserCtl.MixItem item = new UserCtl.MixItem();
					item.Square = false;
					item.WidthRequest = 110;
					item.HeightRequest = 80;
					item.MaximumHeightRequest = 100;
					item.MaximumWidthRequest = 120;
					item.Margin = new Thickness(6, 6, 6, 6);
					item.Value = CSysMess.Dm.MixList[chid][inchid].Gain;
					item.Output = chid;
					item.Input = inchid;
					item.Text = inputnames[inchid];
					item.OnClicked += new EventHandler<EventArgs>(item_OnClicked);
					chcon.AddItem(item);
				}

				chcon.OnScrolled += new EventHandler<ScrolledEventArgs>(ch_OnScrolled);
				chcon.Text = chtitle;
				chcon.BackgroundColor = (i % 2 == 0 ? Color.FromRgb(31, 29, 30) : Color.FromRgb(18, 18, 18));
				vsl.Children.Add(chcon);

				// Adds one channel row per 100 ms, so eight outputs take about 0.8 s before the
				// spinner is hidden.
				await Task.Delay(100);
			}
		});

		pbar.IsRunning = false;
		pbar.IsVisible = false;
		slv.IsVisible = true;
		

    }


	void ch_OnScrolled(object? sender, ScrolledEventArgs e)
	{
        UserCtl.ChCnt cur = sender as UserCtl.ChCnt;

        // Keeps every row's horizontal scroll matched to the row the user is dragging; the source
        // row is skipped so it does not feed back into itself.
        foreach (UserCtl.ChCnt v in vsl.Children)
		{
			if (v != cur)
			{
				v.SetSrollTo(e.ScrollX);
			}
        }
    }



    void item_OnClicked(object? sender, EventArgs e)
   {
		_curitem = sender as UserCtl.MixItem;
		var popup = new PopValSet();
		popup.Places = 0;
		popup.MaxValue = 100;
		popup.MinValue = 0;
		popup.Value = _curitem.Value;
        popup.Step = 1;
		popup.Places = 0;
		popup.ValueChanged += new EventHandler<EventArgs>(onValueChanged);
		this.ShowPopupAsync(popup);
	}


	void onValueChanged(object? sender, EventArgs e)
	{
		PopValSet cur = sender as PopValSet;
		// Stores the popup value on the tile and in the shared mix model; the frame sent later is
		// built from the model, not from the tile.
		_curitem.Value = cur.Value;
		CSysMess.Dm.MixList[_curitem.Output][_curitem.Input].Gain = Convert.ToByte(_curitem.Value);
		// Only one pending output is remembered, so a pending send for another output or the
		// attenuation goes out before this one is taken.
		if (_tm.Enabled && (_tm.Tag.ToString() != "Mix" || _tm.Output != _curitem.Output)) tm_Elapsed(_tm, null);
		_tm.Output = _curitem.Output;
		_tm.Tag = "Mix";
		_tm.Enabled = true;
    }


    protected override void OnSizeAllocated(double width, double height)
	{
		base.OnSizeAllocated(width, height);
    }


	protected async override void OnAppearing()
	{
		base.OnAppearing();
		DevOpt.BleOpt.DevLeaved += new DevOpt.BleOpt.IoEvents(this.onDevLeaved);
		lbl_Dev.Text = DevOpt.CSysMess.Dm.DevName;
		btn_Cnnt.Source = (DevOpt.CSysMess.Dm.Online ? "online" : "offline");
		btn_Atn.Text = "Main Atten:" + CSysMess.Dm.SrcAtten.Value ;
        await InitiMix();
	}



    // The device events are static: a page that is not shown stops listening, so a closed one is let go.
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        DevOpt.BleOpt.DevLeaved -= this.onDevLeaved;
    }

    private async void OnCloseModalClicked(object sender, EventArgs e)
    {
        await Shell.Current.GoToAsync("..");
    }


    /// <summary>
    /// Runs once per burst: it turns itself off first, so a gain or attenuation change re-arms it
    /// and several quick changes within 150 ms send one frame built from the current model values.
    /// </summary>
    private void tm_Elapsed(object sender, ElapsedEventArgs e)
    {
		// Disabling before building the frame means a change that arrives during the build starts
		// a new 150 ms wait rather than being dropped.
		_tm.Enabled = false;
		byte[] data = null;
		if (_tm.Tag.ToString() == "Atten")
		{


            DevOpt.AmFunBuild.MainSrcAttenSet(CSysMess.Dm.DevInfo.ProId, CSysMess.Dm.SrcAtten, true, ref data);
        }
		else
        {
            // Output ids have the form "Out" plus the zero-based index, so "Out3" gives channel
            // byte 3.
            byte ch = byte.Parse(_tm.Output.Replace("Out", ""));
            DevOpt.AmFunBuild.MixSet(CSysMess.Dm.DevInfo.ProId, ch, CSysMess.Dm.MixList[_tm.Output], true, ref data);
			
        }
		
    }

    private async void btn_Cnnt_Clicked(object sender, EventArgs e)
    {
        await Shell.Current.GoToAsync("..");
		AppCommon.ScandBle();
    }


    void onDevLeaved(byte[] write, byte[] recdata, ushort comId)
    {
        Dispatcher.Dispatch(async () =>
        {
            // Runs on the UI thread because the device event may be raised on another thread.
            if (DevOpt.BleOpt.Ble.IsConnected) { await DevOpt.BleOpt.Ble.DisconnectDeviceAsync(); }
            CSysMess.Dm.Online = false;
            btn_Cnnt.Source = "offline";
        });
    }

    private void btn_Atn_Clicked(object sender, EventArgs e)
    {
		var popupatn = new PopValSet();
		popupatn.Places = 0;
		popupatn.MaxValue = 100;
		popupatn.MinValue = 0;
		popupatn.Value = CSysMess.Dm.SrcAtten.Value;
		popupatn.Step = 1;
		popupatn.Places = 0;
		popupatn.ValueChanged += new EventHandler<EventArgs>(atnValueChanged);
		this.ShowPopupAsync(popupatn);
    }


    void atnValueChanged(object? sender, EventArgs e)
    {
        PopValSet cur = sender as PopValSet;
        CSysMess.Dm.SrcAtten.Value = (byte)cur.Value;
        btn_Atn.Text = "Main Atten:" + CSysMess.Dm.SrcAtten.Value;
        // Shares the timer with mix edits; a pending mix send goes out before the attenuation
        // takes the timer.
        if (_tm.Enabled && _tm.Tag.ToString() == "Mix") tm_Elapsed(_tm, null);
        _tm.Tag = "Atten";
        _tm.Enabled = true;
    }
}
