using CommunityToolkit.Maui.Views;
using DevOpt;

namespace AppUi.Views;

public partial class Pg009 : ContentPage
{
    private bool _isRead;
    private int _pstIdx;
    private Queue<byte[]> _datalist = new Queue<byte[]>();

    string appDataPath = FileSystem.Current.AppDataDirectory;

    public Pg009()
    {
        InitializeComponent();

        BleOpt.DataReceived += onDataReceived;
    }

    void RefreshPage()
    {
        for (int i = 2; i < 8; i++)
        {
            string name = "btn_"+i.ToString();
            if (i < 5)
            {
                Button btn =grd1.FindByName(name) as Button;
                btn.Background= i == CSysMess.Dm.PstInfo.Current ? Color.FromRgb(255, 73, 14) : Color.FromRgb(42, 42, 42);

                if (CSysMess.Dm.PstNames[i] != null)
                {
                    btn.Text=CSysMess.Dm.PstNames[i];
                }
            }
            else
            {
                Button btn = grd2.FindByName(name) as Button;
                btn.Background = i == CSysMess.Dm.PstInfo.Current ? Color.FromRgb(255, 73, 14) : Color.FromRgb(42, 42, 42);

                if  (CSysMess.Dm.PstNames[i] != null)
                {
                    btn.Text=CSysMess.Dm.PstNames[i];
                }
            }
        }

        _pstIdx = CSysMess.Dm.PstInfo.Current;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        btn_Cnnt.Source = CSysMess.Dm.Online ? "online" : "offline";
        lbl_Dev.Text=CSysMess.Dm.DevName;

        RefreshPage();
        InitFiles();
    }

    private async void OnCloseModalClicked(object sender, EventArgs e)
    {
        await Shell.Current.GoToAsync("..");
    }

    private void btn_Clicked(object sender, EventArgs e)
    {
        if (_isRead)
            return;

        Button b = (Button)sender;

        for (int i = 2; i < 8; i++)
        {
            string name = "btn_" + i.ToString();
            if (i < 5)
            {
                Button btn = grd1.FindByName(name) as Button;
                btn.Background = Color.FromRgb(42, 42, 42);
            }
            else
            {
                Button btn = grd2.FindByName(name) as Button;
                btn.Background = Color.FromRgb(42, 42, 42);
            }
        }

        b.Background = Color.FromRgb(255, 73, 14);
        string[] values = b.StyleId.Split('_');
        _pstIdx = byte.Parse(values[1]);
    }

    private async void btn_Save_Clicked(object sender, EventArgs e)
    {
        if (_isRead)
            return;

        if (CSysMess.Dm.PstInfo.Valids[_pstIdx] == 1)
        {
#if ANDROID
        Android.Views.WindowManagerFlags _Flags = Android.Views.WindowManagerFlags.KeepScreenOn;
            Platform.CurrentActivity.Window.SetFlags(_Flags, _Flags);
#endif
            bool answer = await DisplayAlert("Question", "Warning! It will cover the preset,continue?", "Yes", "Cancel");
            if (!answer)
            {
                return;
            }
        }
        byte[] recdata = null;

        AmFunBuild.PstSave(CSysMess.Dm.DevInfo.ProId,(byte)_pstIdx,CSysMess.Dm.PstNames[_pstIdx],true, ref recdata);

        CSysMess.Dm.PstInfo.Valids[_pstIdx] = 1;
        CSysMess.Dm.PstInfo.Current = (byte)_pstIdx;
    }


