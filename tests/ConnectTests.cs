// Connect to the amplifier, read its settings, unlock with its password (MainPage, PgBle, PgPwSet).
using AppUi;
using AppUi.Views;
using DevOpt;
using Phone;
using Plugin.BLE;
using Xunit;
using static AppSession;

public class ConnectTests
{
    static bool OnlineIcon => ImageOf(Find<ImageButton>("btn_Cnnt", AppCommon.MainPage)) == "online";

    [Fact]
    public void ConnectReadsTheAmplifierIntoTheModelAndAsksForItsPassword()
    {
        ConnectToPassword();
        Assert.True(CSysMess.Dm.Online);
        // The broadcast, then GetDevAllData(0), one frame per reply, byte for byte (the poll of an
        // earlier link may follow).
        var expected = AppCommon.GetDevAllData(0).Prepend(new byte[] { 0x55, 0xFF, 0xFF, 0xFF, 0x03, 0, 0, 0, 0, 0 }).ToList();
        Assert.Equal(expected, Amp.Received.Take(expected.Count));
        // The amplifier reported zeros, where the product table had given other values.
        Assert.Equal(0, CSysMess.Dm.NoiseGate.Thd);
        Assert.Equal(0, CSysMess.Dm.HpList["Out7"].Fc);
        Assert.Equal(0, CSysMess.Dm.EqList["In"][30].Fc);
        Assert.Equal(0, CSysMess.Dm.LimitList["Out3"].Attack);
        // The device list, left by the connection, waits for one no more.
        Assert.DoesNotContain(Listeners(typeof(BleService), "OnDeviceConnected", BleOpt.Ble), t => t is PgBle);
    }

    [Fact]
    public void AnUnknownProductOrAnUnansweredBroadcastStaysOffline()
    {
        Home();
        var model = CSysMess.Dm;
        Amp.ProductId = 0x1234;
        PhoneHost.Tap(Find<ImageButton>("btn_Cnnt"));
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is PgBle && BleOpt.Ble.Devices.Count > 0);
        PhoneHost.Pick(Find<ListView>("DevicesListView"), 0);
        PhoneHost.WaitUntil(() => Amp.Received.Count > 0);
        Thread.Sleep(500);
        Assert.Equal(new[] { "55-FF-FF-FF-03-00-00-00-00-00" }, Amp.Received.Select(Hex));
        Assert.False(CSysMess.Dm.Online);
        Assert.Same(model.ChGainList, CSysMess.Dm.ChGainList);
        Assert.Equal(61827, CSysMess.Dm.DevInfo.ProId);
        Assert.IsType<MainPage>(PhoneHost.CurrentPage);

