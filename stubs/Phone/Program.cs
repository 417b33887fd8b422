// Phone-platform stand-in: the start example. It does the phone's part and no more: it starts the app
// through MauiProgram.CreateMauiApp() on this stand-in, shows the main page, prints what it shows and
// runs until its input closes. The stand-in amplifier (stubs/Plugin.BLE) is in range.
using AppUi;

namespace Phone;

static class Program
{
    static void Main()
    {
        PhoneHost.Start(MauiProgram.CreateMauiApp);
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is MainPage && AppCommon.MainPage != null);
        Console.WriteLine(PhoneHost.Run(Describe));
        while (Console.ReadLine() != null) { }
    }

    /// <summary>What the main page shows.</summary>
    static string Describe()
    {
        T Get<T>(string name, Element scope = null) where T : Element => PhoneHost.Find<T>(name, scope);
        string Image(string name) => ((FileImageSource)Get<ImageButton>(name).Source).File;
        return $"""
            Device:       {Get<Label>("lbl_Dev").Text}
            Connection:   {Image("btn_Cnnt")}
            Master level: {Get<AppUi.UserCtl.NoTrackBar>("bar_Main").Value} dB ({Image("btn_Mute")})
            Noise gate:   {Get<AppUi.UserCtl.NoTrackBar>("bar_Ng").Value} dB, {Get<Button>("btn_State", Get<AppUi.UserCtl.SwtTextBtn>("stb_NgBp")).Text}
            Input EQ:     {Get<Button>("btn_EqPar").Text}
            {Get<Label>("lbl_Ver").Text}
            """;
    }
}
