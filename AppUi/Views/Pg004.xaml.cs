/*
 * Builds one row of limiter controls (threshold, attack, release) and one status lamp for each
 * channel in CSysMess.Dm.LimitList, and loads their values from that model. Edits go back into the
 * model and are sent with AmFunBuild.LimitSet. Slider changes pass through item_ValueChanged and
 * are held back by a timer. Values typed on the popup keypad go through keyValueChanged and are
 * sent at once. In auto mode a threshold change also works out attack and release from the
 * channel's high-pass Fc, and while the page is shown, BleOpt events refresh the lamps and the
 * connection icon.
 */
using AppUi.UserCtl;
using CommunityToolkit.Maui.Views;
using DevOpt;

namespace AppUi.Views;

public partial class Pg004 : ContentPage
{
    /// <summary>
    /// Holds back slider sends. Its Output keeps the key of the last channel changed, and
    /// tm_Elapsed reads that key when the timer fires.
    /// </summary>
    private TimerEx _tm;

	/// <summary>
	/// When true, a threshold change overwrites attack and release with derived values. It follows
	/// btn_Swt.
	/// </summary>
	private bool _auto = true;
	/// <summary>
	/// Gates onDataReceived: it is set on appearing and cleared by the close button.
	/// </summary>
	bool _isRead = false;
	/// <summary>
	/// Maps a channel key such as "Out2" to its row, so the auto path can reach that row's attack
	/// and release items.
	/// </summary>
	private Dictionary<string, ChCnt> _chlist = new Dictionary<string, ChCnt>();

	public Pg004()
	{
		InitializeComponent();
        _tm = new TimerEx();
        _tm.Interval = 150;
        // AutoReset is true, but tm_Elapsed turns the timer off first, so each pause in input
        // gives one send.
        _tm.AutoReset = true;
        _tm.Elapsed += tm_Elapsed;
    }

