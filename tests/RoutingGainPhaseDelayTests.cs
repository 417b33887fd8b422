// Routing, gain, polarity and delay pages (Pg001, Pg002, Pg007, Pg008), reached from the main page's menu.
using AppUi;
using AppUi.UserCtl;
using AppUi.Views;
using DevOpt;
using Phone;
using Xunit;
using static AppSession;

/// <summary>
/// Each test opens a page from the main page's menu and checks its eight rows against CSysMess.Dm.
/// It then drives sliders, buttons and popups and waits for the matching frames on Amp.
/// </summary>
public class RoutingGainPhaseDelayTests
{
    /// <summary>Opens the page from the main page's menu; returns its rows, one per output of the product.</summary>
    static List<T> Open<TPage, T>(string menu, string list = "vsl") where TPage : Page
    {
        PhoneHost.Tap(Find<MenuBtn>(menu));
        // Rows are read only once the page is current and its scroll view is visible.
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is TPage && Find<ScrollView>("slv").IsVisible);
        var rows = Rows<T>(list);
        Assert.Equal(8, rows.Count);
        return rows;
    }

    /// <summary>
    /// OfType skips other children of the list, such as the CheckBoxEx link boxes that sit among
    /// the GainItem rows.
    /// </summary>
    static List<T> Rows<T>(string list = "vsl") => PhoneHost.Run(() => Find<Layout>(list).Children.OfType<T>().ToList());

    /// <summary>
    /// Cast throws if the row's hsl holds anything but MixItem cells.
    /// </summary>
    static List<MixItem> Cells(ChCnt row) => PhoneHost.Run(() => Find<Layout>("hsl", row).Children.Cast<MixItem>().ToList());

    /// <summary>
    /// A Label or Button gives its text, and anything else must be an ImageButton, whose file name
    /// is returned. That file name is how the mute and phase icons report their state.
    /// </summary>
    static string Text(string name, Element scope = null) => PhoneHost.Run(() => Find<Element>(name, scope) switch
    {
        Label l => l.Text,
        Button b => b.Text,
        var e => ((FileImageSource)((ImageButton)e).Source).File,
    });

    static void Back()
    {
        PhoneHost.Tap(Find<Button>("btn_Back"));
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is MainPage);
    }

    /// <summary>Drags the slider's thumb to the value to (in its own units), in two moves. The platform
    /// has drawn the shown slider, which is where it finds its thumb.</summary>
    static void Slide(TrackBar bar, float to)
    {
        // The thumb's left edge is max((Value - Minimum) / range * Width - ThumbSize.Width, 0),
        // and the press goes to its centre. For example, with Width 300, a thumb 20 wide and Value
        // halfway, the left edge is 150 - 20 = 130 and the press lands at x = 140.
        var (x, y, by) = PhoneHost.Run(() =>
        {
            var size = new RectF(0, 0, (float)bar.Width, (float)bar.Height);
            bar.Draw(new PictureCanvas(0, 0, size.Width, size.Height), size);
            var range = bar.Maximum - bar.Minimum;
            var thumb = Math.Max((bar.Value - bar.Minimum) / range * size.Width - bar.ThumbSize.Width, 0);
            // by is the distance in pixels from the current value to the target, scaled by the
            // same range.
            return (thumb + bar.ThumbSize.Width / 2, size.Height / 2, (to - bar.Value) / range * size.Width);
        });
        // Two moves, to the midpoint and then to the end, so the bar sees a drag rather than a
        // jump.
        PhoneHost.Drag(bar, new PointF(x, y), new PointF(x + by / 2, y), new PointF(x + by, y));
    }

    /// <summary>Opens the page, has it covered and shown again, and goes back: it shows its rows anew, one per output.</summary>
    static void ShownAgain<TPage, T>(string menu, string list = "vsl") where TPage : Page
    {
        var before = Open<TPage, T>(menu, list);
        Reappear();
        // Shown again, the page must hold eight rows and none of them may equal a row held before.
        PhoneHost.WaitUntil(() => Rows<T>(list) is { Count: 8 } rows && !rows.Intersect(before).Any());
        Back();
    }

    /// <summary>
    /// Any frame received so far counts, including frames from earlier steps, and it must match
    /// byte for byte.
    /// </summary>
    static void Sent(byte[] frame) => PhoneHost.WaitUntil(() => Amp.Received.Any(f => f.SequenceEqual(frame)));

    [Fact]
    public void RoutingShowsEachOutputsGainPerInputName()
    {
        Home();
        var rows = Open<Pg001, ChCnt>("btn_Mix");
        Assert.Equal(Enumerable.Range(1, 8).Select(i => "CH " + i), rows.Select(r => PhoneHost.Run(() => r.Text)));
        for (int o = 0; o < 8; o++)
        {
            var cells = Cells(rows[o]);
            Assert.Equal(new[] { "CH1", "CH2", "CH3", "CH4", "BT L", "BT R" }, cells.Select(c => Text("lbl_Text", c)));
            // A routing gain of 0 is shown as OFF.
            Assert.Equal(CSysMess.Dm.MixList["Out" + o].Values.Select(m => m.Gain == 0 ? "OFF" : m.Gain.ToString()), cells.Select(c => Text("btn", c)));
        }
        Assert.Equal("50", Text("btn", Cells(rows[6])[0]));
        Assert.Equal("Main Atten:0", Text("btn_Atn"));
        Back();
    }

    [Fact]
    public void EachPageShownAgainHoldsOneRowPerOutput()
    {
        Home();
        ShownAgain<Pg001, ChCnt>("btn_Mix");
        ShownAgain<Pg002, GainItem>("btn_Gain");
        ShownAgain<Pg007, PhaseItem>("btn_Phase", "vsllmt");
        ShownAgain<Pg008, DelayItem>("btn_Delay");
    }

    [Fact]
    public void RoutingCellAndTheMainAttenAreSetInThePopupAndSentAfterTheDebounce()
    {
        Connect();
        // Row 2 is Out2 and cell 3 is In3, labelled CH4.
        var cell = Cells(Open<Pg001, ChCnt>("btn_Mix")[2])[3];
        Assert.Equal("OFF", Text("btn", cell));
        PhoneHost.Tap(Find<Button>("btn", cell));
        Assert.IsType<PopValSet>(PhoneHost.Screen);
        // The slider works in hundredths, so 6000 is shown and stored as 60.
        Slide(Find<TrackBar>("tBar"), 6000);
        Assert.Equal("60", Text("lbl_Val"));
        Assert.Equal("60", Text("btn", cell));
        Assert.Equal(60, CSysMess.Dm.MixList["Out2"]["In3"].Gain);
        // Out2's six inputs, once, when the slider rests.
        Sent(Frame(0x1901, 2, 6, 0, 0, 0, 60, 0, 0));
        // Although the drag made two moves, only one routing frame is sent.
        Assert.Single(Received(0x1901));

        // The slider stops at 100, and so does +.
        Slide(Find<TrackBar>("tBar"), 20000);
        // Pressing + at the 100 limit leaves the value at 100.
        PhoneHost.Tap(Find<ImageButton>("btn_Add"));
        Assert.Equal("100", Text("btn", cell));
        Sent(Frame(0x1901, 2, 6, 0, 0, 0, 100, 0, 0));
        PhoneHost.Tap(Find<Button>("btn_Close"));
        Assert.IsType<Pg001>(PhoneHost.Screen);
        Assert.Equal(8, Rows<ChCnt>().Count);

        PhoneHost.Tap(Find<Button>("btn_Atn"));
        // Pressing - at 0 stays at 0, the two + presses make 2, and tapping outside closes the
        // popup so 0x1C01 carries 2.
        PhoneHost.Tap(Find<ImageButton>("btn_Red"));
        Assert.Equal("0", Text("lbl_Val"));
        PhoneHost.Tap(Find<ImageButton>("btn_Add"));
        PhoneHost.Tap(Find<ImageButton>("btn_Add"));
        PhoneHost.TapOutside();
        Assert.Equal("Main Atten:2", Text("btn_Atn"));
        Sent(Frame(0x1C01, 2));
        Assert.Equal(2, CSysMess.Dm.SrcAtten.Value);
        Back();
    }

    [Fact]
    public void GainSlidersMuteAndLinkedPairsSendChGainSet()
    {
        Connect();
        var items = Open<Pg002, GainItem>("btn_Gain");
        // Each CheckBoxEx links an even output with the next output.
        Assert.Equal(new[] { "Out0-Out1", "Out2-Out3", "Out4-Out5", "Out6-Out7" }, Rows<CheckBoxEx>().Select(c => c.StyleId));
        Assert.Equal("0dB", Text("lbl_Value", items[1]));

        // Gain is held in hundredths of a dB: 300 is 3 dB, sent low byte first as 0x2C, 0x01.
        Slide(Find<TrackBar>("tBar", items[1]), 300);
        Assert.Equal("3dB", Text("lbl_Value", items[1]));
        Sent(Frame(0x0301, 0, 1, 0x2C, 0x01, 0, 0)); // 300 hundredths of a dB

        // The mute icon sends at once.
        PhoneHost.Press(Find<ImageButton>("btn_Mute", items[2]));
        Assert.Equal("ismute", Text("btn_Mute", items[2]));
        Sent(Frame(0x0301, 0, 2, 0, 0, 1, 0));

        // Linked, CH 2 moves by CH 1's step, and stops at +6 where CH 1's step would take it to +9.
        PhoneHost.Tap(Find<CheckBox>("chk", Rows<CheckBoxEx>()[0]));
        // CH 1 moves from 0 to -1290, a step of -1290, so CH 2 moves from 300 to -990. Both are
        // sent as signed 16-bit values: 0xFAF6 and 0xFC22.
        Slide(Find<TrackBar>("tBar", items[0]), -1290);
        Assert.Equal("-9.9dB", Text("lbl_Value", items[1]));
        Sent(Frame(0x0301, 0, 0, 0xF6, 0xFA, 0, 0));
        Sent(Frame(0x0301, 0, 1, 0x22, 0xFC, 0, 0)); // -990, rounded as CH 1 is
        // The step from -1290 to 600 is +1890, which would take CH 2 from -990 to 900, so CH 2 is
        // clamped to 600.
        Slide(Find<TrackBar>("tBar", items[0]), 600);
        Assert.Equal(new short[] { 600, 600 }, new[] { CSysMess.Dm.ChGainList["Out0"].Gain, CSysMess.Dm.ChGainList["Out1"].Gain });
        Assert.Equal("6dB", Text("lbl_Value", items[1]));
        Sent(Frame(0x0301, 0, 1, 0x58, 0x02, 0, 0));
        Back();
    }

    [Fact]
    public void PolaritySendsChGainSetAtOnceAndTheConnectIconRescans()
    {
        Connect();
        var items = Open<Pg007, PhaseItem>("btn_Phase", "vsllmt");
        Assert.Equal(("phase0", "phase180dis"), (Text("btn_Phase0", items[3]), Text("btn_Phase180", items[3])));

        // Pressing 180 swaps both icons, sets Phase to 1 and sends it as the frame's last byte.
        PhoneHost.Press(Find<ImageButton>("btn_Phase180", items[3]));
        Assert.Equal(("phase0dis", "phase180"), (Text("btn_Phase0", items[3]), Text("btn_Phase180", items[3])));
        Assert.Equal(1, CSysMess.Dm.ChGainList["Out3"].Phase);
        Sent(Frame(0x0301, 0, 3, 0, 0, 0, 1));
        // Opened again, the page shows the model's polarity.
        Back();
        items = Open<Pg007, PhaseItem>("btn_Phase", "vsllmt");
        Assert.Equal(("phase0dis", "phase180"), (Text("btn_Phase0", items[3]), Text("btn_Phase180", items[3])));
        PhoneHost.Press(Find<ImageButton>("btn_Phase0", items[3]));
        Sent(Frame(0x0301, 0, 3, 0, 0, 0, 0));

        // Back, disconnected, and the device list; left with its BACK, the main page is offline.
        PhoneHost.Tap(Find<ImageButton>("btn_Cnnt"));
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is PgBle && !BleOpt.Ble.IsConnected);
        // After the connect icon, the navigation stack holds a null root and then PgBle.
        Assert.Equal(new[] { null, typeof(PgBle) }, PhoneHost.Run(() => Shell.Current.Navigation.NavigationStack.Select(p => p?.GetType())));
        Back();
        Assert.False(CSysMess.Dm.Online);
        PhoneHost.WaitUntil(() => Text("btn_Cnnt") == "offline");
    }

    [Fact]
    public void DelayShowsMmKeepsHundredthsOfMsAndSendsChDelaySet()
    {
        Connect();
        var items = Open<Pg008, DelayItem>("btn_Delay");
        Assert.Equal("0.0mm", Text("lbl_Value", items[1]));

        // 180.2 mm is 0.53 ms at 340 mm per ms, and the frame sends the delay as 53 hundredths of
        // a ms.
        Slide(Find<TrackBar>("tBar", items[1]), 1802); // 180.2 mm: 0.53 ms
        Assert.Equal("180.2mm", Text("lbl_Value", items[1]));
        Sent(Frame(0x0501, 0, 1, 53, 0, 0));
        PhoneHost.Tap(Find<ImageButton>("btn_Add", items[1]));
        Assert.Equal("187.3mm", Text("lbl_Value", items[1]));
        Sent(Frame(0x0501, 0, 1, 55, 0, 0));

        // The slider stops at 20 ms, and so does +; - stops at 0.
        Slide(Find<TrackBar>("tBar", items[1]), 99999);
        PhoneHost.Tap(Find<ImageButton>("btn_Add", items[1]));
        // 20 ms is 2000 hundredths, sent as 0xD0, 0x07, and 20 ms * 340 = 6800 mm.
        Assert.Equal("6800.0mm", Text("lbl_Value", items[1]));
        Sent(Frame(0x0501, 0, 1, 0xD0, 0x07, 0)); // 2000
        // Pressing - on CH 1 at 0 keeps 0 and still sends the delay frame.
        PhoneHost.Tap(Find<ImageButton>("btn_Red", items[0]));
        Assert.Equal("0.0mm", Text("lbl_Value", items[0]));
        Sent(Frame(0x0501, 0, 0, 0, 0, 0));
        Back();
    }
}