    private async void btn_Load_Clicked(object sender, EventArgs e)
    {
        if (!CSysMess.Dm.Online)
            return;

        if (_isRead)
            return;
#if ANDROID
        Android.Views.WindowManagerFlags _Flags = Android.Views.WindowManagerFlags.KeepScreenOn;
        Platform.CurrentActivity.Window.SetFlags(_Flags, _Flags);
#endif
        bool ret = await DisplayAlert("Question", "Warning! It will cover the preset,continue?", "Yes", "Cancel");
        if (!ret)
        {
            return;
        }

        _datalist = AppCommon.GetDevPresetData((byte)_pstIdx);
        byte[] recdata = null;
        AmFunBuild.PstLoad(CSysMess.Dm.DevInfo.ProId, (byte)_pstIdx, false, ref recdata);
        _datalist.Enqueue(recdata);
       
        pbar.IsVisible= true;
        pbar.IsRunning = true;

        CSysMess.Dm.PstInfo.Current = (byte)_pstIdx;
        _isRead=true;
        BleOpt.DataList.Enqueue(_datalist.Dequeue());
    }

    void onDataReceived(byte[] write, byte[] recdata, ushort comId)
    {
        if (!_isRead)
            return;
         
        Dispatcher.Dispatch(() =>
        {
            if (_datalist.Count == 0)
            {
                _isRead = false;
                pbar.IsVisible = false;
                pbar.IsRunning = false;

                RefreshPage();
            }
            else
            {
                BleOpt.DataList.Enqueue(_datalist.Dequeue());
            }
        });
    }

    private void btn_Dev_Clicked(object sender, EventArgs e)
    {
        if(_isRead)
            return;

        grd_Dev.IsVisible = true;
        grd_Local.IsVisible = false;

        btn_Dev.Background = Color.FromRgb(20, 20, 20);
        btn_Local.Background = Color.FromRgb(42, 42, 42);

        btn_Dev.TextColor = Colors.Red;
        btn_Local.TextColor=Colors.White;
    }

    private void btn_Local_Clicked(object sender, EventArgs e)
    {
        if (_isRead)
            return;

        grd_Dev.IsVisible = false;
        grd_Local.IsVisible = true;

        btn_Dev.Background = Color.FromRgb(42, 42, 42);
        btn_Local.Background = Color.FromRgb(20, 20, 20);

        btn_Local.TextColor = Colors.Red;
        btn_Dev.TextColor = Colors.White;
    }

    void InitFiles()
    {
        string dspFilesDir = Path.Combine(appDataPath, "DspFiles", "");
        if (!Directory.Exists(dspFilesDir))
        {
            return;
        }

        vsl.Children.Clear();

        var filePaths = Directory.GetFiles(dspFilesDir, "*.*");
        foreach (var filepath in filePaths)
        {
            string fileName = Path.GetFileName(filepath);

            // <name>.<product id>: the name may hold dots itself.
            string[] values = [Path.GetFileNameWithoutExtension(fileName), Path.GetExtension(fileName).TrimStart('.')];
            if (values[1] == CSysMess.Dm.DevInfo.ProId.ToString())
            {
                var item = new UserCtl.PstItem();

                item.Path = filepath;
                item.Text = values[0];

                DateTime createTime = File.GetCreationTime(filepath);
                item.CreateTime = createTime.ToString("dd/MM/yyyy HH:mm:ss");

                item.DelClicked += item_DelClicked;
                item.ViewClicked += item_ViewClicked;
                item.LoadClicked += item_LoadClicked;

                vsl.Children.Add(item);
            }
        }
    }

    async void item_LoadClicked(object? sender, EventArgs e)
    {
        try
        {
            if (_isRead)
                return;

            var item = sender as UserCtl.PstItem;
            string filePath = item.Path;

            if (!File.Exists(filePath))
            {
                return;
            }

#if ANDROID
        Android.Views.WindowManagerFlags _Flags = Android.Views.WindowManagerFlags.KeepScreenOn;
            Platform.CurrentActivity.Window.SetFlags(_Flags, _Flags);
#endif
            bool answer = await DisplayAlert("Question", "Warning! It will cover the current parameter,continue?", "Yes", "Cancel");
            if (!answer)
            {
                return;
            }

            string jsonString = File.ReadAllText(filePath);

            var options = new System.Text.Json.JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            };

            DevFactory preset = System.Text.Json.JsonSerializer.Deserialize<DevFactory>(jsonString, options);
            CSysMess.Dm.PstInfo.StartUp = preset.BootPreset;

            AppCommon.TbCurrPreset(preset.Presets[0]);
            AppCommon.TbCurrMcuPreset(preset.McuPreset);
            _datalist = AppCommon.SetDevAllData(0);

            if (CSysMess.Dm.Online)
            {
                pbar.IsVisible = true;
                pbar.IsRunning = true;
                _isRead = true;

                BleOpt.DataList.Enqueue(_datalist.Dequeue());
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Tips", ex.ToString(), "OK");
        }
    }

