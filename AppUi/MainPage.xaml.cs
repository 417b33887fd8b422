using System.Collections.ObjectModel;
using System.Globalization;
using AppUi.Modes;
using AppUi.UserCtl;
using AppUi.Views;
#if ANDROID
using Android.Content;
using Android.Service.QuickSettings;
using Android.Views;
#endif
using CommunityToolkit.Maui.Views;
using DevOpt;
using GarnoNo;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
#if ANDROID
using Java.Interop;
using Android.Media.Audiofx;
using Android.Widget;
using Microsoft.Maui.Platform;
using Android.OS;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Android.Graphics;
using Android.Content.PM;
#else
using Microsoft.Maui.Graphics.Platform;
#endif

namespace AppUi;

public partial class MainPage : ContentPage
{
    private TimerEx _tm;
    private TimerEx _tmSend;

    private bool _isRead;
    private bool _isFirstLink;
    private bool _isIniti;

    private Queue<byte[]> _datalist = new();
    private ObservableCollection<object> _memList;
    private ObservableCollection<object> _eqParList;
    private readonly Dictionary<string, string> _dicEqparList = new();
    
    private float _vmin;
    private float _vmax;
    private ushort proid = 0xF183;

    //Initial
    public MainPage()
    {
        InitializeComponent();
        BleOpt.Ble = new BleService();

        _tmSend = new TimerEx();
        _tmSend.Interval = 150;
        _tmSend.AutoReset = true;
        _tmSend.Elapsed += tmSend_Elapsed;
        
        _tm = new TimerEx();
        _tm.Interval = 1000;
        _tm.AutoReset = true;
        _tm.Elapsed += tm_Elapsed;

        BleOpt.DataReceived += onDataReceived;
        BleOpt.Ble.OnInitiCompleted += ble_OnInitiCompleted;
        BleOpt.DevLeaved += onDevLeaved;

        pbar.IsVisible = false;
    }

    private void InitiSys()
    {
        AppCommon.InitiSystemSet();

        CSysMess.SysLang = "L003";
        CSysMess.Ver = "v 1.0.0";
        CSysMess.VerDate = "2025-10-11";
        
        AppCommon.MainPage = this;

        _eqParList = [];
        var presets = AppCommon.GetText("C0020").Split('|');
        var idx = 0;
        foreach (var preset in presets)
        {
            var kv=preset.Split(':');
            _dicEqparList.Add(kv[0],kv[1]);
            LstItem item = new LstItem();
            item.Text=kv[0];
            item.Idx=(byte)idx;
            _eqParList.Add(item);
            idx++;
        }
    }

    private async void InitiDev(ushort pid)
    {
        try
        {
            CSysMess.Dm = AppCommon.InitiDevMess(pid);
            CSysMess.Dm.DevInfo.ProId = pid;

            foreach (var k in CSysMess.Dm.OutModeList.Keys)
            {
                AppCommon.SetMixDefault(k);
            }

            RefreshPage();
            _isIniti = true;
        }
        catch(Exception ex)
        {
            await DisplayAlert("Err", ex.Message, "OK");
        }
    }

