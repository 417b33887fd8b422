using CommunityToolkit.Maui.Views;
using DevOpt;
using System.Data;
using System.Text.Json;

namespace AppUi.Views;

public partial class PopView : Popup
{
    string _path="";

    public PopView()
    {
        InitializeComponent();
        var mainDisplayInfo = DeviceDisplay.Current.MainDisplayInfo;
        var width = mainDisplayInfo.Width / mainDisplayInfo.Density;
        var height = mainDisplayInfo.Height / mainDisplayInfo.Density;
        // The popup width is two fifths of the screen width in device-independent units, and its
        // height is the full screen height.
        Size = new Size(width/5 * 2, height);
        Opened += onOpened;
        // KeepScreenOn is set on the whole Android activity window and is never cleared here, so
        // it stays on after the popup closes.
#if ANDROID
        Microsoft.Maui.ApplicationModel.Platform.CurrentActivity!.Window!.SetFlags(Android.Views.WindowManagerFlags.KeepScreenOn, Android.Views.WindowManagerFlags.KeepScreenOn);
#endif
    }

    /// <summary>
    /// 打开Popup
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param> 
    void onOpened(object sender, CommunityToolkit.Maui.Core.PopupOpenedEventArgs e)
    {
        // The refresh runs on open so that a FilePath set after construction is picked up.
        RefreshForm();
    }

    /// <summary>
    /// 控件加载完成
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void onLoaded(object sender, EventArgs e)
    {
        RefreshForm();
    }

    public string DateText
    {
        get => lbl_Date.Text;
        set => lbl_Date.Text = value;            
    }

    public string Text
    {
        get => lbl_Text.Text;
        set => lbl_Text.Text = value;
    }

    public string FilePath
    {
        get => _path;
        set => _path = value;
    }

