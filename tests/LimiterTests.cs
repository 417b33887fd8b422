// Output limiters (Pg004 LIMITER, from MainPage's menu): threshold, attack and release per output,
// hold buttons, keypad, AUTO timing from the high-pass frequency, and the limiter lamps.
using AppUi;
using AppUi.UserCtl;
using AppUi.Views;
using DevOpt;
using GarnoNo;
using Phone;
using Xunit;
using static AppSession;

public class LimiterTests
{
    static void OpenLimiter()
    {
        PhoneHost.Tap(Find<MenuBtn>("btn_Lmt"));
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is Pg004 pg && Find<Grid>("grd", pg).IsVisible);
    }

    static LmtItem Item(string name) => PhoneHost.Run(() => Find<VerticalStackLayout>("vsllmt").Children
        .Cast<ChCnt>().Select(row => (LmtItem)row.FindView(name)).Single(item => item != null));

    static string Shown(LmtItem item) => PhoneHost.Run(() => Find<Button>("lbl_Value", item).Text);

    /// <summary>From MainPage: the crossover page's keypads give CH 1 a low pass of 20000 Hz and a high
    /// pass of hz (the amplifier reported 0 for both), then BACK.</summary>
    static void SetHighPassOfCh1(string hz)
    {
        PhoneHost.Tap(Find<MenuBtn>("btn_Crve"));
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is Pg003);
        Key("upt_L", "20000");
        Key("upt_H", hz);
        PhoneHost.WaitUntil(() => CSysMess.Dm.HpList["Out0"].Fc == ushort.Parse(hz));
        PhoneHost.Tap(Find<Button>("btn_Back"));
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is MainPage);
    }

    static string LastLimitSet() => Hex(Received(0x1E01).LastOrDefault() ?? []);

    [Fact]
    public void TheLimiterPageShowsOneRowAndOneLampPerOutput()
    {
        Home();
        OpenLimiter();
        PhoneHost.Run(() =>
        {
            var rows = Find<VerticalStackLayout>("vsllmt").Children.Cast<ChCnt>().ToList();
            Assert.Equal(Enumerable.Range(1, 8).Select(i => "CH " + i), rows.Select(r => r.Text));
            var lamps = Find<Grid>("grdst").Children.Cast<LmtSta>().ToList();
            Assert.Equal(Enumerable.Range(1, 8).Select(i => "CH " + i), lamps.Select(l => l.Text));
            Assert.All(lamps, l => Assert.Equal(Colors.White, ((SolidColorBrush)Find<Border>("bv", l).Background).Color));
        });
        // The product table's limiter: threshold 0, attack 100 (shown /10), release 500.
        var (thd, atk, rel) = (Item("Out7_Thd"), Item("Out7_Atk"), Item("Out7_Rel"));
        Assert.Equal(("0", "10", "500"), (Shown(thd), Shown(atk), Shown(rel)));
        Assert.Equal((-60f, 6f, 0f, 200f, 0f, 990f), (thd.MinValue, thd.MaxValue, atk.MinValue, atk.MaxValue, rel.MinValue, rel.MaxValue));

        // Covered and shown again, it builds its rows and lamps anew; closed, it listens to the amplifier no more.
        Reappear();
        PhoneHost.WaitUntil(() => Find<VerticalStackLayout>("vsllmt").Children.Count == 8 && Item("Out7_Thd") != thd);
        PhoneHost.WaitUntil(() => Find<Grid>("grdst").Children.Count == 8 && Find<Grid>("grdst").ColumnDefinitions.Count == 8);
        PhoneHost.Tap(Find<Button>("btn_Back"));
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is MainPage);
        Assert.DoesNotContain(Listeners(typeof(BleOpt), "DataReceived").Concat(Listeners(typeof(BleOpt), "DevLeaved")), t => t is Pg004);
    }

    [Fact]
    public void HoldingPlusStepsTheThresholdToItsMaximumAndSendsItAfterTheDebounce()
    {
        Connect();
        OpenLimiter();
        PhoneHost.Tap(Find<LmtSwt>("btn_Swt"));
        var thd = Item("Out0_Thd");
        var plus = Find<TouchImageButton>("btn_Add", thd);
        PhoneHost.Press(plus);
        PhoneHost.WaitUntil(() => Shown(thd) == "6");
        Thread.Sleep(300); // held on past the maximum
        PhoneHost.Release(plus);
        Assert.Equal("6", Shown(thd));
        Assert.Equal(6, CSysMess.Dm.LimitList["Out0"].Thrd);
        PhoneHost.WaitUntil(() => LastLimitSet() == "55-FF-83-F1-01-1E-08-00-00-00-06-00-00-00-00-00-FA-FF");
        Assert.Empty(PhoneHost.Errors);
    }

    [Fact]
    public void AKeypadEntryIsClampedToTheRangeAndSentAtOnce()
    {
        Connect();
        OpenLimiter();
        PhoneHost.Tap(Find<LmtSwt>("btn_Swt"));
        // Attack is typed in its shown unit and stored in tenths.
        PhoneHost.Tap(Find<Button>("lbl_Value", Item("Out1_Atk")));
        Keypad("12.5");
        Assert.Equal("55-FF-83-F1-01-1E-08-00-00-01-00-00-7D-00-00-00-82-FF", Hex(WaitFor(0x1E01, 1000)));
        Assert.Equal(125, CSysMess.Dm.LimitList["Out1"].Attack);
        Assert.Equal("13", Shown(Item("Out1_Atk")));
        // A threshold below -60 is taken as -60.
        PhoneHost.Tap(Find<Button>("lbl_Value", Item("Out1_Thd")));
        Keypad("-99");
        PhoneHost.WaitUntil(() => LastLimitSet() == "55-FF-83-F1-01-1E-08-00-00-01-C4-FF-7D-00-00-00-BF-FD", 1000);
        Assert.Equal("-60", Shown(Item("Out1_Thd")));
        // The keypad closed over the same page: its rows are not built again.
        Assert.IsType<Pg004>(PhoneHost.Screen);
        Assert.Equal(8, PhoneHost.Run(() => Find<VerticalStackLayout>("vsllmt").Children.Count));
    }

    [Fact]
    public void InAutoAThresholdChangeTimesAttackAndReleaseFromTheHighPass()
    {
        Connect();
        SetHighPassOfCh1("100");
        OpenLimiter();
        // Attack and release are read-only in AUTO.
        var atk = Item("Out0_Atk");
        PhoneHost.Tap(Find<Button>("lbl_Value", atk));
        PhoneHost.Press(Find<TouchImageButton>("btn_Add", atk));
        PhoneHost.Release(Find<TouchImageButton>("btn_Add", atk));
        Assert.IsType<Pg004>(PhoneHost.Screen);
        Assert.Equal("0", Shown(atk));

        // 560 * 100^-1.042 = 4.6: base 5, attack 50 (shown 5), release 80.
        var minus = Find<TouchImageButton>("btn_Red", Item("Out0_Thd"));
        PhoneHost.Press(minus);
        PhoneHost.Release(minus);
        PhoneHost.WaitUntil(() => LastLimitSet() == "55-FF-83-F1-01-1E-08-00-00-00-FF-FF-32-00-50-00-80-FD");
        Assert.Equal(("5", "80"), (Shown(atk), Shown(Item("Out0_Rel"))));
    }

    [Fact]
    public void AutoTimingFromAHighHighPassIsAtLeastOneStep()
    {
        Connect();
        SetHighPassOfCh1("20000");
        OpenLimiter();
        // 560 * 20000^-1.042 rounds to 0: base 1, attack 10, release 16; by keypad.
        PhoneHost.Tap(Find<Button>("lbl_Value", Item("Out0_Thd")));
        Keypad("-10");
        Assert.Equal("55-FF-83-F1-01-1E-08-00-00-00-F6-FF-0A-00-10-00-F1-FD", Hex(WaitFor(0x1E01, 1000)));
        Assert.Equal(("1", "16"), (Shown(Item("Out0_Atk")), Shown(Item("Out0_Rel"))));
    }

    [Fact]
    public void TheLampsFollowTheLimiterStatusOfMainPagesPoll()
    {
        Connect();
        OpenLimiter();
        // Lamps lit by an earlier status; the amplifier now reports 0 (not limiting) for all 8.
        PhoneHost.Run(() => { foreach (LmtSta lamp in Find<Grid>("grdst").Children) lamp.State = 1; });
        Amp.ClearReceived();
        WaitFor(0x1F01, 3000);
        PhoneHost.WaitUntil(() => Find<Grid>("grdst").Children.Cast<LmtSta>()
            .All(l => l.State == 0 && ((SolidColorBrush)Find<Border>("bv", l).Background).Color == Colors.White));
    }
}
