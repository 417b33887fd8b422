/*
 * Builds one gain row per output channel from Dm.ChGainList and lets the user change each
 * channel's gain and mute, writing changes back to Dm and to the device through
 * AmFunBuild.ChGainSet. Each pair of rows (Out0/Out1, Out2/Out3, and so on) gets a Link box, and
 * while it is checked, moving one slider shifts its partner by the same dB step. Mute is sent at
 * once, while slider moves wait for the timer and are sent when it fires, the linked partner
 * included. Rows are rebuilt on each OnAppearing, which also starts listening for DevLeaved until
 * OnDisappearing.
 */
using AppUi.UserCtl;
using DevOpt;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using System.Timers;
using static DevOpt.BleOpt;
using static DevOpt.CSysMess;

namespace AppUi.Views;
public partial class Pg002 : ContentPage
{
    //按钮长按监视
    TimerEx _tm;

    //选中Link之后增益同步通道集合
    List<string> _linkList = new List<string>();

    //增益项集合
    Dictionary<string, GainItem> _itemlist = new Dictionary<string, GainItem>();

    //构造
    public Pg002()
	{
		InitializeComponent();
        // The timer keeps the channel waiting to be sent in Output. tm_Elapsed switches the timer
        // off first, so each enable sends only once even with AutoReset on.
        _tm = new TimerEx();
        _tm.Interval = 150;
        _tm.AutoReset = true;
        _tm.Elapsed += tm_Elapsed;
    }

