using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AppUi.Modes;
using AppUi.UserCtl;
using DevOpt;
using CommunityToolkit.Maui.Views;
using GarnoNo;
using Microsoft.Maui.Graphics;
using System.Data;
using System.Globalization;
using Microsoft.Maui.Platform;

namespace AppUi.Views;

public partial class Pg005 : ContentPage
{
    int _cbtn;   // 1-增加增益,-1-减少增益
    DateTime mouseDownTime;
    TimerEx _tmSend, _tm;
    string _chn = "In";
    ObservableCollection<object> _eqParList;
    bool _eqBypass = true;
    float _increment = 10;   // 每次增减时增益调整量
    Dictionary<string, string> _dicEqparList = new Dictionary<string, string>();
    public Pg005()
	{
		InitializeComponent();
		eq.ValueChanged += eq_ValueChanged;
        eq.ClickedCallback += eq_ClickedCallback;
        eq.PressedCallback += eq_PressedCallback;
        eq.InitiCallback += eq_InitiCallback;
        _tmSend = new TimerEx();
        _tmSend.Interval = 150;
        _tmSend.AutoReset = true;
        _tmSend.Elapsed += _tmSend_Elapsed;
        _tm = new TimerEx();
        _tm.Interval = 150;
        _tm.AutoReset = true;
        _tm.Elapsed += _tm_Elapsed;
        _eqParList = new ObservableCollection<object>();
        // Each entry of C0020 is "name:gain,gain,..." separated by '|'; the name becomes both the
        // dictionary key and the list text, so names must be unique or Add throws.
        string[] presets = AppCommon.GetText("C0020").Split('|');
        for (int i = 0; i < presets.Length; i++)
        {
            string[] kv = presets[i].Split(':');
            _dicEqparList.Add(kv[0], kv[1]);
            LstItem item = new LstItem();
            item.Text = kv[0];
            // Idx is the position in the list and is later sent as the effect id.
            item.Idx = (byte)(i);
            _eqParList.Add(item);
        }
        eq.Slv = slv;
    }
    void Initi()
    {
        foreach (var ctl in hsl.Children)
        {
            if (ctl is Label)
            {
                var lbl = (Label)ctl;
                lbl.WidthRequest = 50;
                lbl.HeightRequest = 40;
                string txt = lbl.Text;                
                float fc = 0;                
                // Labels with a "k" suffix are in kHz, e.g. "12.5k" becomes 12500 Hz, in any culture.
                if (txt.Contains("k"))
                {
                    fc = float.Parse(txt.Replace("k", ""), CultureInfo.InvariantCulture) * 1000;
                }
                else
                {
                    fc = float.Parse(txt, CultureInfo.InvariantCulture);
                }                
                // Each frequency label is centred over its point on the curve by subtracting half
                // of its 50-unit width; "1.25k" parses to 1250.
                float x = eq.GetOffsetX(fc) - (float)lbl.WidthRequest / 2;
                lbl.Margin = new Thickness(x, 0, 0, 0);
            }
        }
    }
    public void RefreshPage()
    {
        eq.PeqCount = CSysMess.Dm.EqList[_chn].Keys.Count;
        _eqBypass = true;
        // Bypass is shown as on only when every band has Bypass set; a single band with Bypass 0
        // clears it. With no bands it stays true.
        for (int i = 0; i < CSysMess.Dm.EqList[_chn].Keys.Count; i++)
        {
            if (CSysMess.Dm.EqList[_chn][i].Bypass == 0 && _eqBypass)
            {
                _eqBypass = false;
            }         
            eq.setEq(i, CSysMess.Dm.EqList[_chn][i].Type, CSysMess.Dm.EqList[_chn][i].Fc, CSysMess.Dm.EqList[_chn][i].Gain / 100.0f, CSysMess.Dm.EqList[_chn][i].Q / 100.0f, CSysMess.Dm.EqList[_chn][i].Bypass);
        }       
        lbl_Bypass.IsVisible = _eqBypass;
        // EffId indexes the preset names in their order in text C0020, so the list order and the
        // device's effect ids must match.
        btn_EqPar.Text = _dicEqparList.Keys.ToList()[CSysMess.Dm.InEqEff.EffId];
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        BleOpt.DevLeaved += onDevLeaved;
        lbl_Dev.Text = CSysMess.Dm.DevName;
        btn_Cnnt.Source = CSysMess.Dm.Online ? "online" : "offline";       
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
    void eq_PressedCallback(object sender, CurveEventArgs e)
    {        
        btn_Add.IsVisible = true;
        btn_Dec.IsVisible = true;
    }
    void eq_ClickedCallback(object sender, CurveEventArgs e)
    {        
        btn_Add.IsVisible = false;
        btn_Dec.IsVisible = false;
    }
    void eq_InitiCallback(object sender, CurveEventArgs e)
    {
        // Label placement and the band load wait for the curve control's init callback, since
        // GetOffsetX and setEq need the control laid out.
        Initi();
        RefreshPage();
    }
    void eq_ValueChanged(object sender, CurveEventArgs e)
    {
        // Curve values are floats in dB and Q units; the model stores them times 100 as shorts,
        // e.g. 3.25 dB becomes 325.
        CSysMess.Dm.EqList[_chn][e.Index].Gain = (short)(eq.MainPeqList[e.Index].Gain * 100);
        CSysMess.Dm.EqList[_chn][e.Index].Fc = Convert.ToUInt16(eq.MainPeqList[e.Index].Fc);
        CSysMess.Dm.EqList[_chn][e.Index].Q = (short)(eq.MainPeqList[e.Index].Q * 100);
        // Any manual edit marks the preset as index 0xc, so the preset button no longer reflects
        // the stored preset after a drag.
        CSysMess.Dm.InEqEff.EffId = 0xc;
        byte[] upData = null;
        AmFunBuild.InEqEffSet(
           CSysMess.Dm.DevInfo.ProId,
           0,
           CSysMess.Dm.InEqEff, true, ref upData);
        // Dragging raises many ValueChanged events; the band itself is only sent when _tmSend
        // fires, while the preset id is sent at once. Tag keeps the band edited.
        _tmSend.Tag = eq.CurrEqIndex;
        _tmSend.Enabled = true;
    }
    async void OnCloseModalClicked(object sender, EventArgs e)
    {
        await Shell.Current.GoToAsync("..");
    }
    async void btn_Rst_Clicked(object sender, EventArgs e)
    {
#if ANDROID
        var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
        // Sets the Android window to LayoutNoLimits before the alert is shown.
        activity.Window.SetFlags(Android.Views.WindowManagerFlags.LayoutNoLimits, Android.Views.WindowManagerFlags.LayoutNoLimits);
#endif
        bool answer = await DisplayAlert("Question", "Reset all equalization for this channel?", "Yes", "Cancel");
        if (!answer) return;
        DataRow[] rs = AppCommon.DeviceDt.Select("proid" + "='" + CSysMess.Dm.DevInfo.ProId.ToString() + "'");
        if (rs.Length == 0) return;       
        // The model table supplies one default frequency per band in a comma list and a single Q
        // shared by all bands; fcs needs at least as many entries as there are bands.
        string[] fcs = rs[0]["eqfc"].ToString().Split(',');
        string qs = rs[0]["eqq"].ToString();
        byte[] upData = null;
        for (int i = 0; i < CSysMess.Dm.EqList[_chn].Keys.Count; i++)
        {
            CSysMess.Dm.EqList[_chn][i].Bypass = 0;
            CSysMess.Dm.EqList[_chn][i].Fc =Convert.ToUInt16(fcs[i]);
            CSysMess.Dm.EqList[_chn][i].Gain = 0;
            CSysMess.Dm.EqList[_chn][i].Q = Convert.ToInt16(qs);
            CSysMess.Dm.EqList[_chn][i].Type = 0;
            eq.setEq(i, CSysMess.Dm.EqList[_chn][i].Type, CSysMess.Dm.EqList[_chn][i].Fc, CSysMess.Dm.EqList[_chn][i].Gain / 100.0f, CSysMess.Dm.EqList[_chn][i].Q / 100.0f, CSysMess.Dm.EqList[_chn][i].Bypass);
        }
        AmFunBuild.InEqMultiSet(
            CSysMess.Dm.DevInfo.ProId,
              0, 0,
              CSysMess.Dm.EqList[_chn],
              true, ref upData);
        // After reset every band has Bypass 0, so the bypass overlay is cleared to match.
        _eqBypass = false;
        lbl_Bypass.IsVisible = _eqBypass;
    }
    void btn_Bp_Clicked(object sender, EventArgs e)
    {
        // Bypass is toggled for all bands together, overwriting any per-band bypass state.
        if (_eqBypass)
        {
            _eqBypass = false;            
        }
        else
        {
            _eqBypass = true;            
        }
        byte[] recData = null;
        for (int i = 0; i < CSysMess.Dm.EqList[_chn].Keys.Count; i++)
        {
            CSysMess.Dm.EqList[_chn][i].Bypass = (byte)(_eqBypass ? 1 : 0);            
            eq.setEq(i, CSysMess.Dm.EqList[_chn][i].Type, CSysMess.Dm.EqList[_chn][i].Fc, CSysMess.Dm.EqList[_chn][i].Gain / 100.0f, CSysMess.Dm.EqList[_chn][i].Q / 100.0f, CSysMess.Dm.EqList[_chn][i].Bypass);
        }
        AmFunBuild.InEqMultiBpSet(
           CSysMess.Dm.DevInfo.ProId,
           0, 0, CSysMess.Dm.EqList[_chn],
           true, ref recData);
        lbl_Bypass.IsVisible = _eqBypass;
    }
    void _tmSend_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        // One-shot use of an auto-reset timer: it is disabled first so each enable produces a
        // single send, of the band edited (Tag), even if another band has been pressed since.
        _tmSend.Enabled = false;
        byte[] upData = null;
        AmFunBuild.InEqSet(
            CSysMess.Dm.DevInfo.ProId,
              0, 0, (byte)(int)_tmSend.Tag,
              CSysMess.Dm.EqList["In"][(int)_tmSend.Tag]
          , true, ref upData);
    }
    void _tm_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        Dispatcher.Dispatch(() =>
        {
            // After the button has been held for more than one second, the repeat interval drops
            // from 150 ms to 20 ms so the gain ramps faster; release puts it back to 200 ms, not
            // the 150 ms set in the constructor.
            if ((new TimeSpan(DateTime.Now.Ticks - mouseDownTime.Ticks)).TotalMilliseconds > 1000) _tm.Interval = 20;
            // Gain is kept in hundredths of a dB, so _increment of 10 is a 0.1 dB step and the
            // range -1500..1500 is -15 dB to +15 dB.
            float gn = CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Gain;
            if (_cbtn == 1)
            {
                if (gn + _increment <= 1500)
                {
                    gn += _increment;                    
                }
                else gn = 1500;
            }
            else if (_cbtn == -1)
            {
                if (gn - _increment >= -1500)
                {
                    gn -= _increment;
                }
                else gn = -1500;
            }
            // Once the gain sits at a limit, no redraw or send happens, so holding the button at
            // +15 dB causes no device traffic.
            if (gn != CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Gain)
            {
                CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Gain = (short)gn;               
                eq.setEq(eq.CurrEqIndex, CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Type, 
                                CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Fc, 
                                CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Gain / 100.0f, 
                                CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Q / 100.0f,
                                CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Bypass);               
                // The device send is not made here; restarting _tmSend coalesces a burst of steps
                // into one write of the current band 150 ms later.
                _tmSend.Tag = eq.CurrEqIndex;
                _tmSend.Enabled = true;
            }          
        });
    }
    void btn_Add_Released(object sender, EventArgs e)
    {
        _tm.Enabled = false;
        _tm.Interval = 200;
        _cbtn = 0;
    }
    void btn_Add_Pressed(object sender, EventArgs e)
    {
        // The first step happens on press so a short tap still changes the gain by one increment;
        // _tm then repeats it while held.
        if (CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Gain + (short)_increment >= 1500)
        {
            CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Gain =1500;
        }
        else
        {
            CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Gain += (short)_increment;
        }
        eq.setEq(eq.CurrEqIndex, CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Type, 
                        CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Fc, 
                        CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Gain / 100.0f, 
                        CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Q / 100.0f, 
                        CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Bypass);
        byte[] upData = null;
        AmFunBuild.InEqSet(
            CSysMess.Dm.DevInfo.ProId,
              0, 0, (byte)eq.CurrEqIndex,
              CSysMess.Dm.EqList[_chn][eq.CurrEqIndex]
          , true, ref upData);
        CSysMess.Dm.InEqEff.EffId = 0xc;
        AmFunBuild.InEqEffSet(
               CSysMess.Dm.DevInfo.ProId,
               0,
               CSysMess.Dm.InEqEff, true, ref upData);
        // _cbtn is set only after the immediate step, and _tm reads it to choose the direction; 0
        // means no button is held.
        _cbtn = 1;
        mouseDownTime = DateTime.Now;
        _tm.Enabled = true;
    }
    void btn_Dec_Pressed(object sender, EventArgs e)
    {
        if (CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Gain - (short)_increment <= -(1500))
        {
            CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Gain = -1500;
        }
        else
        {
            CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Gain -= (short)_increment;
        }
        eq.setEq(eq.CurrEqIndex, CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Type, 
                        CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Fc, 
                        CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Gain / 100.0f, 
                        CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Q / 100.0f, 
                        CSysMess.Dm.EqList[_chn][eq.CurrEqIndex].Bypass);
        byte[] upData = null;
        AmFunBuild.InEqSet(
            CSysMess.Dm.DevInfo.ProId,
              0, 0, (byte)eq.CurrEqIndex,
              CSysMess.Dm.EqList[_chn][eq.CurrEqIndex]
          , true, ref upData);
        CSysMess.Dm.InEqEff.EffId = 0xc;
        AmFunBuild.InEqEffSet(
               CSysMess.Dm.DevInfo.ProId,
               0,
               CSysMess.Dm.InEqEff, true, ref upData);
        _cbtn = -1;
        mouseDownTime = DateTime.Now;
        _tm.Enabled = true;
    }
    void btn_Dec_Released(object sender, EventArgs e)
    {
        _tm.Enabled = false;
        _tm.Interval = 200;
        _cbtn = 0;
    }
    async void btn_Cnnt_Clicked(object sender, EventArgs e)
    {
        // Returning to the previous page before scanning.
        await Shell.Current.GoToAsync("..");
        AppCommon.ScandBle();
    }

    void btn_EqPar_Clicked(object sender, EventArgs e)
    {
        var mainDisplayInfo = DeviceDisplay.Current.MainDisplayInfo;
        var width = mainDisplayInfo.Width / mainDisplayInfo.Density;
        var height = mainDisplayInfo.Height / mainDisplayInfo.Density;
        PopMem popup = new PopMem();
        popup.Size = new Microsoft.Maui.Graphics.Size((float)width / 4, (float)height / 4 * 3);
        popup.SelectedItemChanged += par_SelectedItemChanged;
        popup.ItemList = _eqParList;
        this.ShowPopupAsync(popup);
    }
    void par_SelectedItemChanged(object sender, SelectedChangedEventArgs e)
    {
        LstItem item = e.SelectedItem as LstItem;
        btn_EqPar.Text = item.Text;
        string[] paras = _dicEqparList[item.Text].Split(',');
        // Each preset must hold one gain per band, in dB with an invariant-culture decimal point;
        // they are stored times 100.
        for (int i = 0; i < CSysMess.Dm.EqList["In"].Count; i++)
        {
            double gn = double.Parse(paras[i], System.Globalization.CultureInfo.InvariantCulture);
            CSysMess.Dm.EqList["In"][i].Gain = (short)(gn * 100);
            eq.setEq(i, CSysMess.Dm.EqList["In"][i].Type, CSysMess.Dm.EqList["In"][i].Fc, CSysMess.Dm.EqList["In"][i].Gain / 100.0f, CSysMess.Dm.EqList["In"][i].Q / 100.0f, CSysMess.Dm.EqList["In"][i].Bypass);
        }
        byte[] recData = null;
        AmFunBuild.InEqMultiSet(
          CSysMess.Dm.DevInfo.ProId,
          0, 0,
          CSysMess.Dm.EqList["In"],
          true, ref recData);
        // The preset's list position is sent as the effect id after the gains are sent.
        CSysMess.Dm.InEqEff.EffId = (byte)e.SelectedItemIndex;
        AmFunBuild.InEqEffSet(
              CSysMess.Dm.DevInfo.ProId,
              0,
              CSysMess.Dm.InEqEff, true, ref recData);
    }
    void onDevLeaved(byte[] write, byte[] recdata, UInt16 comId)
    {
        // The device-left event may arrive off the UI thread, so the icon change is dispatched.
        Dispatcher.Dispatch(() =>
        {
            btn_Cnnt.Source = "offline";
        });
    }
}
