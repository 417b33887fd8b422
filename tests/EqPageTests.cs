// The EQ pages from MainPage's menu: the 31-band input EQ (Pg005) and the per-output EQ (Pg006).
// The amplifier reports every band as Fc 0, Q 0 when it is read, which puts the bands off the
// graph; RESET brings back the product table's eqfc and eqq (Q 4.30), as a user would start.
using AppUi;
using AppUi.UserCtl;
using AppUi.Views;
using DevOpt;
using GarnoNo;
using Phone;
using Xunit;
using static AppSession;

public class EqPageTests
{
    static readonly ushort[] TableFc = { 20, 25, 31, 40, 50, 63, 80, 100, 125, 160, 200, 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000, 10000, 12500, 16000, 20000 };

    /// <summary>Connected, on the EQ page the menu button opens, its graph laid out.</summary>
    static EqList Open<TPage>(string menu)
    {
        Connect();
        PhoneHost.Tap(Find<MenuBtn>(menu));
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is TPage && Find<EqList>("eq").Width > 0);
        return Find<EqList>("eq");
    }

    /// <summary>RESET answered Yes: the bands back to the product table.</summary>
    static void Reset()
    {
        PhoneHost.Answers.Enqueue(true);
        PhoneHost.Tap(Find<Button>("btn_Rst"));
    }

    /// <summary>Where the graph draws band's point at gain (dB).</summary>
    static PointF At(EqList eq, int band, float gain) => PhoneHost.Run(() => new PointF(eq.GetOffsetX((float)eq.MainPeqList[band].Fc),
        eq.TableTop + (float)(eq.Height - eq.TableTop - eq.TableBottom) * (18 - gain) / 36));

    static byte[] Payload(byte[] frame) => frame[8..^2];

    /// <summary>One band as the EQ frames carry it: Fc, gain and Q x100, type, bypass.</summary>
    static byte[] Band(ushort fc, short gain, short q = 430, byte bypass = 0) =>
        BitConverter.GetBytes(fc).Concat(BitConverter.GetBytes(gain)).Concat(BitConverter.GetBytes(q)).Concat(new byte[] { 0, bypass }).ToArray();

    static byte[] Bands(Func<int, byte[]> band) => Enumerable.Range(0, 31).SelectMany(band).ToArray();

    [Fact]
    public void InputEqShowsTheModelAndResetSendsTheProductsBands()
    {
        var eq = Open<Pg005>("btn_InEq");
        PhoneHost.Run(() =>
        {
            // Each frequency label centred over its place on the graph.
            var labels = Find<AbsoluteLayout>("hsl").Children.OfType<Label>().ToList();
            Assert.Equal(31, labels.Count);
            Assert.Equal(eq.GetOffsetX(1250) - 25, labels.Single(l => l.Text == "1.25k").Margin.Left, 3);
            Assert.Equal(eq.GetOffsetX(20) - 25, labels[0].Margin.Left, 3);
            // The bands as the amplifier reported them.
            Assert.All(eq.MainPeqList, b => Assert.Equal(0, b.Fc));
            Assert.False(Find<Label>("lbl_Bypass").IsVisible);
        });

        PhoneHost.Tap(Find<Button>("btn_Rst"));   // cancelled
        Assert.Equal(0, CSysMess.Dm.EqList["In"][17].Fc);
        Reset();
        Assert.Equal(new byte[] { 0, 0, 31, 0 }.Concat(Bands(i => Band(TableFc[i], 0))), Payload(WaitFor(0x0706)));
        Assert.Single(Received(0x0706));
        Assert.Equal(new[] { "Reset all equalization for this channel?", "Reset all equalization for this channel?" }, PhoneHost.Alerts.Select(a => a.Message));
        PhoneHost.Run(() =>
        {
            Assert.Equal(TableFc.Select(f => (double)f), eq.MainPeqList.Select(b => b.Fc));
            Assert.All(eq.MainPeqList, b => Assert.Equal(4.3f, b.Q));
        });
    }

    [Fact]
    public void DraggingAnInputBandSendsItAndMarksThePresetCustom()
    {
        var eq = Open<Pg005>("btn_InEq");
        Reset();
        WaitFor(0x0706);
        // Up by 6 dB at 1 kHz (band 18); the graph keeps its frequency.
        PhoneHost.Drag(eq, At(eq, 17, 0), At(eq, 17, 3), At(eq, 17, 6.004f) + new SizeF(40, 0));
        Assert.Equal(new byte[] { 0, 0, 17, 0 }.Concat(Band(1000, 600)), Payload(WaitFor(0x0705)));
        Assert.Equal(new byte[] { 0, 0x0C }, Payload(WaitFor(0x0709)));
        // The preset id at each move, the band once after them.
        Assert.Equal(new ushort[] { 0x0709, 0x0709, 0x0705 }, Amp.Received.Select(f => BitConverter.ToUInt16(f, 4)).Where(c => c is 0x0709 or 0x0705));
        Assert.Equal(0x0C, CSysMess.Dm.InEqEff.EffId);

        // The pressed band gets the plus/minus buttons: a press steps 0.1 dB and sends it at once,
        // holding repeats, and the last step goes out after the debounce.
        var add = Find<ImageButton>("btn_Add");
        Assert.True(PhoneHost.Run(() => add.IsVisible && Find<ImageButton>("btn_Dec").IsVisible));
        PhoneHost.Press(add);
        PhoneHost.WaitUntil(() => Received(0x0705).Any(f => Payload(f).SequenceEqual(new byte[] { 0, 0, 17, 0 }.Concat(Band(1000, 610)))));
        PhoneHost.WaitUntil(() => CSysMess.Dm.EqList["In"][17].Gain >= 640);
        PhoneHost.Release(add);
        short gain = CSysMess.Dm.EqList["In"][17].Gain;
        PhoneHost.WaitUntil(() => Payload(Received(0x0705)[^1]).SequenceEqual(new byte[] { 0, 0, 17, 0 }.Concat(Band(1000, gain))));
        Thread.Sleep(300);
        Assert.Equal(gain, CSysMess.Dm.EqList["In"][17].Gain);
        Assert.Equal(gain / 100f, PhoneHost.Run(() => eq.MainPeqList[17].Gain));

        // A tap on no band puts the buttons away.
        PhoneHost.Drag(eq, At(eq, 17, -12));
        Assert.False(PhoneHost.Run(() => add.IsVisible));
    }

    [Fact]
    public void BypassTogglesEveryInputBandAndTheOverlayComesBackWithThePage()
    {
        Open<Pg005>("btn_InEq");
        PhoneHost.Tap(Find<Button>("btn_Bp"));
        Assert.Equal(new byte[] { 0, 0, 31 }.Concat(Enumerable.Repeat((byte)1, 31)), Payload(WaitFor(0x0707)));
        Assert.True(PhoneHost.Run(() => Find<Label>("lbl_Bypass").IsVisible));

        PhoneHost.Tap(Find<Button>("btn_Back"));
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is MainPage);
        PhoneHost.Tap(Find<MenuBtn>("btn_InEq"));
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is Pg005 && Find<EqList>("eq").Width > 0);
        Assert.True(PhoneHost.Run(() => Find<Label>("lbl_Bypass").IsVisible && Find<EqList>("eq").MainPeqList.All(b => b.Bypass == 1)));

        Amp.ClearReceived();
        PhoneHost.Tap(Find<Button>("btn_Bp"));
        Assert.Equal(new byte[] { 0, 0, 31 }.Concat(new byte[31]), Payload(WaitFor(0x0707)));
        Assert.False(PhoneHost.Run(() => Find<Label>("lbl_Bypass").IsVisible));
    }

    [Fact]
    public void InputEqPresetButtonAppliesThePickedPreset()
    {
        Open<Pg005>("btn_InEq");
        Choose("btn_EqPar", 2);
        PhoneHost.WaitUntil(() => PhoneHost.Screen is Pg005);
        Assert.Equal("ROCK", PhoneHost.Run(() => Find<Button>("btn_EqPar").Text));
        // ROCK's gains (dB x100) on the bands as the amplifier reported them, then its effect id.
        short[] rock = { 4, 4, 4, 3, 3, 2, 1, 0, -1, -1, -2, -2, -2, -1, -1, 0, 0, 1, 1, 2, 2, 3, 3, 3, 3, 3, 3, 3, 2, 2, 2 };
        Assert.Equal(new byte[] { 0, 0, 31, 0 }.Concat(Bands(i => Band(0, (short)(rock[i] * 100), 0))), Payload(WaitFor(0x0706)));
        Assert.Equal(new byte[] { 0, 2 }, Payload(WaitFor(0x0709)));
    }

    static Button Channel(int n) => Find<Button>("btn", Find<HorizontalStackLayout>("vsl").Children.OfType<ChBtn>().ElementAt(n));

    static byte[] OutBand(byte ch, byte band, ushort fc, short gain, short q = 430) => new byte[] { 0, ch, band, 0 }.Concat(Band(fc, gain, q)).ToArray();

    [Fact]
    public void OutputEqEditsTheOutputChosenOnTheStrip()
    {
        var eq = Open<Pg006>("btn_ChEq");
        Assert.Equal(Enumerable.Range(1, 8).Select(i => "CH " + i), PhoneHost.Run(() => Find<HorizontalStackLayout>("vsl").Children.OfType<ChBtn>().Select(b => b.Text)));
        PhoneHost.Tap(Channel(2));
        Assert.Equal(Color.FromRgb(255, 73, 14), PhoneHost.Run(() => Channel(2).TextColor));
        Assert.Equal(Colors.White, PhoneHost.Run(() => Channel(0).TextColor));
        Reset();
        Assert.Equal(new byte[] { 0, 2, 31, 0 }.Concat(Bands(i => Band(TableFc[i], 0))), Payload(WaitFor(0x0702)));

        // Band 6 (63 Hz) dragged to 100 Hz, +3 dB.
        PhoneHost.Drag(eq, At(eq, 5, 0), new PointF(PhoneHost.Run(() => eq.GetOffsetX(100.4f)), At(eq, 5, 3.004f).Y));
        Assert.Equal(OutBand(2, 5, 100, 300), Payload(WaitFor(0x0701)));
        Assert.Equal(100, CSysMess.Dm.EqList["Out2"][5].Fc);
        Assert.Equal(0, CSysMess.Dm.EqList["Out1"][5].Fc);   // as the amplifier reported it
        Assert.Equal(("100", "4.30"), (Shown("upd_Fc"), Shown("upd_Q")));

        Amp.ClearReceived();
        PhoneHost.Press(Find<ImageButton>("btn_Dec"));
        PhoneHost.Release(Find<ImageButton>("btn_Dec"));
        Assert.Equal(OutBand(2, 5, 100, 290), Payload(WaitFor(0x0701)));
    }

    /// <summary>Waits until the amplifier has the band frame payload, then clears what it received.</summary>
    static void Sent(byte[] payload)
    {
        PhoneHost.WaitUntil(() => Received(0x0701).Any(f => Payload(f).SequenceEqual(payload)));
        Amp.ClearReceived();
    }

    [Fact]
    public void OutputEqFrequencyAndQSpinnersAndKeypadsSetTheBand()
    {
        var eq = Open<Pg006>("btn_ChEq");
        Reset();
        WaitFor(0x0702);
        PhoneHost.Drag(eq, At(eq, 3, 0));   // band 4, 40 Hz, selected
        var fc = Find<UpdText>("upd_Fc");
        var q = Find<UpdText>("upd_Q");
        Amp.ClearReceived();
        PhoneHost.Press(Find<ImageButton>("btn_Add", fc));
        PhoneHost.Release(Find<ImageButton>("btn_Add", fc));
        Sent(OutBand(0, 3, 41, 0));

        // The keypads open on the value shown and send what OK takes at once.
        PhoneHost.Tap(Find<Button>("lbl_Text", fc));
        Assert.Equal("41", PhoneHost.Run(() => Find<Label>("lbl_Value").Text));
        Keypad("1250");
        Sent(OutBand(0, 3, 1250, 0));
        PhoneHost.Tap(Find<Button>("lbl_Text", q));
        Assert.Equal("4.30", PhoneHost.Run(() => Find<Label>("lbl_Value").Text));
        Keypad("2.1");
        Sent(OutBand(0, 3, 1250, 0, 210));
        Assert.Equal(1250, PhoneHost.Run(() => eq.MainPeqList[3].Fc));

        // Q 2.10 stays as it is through a drag, and the Q spinner steps 0.1 from it.
        PhoneHost.Drag(eq, At(eq, 3, 0), At(eq, 3, 3.004f));
        ushort dragged = CSysMess.Dm.EqList["Out0"][3].Fc;
        Sent(OutBand(0, 3, dragged, 300, 210));
        PhoneHost.Press(Find<ImageButton>("btn_Red", q));
        PhoneHost.Release(Find<ImageButton>("btn_Red", q));
        Sent(OutBand(0, 3, dragged, 300, 200));
        Assert.Equal((dragged.ToString(), "2.00"), (Shown("upd_Fc"), Shown("upd_Q")));
    }

    [Fact]
    public void OutputEqBypassAndCopyToTickedOutputs()
    {
        Open<Pg006>("btn_ChEq");
        PhoneHost.Tap(Find<Button>("btn_Bp"));
        Assert.Equal(new byte[] { 0, 0, 31 }.Concat(Enumerable.Repeat((byte)1, 31)), Payload(WaitFor(0x0703)));
        Assert.True(PhoneHost.Run(() => Find<Label>("lbl_Bypass").IsVisible));

        // CH 1's bands copied to CH 4 and CH 8.
        PhoneHost.Tap(Find<Button>("btn_Copy"));
        PhoneHost.WaitUntil(() => PhoneHost.Screen is PopCopy);
        Tick("vls_from", 0);
        Tick("vls_to", 3);
        Tick("vls_to", 7);
        PhoneHost.Tap(Find<Button>("btn_Ok"));
        PhoneHost.WaitUntil(() => Received(0x0702).Length == 2);
        Assert.Equal(new byte[] { 3, 7 }, Received(0x0702).Select(f => Payload(f)[1]));
        Assert.All(Received(0x0702), f => Assert.Equal(new byte[] { 31, 0 }.Concat(Bands(i => Band(0, 0, 0, 1))), Payload(f)[2..]));
        Assert.All(CSysMess.Dm.EqList["Out3"].Values, b => Assert.Equal(1, b.Bypass));
        Assert.NotSame(CSysMess.Dm.EqList["Out0"][0], CSysMess.Dm.EqList["Out3"][0]);
    }

    [Fact]
    public void CopyWithoutASourceShowsThePopupsTipAndCloseCopiesNothing()
    {
        Open<Pg006>("btn_ChEq");
        int errors = PhoneHost.Errors.Count;
        PhoneHost.Tap(Find<Button>("btn_Copy"));
        PhoneHost.WaitUntil(() => PhoneHost.Screen is PopCopy);
        Tick("vls_to", 1);
        PhoneHost.Tap(Find<Button>("btn_Ok"));
        PhoneHost.WaitUntil(() => PhoneHost.Alerts.Count == 1);
        Assert.Equal(("Tips", "Please select the copy source channel and target channel."), PhoneHost.Alerts[0]);
        Assert.IsType<PopCopy>(PhoneHost.Screen);

        PhoneHost.Tap(Find<Button>("btn_Close"));
        PhoneHost.Run(() => { });
        Assert.IsType<Pg006>(PhoneHost.Screen);
        Assert.Equal(errors, PhoneHost.Errors.Count);
        Assert.Empty(Received(0x0702));
    }
}