    #region [ 初始化界面调节器 ]
    /// <summary>
    /// The whole build runs on the main thread because it creates and adds views. Each row is 85
    /// high and placed at y = i * 85 across the full width, so row 3 starts at 255. Rows are keyed
    /// "Out" + index, the same key used by Dm.ChGainList, _itemlist and the Link keys.
    /// </summary>
    async Task InitiGainItem()
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            var mainDisplayInfo = DeviceDisplay.Current.MainDisplayInfo;
            var screenWidthDp = mainDisplayInfo.Width / mainDisplayInfo.Density;
            var screenHightDp = mainDisplayInfo.Height / mainDisplayInfo.Density;
            const int hei = 85;
            // Shown again (a page over it closed), the rows and their links are built anew.
            vsl.Children.Clear();
            _itemlist.Clear();
            _linkList.Clear();
            for (int i = 0; i < Dm.ChGainList.Count; i++)
            {
                GainItem item = new GainItem();
                item.Slv = slv;
                string subName = ("Out" + i);
                string txt = "CH " + (i + 1);
                item.StyleId = subName;
                item.HeightRequest = hei;
                AbsoluteLayout.SetLayoutBounds(item, new Rect(0, i * hei, 1, hei));
                AbsoluteLayout.SetLayoutFlags(item, AbsoluteLayoutFlags.WidthProportional);
                item.MaximumHeightRequest = 100;
                item.Text = txt;
                item.Channel = subName;
                item.Unit = "dB";
                // Dm stores gain in hundredths of a dB, so a stored 250 shows as 2.5 dB.
                // onValueChanged multiplies by 100 to store it back.
                item.Value = Dm.ChGainList[subName].Gain / 100f;
                item.Mute = Dm.ChGainList[subName].Mute;
                item.BackgroundColor = ((i % 2) == 0) ? Color.FromRgb(0x1f, 0x1d, 0x1e) : Color.FromRgb(0x12, 0x12, 0x12);
                item.ValueChanged += onValueChanged;
                item.MuteClicked += onMuteClicked;
                vsl.Children.Add(item);
                _itemlist.Add(subName, item);
                //Link 按钮
                if (i % 2 == 1)
                {
                    // The box is placed after each odd row and links it with the row before, so at
                    // i = 1 the key is "Out0-Out1". Its top margin of i * 85 - 20 centres the
                    // 40-high box on the border between the two rows.
                    string chKey = "Out" + (i - 1) + "-" + "Out" + i;
                    CheckBoxEx cbx = new CheckBoxEx();
                    cbx.StyleId = chKey;
                    cbx.ChkColor = Colors.Red;
                    cbx.Text = "Link";
                    cbx.HeightRequest = 40;
                    cbx.WidthRequest = 80;
                    cbx.Margin = new Thickness(((screenWidthDp - 30) / 8.2f - cbx.WidthRequest) / 2 + 10, i * hei - cbx.HeightRequest / 2, 0, 0);
                    cbx.CheckedChanged += link_CheckedChanged;
                    vsl.Children.Add(cbx);
                }
                // The 100 ms pause between rows lets each row be drawn before the next one is
                // built. Once all rows are in, the spinner is hidden and the scroll view is shown.
                await Task.Delay(100);
            }
        });
        pbar.IsRunning = false;
        pbar.IsVisible = false;
        slv.IsVisible = true;
    }

    //处理Link复选事件
    private void link_CheckedChanged(object sender, EventArgs e)
    {
        // A key is added only if absent and removed only if present, so _linkList holds each
        // checked pair at most once.
        CheckBoxEx check = sender as CheckBoxEx;
        if (check.IsChecked)
        {
            if (!_linkList.Contains(check.StyleId))
                _linkList.Add(check.StyleId);
        }
        else
        {
            if (_linkList.Contains(check.StyleId))
                _linkList.Remove(check.StyleId);
        }
    }

    //处理静音事件
    private void onMuteClicked(object sender, EventArgs e)
    {
        // Mute skips the timer. The channel number comes from the key ("Out3" gives 3), and the
        // whole gain entry, new mute included, is sent at once. A linked partner's mute is left
        // unchanged.
        GainItem item = sender as GainItem;
        Dm.ChGainList[item.Channel].Mute = item.Mute;
        byte[] bufferWr = null;
        byte iPos = byte.Parse(item.Channel.Replace("Out", ""));
        AmFunBuild.ChGainSet(Dm.DevInfo.ProId, 0, iPos, Dm.ChGainList[item.Channel], true, ref bufferWr);
    }

    //处理调节滑块事件
    private void onValueChanged(object sender, EventArgs e)
    {
        GainItem item = sender as GainItem;
        // diff is the step in dB, taken before the stored gain is overwritten. Going from 2.5 dB
        // (stored 250) to 3.0 dB gives (300 - 250) / 100 = 0.5.
        float diff = (item.Value * 100 - Dm.ChGainList[item.StyleId].Gain) / 100f; //校
        Dm.ChGainList[item.Channel].Gain = Convert.ToInt16(item.Value * 100);
        foreach (var chKey in _linkList)
        {
            string[] str = chKey.Split('-');
            bool b1 = str[0].EndsWith(item.Channel);
            bool b2 = str[1].EndsWith(item.Channel);
            if (b1 || b2)
            {
                // Removing this channel's name and the dash from the key leaves the partner, so
                // "Out0-Out1" with Out1 gives "Out0".
                string subName = chKey.Replace(item.Channel, "").Replace("-", "");
                GainItem gItem = _itemlist[subName];
                if (gItem != null)
                {
                    float fVal1 = gItem.Value;
                    // The partner takes the same step but is held to its own range. With diff 0.5
                    // and the partner 0.2 below its maximum, it is set to the maximum instead. The
                    // break stops after the first matching link.
                    if ((fVal1 + diff) > gItem.MaxValue)
                    {
                        gItem.Value = gItem.MaxValue;
                        Dm.ChGainList[subName].Gain = Convert.ToInt16(gItem.Value * 100);
                        break;
                    }
                    if ((fVal1 + diff) < gItem.MinValue)
                    {
                        gItem.Value = gItem.MinValue;
                        Dm.ChGainList[subName].Gain = Convert.ToInt16(gItem.Value * 100);
                        break;
                    }
                    gItem.Value = fVal1 + diff;
                    Dm.ChGainList[subName].Gain = Convert.ToInt16(gItem.Value * 100);
                    break;
                }
            }
        }
        // Every slider change restarts the 150 ms timer with the latest channel, so only the last
        // value after a pause is sent. If a different channel moves within that window, the
        // pending one (and its partner) is sent first.
        if (_tm.Enabled && _tm.Output != item.Channel) tm_Elapsed(_tm, null);
        _tm.Output = item.Channel;
        _tm.Enabled = true;
    }

    /// <summary>
    /// Sends the pending channel's stored entry, then the partner from the first checked link that
    /// contains it. Output must be set by onValueChanged before the timer is enabled, because it is
    /// parsed here.
    /// </summary>
    private void tm_Elapsed(object sender, ElapsedEventArgs e)
    {
        _tm.Enabled = false;
        byte[] bufferWr = null;
        byte iPos = byte.Parse(_tm.Output.Replace("Out", ""));
        AmFunBuild.ChGainSet(Dm.DevInfo.ProId, 0, iPos, Dm.ChGainList[_tm.Output], true, ref bufferWr);
        foreach (var chKey in _linkList)
        {
            string[] str = chKey.Split('-');
            bool b1 = str[0].EndsWith(_tm.Output);
            bool b2 = str[1].EndsWith(_tm.Output);
            if (b1 || b2)
            {
                string subName = chKey.Replace(_tm.Output, "").Replace("-", "");
                iPos = byte.Parse(subName.Replace("Out", ""));
                AmFunBuild.ChGainSet(Dm.DevInfo.ProId, 0, iPos, Dm.ChGainList[subName], true, ref bufferWr);
                return;
            }
        }
    }
    #endregion
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        DevLeaved += onDevLeaved;
        // The status icon and device name are refreshed from Dm each time the page shows, before
        // the rows are rebuilt.
        btn_Cnnt.Source = Dm.Online ? "online" : "offline";
        lbl_Dev.Text = Dm.DevName;
        await InitiGainItem();
    }

    // The device events are static: a page that is not shown stops listening, so a closed one is let go.
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        DevLeaved -= onDevLeaved;
    }

    private async void OnCloseModalClicked(object sender, EventArgs e)
    {
        await Shell.Current.GoToAsync("..");
    }
    /// <summary>
    /// Leaves this page first, then calls AppCommon.ScandBle.
    /// </summary>
    private async void btn_Cnnt_Clicked(object sender, EventArgs e)
    {
        await Shell.Current.GoToAsync("..");
        AppCommon.ScandBle();
    }
    #region [ Dev Events implement ]
    /// <summary>
    /// Only the connection icon changes. It is set through the page's dispatcher, which runs the
    /// change on the UI thread.
    /// </summary>
    private void onDevLeaved(byte[] write, byte[] recdata, ushort comId)
    {
        Dispatcher.Dispatch(() =>
        {
            btn_Cnnt.Source = "offline";
        });
    }
    #endregion
}
