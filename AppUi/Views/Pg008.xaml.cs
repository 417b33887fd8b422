using AppUi.UserCtl;
using DevOpt;
using static DevOpt.BleOpt;

namespace AppUi.Views;

public partial class Pg008 : ContentPage
{
    private TimerEx _tmSend;
    public Pg008()
    {
        InitializeComponent();

        _tmSend = new TimerEx();
        _tmSend.Interval = 150;
        _tmSend.AutoReset = true;
        _tmSend.Elapsed += _tmSend_Elapsed;
    }

    private async Task InitiDelayItem()
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            // Count follows ChGainList, but each item reads DelayList by "Out{i}", so both must
            // hold the same channels. Shown again (a page over it closed), the rows are built anew.
            vsl.Children.Clear();
            for (int i = 0; i < CSysMess.Dm.ChGainList.Count; i++)
            {
                DelayItem item = new DelayItem();
                item.Slv = slv;
                var chn = $"Out{i}";
                item.HeightRequest = 85;
                item.MaximumHeightRequest = 100;
                item.MaxValue = 20;
                item.Value = CSysMess.Dm.DelayList[chn].Time / 100f;
                item.Margin = new Thickness(0, 6, 0, 6);
                item.Text = "CH " + (i + 1).ToString();
                item.Output = chn;
                item.Unit = "mm";
                item.ValueChanged += item_ValueChanged;
                item.BackgroundColor = i % 2 == 0 ? Color.FromRgb(31, 29, 30) : Color.FromRgb(18, 18, 18);
                vsl.Children.Add(item);
                await Task.Delay(100);
            }
        });
        pbar.IsRunning = false;
        pbar.IsVisible = false;
        slv.IsVisible = true;
    }

    private void item_ValueChanged(object sender, EventArgs e)
    {
        DelayItem item = sender as DelayItem;
        // Slider value is stored scaled by 100, e.g. 12.34 becomes 1234; the maximum of 20 gives
        // 2000, well inside ushort.
        CSysMess.Dm.DelayList[item.Output].Time = Convert.ToUInt16(item.Value * 100);
        // Another channel's change still waiting for the timer is sent first.
        if (_tmSend.Enabled && _tmSend.Output != item.Output) _tmSend_Elapsed(_tmSend, null);
        _tmSend.Output = item.Output;
        // Re-enabling restarts the countdown, so rapid drags only send the final value.
        _tmSend.Enabled = true;
    }
    /// <summary>
    /// Fires on a pool thread 150 ms after the last slider change; disabling first makes it send
    /// once per pause rather than every interval, since AutoReset is true.
    /// </summary>
    private void _tmSend_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        _tmSend.Enabled = false;
        // Channel number comes from the "OutN" key, so "Out3" gives 3.
        byte ch = byte.Parse(_tmSend.Output.Replace("Out", ""));
        byte[] sendbytes = null;
        AmFunBuild.ChDelaySet(CSysMess.Dm.DevInfo.ProId, 0, ch, CSysMess.Dm.DelayList[_tmSend.Output],true, ref sendbytes);
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        DevLeaved += onDevLeaved;
        btn_Cnnt.Source = CSysMess.Dm.Online ? "online" : "offline";
        lbl_Dev.Text = CSysMess.Dm.DevName;
        await InitiDelayItem();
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

    private async void btn_Cnnt_Clicked(object sender, EventArgs e)
    {
        await Shell.Current.GoToAsync("..");
        AppCommon.ScandBle();
    }

    private void onDevLeaved(byte[] write, byte[] recdata, ushort comId)
    {
        // Device events arrive off the UI thread, hence the dispatch.
        Dispatcher.Dispatch(() => btn_Cnnt.Source = "offline");
    }
}
