// The app starts as the start example starts it and prepares the model of its default product.
using AppUi;
using DevOpt;
using Phone;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsTheMainPageOfTheDefaultProductOffline()
    {
        AppSession.Home();
        var dm = CSysMess.Dm;
        Assert.Equal(61827, dm.DevInfo.ProId);
        Assert.Equal(Enumerable.Range(0, 8).Select(i => "Out" + i), dm.ChGainList.Keys);
        Assert.All(dm.EqList, ch => Assert.Equal(31, ch.Value.Count));
        // SetMixDefault: a front-left output takes the first name of each input group, a summed
        // (site 2) output half of both.
        Assert.Equal(new byte[] { 100, 0, 0, 0, 100, 0 }, dm.MixList["Out0"].Values.Select(m => m.Gain));
        Assert.Equal(new byte[] { 0, 100, 0, 0, 0, 100 }, dm.MixList["Out1"].Values.Select(m => m.Gain));
        Assert.Equal(new byte[] { 50, 50, 0, 0, 50, 50 }, dm.MixList["Out6"].Values.Select(m => m.Gain));

        PhoneHost.Run(() =>
        {
            Assert.Equal("TR-48", AppSession.Find<Label>("lbl_Dev").Text);
            Assert.Equal("offline", ((FileImageSource)AppSession.Find<ImageButton>("btn_Cnnt").Source).File);
            Assert.Equal(-100, AppSession.Find<AppUi.UserCtl.NoTrackBar>("bar_Ng").Value);
            Assert.Equal("FLAT", AppSession.Find<Button>("btn_EqPar").Text);
            Assert.Equal("App Ver: 1.0.0", AppSession.Find<Label>("lbl_Ver").Text);
            // Limiter lamps only for the product's 8 outputs.
            Assert.True(AppSession.Find<AppUi.UserCtl.SwtBtn>("sbtn_Out7").IsVisible);
            Assert.False(AppSession.Find<AppUi.UserCtl.SwtBtn>("sbtn_Out8").IsVisible);
        });

        // Turned to portrait and back, the page is laid out again and keeps its model.
        PhoneHost.Run(() =>
        {
            IView main = AppCommon.MainPage;
            var (width, height) = (main.Frame.Width, main.Frame.Height);
            main.Arrange(new Rect(0, 0, height, width));
            main.Arrange(new Rect(0, 0, width, height));
        });
        Assert.Same(dm, CSysMess.Dm);
    }

    [Fact]
    public void AConfigThatCannotBeReadGivesWayToTheDefaults()
    {
        AppSession.Home();
        var file = Path.Combine(PhoneHost.AppDataDirectory, "Config.ini");
        var lang = CSysMess.SysLang;
        File.WriteAllText(file, "{");
        try { AppCommon.InitiSystemSet(); } finally { CSysMess.SysLang = lang; }
        Assert.Equal(115200, System.Text.Json.JsonSerializer.Deserialize<SystemSet>(File.ReadAllBytes(file)).BaudRate);
    }
}
