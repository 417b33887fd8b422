// Memories (Pg009 from MainPage's menu, PopView, PstItem): device memories saved and loaded on the
// amplifier, and the model kept as local files in DspFiles under the app's data folder.
using AppUi;
using AppUi.UserCtl;
using AppUi.Views;
using DevOpt;
using Phone;
using Xunit;
using static AppSession;

public class MemoryTests
{
    static string Dir => Path.Combine(PhoneHost.AppDataDirectory, "DspFiles");
    static readonly Color Marked = Color.FromRgb(255, 73, 14);

    // No local files left from an earlier test (once the app has started).
    public MemoryTests()
    {
        if (PhoneHost.AppDataDirectory != null && Directory.Exists(Dir)) Directory.Delete(Dir, true);
    }

    // MainPage's menu "SAVE".
    static void OpenMemories(bool local = false)
    {
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is MainPage);
        PhoneHost.Tap(Find<MenuBtn>("btn_Save"));
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is Pg009);
        if (local) PhoneHost.Tap("btn_Local");
    }


    static Color Back(string button) => PhoneHost.Run(() => ((SolidColorBrush)Find<Button>(button).Background).Color);

    static PstItem[] Files => PhoneHost.Run(() => Find<VerticalStackLayout>("vsl").Children.OfType<PstItem>().ToArray());

    static void SaveFile(string name)
    {
        PhoneHost.Type(Find<Entry>("ent_Text"), name);
        PhoneHost.Tap("btn_LocSave");
    }

    // The load, view or delete icon of a listed file.
    static void TapIcon(PstItem item, string icon) => PhoneHost.Tap(PhoneHost.Run(() =>
        ((Grid)((Border)item.Content).Content).Children.OfType<ImageButton>().First(b => ((FileImageSource)b.Source).File == icon)));

    // Taps and lets the user cancel the alert it shows.
    static void Cancel(Action tap)
    {
        int alerts = PhoneHost.Run(() => PhoneHost.Alerts.Count);
        tap();
        PhoneHost.WaitUntil(() => PhoneHost.Alerts.Count > alerts);
    }

    static bool Busy => PhoneHost.Run(() => Find<ActivityIndicator>("pbar").IsVisible);

    [Fact]
    public void SavingADeviceMemorySendsItsSlotAndNameAndAsksBeforeOverwritingIt()
    {
        Connect();
        OpenMemories();
        Assert.Equal(Enumerable.Range(1, 6).Select(i => "memory " + i), PhoneHost.Run(() => Enumerable.Range(2, 6).Select(i => Find<Button>("btn_" + i).Text).ToList()));

        // The amplifier reports no memory used: the first save asks nothing.
        PhoneHost.Tap("btn_3");
        PhoneHost.Tap("btn_Save");
        Assert.Equal("55-FF-83-F1-05-01-15-00-03-6D-65-6D-6F-72-79-20-32-20-20-20-20-20-20-20-20-20-20-20-20-92-FB", Hex(WaitFor(0x0105)));
        Assert.Empty(PhoneHost.Alerts);

        // Now it is used: cancelled, the save sends nothing; confirmed, it sends again.
        Cancel(() => PhoneHost.Tap("btn_Save"));
        PhoneHost.Answers.Enqueue(true);
        PhoneHost.Tap("btn_Save");
        PhoneHost.WaitUntil(() => Received(0x0105).Length == 2);
        Assert.Equal(new[] { "Warning! It will cover the preset,continue?", "Warning! It will cover the preset,continue?" }, PhoneHost.Alerts.Select(a => a.Message));

        // Shown again, the page marks the saved memory as the current one.
        PhoneHost.Tap("btn_Back");
        OpenMemories();
        Assert.Equal(Marked, Back("btn_3"));
        Assert.NotEqual(Marked, Back("btn_2"));
    }

    [Fact]
    public void LoadingADeviceMemoryReadsItFromTheAmplifierAndSwitchesToIt()
    {
        Connect();
        OpenMemories();
        PhoneHost.Tap("btn_5");
        Cancel(() => PhoneHost.Tap("btn_Load"));
        PhoneHost.Answers.Enqueue(true);
        PhoneHost.Tap("btn_Load");
        PhoneHost.WaitUntil(() => Received(0x0106).Length > 0 && !Busy, 10000);

        byte[] load = null;
        AmFunBuild.PstLoad(CSysMess.Dm.DevInfo.ProId, 5, false, ref load);
        Assert.Equal(AppCommon.GetDevPresetData(5).Append(load), Commands);
        Assert.Equal("55-FF-83-F1-06-01-01-00-05-FB-FF", Hex(load));
        Assert.Equal(5, CSysMess.Dm.PstInfo.Current);
        Assert.Equal(Marked, Back("btn_5"));
    }

    [Fact]
    public void AFileSavedOfflineLoadsBackIntoTheModelAndOntoTheAmplifier()
    {
        Home();
        OpenMemories(local: true);
        Assert.False(PhoneHost.Run(() => Find<Grid>("grd_Dev").IsVisible));
        SaveFile("club");
        PhoneHost.WaitUntil(() => Files.Length == 1);
        Assert.True(File.Exists(Path.Combine(Dir, "club.61827")));
        Assert.Equal("club", PhoneHost.Run(() => Files[0].Text));
        Assert.Equal("", PhoneHost.Run(() => Find<Entry>("ent_Text").Text));

        // Connected, the model is what the amplifier reported (zeros), until the file is loaded.
        Connect();
        OpenMemories(local: true);
        PhoneHost.Tap("btn_Dev");
        Assert.True(PhoneHost.Run(() => Find<Grid>("grd_Dev").IsVisible && !Find<Grid>("grd_Local").IsVisible));
        PhoneHost.Tap("btn_Local");
        Assert.Equal(0, CSysMess.Dm.NoiseGate.Thd);
        PhoneHost.Answers.Enqueue(true);
        TapIcon(Files[0], "pst_load.png");
        PhoneHost.WaitUntil(() => Received(0x0709).Length > 0 && !Busy, 10000);

        Assert.Equal(-100, CSysMess.Dm.NoiseGate.Thd);
        Assert.Equal(20, CSysMess.Dm.HpList["Out7"].Fc);
        Assert.Equal(100, CSysMess.Dm.MixList["Out0"]["In0"].Gain);
        Assert.Equal(AppCommon.SetDevAllData(0), Commands);
    }

    [Fact]
    public void AnEmptyOrATakenNameIsRefused()
    {
        Home();
        OpenMemories(local: true);
        PhoneHost.Tap("btn_LocSave");
        PhoneHost.WaitUntil(() => PhoneHost.Alerts.Count == 1);
        Assert.Equal(("Tips", "The name is empty, failed to save!"), PhoneHost.Alerts[0]);
        Assert.False(Directory.Exists(Dir));

        SaveFile("a");
        PhoneHost.WaitUntil(() => Files.Length == 1);
        SaveFile("a");
        PhoneHost.WaitUntil(() => PhoneHost.Alerts.Count == 2);
        Assert.Equal(("Tips", "The same file name already exists, failed to save!"), PhoneHost.Alerts[1]);
        Assert.Single(Directory.GetFiles(Dir));
        Assert.Equal("a", PhoneHost.Run(() => Find<Entry>("ent_Text").Text));
    }

    [Fact]
    public void TheListShowsThisProductsFilesToViewAndDelete()
    {
        Connect();
        OpenMemories(local: true);
        Directory.CreateDirectory(Dir);
        File.WriteAllText(Path.Combine(Dir, "other.4660"), "{}");
        SaveFile("v1.2");
        PhoneHost.WaitUntil(() => Directory.GetFiles(Dir).Length == 2);
        Assert.Equal(new[] { "v1.2" }, PhoneHost.Run(() => Files.Select(f => f.Text).ToArray()));

        // The summary of the model read from the amplifier: nothing routed, levels and filters at zero.
        TapIcon(Files[0], "pst_view.png");
        PhoneHost.WaitUntil(() => PhoneHost.Screen is PopView);
        PhoneHost.Run(() =>
        {
            Assert.Equal("v1.2", Find<Label>("lbl_Text").Text);
            Assert.Equal(string.Concat(Enumerable.Range(1, 8).Select(i => $"CH {i}  \r\n")), Find<Label>("Lbl_Rout").Text);
            Assert.StartsWith("Main  [ 91% ]\r\nCH 1  [ 0dB ]\r\n", Find<Label>("Lbl_Gain").Text);
            Assert.StartsWith("CH 1\r\n       HPF  0  BW-6\r\n       LPF  0  BW-6\r\n", Find<Label>("Lbl_Crossover").Text);
        });
        PhoneHost.Tap("btn_Close");
        Assert.IsType<Pg009>(PhoneHost.Screen);

        // Delete: cancelled the file stays, confirmed it goes.
        Cancel(() => TapIcon(Files[0], "pst_del.png"));
        PhoneHost.Answers.Enqueue(true);
        TapIcon(Files[0], "pst_del.png");
        PhoneHost.WaitUntil(() => Files.Length == 0);
        Assert.Equal(new[] { "other.4660" }, Directory.GetFiles(Dir).Select(Path.GetFileName));
    }
}
