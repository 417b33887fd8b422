using AppUi.UserCtl;
using CommunityToolkit.Maui.Views;
using DevOpt;
using GarnoNo;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Timers;

namespace AppUi.Views;

public partial class Pg006 : ContentPage
{
    private UserCtl.TimerEx _tmSend;
    private UserCtl.TimerEx _tm;
    private string _chn = "Out0";
    private bool _eqBypass = true;
    private float _increment = 10f;
    internal DateTime mouseDownTime;
    internal int _cbtn;
  
    public Pg006()
	{
		InitializeComponent();

        this.eq.ValueChanged += eq_ValueChanged;
        this.eq.ClickedCallback += eq_ClickedCallback;
        this.eq.PressedCallback += eq_PressedCallback;
        this.eq.InitiCallback += eq_InitiCallback;

        _tmSend = new UserCtl.TimerEx();
        _tmSend.Interval = 150;
        _tmSend.AutoReset = true;
        _tmSend.Elapsed += _tmSend_Elapsed;
        _tm = new UserCtl.TimerEx();
        _tm.Interval = 150;
        _tm.AutoReset = true;
        _tm.Elapsed += _tm_Elapsed;
        this.eq.Slv = this.scrollViewForEq;
    }
    private void InitiChBtn()
    {
        this.vsl.Clear();
        // Each output channel gets one button, and a divider image is placed between neighbours
        // but not after the last one.
        for (int i = 0; i < CSysMess.Dm.HpList.Count; i++)
        {
            string chn = "Out" + i;
            string chnum = "CH " + (i + 1);
            ChBtn chBtn = new ChBtn();
            chBtn.Text = chnum;
            chBtn.Channel = chn;
            chBtn.ChkIsVisible = false;
            chBtn.WidthRequest = 110;
            chBtn.VerticalOptions = LayoutOptions.Fill ;
            // Channel 0 starts highlighted to match the initial value of _chn.
            if (i == 0)
            {
                chBtn.BackColor = Color.FromRgb(30, 30, 30);
                chBtn.TextColor = Color.FromRgb(255, 73, 14);
            }
            // Single selection: clicking a channel button resets every button's colours and then
            // highlights the clicked one.
            chBtn.Clicked += ch_Clicked;//实现单选选择通道 
            this.vsl.Add(chBtn);
            if (i < CSysMess.Dm.HpList.Count - 1)
            {
                Image image = new Image();
                image.Source = "line";
                image.Aspect = Aspect.AspectFit;
                image.WidthRequest = 1;
                image.VerticalOptions = LayoutOptions.Fill;
                this.vsl.Add(image);
            }
        }
    }


    /// <summary>
    /// 刷新页面上EQ参数值
    /// </summary>
    public void RefreshPage() 
    {
        // The number of bands drawn follows the device's band list for this channel, which can
        // differ from the 31 set in the page layout.
        this.eq.PeqCount = CSysMess.Dm.EqList[_chn].Keys.Count;
        _eqBypass = true;
        // The channel counts as bypassed only when every band has Bypass set; a single active band
        // clears the flag and hides the BYPASS label.
        for (int i = 0; i < CSysMess.Dm.EqList[_chn].Keys.Count; i++)
        {
            if (CSysMess.Dm.EqList[_chn][i].Bypass == 0 && _eqBypass)
            {
                _eqBypass = false;
            }

            this.eq.setEq(i, CSysMess.Dm.EqList[_chn][i].Type
                , CSysMess.Dm.EqList[_chn][i].Fc
                , CSysMess.Dm.EqList[_chn][i].Gain / 100f
                , CSysMess.Dm.EqList[_chn][i].Q / 100f
                , CSysMess.Dm.EqList[_chn][i].Bypass);
        }

        this.lbl_Bypass.IsVisible = _eqBypass;
        // The frequency and Q fields always show the band the curve control has selected.
        this.upd_Fc.Value = CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Fc;
        this.upd_Q.Value = CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Q / 100f;

    }


