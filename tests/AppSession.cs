// Starts the app once per test run as the start example does, on the phone-platform stand-in (the
// app keeps its model, queue and BLE service in statics, as one process on a phone does), and walks
// the user's way to the states the job tests start from.
using AppUi;
using AppUi.UserCtl;
using AppUi.Views;
using DevOpt;
using Phone;
using Plugin.BLE;
using System.Reflection;

static class AppSession
{
    static readonly Lazy<MainPage> Started = new(() =>
    {
        PhoneHost.Start(MauiProgram.CreateMauiApp);
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is MainPage && AppCommon.MainPage != null);
        return AppCommon.MainPage;
    });

    public static Amplifier Amp => CrossBluetoothLE.Amplifier;

    public static T Find<T>(string name, Element scope = null) where T : Element => PhoneHost.Find<T>(name, scope);

    public static string ImageOf(ImageButton button) => PhoneHost.Run(() => ((FileImageSource)button.Source).File);

    /// <summary>The main page, shown, with no popup open, offline, a fresh model, and the amplifier as it starts.</summary>
    public static MainPage Home()
    {
        var main = Started.Value;
        PhoneHost.Run(() => { foreach (var p in CommunityToolkit.Maui.Views.Popup.OpenPopups.ToList()) p.CloseAsync(); });
        if (PhoneHost.CurrentPage != main)
        {
            PhoneHost.Run(() => Shell.Current.Navigation.PopToRootAsync());
            PhoneHost.WaitUntil(() => PhoneHost.CurrentPage == main);
        }
        if (CSysMess.Dm.Online)
        {
            PhoneHost.Tap(Find<ImageButton>("btn_Cnnt"));
            PhoneHost.WaitUntil(() => !CSysMess.Dm.Online);
        }
        // The product chosen again: a fresh model, as at start.
        PhoneHost.Tap(Find<Label>("lbl_Dev"));
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is PopDevList);
        PhoneHost.Pick(Find<ListView>("lv"), 0);
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage == main);
        Amp.ProductId = 0xF183;
        Amp.ClearReceived();
        PhoneHost.Alerts.Clear();
        return main;
    }

    /// <summary>From the main page: the connect icon, the amplifier picked from PgBle, its settings read;
    /// returns once PgPwSet is shown.</summary>
    public static PgPwSet ConnectToPassword()
    {
        Home();
        PhoneHost.Tap(Find<ImageButton>("btn_Cnnt"));
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is PgBle && BleOpt.Ble.Devices.Count > 0);
        PhoneHost.Pick(Find<ListView>("DevicesListView"), 0);
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is PgPwSet, 10000);
        return (PgPwSet)PhoneHost.CurrentPage;
    }

    /// <summary>Connected and unlocked with the amplifier's password (it reports none): back on the main page.</summary>
    public static MainPage Connect()
    {
        ConnectToPassword();
        PhoneHost.Tap(Find<Button>("btn_Ok"));
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is MainPage && CSysMess.Dm.Online);
        Amp.ClearReceived();
        return Started.Value;
    }

    /// <summary>The current page covered by another page and shown again, as Shell shows it on the way back.</summary>
    public static void Reappear()
    {
        var page = PhoneHost.CurrentPage;
        PhoneHost.Run(() => Shell.Current.GoToAsync(nameof(PopDevList)));
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is PopDevList);
        PhoneHost.Run(() => Shell.Current.GoToAsync(".."));
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage == page);
    }

    /// <summary>The objects whose handlers the event (of type, on instance, or static) holds.</summary>
    public static object[] Listeners(Type type, string name, object instance = null) =>
        ((Delegate)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).GetValue(instance))
            ?.GetInvocationList().Select(d => d.Target).ToArray() ?? [];

    /// <summary>A frame to the start product: header, function, length, payload, checksum.</summary>
    public static byte[] Frame(ushort func, params byte[] payload) => new byte[] { 0x55, 0xFF, 0x83, 0xF1 }
        .Concat(BitConverter.GetBytes(func)).Concat(BitConverter.GetBytes((ushort)payload.Length)).Concat(payload)
        .Concat(BitConverter.GetBytes((ushort)-payload.Sum(b => b))).ToArray();

    public static string Hex(byte[] frame) => BitConverter.ToString(frame);

    /// <summary>The frames the amplifier received, less MainPage's one-second poll.</summary>
    public static byte[][] Commands => Amp.Received.Where(f => BitConverter.ToUInt16(f, 4) is not (0x2001 or 0x1F01 or 0x1F03)).ToArray();

    /// <summary>The frames the amplifier received with function code func.</summary>
    public static byte[][] Received(ushort func) => Amp.Received.Where(f => BitConverter.ToUInt16(f, 4) == func).ToArray();

    /// <summary>Waits until the amplifier has received a frame with function code func, and returns the last.</summary>
    public static byte[] WaitFor(ushort func, int timeoutMs = 5000)
    {
        PhoneHost.WaitUntil(() => Received(func).Length > 0, timeoutMs);
        return Received(func)[^1];
    }

    /// <summary>Taps the button, picks row of the list popup (PopMem) it opens, and returns the rows it listed.</summary>
    public static string[] Choose(string button, int row)
    {
        PhoneHost.Tap(Find<Button>(button));
        PhoneHost.WaitUntil(() => PhoneHost.Screen is PopMem);
        var rows = PhoneHost.Run(() => Find<ListView>("lv").ItemsSource.Cast<object>()
            .Select(item => (string)item.GetType().GetProperty("Text").GetValue(item)).ToArray());
        PhoneHost.Pick(Find<ListView>("lv"), row);
        return rows;
    }

    /// <summary>On the keypad popup, once it shows: taps the keys of text ('.' and '-' too), then OK.</summary>
    public static void Keypad(string text)
    {
        PhoneHost.WaitUntil(() => PhoneHost.Screen is PopKeyBoard);
        foreach (var key in text)
            PhoneHost.Tap(Find<Button>(key == '.' ? "btn_Dot" : key == '-' ? "btn_Dec" : "btn_" + key));
        PhoneHost.Tap(Find<Button>("btn_OK"));
        PhoneHost.WaitUntil(() => PhoneHost.Screen is not PopKeyBoard);
    }

    /// <summary>Taps the value a spinner (UpdText) shows and enters text on the keypad it opens.</summary>
    public static void Key(string spinner, string text)
    {
        PhoneHost.Tap(Find<Button>("lbl_Text", Find<UpdText>(spinner)));
        Keypad(text);
    }

    /// <summary>The value a spinner (UpdText) shows.</summary>
    public static string Shown(string spinner) => PhoneHost.Run(() => Find<Button>("lbl_Text", Find<UpdText>(spinner)).Text);

    /// <summary>Ticks the check box of output ch in PopCopy's "vls_from" or "vls_to" column.</summary>
    public static void Tick(string column, int ch) =>
        PhoneHost.Tap(Find<CheckBox>("chk", PhoneHost.Run(() => Find<VerticalStackLayout>(column).Children.OfType<CheckBoxEx>().ElementAt(ch))));
}