    //Load When page appearing
    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        // Set up once: a later layout pass (the screen turned) keeps the model and the link.
        if (AppCommon.MainPage == this) return;
        InitiSys();
        InitiDev(proid);
        BleOpt.SendStart();
    }

    //Coming back from param select page
    public void OnResultReturned(ushort result)                                
    {
        proid = result;
        InitiDev(proid);
        RefreshPage();    
    }
    
    //Coming back from password page 
    public async void OnPasswordReturned(ContentPage page)
    {
        if (page == null) return;

        if ((page as PgPwSet).IsOk)
        {
            RefreshPage();
            
            _vmax = 0;
            _vmin = 0;
            lbl_Max.Text = _vmax.ToString("0.00") + "V";
            lbl_Min.Text = _vmin.ToString("0.00") + "V";

            _tm.Enabled = true;
        }
        else
        {
            CSysMess.Dm.Online = false;
            InitiDev(CSysMess.Dm.DevInfo.ProId);
            await BleOpt.Ble.DisconnectDeviceAsync();
        }
    }

    //Refresh when page appearing
    protected override void OnAppearing()
    {
        base.OnAppearing();
        
        Dispatcher.Dispatch(() =>
        {
            if (_isIniti)
                RefreshPage();
        });
    }

    //RefreshPage page appearing
    private async void RefreshPage()
    {
        try
        {
            //Output limiter status
            for (var a = 0; a < 16; a++)
            {
                var key = "Out" + a;
                var name = "sbtn_" + key;
                ((SwtBtn)FindByName(name)).IsVisible = CSysMess.Dm.LmtStaList.ContainsKey(key);
            }

            //Main Gain
            bar_Main.Value = CSysMess.Dm.MainGain.Gain/100f;

            //Noise gate
            bar_Ng.Value = CSysMess.Dm.NoiseGate.Thd;
            stb_NgBp.On = CSysMess.Dm.NoiseGate.Bypass;

            //GraphicEq
            eqs.PeqCount = CSysMess.Dm.EqList["In"].Count;
            for (var a = 0; a < eqs.PeqCount; a++)
            {
                eqs.setEq(a,CSysMess.Dm.EqList["In"][a].Type,
                    CSysMess.Dm.EqList["In"][a].Fc,
                    CSysMess.Dm.EqList["In"][a].Gain/100.0f,
                    CSysMess.Dm.EqList["In"][a].Q/100.0f,
                    CSysMess.Dm.EqList["In"][a].Bypass);
            }

            //Change sources
            btn_Mute.Source = CSysMess.Dm.MainGain.Mute == 0 ? "mute" : "ismute";
            btn_Cnnt.Source = CSysMess.Dm.Online ? "online" : "offline";
            lbl_Dev.Text = CSysMess.Dm.DevName;

            btn_EqPar.Text = _dicEqparList.Keys.ToList()[CSysMess.Dm.InEqEff.EffId];
            if (CSysMess.Dm.PstInfo.Current > 1)
                btn_Memory.Text = CSysMess.Dm.PstNames[CSysMess.Dm.PstInfo.Current];

            var vstr="App Ver: " + AppInfo.VersionString;
            if (CSysMess.Dm.Online) vstr += "       Firmware Ver: " + CSysMess.Dm.DevInfo.FirVer();
            lbl_Ver.Text = vstr;
        }
        catch (Exception ex)
        {
            await DisplayAlert("Err", ex.Message, "OK");
        }
    }

    #region EventMethod

    //Menu Buttom
    private async void MenuBtn_OnClicked(object sender, EventArgs e)
    {
        if(_isRead)return;

        var idx = (sender as MenuBtn).StyleId;

        switch (idx)
        {
            case "btn_Mix":
                await Shell.Current.GoToAsync("Pg001");
                break;
            case "btn_Gain":
                await Shell.Current.GoToAsync("Pg002");
                break;
            case "btn_Crve":
                await Shell.Current.GoToAsync("Pg003");
                break;
            case "btn_Lmt":
                await Shell.Current.GoToAsync("Pg004");
                break;
            case "btn_InEq":
                await Shell.Current.GoToAsync("Pg005");
                break;
            case "btn_ChEq":
                await Shell.Current.GoToAsync("Pg006");
                break;
            case "btn_Phase":
                await Shell.Current.GoToAsync("Pg007");
                break;
            case "btn_Delay":
                await Shell.Current.GoToAsync("Pg008");
                break;
            case "btn_Save":
                var parameters = new Dictionary<string, object>();
                await Shell.Current.GoToAsync("Pg009", parameters);
                break;
        }
    }

    //Product name: choose the DSP model while offline
    private async void lbl_Dev_Tapped(object sender, TappedEventArgs e)
    {
        if (_isRead || CSysMess.Dm.Online) return;

        await Shell.Current.GoToAsync(nameof(PopDevList));
    }

    //Connect buttons
    private async void btn_Cnnt_Pressed(object sender, EventArgs e)
    {
        if (_isRead) return;

        if (CSysMess.Dm.Online)
        {
            await BleOpt.Ble.DisconnectDeviceAsync();
            CSysMess.Dm.Online = false;
            btn_Cnnt.Source = "offline";
        }
        else
        {
            AppCommon.ScandBle();
        }
    }

    //Noise gate adjust bar
    private void bar_Ng_ValueChanged(object sender, EventArgs e)
    {
        if (_isRead)
        {
            bar_Ng.Value = CSysMess.Dm.NoiseGate.Thd;
            return;
        } 

        if (_tmSend.Enabled && _tmSend.Tag?.ToString() != "Ng") tmSend_Elapsed(_tmSend, null);
        _tmSend.Tag = "Ng";
        CSysMess.Dm.NoiseGate.Thd = (short)bar_Ng.Value;
        _tmSend.Enabled = true;
    }

    //Main gain adjust bar
    private void bar_Main_ValueChanged(object sender, EventArgs e)
    {
        if (_isRead)
        {
            bar_Main.Value = CSysMess.Dm.MainGain.Gain / 100f;
            return;
        }

        if (_tmSend.Enabled && _tmSend.Tag?.ToString() != "Main") tmSend_Elapsed(_tmSend, null);
        _tmSend.Tag = "Main";
        CSysMess.Dm.MainGain.Gain = Convert.ToInt16(bar_Main.Value*100);
        _tmSend.Enabled = true;
    }
    
    // Start Sending Timer for reducing the block
    private void tmSend_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        _tmSend.Enabled = false;
        byte[] data = null;

        if (_tmSend.Tag?.ToString() == "Ng")
        {
            AmFunBuild.NoiseGateSet(CSysMess.Dm.DevInfo.ProId, CSysMess.Dm.NoiseGate, true, ref data);
        }
        else
        {
            AmFunBuild.MasterVolSet(CSysMess.Dm.DevInfo.ProId, CSysMess.Dm.MainGain, true, ref data);
        }
    }
    
    //Timer for Vol checking
    private void tm_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        if(!CSysMess.Dm.Online||_isRead||BleOpt.DataList.Count>0)return;
        byte[] data = null;
        AmFunBuild.VoltageGet(CSysMess.Dm.DevInfo.ProId, true, ref data);
        AmFunBuild.LimitStaGet(CSysMess.Dm.DevInfo.ProId, (byte)CSysMess.Dm.LmtStaList.Count, true, ref data);
        AmFunBuild.ClipStateGet(CSysMess.Dm.DevInfo.ProId, 0x02, true, ref data);
    }

    //Input Noise Gate bypass button
    private void stb_NgBp_ValueChanged(object sender, EventArgs e)
    {
        if (_isRead) return;

        byte[] data = null;
        CSysMess.Dm.NoiseGate.Bypass = stb_NgBp.On; 
        AmFunBuild.NoiseGateSet(CSysMess.Dm.DevInfo.ProId, CSysMess.Dm.NoiseGate, true, ref data);
    }

    //Mute Button
    private void btn_Mute_Clicked(object sender, EventArgs e)
    {
        if (_isRead) return;

        if (CSysMess.Dm.MainGain.Mute == 0)
            CSysMess.Dm.MainGain.Mute = 1;
        else
            CSysMess.Dm.MainGain.Mute = 0;

        btn_Mute.Source = CSysMess.Dm.MainGain.Mute == 0 ? "mute" : "ismute";
        
        byte[] data = null;
        AmFunBuild.MasterVolSet(CSysMess.Dm.DevInfo.ProId, CSysMess.Dm.MainGain, true, ref data);
    }
    
    //Device Connected with Service Initiate are completed
    private void ble_OnInitiCompleted(object sender, bool e)
    {
        BleOpt.DataList.Clear();
        AmFunBuild.SendBroadcast();
    }

    //Ble Response the data
    private void onDataReceived(byte[] write, byte[] recdata, ushort comId)
    {
        Dispatcher.Dispatch(async () =>
        {
            //Update InClipStates
            if (comId == 0x1f03)
            {
                st_0.On = CSysMess.Dm.InClipStaList[0].State;
                st_1.On = CSysMess.Dm.InClipStaList[1].State;
                return;
            }

            //Update V
            if (comId == 0x2001)
            {
                if (_vmin == 0)
                    _vmin = CSysMess.Dm.Vol.Vol / 100.0f;

                if (CSysMess.Dm.Vol.Vol / 100.0f > _vmax)
                {
                    _vmax = (CSysMess.Dm.Vol.Vol / 100.0f);
                    lbl_Max.Text = _vmax.ToString("0.00") + "V";
                }

                if (CSysMess.Dm.Vol.Vol / 100.0f < _vmin)
                {
                    _vmin = (CSysMess.Dm.Vol.Vol / 100.0f);
                    lbl_Min.Text = _vmin.ToString("0.00") + "V";
                }
                lbl_V.Text = (CSysMess.Dm.Vol.Vol / 100.0f)+"V";
                return;
            }

            //Output limiter status
            if (comId == 0x1F01)
            {
                for (var a = 0; a < CSysMess.Dm.LmtStaList.Count; a++)
                {
                    var key = "Out" + a;
                    var name = "sbtn_" + key;
                    ((SwtBtn)FindByName(name)).On = CSysMess.Dm.LmtStaList[key].State;
                }
                return;
            }

            if (comId==0x0003)  // Broadcast
            {
                BleOpt.DataList.Clear();
                var dm = (DevMess)CSysMess.Dm.Clone();

                var info = CSysMess.Dm.DevInfo; // Only Scan Items
                var proid = info.ProId;
                CSysMess.Dm = AppCommon.InitiDevMess(proid); // Initial some variable

                // If devices is new
                if (CSysMess.Dm == null)
                {
                    CSysMess.Dm = dm;
                    CSysMess.Dm.DevInfo.ProId = this.proid;
                    return;
                }

                CSysMess.Dm.Online = true;
                CSysMess.Dm.DevInfo = info;

                //Initiate data recv queue
                BleOpt.DataList.Clear();
                _datalist = AppCommon.GetDevAllData(0);

                _isRead = true;
                _isFirstLink = true;
                BleOpt.DataList.Enqueue(_datalist.Dequeue());

                pbar.IsVisible = true;
                pbar.IsRunning = true;
                return;
            }

            if (!_isRead) return;

            if (_datalist.Count == 0)
            {
                _isRead = false;
                pbar.IsVisible = false;
                pbar.IsRunning = false;

                //if isFirstLink, go to password check page
                if (_isFirstLink)
                {
                    await Shell.Current.GoToAsync(nameof(PgPwSet));
                }
                else
                {
                    RefreshPage();
                    _tm.Enabled = true;
                }

                _isFirstLink = false;
            }
            else
            {
                BleOpt.DataList.Enqueue(_datalist.Dequeue());
            }
        });
    }
    
    //Device leaved
    private async void onDevLeaved(byte[] write, byte[] recdata, ushort comId)
    {
        //Do disconnect,clearness data,change Connect status
        await BleOpt.Ble.DisconnectDeviceAsync();

        Dispatcher.Dispatch(() =>
        {
            CSysMess.Dm.Online = false;
            btn_Cnnt.Source = "offline";
        });
    }

    //Preset Sel Button
    private async void btn_Memory_Clicked(object sender, EventArgs e)
    {
        if (!CSysMess.Dm.Online) return;
        if(_isRead)return;

        if (_memList == null)
        {
            _memList = [];
            for (var a = 2; a < 8; a++)
            {
                LstItem item = new LstItem();
                item.Text = CSysMess.Dm.PstNames[a];
                item.Idx = (byte)a;
                _memList.Add(item);
            }
        }

        var mainDisplayInfo = DeviceDisplay.Current.MainDisplayInfo;
        var width = mainDisplayInfo.Width/ mainDisplayInfo.Density;
        var height = mainDisplayInfo.Height / mainDisplayInfo.Density;

        var popup = new PopMem();
        popup.Size = new Size((float)width/4,(float)height /4*3);

        popup.SelectedItemChanged += mem_SelectedItemChanged;
        popup.ItemList = _memList;
        this.ShowPopupAsync(popup);
    }

    private async void mem_SelectedItemChanged(object sender, SelectedChangedEventArgs e)
    {
        if (!CSysMess.Dm.Online) return;

        if (_isRead) return;

#if ANDROID
        Platform.CurrentActivity.Window.SetFlags(WindowManagerFlags.LayoutNoLimits, WindowManagerFlags.LayoutNoLimits);
#endif
        var result=await DisplayAlert("Question", "Warning! It will cover the preset,continue?", "Yes", "Cancel");
        if (result == false) return;

        if (e.SelectedItem == null) return;

        var idx = (e.SelectedItem as LstItem).Idx;
        _datalist = AppCommon.GetDevPresetData(idx);
        byte[] data = null;
        AmFunBuild.PstLoad(CSysMess.Dm.DevInfo.ProId, idx, false, ref data);
        _datalist.Enqueue(data);

        pbar.IsVisible = true;
        pbar.IsRunning = true;
        CSysMess.Dm.PstInfo.Current = idx;

        //Initial Recive Queue
        _isRead = true;
        BleOpt.DataList.Enqueue(_datalist.Dequeue());
    }

    //Factory Reset Button
    private async void btn_Rset_Clicked(object sender, EventArgs e)
    {
        if (!CSysMess.Dm.Online) return;
        if (_isRead) return;

#if ANDROID
        Platform.CurrentActivity.Window.SetFlags(WindowManagerFlags.LayoutNoLimits, WindowManagerFlags.LayoutNoLimits);
#endif
        var result = await DisplayAlert("Question", "Restoring factory value will delete all setting data, continue?", "Yes", "Cancel");
        if (result == false) return;

        byte[] data=null;
        AmFunBuild.FacReset(CSysMess.Dm.DevInfo.ProId, false, ref data);
        _datalist = AppCommon.GetDevAllData(0);
        pbar.IsVisible = true;
        pbar.IsRunning = true;

        _isRead = true;
        BleOpt.DataList.Enqueue(data);
    }
	
	private void btn_EqPar_Clicked(object sender, EventArgs e)
    {
        var mainDisplayInfo = DeviceDisplay.Current.MainDisplayInfo;
        var width = mainDisplayInfo.Width/ mainDisplayInfo.Density;
        var height = mainDisplayInfo.Height / mainDisplayInfo.Density;

        var popup = new PopMem();
        popup.Size = new Size((float)width/4,(float)height /4*3);

        popup.SelectedItemChanged += par_SelectedItemChanged;
        popup.ItemList = _eqParList;
        this.ShowPopupAsync(popup);
    }

    private void par_SelectedItemChanged(object sender, SelectedChangedEventArgs e)
    {
        var item=e.SelectedItem as LstItem;
        btn_EqPar.Text = item.Text;
        
        var val = _dicEqparList[item.Text].Split(',');
        for (var a = 0; a < CSysMess.Dm.EqList["In"].Count; a++)
        {
            var gn = double.Parse(val[a], CultureInfo.InvariantCulture);
            CSysMess.Dm.EqList["In"][a].Gain = (short)(gn * 100);
            eqs.setEq(a, CSysMess.Dm.EqList["In"][a].Type,
                CSysMess.Dm.EqList["In"][a].Fc,
                CSysMess.Dm.EqList["In"][a].Gain / 100.0f,
                CSysMess.Dm.EqList["In"][a].Q / 100.0f,
                CSysMess.Dm.EqList["In"][a].Bypass);
        }

        byte[] data = null;
        AmFunBuild.InEqMultiSet(CSysMess.Dm.DevInfo.ProId, 0, 0, CSysMess.Dm.EqList["In"], true, ref data);
        
        CSysMess.Dm.InEqEff.EffId = (byte)e.SelectedItemIndex;
        AmFunBuild.InEqEffSet(CSysMess.Dm.DevInfo.ProId, 0, CSysMess.Dm.InEqEff, true, ref data);
    }
    
    #endregion
}