    private async Task InitiLmt()
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            DisplayInfo mainDisplayInfo = DeviceDisplay.Current.MainDisplayInfo;
            double screenWidthDp = mainDisplayInfo.Width / mainDisplayInfo.Density;
            // Example: 1080 px at density 2.75 is about 392.7 dp, and (392.7 / 1.2 - 100) / 3
            // gives about 75.8 dp per item.
            double itemWidth = (screenWidthDp / 1.2f - 100.0) / 3.0;
            int count = CSysMess.Dm.LimitList.Count;
            grdst.ColumnDefinitions.Clear();
            // Clears the lookup table, the rows and the lamps, so each appearance builds one set of
            // channels.
            _chlist.Clear();
            vsllmt.Children.Clear();
            grdst.Children.Clear();
            for (int i = 0; i < count; i++)
            {
                // Assumes LimitList holds the keys Out0 up to Out(count-1), since the values below
                // are looked up by this name.
                string chName = "Out" + i.ToString();
                string text = "CH " + (i + 1).ToString();
                ChCnt cnt = new ChCnt();
                cnt.StyleId = chName;
                _chlist.Add(chName, cnt);
                LmtItem thdItem = new LmtItem();
                thdItem.Name = chName + "_Thd";
                thdItem.Tag = "Thd";
                thdItem.WidthRequest = itemWidth;
                thdItem.HeightRequest = 90.0;
                // Threshold is never derived, so its item stays manual whatever the switch says.
                thdItem.Auto = false;
                thdItem.Margin = new Thickness(0.0, 10.0, 0.0, 10.0);
                thdItem.Output = chName;
                thdItem.Text = "Threshold";
                thdItem.MinValue = -60f;
                thdItem.MaxValue = 6f;
                thdItem.ValueChanged += item_ValueChanged;
                thdItem.ValueClicked += onValueClicked;
                cnt.AddItem(thdItem);
                LmtItem atkItem = new LmtItem();
                atkItem.Name = chName + "_Atk";
                atkItem.Tag = "Atk";
                atkItem.WidthRequest = itemWidth;
                atkItem.HeightRequest = 90.0;
                atkItem.Auto = _auto;
                atkItem.Margin = new Thickness(20.0, 10.0, 0.0, 10.0);
                atkItem.Output = chName;
                atkItem.Text = "Attack";
                atkItem.MinValue = 0f;
                atkItem.MaxValue = 200f;
                atkItem.ValueClicked += onValueClicked;
                atkItem.ValueChanged += item_ValueChanged;
                cnt.AddItem(atkItem);
                LmtItem relItem = new LmtItem();
                relItem.Name = chName + "_Rel";
                relItem.Tag = "Rel";
                relItem.WidthRequest = itemWidth;
                relItem.HeightRequest = 90.0;
                relItem.Auto = _auto;
                relItem.Margin = new Thickness(20.0, 10.0, 0.0, 10.0);
                relItem.Output = chName;
                relItem.Text = "Release";
                relItem.MinValue = 0f;
                relItem.MaxValue = 990f;
                relItem.ValueClicked += onValueClicked;
                relItem.ValueChanged += item_ValueChanged;
                cnt.AddItem(relItem);
                thdItem.Value = CSysMess.Dm.LimitList[chName].Thrd;
                // Attack is stored in tenths: a stored 150 shows as 15.
                atkItem.Value = CSysMess.Dm.LimitList[chName].Attack / 10f;
                relItem.Value = CSysMess.Dm.LimitList[chName].Release;
                cnt.Text = text;
                cnt.BackgroundColor = ((i % 2 == 0) ? Color.FromRgb(31, 29, 30) : Color.FromRgb(18, 18, 18));
                vsllmt.Children.Add(cnt);
                grdst.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(1.0, GridUnitType.Star)
                });
                LmtSta lmtSta = new LmtSta();
                lmtSta.Name = "sta_" + chName;
                lmtSta.Text = text;
                lmtSta.Output = chName;
                lmtSta.Margin = new Thickness(0.0, 3.0, 0.0, 5.0);
                lmtSta.WidthRequest = 40.0;
                lmtSta.State = 0;
                lmtSta.VerticalOptions = LayoutOptions.Fill;
                grdst.SetColumn(lmtSta, i);
                grdst.Children.Add(lmtSta);
                // The awaited delay lets the UI draw each row as it is added, so eight channels
                // add about 0.8 s.
                await Task.Delay(100);
            }
        });
        // Runs after every row is built: the spinner is swapped for the grid.
        pbar.IsRunning = false;
        pbar.IsVisible = false;
        grd.IsVisible = true;
    }

    /// <summary>
    /// Opens the keypad with the item's range and value. TriView points back to the item and
    /// OptType carries its Tag, so keyValueChanged knows where the result goes.
    /// </summary>
    private void onValueClicked(object sender, EventArgs e)
    {
        LmtItem lmtItem = sender as LmtItem;
        PopKeyBoard popKeyBoard = new PopKeyBoard();
        popKeyBoard.Places = 0;
        popKeyBoard.TriView = lmtItem;
        popKeyBoard.OptType = lmtItem.Tag.ToString();
        popKeyBoard.MaxValue = lmtItem.MaxValue;
        popKeyBoard.MinValue = lmtItem.MinValue;
        popKeyBoard.Value = lmtItem.Value;
        popKeyBoard.Places = 0;
        popKeyBoard.ValueChanged += keyValueChanged;
        this.ShowPopupAsync(popKeyBoard);
    }

    /// <summary>
    /// Writes the typed value to the item and the model, then sends the channel straight away
    /// without the timer.
    /// </summary>
    private void keyValueChanged(object sender, EventArgs e)
    {
        PopKeyBoard popKeyBoard = sender as PopKeyBoard;
        LmtItem lmtItem = (LmtItem)popKeyBoard.TriView;
        switch (popKeyBoard.OptType)
        {
            case "Thd":
                lmtItem.Value = popKeyBoard.Value;
                CSysMess.Dm.LimitList[lmtItem.Output].Thrd = (short)popKeyBoard.Value;
                if (_auto)
                {
                    // Example: Fc 100 gives 560 × 100^-1.042 ≈ 4.62, which rounds to 5, so attack
                    // is 50 (shown 5.0) and release is 80. Fc 1000 gives about 0.42, which rounds
                    // to 0 and is raised to 1, so attack is 10 and release is 16.
                    double autoBase = 560.0 * Math.Pow(CSysMess.Dm.HpList[lmtItem.Output].Fc, -1.042);
                    // Formatting with "0" rounds to a whole number before parsing.
                    short roundedBase = short.Parse(autoBase.ToString("0"));
                    if (roundedBase < 1)
                    {
                        roundedBase = 1;
                    }
                    CSysMess.Dm.LimitList[lmtItem.Output].Attack = (short)(roundedBase * 10);
                    CSysMess.Dm.LimitList[lmtItem.Output].Release = (short)(16 * roundedBase);
                    ChCnt chCnt = _chlist[lmtItem.Output];
                    ((LmtItem)chCnt.FindView(lmtItem.Output + "_Atk")).Value = CSysMess.Dm.LimitList[lmtItem.Output].Attack / 10f;
                    ((LmtItem)chCnt.FindView(lmtItem.Output + "_Rel")).Value = CSysMess.Dm.LimitList[lmtItem.Output].Release;
                }
                break;
            case "Atk":
                lmtItem.Value = popKeyBoard.Value;
                CSysMess.Dm.LimitList[lmtItem.Output].Attack = (short)(popKeyBoard.Value * 10f);
                break;
            case "Rel":
                lmtItem.Value = popKeyBoard.Value;
                CSysMess.Dm.LimitList[lmtItem.Output].Release = (short)popKeyBoard.Value;
                break;
        }
        byte[] rec = null;
        // The channel number comes from the key, so "Out3" gives 3.
        byte ch = byte.Parse(lmtItem.Output.Replace("Out", ""));
        AmFunBuild.LimitSet(CSysMess.Dm.DevInfo.ProId, 0, ch, CSysMess.Dm.LimitList[lmtItem.Output], send: true, ref rec);
    }

    /// <summary>
    /// The item name "Out3_Thd" splits into the channel key "Out3". Any name without Thd or Atk is
    /// treated as release.
    /// </summary>
    private void item_ValueChanged(object sender, EventArgs e)
    {
        LmtItem lmtItem = (LmtItem)sender;
        string[] nameParts = lmtItem.Name.Split('_');
        if (lmtItem.Name.Contains("Thd"))
        {
            CSysMess.Dm.LimitList[nameParts[0]].Thrd = (short)lmtItem.Value;
            if (_auto)
            {
                double autoBase = 560.0 * Math.Pow(CSysMess.Dm.HpList[nameParts[0]].Fc, -1.042);
                short roundedBase = short.Parse(autoBase.ToString("0"));
                if (roundedBase < 1)
                {
                    roundedBase = 1;
                }
                CSysMess.Dm.LimitList[nameParts[0]].Attack = (short)(roundedBase * 10);
                CSysMess.Dm.LimitList[nameParts[0]].Release = (short)(16 * roundedBase);
                ChCnt chCnt = _chlist[nameParts[0]];
                ((LmtItem)chCnt.FindView(nameParts[0] + "_Atk")).Value = CSysMess.Dm.LimitList[nameParts[0]].Attack / 10f;
                ((LmtItem)chCnt.FindView(nameParts[0] + "_Rel")).Value = CSysMess.Dm.LimitList[nameParts[0]].Release;
            }
        }
        else if (lmtItem.Name.Contains("Atk"))
        {
            // Scaled by 10 to match the tenths stored for attack.
            CSysMess.Dm.LimitList[nameParts[0]].Attack = (short)(lmtItem.Value * 10f);
        }
        else
        {
            CSysMess.Dm.LimitList[nameParts[0]].Release = (short)lmtItem.Value;
        }
        // Slider drags only update the model and restart the timer; the send goes out when the
        // timer fires, after input has paused.
        // Only the last channel touched is kept in Output, so if another channel's change is still
        // pending, it is sent first.
        if (_tm.Enabled && _tm.Output != nameParts[0]) tm_Elapsed(_tm, null);
        _tm.Output = nameParts[0];
        _tm.Enabled = true;
    }

    /// <summary>
    /// Runs on the timer's own thread, or directly from item_ValueChanged to send a pending
    /// channel. Turning the timer off first stops AutoReset from repeating the send.
    /// </summary>
    private void tm_Elapsed(object? sender, System.Timers.ElapsedEventArgs e)
    {
        _tm.Enabled = false;
        byte[] rec = null;
        byte ch = byte.Parse(_tm.Output.Replace("Out", ""));
        AmFunBuild.LimitSet(CSysMess.Dm.DevInfo.ProId, 0, ch, CSysMess.Dm.LimitList[_tm.Output], send: true, ref rec);
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // The device events are static: the page listens only while it is shown, so a closed one
        // is let go and updates no status.
        BleOpt.DataReceived += onDataReceived;
        BleOpt.DevLeaved += onDevLeaved;
        // Shows the link state known when the page appears, and onDevLeaved can later switch it to
        // offline.
        btn_Cnnt.Source = (CSysMess.Dm.Online ? "online" : "offline");
        lbl_Dev.Text = CSysMess.Dm.DevName;
        // Lets status packets update the lamps again after an earlier close.
        _isRead = true;
        // Rebuilds every row on each appearance so the values follow the current model.
        await InitiLmt();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // Matches the subscriptions in OnAppearing, so no handler stacks up when the page is shown
        // again.
        BleOpt.DataReceived -= onDataReceived;
        BleOpt.DevLeaved -= onDevLeaved;
    }

    protected override async void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
    }

    private async void OnCloseModalClicked(object sender, EventArgs e)
    {
        // Cleared before leaving so status packets still arriving stop touching the lamps.
        _isRead = false;
        await Shell.Current.GoToAsync("..");
    }

    private void btn_Swt_SwitchChanged(object sender, EventArgs e)
    {
        // Only the Auto flag of the attack and release items changes here; no values are
        // recomputed until the next threshold edit.
        _auto = btn_Swt.Auto;
        foreach (IView child in vsllmt.Children)
        {
            if (child is ChCnt)
            {
                ChCnt chCnt = (ChCnt)child;
                // StyleId holds the channel key set when the row was built.
                string styleId = chCnt.StyleId;
                ((LmtItem)chCnt.FindView(styleId + "_Atk")).Auto = _auto;
                ((LmtItem)chCnt.FindView(styleId + "_Rel")).Auto = _auto;
            }
        }
    }

    /// <summary>
    /// Arrives on the device's thread and is moved to the UI dispatcher. Only packets with comId
    /// 7937 update the lamps, and each lamp reads its state from LmtStaList by its own channel key
    /// rather than from the packet bytes.
    /// </summary>
    private void onDataReceived(byte[] write, byte[] recdata, ushort comId)
    {
        base.Dispatcher.Dispatch(delegate
        {
            if (!_isRead || comId != 7937)
            {
                return;
            }
            foreach (IView child in grdst.Children)
            {
                if (child is LmtSta)
                {
                    LmtSta lmtSta = (LmtSta)child;
                    lmtSta.State = CSysMess.Dm.LmtStaList[lmtSta.Output].State;
                }
            }
        });
    }

    private async void btn_Cnnt_Clicked(object sender, EventArgs e)
    {
        // Leaves the page first, then starts a new device scan.
        await Shell.Current.GoToAsync("..");
        AppCommon.ScandBle();
    }

    /// <summary>
    /// Only the icon changes; the controls stay editable.
    /// </summary>
    private void onDevLeaved(byte[] write, byte[] recdata, ushort comId)
    {
        base.Dispatcher.Dispatch(delegate
        {
            btn_Cnnt.Source = "offline";
        });
    }
}