        // Out of range, the broadcast gets no answer and the app stays offline; back in range, it connects.
        Amp.ProductId = 0xF183;
        Amp.InRange = false;
        try
        {
            PhoneHost.Tap(Find<ImageButton>("btn_Cnnt"));
            PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is PgBle && BleOpt.Ble.Devices.Count > 0);
            PhoneHost.Pick(Find<ListView>("DevicesListView"), 0);
            PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is MainPage && BleOpt.Ble.IsConnected);
            Thread.Sleep(500);
            Assert.False(CSysMess.Dm.Online);
        }
        finally { Amp.InRange = true; }
        Connect();
    }

    [Fact]
    public void TheRightPasswordUnlocksAndStartsThePollAWrongOneShowsTheTip()
    {
        ConnectToPassword();
        PhoneHost.Type(Find<Entry>("txt_Pw"), "abc");
        PhoneHost.Tap(Find<Button>("btn_Ok"));
        Assert.True(PhoneHost.Run(() => Find<Label>("lbl_Tips").IsVisible));
        Assert.IsType<PgPwSet>(PhoneHost.CurrentPage);

        // The amplifier has no password: the entry emptied, OK unlocks.
        PhoneHost.Type(Find<Entry>("txt_Pw"), "\b\b\b");
        Amp.ClearReceived();
        PhoneHost.Tap(Find<Button>("btn_Ok"));
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is MainPage);
        Assert.True(CSysMess.Dm.Online);
        Assert.True(OnlineIcon);
        // The one-second poll: voltage, limiter state (8 outputs) and input clip (2).
        Assert.Equal("55-FF-83-F1-01-20-00-00-00-00", Hex(WaitFor(0x2001, 3000)));
        Assert.Equal("55-FF-83-F1-01-1F-01-00-08-F8-FF", Hex(WaitFor(0x1F01, 3000)));
        Assert.Equal("55-FF-83-F1-03-1F-01-00-02-FE-FF", Hex(WaitFor(0x1F03, 3000)));

        // A heartbeat (the broadcast) queued while online is dropped unsent, and what follows it still goes out.
        AmFunBuild.SendBroadcast();
        PhoneHost.Tap(Find<ImageButton>("btn_Mute"));
        WaitFor(0x1101);
        Assert.Empty(Received(0x0003));

        // The send loop stopped and started again sends again.
        BleOpt.Stop = true;
        PhoneHost.WaitUntil(() => !BleOpt.IsWork);
        Amp.ClearReceived();
        BleOpt.Stop = false;
        BleOpt.SendStart();
        WaitFor(0x2001, 3000);
    }

    [Fact]
    public void ChangingThePasswordSendsTheNewOneAfterCheckingOldAndReview()
    {
        ConnectToPassword();
        PhoneHost.Tap(Find<Button>("btn_Cha"));
        PhoneHost.Type(Find<Entry>("txt_Old"), "x");
        PhoneHost.Tap(Find<Button>("btn_Ok"));
        Assert.Equal("Old password error.", PhoneHost.Run(() => Find<Label>("lbl_EdTips").Text));

        PhoneHost.Type(Find<Entry>("txt_Old"), "\b");
        PhoneHost.Type(Find<Entry>("txt_New"), "ab12");
        PhoneHost.Type(Find<Entry>("txt_Rew"), "ab13");
        PhoneHost.Tap(Find<Button>("btn_Ok"));
        Assert.Equal("The new password does not match the review password.", PhoneHost.Run(() => Find<Label>("lbl_EdTips").Text));
        Assert.Empty(Received(0x0006));

        PhoneHost.Type(Find<Entry>("txt_Rew"), "\b2");
        PhoneHost.Tap(Find<Button>("btn_Ok"));
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is MainPage && CSysMess.Dm.Online);
        Assert.Equal("55-FF-83-F1-06-00-08-00-61-62-31-32-00-00-00-00-DA-FE", Hex(WaitFor(0x0006)));
        Assert.Equal("ab12", CSysMess.Dm.DevPw.GetPw());
    }

    [Fact]
    public void BackFromThePasswordLeavesOfflineAndDisconnected()
    {
        ConnectToPassword();
        PhoneHost.Tap(Find<Button>("btn_Back"));
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is MainPage && !BleOpt.Ble.IsConnected);
        Assert.False(CSysMess.Dm.Online);
        Assert.Equal(-100, CSysMess.Dm.NoiseGate.Thd); // the model rebuilt from the product table
        Assert.False(OnlineIcon);
    }

    [Fact]
    public void TheConnectIconDisconnectsAndALostLinkTurnsTheIconsOffline()
    {
        Connect();
        PhoneHost.Tap(Find<ImageButton>("btn_Cnnt"));
        PhoneHost.WaitUntil(() => !BleOpt.Ble.IsConnected);
        Assert.False(CSysMess.Dm.Online);
        Assert.False(OnlineIcon);

        // The amplifier goes out of range: the poll gets no answer, the link is given up.
        Connect();
        PhoneHost.Tap(Find<AppUi.UserCtl.MenuBtn>("btn_Gain"));
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is Pg002);
        Assert.Equal("online", ImageOf(Find<ImageButton>("btn_Cnnt")));
        Amp.InRange = false;
        try
        {
            PhoneHost.WaitUntil(() => !CSysMess.Dm.Online && ImageOf(Find<ImageButton>("btn_Cnnt")) == "offline", 10000);
            PhoneHost.WaitUntil(() => !OnlineIcon && !BleOpt.Ble.IsConnected);
        }
        finally { Amp.InRange = true; }
        // Back in range, it can be connected again.
        Connect();

        // Bluetooth turned off while a command waits for its answer: on again, the amplifier connects.
        Amp.InRange = false;
        PhoneHost.Tap(Find<ImageButton>("btn_Mute"));
        Thread.Sleep(500);
        CrossBluetoothLE.Switch(false);
        try { PhoneHost.WaitUntil(() => !CSysMess.Dm.Online && !OnlineIcon && !BleOpt.Ble.IsConnected); }
        finally { CrossBluetoothLE.Switch(true); Amp.InRange = true; }
        Connect();
    }
}
