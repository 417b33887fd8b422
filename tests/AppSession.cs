// Starts the app once per test run as the start example does, on the phone-platform stand-in (the
// app keeps its model, queue and BLE service in statics, as one process on a phone does).
using AppUi;
using Phone;

static class AppSession
{
    static readonly Lazy<MainPage> Started = new(() =>
    {
        PhoneHost.Start(MauiProgram.CreateMauiApp);
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is MainPage && AppCommon.MainPage != null);
        return AppCommon.MainPage;
    });

    public static MainPage Main => Started.Value;

    public static T Find<T>(string name, Element scope = null) where T : Element => PhoneHost.Find<T>(name, scope);
}
