using GarnoNo;
using DevOpt;
using System.Data;
using System.Collections.ObjectModel;
using AppUi.UserCtl;
using AppUi.Modes;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Graphics.Platform;
using Microsoft.Maui;
using System;
#if ANDROID
using Android.Views;
using Android.Util;
#endif
namespace AppUi.Views;

public partial class Pg003 : ContentPage
{
    #region <==== 你的私有变量 ====>
    private string _horl = "H";
    private string _chn = "Out0";
    private AppUi.UserCtl.TimerEx _tm;
    private List<string> hltpList = new List<string>();
    private List<string> EqhltpList = new List<string>();
    private List<string> _filterList = new List<string>();
    private ObservableCollection<Object> _tpList;
    private Color[] _colorList = new Color[] {
            Colors.Red, Colors.White, Colors.Green, Colors.Yellow, Colors.Blue,
            Colors.DarkViolet, Colors.Cyan, Colors.LightCoral, Colors.DeepSkyBlue,
            Colors.PaleGoldenrod, Colors.DimGray, Colors.GreenYellow, Colors.Honeydew,
            Colors.Ivory,Colors.Maroon,Colors.LightGreen};
    #endregion

    #region <==== 控件 ====>
    public Pg003()
    {
        InitializeComponent();
        _tm = new TimerEx();
        _tm.Interval = 150;
        _tm.AutoReset = true;
        _tm.Elapsed += tm_Elapsed;
        eq.ValueChanged += onValueChanged;
    }
    #endregion

    #region <==== 你的功能函数 ====>
    /// <summary>
    /// Builds one button per output channel, with a divider image between buttons but not after the
    /// last one. The first button starts highlighted to match _chn = "Out0" set in Initi.
    /// </summary>
    private void InitiChBtn()
    {
        vsl.Clear();
        for (int i = 0; i < CSysMess.Dm.HpList.Count; i++)
        {
            string ch = "Out" + i;
            string txt = "CH " + (i + 1);
            ChBtn btn = new ChBtn();
            btn.Text = txt;
            btn.Channel = ch;
            btn.ChkColor = _colorList[i];
            btn.WidthRequest = 110;
            btn.VerticalOptions = LayoutOptions.Fill;
            if (i == 0)
            {
                btn.BackColor = Color.FromRgb(30, 30, 30);
                btn.TextColor = Color.FromRgb(255, 73, 14);
            }
            btn.CheckedChanged += onCheckedChanged;
            btn.Clicked += onClicked;
            vsl.Add(btn);

            if (i < CSysMess.Dm.HpList.Count - 1)
            {
                Image img = new Image();
                img.Source = "line";
                img.Aspect = Aspect.AspectFit;
                img.WidthRequest = 1;
                img.VerticalOptions = LayoutOptions.Fill;
                vsl.Add(img);
            }
        }
    }

    public void Initi()
    {
        eq.OtherColorList = new Dictionary<int, Color>();
        for (int i = 0; i < _colorList.Length; i++)
        {
            if (!eq.OtherColorList.ContainsKey(i))
            {
                eq.OtherColorList.Add(i, _colorList[i]);
            }
            else
            {
                eq.OtherColorList[i] = _colorList[i];
            }
        }

        _filterList.Clear();
        _chn = "Out0";

        hltpList.Clear();
        // Reads the filter type names and their curve codes for this product from the "typelist"
        // cell, shaped as "names|hexcodes". Both halves are comma lists that line up by index,
        // e.g. "A,B|01,02" gives A -> 0x01. If no row matches, it returns with _tpList and
        // EqhltpList left as they were.
        DataRow[] drs = AppCommon.DeviceDt.Select("proid='" + CSysMess.Dm.DevInfo.ProId.ToString() + "'");
        if (drs.Length == 0)
        {
            return;
        }
        string[] typeParts = drs[0]["typelist"].ToString().Replace("\n", "").Split('|');
        hltpList = typeParts[0].Split(',').ToList();
        EqhltpList = typeParts[1].Split(',').ToList();

        _tpList = new ObservableCollection<object>();

        HlpType hlpType = new HlpType();
        hlpType.Text = "OFF";
        hlpType.McuIdx = 0;
        hlpType.EqIdx = 0;
        _tpList.Add(hlpType);
        foreach (var hlp in hltpList)
        {
            HlpType typ = new HlpType();
            typ.Text = hlp;
            // IndexOf returns the first match, so if two type names are the same, both get the
            // McuIdx and EqIdx of the first one.
            int idx = hltpList.IndexOf(hlp);
            typ.McuIdx = (byte)(idx);
            typ.EqIdx = Convert.ToByte(EqhltpList[idx], 16);
            _tpList.Add(typ);
        }
    }