    /// <summary>
    /// 审阅音效布局
    /// </summary>
    public async void RefreshForm()
    {
        try
        {                       
            if (!File.Exists(_path))
                return;
            // Product ids are matched as text inside a DataTable filter, so exactly one row per id
            // is expected and the first match wins.
            var rows=AppCommon.DeviceDt.Select($"proid='{CSysMess.Dm.DevInfo.ProId}'");
            if (rows.Length == 0)
                return;
            List<string>typeNames=new List<string>();
            // Only the first '|'-separated group of "typelist" is used. Its comma-separated
            // entries are indexed by the HP/LP filter Type, so a Type past the list's end throws,
            // leaves every label unchanged and shows the error.
            typeNames = rows[0]["typelist"].ToString().Replace("\n","").Split('|')[0].Split(',').ToList();
            string conf = File.ReadAllText(_path);
            var opt = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            DevFactory factory = JsonSerializer.Deserialize<DevFactory>(conf, opt)!;
            // A preset saved for a different product id is ignored, and the summary keeps whatever
            // it showed before.
            if (CSysMess.Dm.DevInfo.ProId != ushort.Parse(factory.ProId))
                return;
            string rout = "";
            // Gain is stored offset so that -6000 maps to 0% and 600 maps to 100%; for example, a
            // stored 0 gives 6000/6600*100 = 91%.
            string G = ((factory.McuPreset.MainGain.Gain + 6000) / 6600f * 100).ToString("0");
            string gain = $"Main  [ {G}% ]\r\n";
            string Cross = "";
            string Limit = "";
            string Eq_In = "";
            string Delay = "";
            string Phase = "";
            string Eq_Out = "";
            // Input EQ is EqList[0], and per-channel output EQ starts at EqList[i+1]. The number
            // of output entries therefore has to be at least the channel count plus one.
            for (int i = 0; i < factory.Presets[0].EqList[0].Length; i++)
            {
                Eq_In += "[ "+(i + 1).ToString()+ " ]" + "  F: " + factory.Presets[0].EqList[0][i].Fc.ToString() + " Hz";
                string gn = (factory.Presets[0].EqList[0][i].Gain / 100f).ToString();                
                Eq_In += "    G: " + gn + " dB";
                if (i < factory.Presets[0].EqList[0].Length - 1)
                    Eq_In += "\r\n";                    
            }
            Eq_In = $"{Eq_In}";         
            // The channel count comes from the live device, not from the file. Any file list
            // shorter than that count throws, and the whole refresh stops with an error message.
            for (int i = 0; i < CSysMess.Dm.ChGainList.Count; i++)
            {
                string Ci = $"CH {i+1}";
                string ln = "";
                for (int j = 0; j < factory.McuPreset.MixerList[i].Length; j++)
                {                
                    if (factory.McuPreset.MixerList[i][j].Gain != 0)
                    {
                        string Lb = "In" + (j + 1).ToString();
                        ln += $"{Lb}" + '+';
                    }            
                }
                rout += $"{Ci}" + "  ";
                // The slice removes the trailing '+'; a channel with no route ends its line too.
                if (!ln.Equals(""))
                    rout += ln[..^1];
                rout += "\r\n";
                gain += $"{Ci}" + $"  [ {(factory.Presets[0].ChGainList[i].Gain / 100f).ToString()}dB ]\r\n";
                Cross += $"{Ci}";                
                if (factory.Presets[0].HpList[i].Bypass==0)
                    Cross += "\r\n       HPF  " + factory.Presets[0].HpList[i].Fc.ToString() + $"  {typeNames[factory.Presets[0].HpList[i].Type]}" + "\r\n";
                else
                    Cross += "\r\n       HPF  " + factory.Presets[0].HpList[i].Fc.ToString() + "  [ OFF ]" + "\r\n";
                if(factory.Presets[0].LpList[i].Bypass==0)
                    Cross += "       LPF  " + factory.Presets[0].LpList[i].Fc.ToString() + $"  {typeNames[factory.Presets[0].LpList[i].Type]}" + "\r\n";                
                else
                    Cross += "       LPF  " + factory.Presets[0].LpList[i].Fc.ToString() + "  [ OFF ]" + "\r\n";

                Eq_Out += Ci + "  \r\n";
                for (int j = 0; j < factory.Presets[0].EqList[i+1].Length; j++)
                {
                    string f= factory.Presets[0].EqList[i+1][j].Fc.ToString()+" Hz";                    
                    Eq_Out += "[ " + (j + 1).ToString() + " ]" + "  F: " +f;
                    string gn = (factory.Presets[0].EqList[i+1][j].Gain / 100f).ToString();
                    Eq_Out += "    G: " + gn + " dB";
                    string q= (factory.Presets[0].EqList[i + 1][j].Q / 100f).ToString();
                    Eq_Out += "    Q: " + q + "\r\n";
                }

                Limit += $"{Ci}";                
                Limit +="\r\n       Threshold  "+factory.Presets[0].LimitList[i].Thrd.ToString()+"\r\n";
                // Attack is divided by 10 with integer division, so the remainder is truncated;
                // for example, 25 shows as 2.
                Limit += "       Attack  " + (factory.Presets[0].LimitList[i].Attack/10).ToString() + "\r\n";
                Limit += "       Release  " + factory.Presets[0].LimitList[i].Release.ToString() + "\r\n";

                // Any non-zero phase value is shown as 180°.
                string phase=factory.Presets[0].ChGainList[i].Phase == 0 ? "0°" : "180°";
                Phase += $"{Ci}" + $"  [ {phase} ]\r\n";

                // Delay time is stored in hundredths of a millisecond. For example, 150 becomes
                // 1.5 ms before it is converted to millimetres and truncated to a whole number.
                int mm = (int)AppCommon.MsToMm(factory.Presets[0].DelayList[i].Time / 100f);
                Delay+=$"{Ci}" + $"  [ {mm.ToString()} mm ]\r\n";
            }
            
            Lbl_EqIn.Text = Eq_In;
            Lbl_Crossover.Text = Cross;
            Lbl_Delay.Text = Delay;
            Lbl_EqIn.Text = Eq_In;
            Lbl_EqOut.Text = Eq_Out;
            Lbl_Gain.Text = gain;
            Lbl_Limiter.Text = Limit;
            Lbl_Phase.Text = Phase;
            Lbl_Rout.Text = rout;
        }
        catch (Exception ex)
        {
            await Shell.Current.DisplayAlert("Err", ex.Message, "OK");
        }
    }

    /// <summary>
    /// 关闭Popup
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    async void btn_Close_Clicked(object sender, EventArgs e)
    {
        await CloseAsync();
    }
}