    void item_ViewClicked(object? sender, EventArgs e)
    {
        if (_isRead)
            return;

        var item = sender as UserCtl.PstItem;

        PopView popup = new PopView();
        popup.FilePath=item.Path;
        popup.Text = item.Text;

        DateTime createTime = File.GetCreationTime(item.Path);
        popup.DateText = createTime.ToString("dd/MM/yyyy HH:mm:ss");

        this.ShowPopupAsync(popup);
    }

    async void item_DelClicked(object? sender, EventArgs e)
    {
         if (_isRead)
            return;

        var item = sender as UserCtl.PstItem;
        string filePath = item.Path;

        if (!File.Exists(filePath))
        {
            return;
        }

#if ANDROID
        Android.Views.WindowManagerFlags _Flags = Android.Views.WindowManagerFlags.KeepScreenOn;
        Platform.CurrentActivity.Window.SetFlags(_Flags, _Flags);
#endif
        bool answer = await DisplayAlert("Question", "Are you sure to delete this archive file?", "Yes", "Cancel");
        if (!answer)
        {
            return;
        }

        File.Delete(filePath);
        InitFiles();
    }

    private async void btn_LocSave_Clicked(object sender, EventArgs e)
    {
        if (_isRead)
            return;

#if ANDROID
        Android.Views.WindowManagerFlags _Flags = Android.Views.WindowManagerFlags.KeepScreenOn;
        Platform.CurrentActivity.Window.SetFlags(_Flags, _Flags);
#endif

        if (string.IsNullOrEmpty(ent_Text.Text))
        {
            await DisplayAlert("Tips", "The name is empty, failed to save!", "OK");
            return;
        }

        try
        {
            string dspFilesDir = Path.Combine(appDataPath, "DspFiles", "");
            if (!Directory.Exists(dspFilesDir))
            {
                Directory.CreateDirectory(dspFilesDir);
            }

            string path = Path.Combine(appDataPath, "DspFiles", ent_Text.Text + "." + CSysMess.Dm.DevInfo.ProId.ToString());
            if (File.Exists(path))
            {
                await DisplayAlert("Tips", "The same file name already exists, failed to save!", "OK");
                return;
            }

            DevFactory dev = new DevFactory();
            dev.DevUint = CSysMess.Dm.DevUnit;
            dev.PresetNames = new string[1];
            dev.PresetPws = new string[1];
            dev.Presets = new DevPreset[1];
            dev.ProId = CSysMess.Dm.DevInfo.ProId.ToString();
            dev.McuPreset = AppCommon.BuildMcuPreset();
            dev.Presets[0] = AppCommon.BuildPreset();
            dev.PresetNames[0] = CSysMess.Dm.DevUnit;
            dev.PresetPws[0] = CSysMess.Dm.PstPws[0];
            try
            {
                var options = new System.Text.Json.JsonSerializerOptions
                {
                    // 开启缩进模式
                    WriteIndented = true,
                    // 禁用字符转义
                    Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
                };

                var jsonString = System.Text.Json.JsonSerializer.Serialize(dev,options);
                File.WriteAllText(path, jsonString);
                ent_Text.Text = "";
                InitFiles();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Err", ex.ToString(), "OK");
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Tips", ex.ToString(), "OK");
        }
    }

    private async void btn_Cnnt_Clicked(object sender, EventArgs e)
    {
        await Shell.Current.GoToAsync("..");

        AppCommon.ScandBle();
    }
}