    protected override void OnAppearing()
    {
        base.OnAppearing();
        BleOpt.DevLeaved += onDevLeaved;
        this.btn_Cnnt.Source = CSysMess.Dm.Online == true ? "online" : "offline";
        this.lbl_Dev.Text = CSysMess.Dm.DevName;
        InitiChBtn();
    }

    // The device events are static: a page that is not shown stops listening, so a closed one is let go.
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        BleOpt.DevLeaved -= onDevLeaved;
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

    }

    #region eq
    private void eq_PressedCallback(object sender, CurveEventArgs e)
    {
        this.btn_Add.IsVisible = true;
        this.btn_Dec.IsVisible = true;
        this.upd_Fc.Value = CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Fc;
        this.upd_Q.Value = CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Q / 100f;
    }
    private void eq_ClickedCallback(object sender, CurveEventArgs e)
    {
        this.btn_Add.IsVisible = false;
        this.btn_Dec.IsVisible = false;
    }
    private void eq_InitiCallback(object sender, CurveEventArgs e)
    {
        RefreshPage();
    }
    private void eq_ValueChanged(object sender, CurveEventArgs e)
    {
        // The device model stores gain and Q as hundredths in a short, so a 3.5 dB gain becomes
        // 350 and a Q of 1.41 becomes 141; every display path divides by 100f to undo this.
        CSysMess.Dm.EqList[_chn][e.Index].Gain = (short)(this.eq.MainPeqList[e.Index].Gain * 100);
        CSysMess.Dm.EqList[_chn][e.Index].Fc = Convert.ToUInt16(this.eq.MainPeqList[e.Index].Fc);
        CSysMess.Dm.EqList[_chn][e.Index].Q = Convert.ToInt16(this.eq.MainPeqList[e.Index].Q * 100);

        this.upd_Fc.Value = CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Fc;
        this.upd_Q.Value = CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Q / 100f;
        // Dragging raises many ValueChanged events; enabling the send timer instead of sending
        // here folds a burst of edits into one ChEqSet about 150 ms after the latest restart.
        _tmSend.Output = _chn;
        _tmSend.Tag = eq.CurrEqIndex;
        _tmSend.Enabled = true;
    }

    #endregion

    private async void btn_Rst_Clicked(object sender, EventArgs e)
    {
#if ANDROID
        Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.Window.SetFlags(Android.Views.WindowManagerFlags.KeepScreenOn, Android.Views.WindowManagerFlags.KeepScreenOn);
#endif
        bool answer = await this.DisplayAlert("Question", "Reset all equalization for this channel?", "Yes", "Cancel");
        if (!answer)
        {
            return;
        }

        DataRow[] drs = AppCommon.DeviceDt.Select("proid='" + CSysMess.Dm.DevInfo.ProId + "'");
        if (drs.Length == 0)
        {
            return;
        }
        // Reset defaults come from the row in the device table that matches the product id: a
        // comma-separated frequency list indexed by band, and a single Q in hundredths applied to
        // every band. The frequency list needs at least as many entries as the channel has bands.
        string[] fs = drs[0]["eqfc"].ToString().Split(',');
        string q = drs[0]["eqq"].ToString();
        byte[] write = null;
        for (int i = 0; i < CSysMess.Dm.EqList[_chn].Keys.Count; i++)
        {
            CSysMess.Dm.EqList[_chn][i].Bypass = 0;
            CSysMess.Dm.EqList[_chn][i].Fc = Convert.ToUInt16(fs[i]);
            CSysMess.Dm.EqList[_chn][i].Gain = 0;
            CSysMess.Dm.EqList[_chn][i].Q = Convert.ToInt16(q);
            CSysMess.Dm.EqList[_chn][i].Type = 0;
            this.eq.setEq(i, CSysMess.Dm.EqList[_chn][i].Type
                , CSysMess.Dm.EqList[_chn][i].Fc
                , CSysMess.Dm.EqList[_chn][i].Gain / 100f
                , CSysMess.Dm.EqList[_chn][i].Q / 100f
                , CSysMess.Dm.EqList[_chn][i].Bypass);

        }
        // Channel keys take the form "OutN", where N is the zero-based channel number sent to the
        // device.
        byte ch = byte.Parse(_chn.Replace("Out", ""));
        // Reset sends all bands in a single multi-band write instead of one write per band.
        AmFunBuild.ChEqMultiSet(CSysMess.Dm.DevInfo.ProId, 0, ch, CSysMess.Dm.EqList[_chn], true, ref write);
        this._eqBypass = false;
        this.lbl_Bypass.IsVisible = _eqBypass;
        this.upd_Fc.Value = CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Fc;
        this.upd_Q.Value = CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Q / 100f;

    }

    private void btn_Bp_Clicked(object sender, EventArgs e)
    {
        if (_eqBypass)
        {
            _eqBypass = false;
        }
        else
        {
            _eqBypass = true;
        }
        byte[] write = null;
        for (int i = 0; i < CSysMess.Dm.EqList[_chn].Keys.Count; i++)
        {
            // Bypass is one flag for the whole channel: pressing the button sets every band to the
            // same value and sends them together.
            CSysMess.Dm.EqList[_chn][i].Bypass = (byte)(_eqBypass == false ? 0 : 1);

            this.eq.setEq(i, CSysMess.Dm.EqList[_chn][i].Type
                , CSysMess.Dm.EqList[_chn][i].Fc
                , CSysMess.Dm.EqList[_chn][i].Gain / 100f
                , CSysMess.Dm.EqList[_chn][i].Q / 100f
                , CSysMess.Dm.EqList[_chn][i].Bypass);

        }
        byte ch = byte.Parse(_chn.Replace("Out", ""));
        AmFunBuild.ChEqMultiBpSet(CSysMess.Dm.DevInfo.ProId, 0, ch, CSysMess.Dm.EqList[_chn], true, ref write);
        this.lbl_Bypass.IsVisible = _eqBypass;
    }

    private void ch_Clicked(object sender, EventArgs e)
    {
        ChBtn cbtn = (ChBtn)sender;
        foreach (var v in this.vsl.Children)
        {
            if (v is ChBtn)
            {
                ChBtn chBtn = (ChBtn)v;
                chBtn.BackColor = Color.FromRgb(42, 42, 42);
                chBtn.TextColor = Colors.White;
            }
        }
        cbtn.BackColor = Color.FromRgb(30, 30, 30);
        cbtn.TextColor = Color.FromRgb(255, 73, 14);
        _chn = cbtn.Channel;
        RefreshPage();
    }
    private void _tmSend_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        // The timer auto-resets, so it turns itself off first and sends once per enable; it sends
        // the band that was edited (Output, Tag), even if another channel or band is chosen since.
        _tmSend.Enabled = false;
        byte[] write = null;
        byte ch = byte.Parse(_tmSend.Output.Replace("Out", ""));
        AmFunBuild.ChEqSet(CSysMess.Dm.DevInfo.ProId, 0,ch, (byte)(int)_tmSend.Tag, CSysMess.Dm.EqList[_tmSend.Output][(int)_tmSend.Tag], true, ref write);

    }

    private void _tm_Elapsed(object sender, ElapsedEventArgs e)
    {

        // Timers fire off the UI thread, so the gain step and the redraw of the curve run through
        // the dispatcher.
        this.Dispatcher.Dispatch(() =>
        {
            // After the button has been held for more than one second the repeat speeds up from
            // 150 ms to 20 ms; release sets the interval to 200, which is then the starting rate
            // for the next hold.
            if (new TimeSpan(DateTime.Now.Ticks - this.mouseDownTime.Ticks).TotalMilliseconds > 1000)
            {
                _tm.Interval = 20;
            }
            
            // Gain is clamped to ±1500 hundredths, ±15 dB; with an increment of 10 each repeat
            // moves 0.1 dB, so 1495 steps to 1500 rather than 1505.
            float gain = CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Gain;
            if (_cbtn == 1)
            {
                if (gain + _increment <= 1500)
                {
                    gain += _increment;
                }
                else
                {
                    gain = 1500;
                }
            }
            else if (_cbtn == -1)
            {
                if (gain - _increment >= -1500)
                {
                    gain -= _increment;
                }
                else
                {
                    gain = -1500;
                }
            }

            // Nothing is redrawn or sent once the gain is pinned at a limit.
            if (gain != CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Gain)
            {
                CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Gain = (short)gain;

                this.eq.setEq(eq.CurrEqIndex, CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Type
                    , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Fc
                    , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Gain / 100f
                    , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Q / 100f
                    , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Bypass);

                _tmSend.Output = _chn;
                _tmSend.Tag = eq.CurrEqIndex;
                _tmSend.Enabled = true;
            }
        });
    }

    private void btn_Add_Released(object sender, EventArgs e)
    {
        _tm.Enabled = false;
        _tm.Interval = 200;
        this._cbtn = 0;

    }

    private void btn_Add_Pressed(object sender, EventArgs e)
    {
        // The first step is sent at once on press, and the hold timer then takes over for repeated
        // steps, so a short tap still changes the gain by exactly one increment.
        if (CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Gain + (short)_increment >= 1500)
        {
            CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Gain = 1500;
        }
        else
        {
            CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Gain += (short)_increment;
        }
        this.eq.setEq(eq.CurrEqIndex, CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Type
                    , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Fc
                    , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Gain / 100f
                    , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Q / 100f
                    , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Bypass);
        byte[] write = null;
        byte ch = byte.Parse(_chn.Replace("Out", ""));
        AmFunBuild.ChEqSet(CSysMess.Dm.DevInfo.ProId,0, ch, (byte)eq.CurrEqIndex, CSysMess.Dm.EqList[_chn][eq.CurrEqIndex], true, ref write);

        this.upd_Fc.Value = CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Fc;
        this.upd_Q.Value = CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Q / 100f;

        // _cbtn tells the hold timer which way to step: 1 is up, -1 is down and 0 is released.
        _cbtn = 1;
        mouseDownTime = DateTime.Now;
        _tm.Enabled = true;

    }

    private void btn_Dec_Pressed(object sender, EventArgs e)
    {
        if (CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Gain - (short)_increment <= -1500)
        {
            CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Gain = -1500;
        }
        else
        {
            CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Gain -= (short)_increment;
        }
        this.eq.setEq(eq.CurrEqIndex, CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Type
                    , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Fc
                    , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Gain / 100f
                    , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Q / 100f
                    , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Bypass);
        byte[] write = null;
        byte ch = byte.Parse(_chn.Replace("Out", ""));
        AmFunBuild.ChEqSet(CSysMess.Dm.DevInfo.ProId,0, ch, (byte)eq.CurrEqIndex, CSysMess.Dm.EqList[_chn][eq.CurrEqIndex], true, ref write);

        _cbtn = -1;
        mouseDownTime = DateTime.Now;
        _tm.Enabled = true;

    }

    private void btn_Dec_Released(object sender, EventArgs e)
    {
        _tm.Enabled = false;
        _tm.Interval = 200;
        this._cbtn = 0;
    }
    private async void OnCloseModalClicked(object sender, EventArgs e)
    {
        await Shell.Current.GoToAsync("..");
    }

    private async void btn_Copy_Clicked(object sender, EventArgs e)
    {
        PopCopy pop = new PopCopy();
        pop.ChNum = CSysMess.Dm.HpList.Count;
        pop.ParentPage = this;
        if (await this.ShowPopupAsync(pop) as string != "OK") return;
        string fromCh = pop.FromChn;
        List<string> toChList = pop.ToChnList;
        foreach (var chn in toChList)
        {
            // Bands are copied by index; when the target has fewer bands the extra source bands
            // are dropped, and when it has more, its remaining bands keep their values.
            for (int i = 0; i < CSysMess.Dm.EqList[fromCh].Count; i++)
            {
                if (i<=CSysMess.Dm.EqList[chn].Count-1)
                {
                    // Each band is copied with Copy() so that later edits to the source channel do
                    // not change the target.
                    CSysMess.Dm.EqList[chn][i] = CSysMess.Dm.EqList[fromCh][i].Copy();
                }
            }
            byte[] write = null;
            byte ch = byte.Parse(chn.Replace("Out", ""));
            AmFunBuild.ChEqMultiSet(CSysMess.Dm.DevInfo.ProId, 0, ch, CSysMess.Dm.EqList[chn], true, ref write);
        }
    }

    private void upd_Fc_ValueChanged(object sender, EventArgs e)
    {
        CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Fc = (UInt16)this.upd_Fc.Value;

        this.eq.setEq(eq.CurrEqIndex, CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Type
            , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Fc
            , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Gain / 100f
            , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Q / 100f
            , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Bypass);
        _tmSend.Output = _chn;
        _tmSend.Tag = eq.CurrEqIndex;
        _tmSend.Enabled = true;
    }

    private void upd_Q_ValueChanged(object sender, EventArgs e)
    {
        // The Q field holds the real value, for example 0.71, which is stored as 71.
        CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Q = Convert.ToInt16(this.upd_Q.Value * 100);

        this.eq.setEq(eq.CurrEqIndex, CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Type
            , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Fc
            , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Gain / 100f
            , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Q / 100f
            , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Bypass);
        _tmSend.Output = _chn;
        _tmSend.Tag = eq.CurrEqIndex;
        _tmSend.Enabled = true;
    }

    private async void btn_Cnnt_Clicked(object sender, EventArgs e)
    {
        await Shell.Current.GoToAsync("..");
        // The page is closed first so the scan starts from the previous page.
        AppCommon.ScandBle();
    }

    private void onDevLeaved(byte[] write,byte[] recdata, ushort comId)
    {
        // Devices leave on a BLE callback thread, so the icon update runs through the dispatcher.
        this.Dispatcher.Dispatch(() =>
        {
            this.btn_Cnnt.Source = "offline";

        });
    }

    private void upd_Fc_ValueClicked(object sender, EventArgs e)
    {
        PopKeyBoard pop = new PopKeyBoard();
        pop.Places = 0;
        pop.OptType = "Fc";
        pop.MaxValue = 20000;
        pop.MinValue = 20;
        // The keyboard popup works in display units; Fc is in Hz, while Q is divided by 100.
        pop.Value = CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Fc;
        pop.Places = 0;
        pop.ValueChanged += keyValueChanged;
        this.ShowPopupAsync(pop);
    }
    /// <summary>
    /// Shared by the Fc and Q keyboards and told apart by OptType; unlike the field editors it
    /// sends to the device immediately instead of going through the debounce timer.
    /// </summary>
    private void keyValueChanged(object sender, EventArgs e)
    {
        PopKeyBoard pop = sender as PopKeyBoard;
        if (pop.OptType == "Fc")
        {
            this.upd_Fc.Value = pop.Value;
            CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Fc = (UInt16)this.upd_Fc.Value;

            this.eq.setEq(eq.CurrEqIndex, CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Type
                , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Fc
                , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Gain / 100f
                , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Q / 100f
                , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Bypass);
        }
        else
        {
            this.upd_Q.Value = pop.Value;
            CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Q = Convert.ToInt16(this.upd_Q.Value * 100);

            this.eq.setEq(eq.CurrEqIndex, CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Type
                , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Fc
                , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Gain / 100f
                , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Q / 100f
                , CSysMess.Dm.EqList[_chn][this.eq.CurrEqIndex].Bypass);
        }
        byte[] write = null;
        byte ch = byte.Parse(_chn.Replace("Out", ""));
        AmFunBuild.ChEqSet(CSysMess.Dm.DevInfo.ProId, 0,ch, (byte)eq.CurrEqIndex, CSysMess.Dm.EqList[_chn][eq.CurrEqIndex], true, ref write);
    }

    private void upd_Q_ValueClicked(object sender, EventArgs e)
    {
        PopKeyBoard pop = new PopKeyBoard();
        pop.Places = 2;
        pop.OptType = "Q";
        pop.MaxValue = 15;
        pop.MinValue = (float)0.3;
        pop.Value = CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Q / 100f;
        pop.Places = 0;
        pop.ValueChanged += keyValueChanged;
        this.ShowPopupAsync(pop);
    }
}