    /// <summary>
    /// Rebuilds every overlay curve from _filterList, dropping all old ones first, so channels that
    /// were unchecked disappear from the graph.
    /// </summary>
    private void setFilterList()
    {
        foreach (int ch in eq.HLpList.Keys.ToArray())
        {
            if (eq.HLpList.ContainsKey(ch))
            {
                eq.HLpList.Remove(ch);
            }
        }
        for (int i = 0; i < _filterList.Count; i++)
        {
            string chnStr = _filterList[i];
            // Channel keys are "Out" + zero-based index; the number after "Out" is also the
            // overlay key, the colour index and the channel byte sent to the device.
            int ch = int.Parse(chnStr.Replace("Out", ""));
            if (!eq.HLpList.ContainsKey(ch))
            {
                eq.AddHlpList(ch);
            }
            byte val = Convert.ToByte(EqhltpList[CSysMess.Dm.HpList[chnStr].Type], 16);
            eq.SetOtherHlp(ch, "H", CSysMess.Dm.HpList[chnStr].Fc, val, CSysMess.Dm.HpList[chnStr].Bypass);
            val = Convert.ToByte(EqhltpList[CSysMess.Dm.LpList[chnStr].Type], 16);
            eq.SetOtherHlp(ch, "L", CSysMess.Dm.LpList[chnStr].Fc, val, CSysMess.Dm.LpList[chnStr].Bypass);
        }
    }


    private async void RefreshPage()
    {
        try
        {
            // The stored Type picks a hex curve code from EqhltpList to draw with; the same Type
            // picks the label from hltpList, unless Bypass == 1, in which case the label shows
            // "OFF".
            byte val = Convert.ToByte(EqhltpList[CSysMess.Dm.HpList[_chn].Type], 16);
            eq.setHlp(1, CSysMess.Dm.HpList[_chn].Fc, val, CSysMess.Dm.HpList[_chn].Bypass);

            val = Convert.ToByte(EqhltpList[CSysMess.Dm.LpList[_chn].Type], 16);
            eq.setHlp(2, CSysMess.Dm.LpList[_chn].Fc, val, CSysMess.Dm.LpList[_chn].Bypass);

            if (CSysMess.Dm.HpList[_chn].Bypass == 1)
            {
                dwn_H.Text = "OFF";
            }
            else
            {
                dwn_H.Text = hltpList[CSysMess.Dm.HpList[_chn].Type];
            }
            if (CSysMess.Dm.LpList[_chn].Bypass == 1)
            {
                dwn_L.Text = "OFF";
            }
            else
            {
                dwn_L.Text = hltpList[CSysMess.Dm.LpList[_chn].Type];
            }
            upt_H.Value = CSysMess.Dm.HpList[_chn].Fc;
            upt_L.Value = CSysMess.Dm.LpList[_chn].Fc;

            // The main curve uses the same colour as the channel's button, so _colorList (16
            // entries) limits how many channels this page can show.
            int ch = int.Parse(_chn.Replace("Out", ""));
            eq.MainCurveColor = _colorList[ch];
            setFilterList();
        }
        catch (Exception ex)
        {
            await DisplayAlert("Err", ex.Message, "OK");
        }
    }

    /// <summary>
    /// Resets every channel button to the unselected look, skips the divider images, then
    /// highlights the tapped one and shows its settings.
    /// </summary>
    private void onClicked(object sender, EventArgs e)
    {
        ChBtn btn = (ChBtn)sender;
        foreach (var item in vsl.Children)
        {
            if (item is Image) continue;
            ChBtn cb = (ChBtn)item;
            cb.BackColor = Color.FromRgb(42, 42, 42);
            cb.TextColor = Colors.White;
        }
        btn.BackColor = Color.FromRgb(30, 30, 30);
        btn.TextColor = Color.FromRgb(255, 73, 14);
        // A change still waiting for the timer belongs to the channel shown so far: it goes out first.
        if (_tm.Enabled) tm_Elapsed(_tm, null);
        _chn = btn.Channel;

        RefreshPage();
    }

