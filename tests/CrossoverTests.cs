// Crossover page (Pg003, MainPage's CROSSOVER menu): per-output high- and low-pass with the type
// list, spinners, keypad, graph drag, copy and the channel strip's overlays.
using AppUi.UserCtl;
using AppUi.Views;
using CommunityToolkit.Maui.Views;
using DevOpt;
using GarnoNo;
using Phone;
using Xunit;
using static AppSession;

public class CrossoverTests
{
    static EqList Eq => Find<EqList>("eq", PhoneHost.CurrentPage);
    /// <summary>
    /// Fc is the little-endian ushort at bytes 10-11: F4-01 reads as 0x01F4 = 500.
    /// </summary>
    static ushort Fc(byte[] frame) => BitConverter.ToUInt16(frame, 10);
    static string TypeShown(string dwn) => PhoneHost.Run(() => Find<DownBtn>(dwn, PhoneHost.CurrentPage).Text);

    /// <summary>From the main page's menu to the crossover page, once it shows its labels.</summary>
    static void Open()
    {
        PhoneHost.Tap(Find<MenuBtn>("btn_Crve"));
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is Pg003 && !string.IsNullOrEmpty(TypeShown("dwn_H")));
    }

    [Fact]
    public void TheChannelStripSelectsTheOutputShownAndATickOverlaysItsFilters()
    {
        Home();
        Open();
        Key("upt_L", "5000");   // CH 1's low-pass (offline: the model only)
        var chs = PhoneHost.Run(() => Find<HorizontalStackLayout>("vsl").Children.OfType<ChBtn>().ToList());
        Assert.Equal(8, chs.Count);

        // CH 2 is untouched, so its low-pass shows the top of the range and the type OFF.
        PhoneHost.Tap(Find<Button>("btn", chs[1]));
        Assert.Equal("20000", Shown("upt_L"));
        Assert.Equal("OFF", TypeShown("dwn_L"));
        PhoneHost.Run(() =>
        {
            Assert.Equal(20000f, Eq.MainHLpList[1].Fc);
            Assert.Equal(Colors.White, Eq.MainCurveColor);   // CH 2's colour
            Assert.Equal(Color.FromRgb(255, 73, 14), chs[1].TextColor);
            Assert.Equal(Colors.White, chs[0].TextColor);
        });

        // Before any tick, only CH 2's own curve is drawn, in white.
        Assert.Equal(Colors.White, Strokes()[0]);
        Assert.DoesNotContain(Colors.Red, Strokes());
        PhoneHost.Tap(Find<CheckBox>("chk", chs[0]));
        PhoneHost.Tap(Find<CheckBox>("chk", chs[2]));
        PhoneHost.Run(() =>
        {
            // Overlays are keyed by the strip index of the ticked outputs, here CH 1 and CH 3.
            Assert.Equal(new[] { 0, 2 }, Eq.HLpList.Keys);
            var overlay = Eq.HLpList[0];
            Assert.Equal(5000f, overlay[1].Fc);
            Assert.Equal(7, overlay[1].Slope);   // BW-24 (type 3) is curve code 07
            // Index 0 is CH 1's high-pass, still at 20 Hz.
            Assert.Equal(20f, overlay[0].Fc);
        });
        // Drawn over CH 2's curve in the ticked outputs' colours (the filter points follow).
        Assert.Equal(new[] { Colors.White, Colors.Red, Colors.Green }, Strokes()[..3]);
        // Unticking both outputs removes their overlays.
        PhoneHost.Tap(Find<CheckBox>("chk", chs[0]));
        PhoneHost.Tap(Find<CheckBox>("chk", chs[2]));
        Assert.Empty(PhoneHost.Run(() => Eq.HLpList));
    }

    /// <summary>The colours of the curves the graph strokes when drawn.</summary>
    static Color[] Strokes() => PhoneHost.Run(() =>
    {
        var canvas = new Recorder();
        Eq.Draw(canvas, new RectF(0, 0, (float)Eq.Width, (float)Eq.Height));
        return canvas.Paths.ToArray();
    });

    /// <summary>
    /// Re-implements ICanvas, so calls made through the interface reach these two members and
    /// everything else falls to PictureCanvas. Each path is logged with the stroke colour set
    /// before it.
    /// </summary>
    class Recorder() : PictureCanvas(0, 0, 1, 1), ICanvas
    {
        Color _stroke;
        public readonly List<Color> Paths = new();
        Color ICanvas.StrokeColor { set => _stroke = value; }
        void ICanvas.DrawPath(PathF path) => Paths.Add(_stroke);
    }

    [Fact]
    public void ATypeFromTheListIsSentAtOnceAndOffBypassesTheFilter()
    {
        Connect();   // the amplifier reported type 0, on, 0 Hz for every filter
        Open();
        PhoneHost.Tap(Find<Button>("btn", Find<DownBtn>("dwn_H")));
        var list = PhoneHost.Run(() => Assert.IsType<PopList>(PhoneHost.Screen));
        // The sent type is the list position minus one: LR-24, item 8, goes out as 07 in byte 12.
        // OFF sends type 00 with 01 in byte 13.
        Assert.Equal(new[] { "OFF", "BW-6", "BW-12", "BW-18", "BW-24", "BL-12", "BL-24", "LR-12", "LR-24" },
            PhoneHost.Run(() => list.ItemList.Select(i => i.GetType().GetProperty("Text").GetValue(i)).ToArray()));
        PhoneHost.Pick(Find<ListView>("lv"), 8);
        // Bytes 4-5 name the filter: 01-09 reads little-endian as 0x0901, the high-pass; 0x0B01 is
        // the low-pass.
        Assert.Equal("55-FF-83-F1-01-09-06-00-00-00-00-00-07-00-F9-FF", Hex(WaitFor(0x0901)));
        // Picking an item closes the list.
        Assert.Empty(PhoneHost.Run(() => Popup.OpenPopups));
        Assert.Equal("LR-24", TypeShown("dwn_H"));
        Assert.Equal(9, PhoneHost.Run(() => Eq.MainHLpList[0].Slope));   // LR-24 is curve code 09

        PhoneHost.Tap(Find<Button>("btn", Find<DownBtn>("dwn_L")));
        PhoneHost.Pick(Find<ListView>("lv"), 0);
        Assert.Equal("55-FF-83-F1-01-0B-06-00-00-00-00-00-00-01-FF-FF", Hex(WaitFor(0x0B01)));
        Assert.Equal("OFF", TypeShown("dwn_L"));
        Assert.Equal(1, PhoneHost.Run(() => Eq.MainHLpList[1].Bypass));
    }

    [Fact]
    public void HeldSpinnersStepFcKeepingTheHighPassAtOrBelowTheLowPassAndSendAfterTheDebounce()
    {
        Connect();   // both filters at 0 Hz
        Open();
        var upL = Find<TouchImageButton>("btn_Add", Find<UpdText>("upt_L"));
        var upH = Find<TouchImageButton>("btn_Add", Find<UpdText>("upt_H"));
        PhoneHost.Press(upL);
        // The low-pass must first rise above 0 Hz so the high-pass has room to move.
        PhoneHost.WaitUntil(() => CSysMess.Dm.LpList["Out0"].Fc >= 3);
        PhoneHost.Release(upL);
        var lp = CSysMess.Dm.LpList["Out0"].Fc;

        PhoneHost.Press(upH);
        // The high-pass stops at the low-pass's Fc however long it is held.
        PhoneHost.WaitUntil(() => CSysMess.Dm.HpList["Out0"].Fc == lp);
        Thread.Sleep(400);   // held on past the low-pass
        PhoneHost.Release(upH);
        Assert.Equal(lp, CSysMess.Dm.HpList["Out0"].Fc);
        Assert.Equal(lp.ToString(), Shown("upt_H"));

        // One step up on the low-pass: the debounce's last send, after the high-pass's.
        PhoneHost.Press(upL);
        PhoneHost.Release(upL);
        PhoneHost.WaitUntil(() => Received(0x0B01).Length > 0 && Fc(Received(0x0B01)[^1]) == lp + 1);
        // The last high-pass frame still holds the clamped value.
        Assert.Equal(lp, Fc(Received(0x0901)[^1]));
    }

    [Fact]
    public void AKeypadEntryIsSentAtOnceWithinTheRangeAndTheHighPassAtOrBelowTheLowPass()
    {
        Connect();
        Open();
        Key("upt_L", "500");
        Assert.Equal("55-FF-83-F1-01-0B-06-00-00-00-F4-01-00-00-0B-FF", Hex(WaitFor(0x0B01)));
        Key("upt_H", "800");
        // The 800 entered goes out as 500 (F4-01), the low-pass's Fc.
        Assert.Equal("55-FF-83-F1-01-09-06-00-00-00-F4-01-00-00-0B-FF", Hex(WaitFor(0x0901)));
        Assert.Equal("500", Shown("upt_H"));
        Key("upt_L", "50000");   // the keypad's range is 20-20000 Hz
        // 20000 is 0x4E20, sent as 20-4E.
        PhoneHost.WaitUntil(() => Hex(Received(0x0B01)[^1]) == "55-FF-83-F1-01-0B-06-00-00-00-20-4E-00-00-92-FF");
        Assert.Equal("20000", Shown("upt_L"));
    }

    [Fact]
    public void DraggingTheLowPassPointSetsItsFcAndSendsItAfterTheDebounce()
    {
        Connect();
        Open();
        // Starting at 20000 puts the L point at the graph's right edge.
        Key("upt_L", "20000");
        WaitFor(0x0B01);
        // Cleared so that the next 0x0B01 frame awaited is the one the drag sends.
        Amp.ClearReceived();
        var eq = Eq;
        // The L point sits two marker widths below the 0 dB line, at its frequency.
        var (from, y, to) = PhoneHost.Run(() => (eq.GetOffsetX(20000), eq.TableTop + (float)(eq.Height - eq.TableTop - eq.TableBottom) / 2 + 2 * eq.EqWidth, eq.GetOffsetX(1000)));
        PhoneHost.Drag(eq, new PointF(from, y), new PointF(to, y));
        var fc = CSysMess.Dm.LpList["Out0"].Fc;
        // The pixel-to-Hz mapping may land just under 1000, so 999 is accepted.
        Assert.InRange(fc, 999, 1000);
        Assert.Equal(fc.ToString(), Shown("upt_L"));
        Assert.Equal(fc, Fc(WaitFor(0x0B01)));
    }

    [Fact]
    public void CopySendsTheSourceFiltersToEachTickedOutputAndSaysSo()
    {
        Connect();
        Open();
        Key("upt_L", "5000");   // CH 1's low-pass
        WaitFor(0x0B01);
        Amp.ClearReceived();
        PhoneHost.Tap(Find<Button>("btn_Copy"));
        // From CH 1 to CH 3 and CH 4.
        Tick("vls_from", 0);
        Tick("vls_to", 2);
        Tick("vls_to", 3);
        PhoneHost.Tap(Find<Button>("btn_Ok"));
        PhoneHost.WaitUntil(() => PhoneHost.Alerts.Count > 0);
        Assert.Equal(("Tips", "Channel copy successful!"), PhoneHost.Alerts[^1]);
        // A high-pass frame and a low-pass frame for each of the two targets.
        PhoneHost.WaitUntil(() => Amp.Received.Count(f => BitConverter.ToUInt16(f, 4) is 0x0901 or 0x0B01) == 4);
        // Byte 9 is the target (02, 03). The low-pass carries 88-13 = 0x1388 = 5000 Hz, and the
        // high-pass carries the 0 Hz the amplifier reported.
        Assert.Equal(new[] {
                "55-FF-83-F1-01-09-06-00-00-02-00-00-00-00-FE-FF", "55-FF-83-F1-01-0B-06-00-00-02-88-13-00-00-63-FF",
                "55-FF-83-F1-01-09-06-00-00-03-00-00-00-00-FD-FF", "55-FF-83-F1-01-0B-06-00-00-03-88-13-00-00-62-FF" },
            Amp.Received.Where(f => BitConverter.ToUInt16(f, 4) is 0x0901 or 0x0B01).Select(Hex));
        Assert.Equal(5000, CSysMess.Dm.LpList["Out3"].Fc);
    }

    [Fact]
    public void AnIncompleteCopyGetsThePopupsWarningAndCancelThenCopiesNothing()
    {
        Connect();
        Open();
        // Counted first, so that only faults raised during this test are compared at the end.
        var errors = PhoneHost.Errors.Count;
        PhoneHost.Tap(Find<Button>("btn_Copy"));
        Tick("vls_to", 1);   // a target, no source
        PhoneHost.Tap(Find<Button>("btn_Ok"));
        PhoneHost.WaitUntil(() => PhoneHost.Alerts.Count > 0);
        Assert.Equal(("Tips", "Please select the copy source channel and target channel."), PhoneHost.Alerts[^1]);
        // The warning leaves the copy popup open.
        Assert.IsType<PopCopy>(PhoneHost.Screen);

        PhoneHost.Tap(Find<Button>("btn_Close"));
        PhoneHost.WaitUntil(() => PhoneHost.Screen is Pg003);
        PhoneHost.Run(() => { });   // after the page's own continuation
        Assert.Equal(errors, PhoneHost.Errors.Count);
        Assert.Single(PhoneHost.Alerts);
        Assert.Empty(Received(0x0901));
        Assert.Empty(Received(0x0B01));
    }
}
