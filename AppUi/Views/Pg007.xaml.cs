/*
 * Builds one phase row per output channel each time the page appears and sends each row's phase
 * change to the device. OnAppearing subscribes to the static disconnect event, sets the status
 * icon and device name, then awaits InitiPhaseItem, which adds the rows on the main thread and
 * only then swaps the spinner for the scroll view. A row's change first writes into the shared
 * CSysMess.Dm.ChGainList entry and then sends that entry. OnDisappearing removes the disconnect
 * handler.
 */
using AppUi.UserCtl;
using DevOpt;

namespace AppUi.Views;

public partial class Pg007 : ContentPage
{
    #region"构造"
    public Pg007()
    {
        InitializeComponent();
    }

    #endregion

    #region"UI事件"

    #region"Max Preload"

    private async Task InitiPhaseItem()
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            int itemCnt = CSysMess.Dm.LimitList.Count;
            double rgap = (float)(vsllmt.Width - 600 - vsllmt.Width / 1.2 * 0.2) / 2;
            // Shown again (a page over it closed), the rows are built anew.
            vsllmt.Children.Clear();
            for (int i = 0; i < itemCnt; i++)
            {
                // Row i is keyed "Out" + i and labelled from one, so i = 0 gives key "Out0" and
                // label "CH 1"; the same key ties the row back to its ChGainList entry.
                string key = "Out" + i;
                string chnl = "CH " + (i + 1).ToString();
                PhaseItem item = new PhaseItem()
                {
                    HeightRequest = 90,
                    Phase = CSysMess.Dm.ChGainList[key].Phase,
                    Output = key,
                    Text = chnl,
                    BackgroundColor = i % 2 == 0 ? Color.FromRgb(31, 29, 30) : Color.FromRgb(18, 18, 18),
                };
                item.ValueChanged += item_ValueChanged;
                vsllmt.Children.Add(item);
                // Each row waits 100 ms, so eight channels take about 0.8 s before the spinner is
                // hidden.
                await Task.Delay(100);
            }
        });
        // Reached only after the awaited loop has added every row.
        pbar.IsRunning = false;
        pbar.IsVisible = false;
        slv.IsVisible = true;
    }

    #endregion

    #endregion

    #region"控件事件"
    private void item_ValueChanged(object? sender, EventArgs e)
    {
        var phaseItem = sender as PhaseItem;
        CSysMess.Dm.ChGainList[phaseItem.Output].Phase = phaseItem.Phase;
        // The channel byte is the key without its prefix, so "Out3" gives 3, zero-based like the
        // loop index.
        byte ch = byte.Parse(phaseItem.Output.Replace("Out", ""));
        byte[] data = null;
        // The whole gain entry for the channel is passed, so its other fields go out along with
        // the new phase.
        AmFunBuild.ChGainSet(CSysMess.Dm.DevInfo.ProId, 0X00, ch, CSysMess.Dm.ChGainList[phaseItem.Output], true, ref data);
    }
    #endregion

    #region"方法"

    /// <summary>
    /// 视图加载完毕
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        BleOpt.DevLeaved  += onDevLeaved;
        btn_Cnnt.Source =  CSysMess.Dm.Online ? "online" : "offline";
        lbl_Dev.Text = CSysMess.Dm.DevName;
        await InitiPhaseItem();
    }

    // The device events are static: a page that is not shown stops listening, so a closed one is let go.
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        BleOpt.DevLeaved -= onDevLeaved;
    }

    /// <summary>
    /// @当前用户控件布局发生变化时
    /// </summary>
    /// <param name="width"></param>
    /// <param name="height"></param>
    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
    }
    #endregion

    #region"事件"
    async void OnCloseModalClicked(object sender, EventArgs e) =>
      await Shell.Current.GoToAsync("..");

    private async void btn_Cnnt_Clicked(object sender, EventArgs e)
    {
        // The page is left before AppCommon.ScandBle is called.
        await Shell.Current.GoToAsync("..");
        AppCommon.ScandBle();
    }

    /// <summary>
    /// 蓝牙连接丢失
    /// </summary>
    /// <param name="write"></param>
    /// <param name="recdata"></param>
    /// <param name="comId"></param>
    private void onDevLeaved(byte[] write, byte[] recdata, ushort comId)
    {
        // The event can be raised off the UI thread, so the icon change is dispatched.
        Dispatcher.Dispatch(() =>
        {
            btn_Cnnt.Source = "offline";
        });
    }

    #endregion
}