    /// <summary>
    /// Checking a channel adds it as an overlay and unchecking removes it. A duplicate add is
    /// ignored. When the last overlay is removed, the graph is invalidated so the old curve is
    /// cleared.
    /// </summary>
    private void onCheckedChanged(object sender, EventArgs e)
    {
        ChBtn chked = (ChBtn)sender;
        if (chked.IsChecked)
        {
            if (!_filterList.Contains(chked.Channel))
            {
                _filterList.Add(chked.Channel);
            }
        }
        else
        {
            if (_filterList.Contains(chked.Channel))
            {
                _filterList.Remove(chked.Channel);
                if (_filterList.Count == 0)
                {
                    eq.Invalidate();
                }
            }
        }
        setFilterList();
    }
    #endregion

    #region <==== 系统函数 ====>
    /// <summary>
    /// Channel buttons are created before Initi resets _chn and the overlay list, and refreshing
    /// is left to OnSizeAllocated.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        BleOpt.DevLeaved += onDevLeaved;
        btn_Cnnt.Source = CSysMess.Dm.Online ? "online" : "offline";
        lbl_Dev.Text = CSysMess.Dm.DevName;

        InitiChBtn();
        Initi();
    }
    /// <summary>
    /// Runs after each layout pass. The short delay lets the graph pick up its new size before the
    /// curves are redrawn.
    /// </summary>
    protected override async void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        await Task.Delay(50);
        RefreshPage();
    }

    // The device events are static: a page that is not shown stops listening, so a closed one is let go.
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        BleOpt.DevLeaved -= onDevLeaved;
    }

    private async void OnCloseModalClicked(object sender, EventArgs e)
    {
        await Shell.Current.GoToAsync("..");
    }

    private void dwn_onClicked(object sender, EventArgs e)
    {
        var myDisplayInfo = DeviceDisplay.Current.MainDisplayInfo;
        var screenWidth = myDisplayInfo.Width / myDisplayInfo.Density;
        var screenHeight = myDisplayInfo.Height / myDisplayInfo.Density;
        var popUp = new PopList();
        popUp.Size = new Size((float)screenWidth / 3, (float)screenHeight);

        popUp.TriView = sender as DownBtn;
        popUp.SelectedItemChanged += onSelectedItemChanged;
        popUp.ItemList = _tpList;
        this.ShowPopupAsync(popUp);
    }

    /// <summary>
    /// Item 0 in the list is the "OFF" entry, so it only sets Bypass and keeps the stored Type. Any
    /// other index i maps to Type i - 1, since _tpList has "OFF" placed in front of the types.
    /// </summary>
    private void onSelectedItemChanged(object sender, SelectedChangedEventArgs e)
    {
        DownBtn btn = e.TriView as DownBtn;
        byte ch = Byte.Parse(_chn.Replace("Out", ""));
        byte[] write = null;
        if (e.SelectedItemIndex == 0)
        {
            // Which side was picked is told apart by the StyleId of the button that opened the
            // popup, so it relies on StyleId matching the x:Name values "dwn_H" and "dwn_L".
            if (btn!.StyleId.Equals("dwn_H"))
            {
                CSysMess.Dm.HpList[_chn].Bypass = 1;
                AmFunBuild.ChHpSet(CSysMess.Dm.DevInfo.ProId, 0, ch, CSysMess.Dm.HpList[_chn], true, ref write);
            }
            else
            {
                CSysMess.Dm.LpList[_chn].Bypass = 1;
                AmFunBuild.ChLpSet(CSysMess.Dm.DevInfo.ProId, 0, ch, CSysMess.Dm.LpList[_chn], true, ref write);
            }
        }
        else
        {
            if (btn!.StyleId.Equals("dwn_H"))
            {
                CSysMess.Dm.HpList[_chn].Bypass = 0;
                CSysMess.Dm.HpList[_chn].Type = (byte)(e.SelectedItemIndex - 1);
                AmFunBuild.ChHpSet(CSysMess.Dm.DevInfo.ProId, 0, ch, CSysMess.Dm.HpList[_chn], true, ref write);
            }
            else
            {
                CSysMess.Dm.LpList[_chn].Bypass = 0;
                CSysMess.Dm.LpList[_chn].Type = (byte)(e.SelectedItemIndex - 1);
                AmFunBuild.ChLpSet(CSysMess.Dm.DevInfo.ProId, 0, ch, CSysMess.Dm.LpList[_chn], true, ref write);
            }
        }
        RefreshPage();
    }

    /// <summary>
    /// Type 0 is ignored; Type 1 is the high-pass handle (MainHLpList[0]) and Type 2 the low-pass
    /// handle (MainHLpList[1]). The model and spinner update at once, but the device write waits
    /// for the timer.
    /// </summary>
    private void onValueChanged(object sender, CurveEventArgs e)
    {
        if (e.Type == 0) { return; }
        if (e.Type == 1)
        {
            _horl = "H";
            CSysMess.Dm.HpList[_chn].Fc = (ushort)eq.MainHLpList[0].Fc;
            upt_H.Value = CSysMess.Dm.HpList[_chn].Fc;
        }
        if (e.Type == 2)
        {
            _horl = "L";
            CSysMess.Dm.LpList[_chn].Fc = (ushort)eq.MainHLpList[1].Fc;
            upt_L.Value = CSysMess.Dm.LpList[_chn].Fc;
        }
        _tm.Enabled = true;
    }

    /// <summary>
    /// Fires 150 ms after the last curve drag or spinner change, since each new change re-enables
    /// the timer; AutoReset is true, so it disables itself here to send only once per burst of
    /// changes. Only the side named by _horl is sent, so if H and L both change within one 150 ms
    /// window, only the later side reaches the device here.
    /// </summary>
    private void tm_Elapsed(object? sender, System.Timers.ElapsedEventArgs e)
    {
        _tm.Enabled = false;
        byte[]? write = null;
        byte ch = Byte.Parse(_chn.Replace("Out", ""));
        if (_horl == "H")
        {
            AmFunBuild.ChHpSet(CSysMess.Dm.DevInfo.ProId, 0, ch, CSysMess.Dm.HpList[_chn], true, ref write);
        }
        else
        {
            AmFunBuild.ChLpSet(CSysMess.Dm.DevInfo.ProId, 0, ch, CSysMess.Dm.LpList[_chn], true, ref write);
        }
    }

    /// <summary>
    /// Keeps HPF Fc at or below LPF Fc for the current channel by clamping the edited side to the
    /// other side's value, e.g. LPF 5000 and HPF typed as 8000 gives HPF 5000. The device write is
    /// left to the timer.
    /// </summary>
    private void upt_ValueChanged(object sender, EventArgs e)
    {
        UpdText upt = sender as UpdText;
        if (upt!.StyleId.Equals("upt_H"))
        {
            if (Convert.ToUInt16(upt.Value) > CSysMess.Dm.LpList[_chn].Fc)
            {
                upt.Value = CSysMess.Dm.LpList[_chn].Fc;
            }
            CSysMess.Dm.HpList[_chn].Fc = (ushort)upt.Value;
            _horl = "H";
        }
        else
        {
            if (Convert.ToUInt16(upt.Value) < CSysMess.Dm.HpList[_chn].Fc)
            {
                upt.Value = CSysMess.Dm.HpList[_chn].Fc;
            }
            CSysMess.Dm.LpList[_chn].Fc = (ushort)upt.Value;
            _horl = "L";
        }
        RefreshPage();
        _tm.Enabled = true;
    }
    /// <summary>
    /// Only the result "OK" (Copy with a source and a target) copies: both filters of the source
    /// channel go to each target, written to the device one channel at a time, and the success
    /// message appears. A dismissal (null) or Cancel ("NO") leaves the channels as they are.
    /// </summary>
    private async void btn_Copy_Clicked(object sender, EventArgs e)
    {
        var myDisplayInfo = DeviceDisplay.Current.MainDisplayInfo;
        var screenWidth = myDisplayInfo.Width / myDisplayInfo.Density;
        var screenHeight = myDisplayInfo.Height / myDisplayInfo.Density;
        var popCopy = new PopCopy();
        popCopy.ParentPage = this;
        popCopy.Size = new Size((float)screenWidth / 3, (float)screenHeight);
        popCopy.ChNum = CSysMess.Dm.HpList.Count;
        var result = await this.ShowPopupAsync(popCopy);
        if (result?.ToString() != "OK") { return; }
        string fromChn = popCopy.FromChn;
        foreach (var toChn in popCopy.ToChnList)
        {
            CSysMess.Dm.HpList[toChn] = CSysMess.Dm.HpList[fromChn].Copy();
            CSysMess.Dm.LpList[toChn] = CSysMess.Dm.LpList[fromChn].Copy();
            byte[]? write = null;
            byte ch = Byte.Parse(toChn.Replace("Out", ""));
            AmFunBuild.ChHpSet(CSysMess.Dm.DevInfo.ProId, 0, ch, CSysMess.Dm.HpList[toChn], true, ref write);
            AmFunBuild.ChLpSet(CSysMess.Dm.DevInfo.ProId, 0, ch, CSysMess.Dm.LpList[toChn], true, ref write);
        }
        RefreshPage();

        if (result.ToString() == "OK")
        {
#if ANDROID
            Platform.CurrentActivity?.Window?.SetFlags(WindowManagerFlags.LayoutNoLimits, WindowManagerFlags.LayoutNoLimits);
#endif
            await DisplayAlert("Tips", "Channel copy successful!", "OK");
        }

    }

    /// <summary>
    /// Leaves the page first, then starts a new Bluetooth scan.
    /// </summary>
    private async void btn_Cnnt_Clicked(object sender, EventArgs e)
    {
        await Shell.Current.GoToAsync("..");
        AppCommon.ScandBle();
    }

    /// <summary>
    /// The device-lost event may be raised off the UI thread, so the icon change is dispatched.
    /// </summary>
    private void onDevLeaved(byte[] write, byte[] recdata, ushort comId)
    {
        Dispatcher.Dispatch(() =>
        {
            btn_Cnnt.Source = "offline";
        });
    }

    private void upt_H_ValueClicked(object sender, EventArgs e)
    {
        var popUp = new PopKeyBoard();
        popUp.Places = 0;
        popUp.OptType = "H";
        popUp.MaxValue = 20000f;
        popUp.MinValue = 20f;
        popUp.Value = CSysMess.Dm.HpList[_chn].Fc;
        popUp.Places = 0;
        popUp.ValueChanged += keyValueChanged;
        this.ShowPopupAsync(popUp);
    }

    private void upt_L_ValueClicked(object sender, EventArgs e)
    {
        var popUp = new PopKeyBoard();
        popUp.Places = 0;
        popUp.OptType = "L";
        popUp.MaxValue = 20000f;
        popUp.MinValue = 20f;
        popUp.Value = CSysMess.Dm.LpList[_chn].Fc;
        popUp.Places = 0;
        popUp.ValueChanged += keyValueChanged;
        this.ShowPopupAsync(popUp);
    }

    /// <summary>
    /// Same HPF &lt;= LPF clamp as the spinners, but the keypad writes to the device straight away
    /// instead of going through the timer.
    /// </summary>
    private void keyValueChanged(object sender, EventArgs e)
    {
        PopKeyBoard keyBoard = sender as PopKeyBoard;
        float value = keyBoard.Value;
        byte[]? write = null;
        byte ch = Byte.Parse(_chn.Replace("Out", ""));

        if (keyBoard!.OptType == "H")
        {
            if (Convert.ToUInt16(value) > CSysMess.Dm.LpList[_chn].Fc)
            {
                value = CSysMess.Dm.LpList[_chn].Fc;
            }
            CSysMess.Dm.HpList[_chn].Fc = (ushort)value;
            AmFunBuild.ChHpSet(CSysMess.Dm.DevInfo.ProId, 0, ch, CSysMess.Dm.HpList[_chn], true, ref write);
            
        }
        else
        {
            if (Convert.ToUInt16(value) < CSysMess.Dm.HpList[_chn].Fc)
            {
                value = CSysMess.Dm.HpList[_chn].Fc;
            }
            CSysMess.Dm.LpList[_chn].Fc = (ushort)value;
            AmFunBuild.ChLpSet(CSysMess.Dm.DevInfo.ProId, 0, ch, CSysMess.Dm.LpList[_chn], true, ref write);
        }
        RefreshPage();
    }
    #endregion
}
