// The main page's own jobs: status poll, master level and mute, noise gate, input-EQ presets,
// memory recall, factory reset and the product choice.
using AppUi;
using AppUi.UserCtl;
using AppUi.Views;
using DevOpt;
using GarnoNo;
using Phone;
using Xunit;
using static AppSession;

public class MainPageTests
{
    /// <summary>
    /// Every command the amplifier received, as hex strings, so a whole sequence of frames can be
    /// compared in order with one assertion.
    /// </summary>
    static string[] Sent => Commands.Select(Hex).ToArray();

    /// <summary>
    /// The draggable PgBar is the child named "bar" inside the named NoTrackBar.
    /// </summary>
    static PgBar Bar(string name) => Find<PgBar>("bar", Find<NoTrackBar>(name));

    // Drags a finger over the bar from its middle, each move by the given number of units of its range.
    static void Drag(PgBar bar, float range, params float[] moves)
    {
        // Moves are cumulative from the middle: on a bar 660 wide with range 66, a move of -10.5
        // puts the finger at 330 - 105 = 225, and a following move starts from there.
        float w = PhoneHost.Run(() => (float)bar.Width), x = w / 2;
        PhoneHost.Drag(bar, moves.Select(m => new PointF(x += m * w / range, 10)).Prepend(new PointF(w / 2, 10)).ToArray());
    }

    /// <summary>
    /// A fixed pause for checks that something did not happen, such as no popup or no frame sent.
    /// </summary>
    static void Wait() => Thread.Sleep(400);

    // Offline the button does nothing (no popup, no alert); then connected.
    static MainPage ConnectAfterAnOfflineTap(string button)
    {
        // Home leaves the app offline, so the tap exercises the disconnected path before Connect.
        Home();
        PhoneHost.Tap(Find<Element>(button));
        Wait();
        Assert.IsType<MainPage>(PhoneHost.Screen);
        Assert.Empty(PhoneHost.Alerts);
        return Connect();
    }

    [Fact]
    public void ThePollShowsTheAmplifiersVoltageLimiterAndClipStates()
    {
        Connect();
        // The second poll has gone out (the queue is empty), so the first one's replies are in.
        PhoneHost.WaitUntil(() => Received(0x1F03).Length > 1, 4000);
        // The stand-in answers the reads with zeros: 0 V, every limiter and clip lamp off.
        Assert.Equal(0, CSysMess.Dm.Vol.Vol);
        PhoneHost.Run(() =>
        {
            Assert.Equal("0V", Find<Label>("lbl_V").Text);
            Assert.Equal("0.00V", Find<Label>("lbl_Min").Text);
            Assert.Equal("0.00V", Find<Label>("lbl_Max").Text);
            Assert.All(Enumerable.Range(0, 8), i => Assert.Equal(0, Find<SwtBtn>("sbtn_Out" + i).On));
            Assert.Equal(0, Find<SwtBtn>("st_0").On);
            Assert.Equal(0, Find<SwtBtn>("st_1").On);
        });
    }

    [Fact]
    public void MasterLevelIsSentAfterTheDebounceAndMuteAtOnce()
    {
        Connect();
        var bar = Bar("bar_Main");
        // A move of -10.5 units on the 66-unit bar goes from 0 dB to -10.5 dB.
        Drag(bar, 66, -10.5f); // 0 dB to -10.5 dB of the -60..6 range
        // The model keeps the level in hundredths of a dB, so -10.5 dB is -1050.
        Assert.Equal(-1050, CSysMess.Dm.MainGain.Gain);
        // The frame carries -1050 as a little-endian 16-bit value, 0xFBE6, followed by the mute
        // byte 0 and one more byte 0.
        Assert.Equal(Hex(Frame(0x1101, 0xE6, 0xFB, 0, 0)), Hex(WaitFor(0x1101)));
        Assert.Single(Received(0x1101));

        // The level comes back as it was set when the page shows again.
        PhoneHost.Tap(Find<MenuBtn>("btn_Gain"));
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is Pg002);
        PhoneHost.Tap(Find<Button>("btn_Back"));
        PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is MainPage);
        Wait();
        // Reading the level after returning from Pg002 shows it is restored from the model, not
        // reset.
        Assert.Equal(-10.5f, PhoneHost.Run(() => bar.Value));

        // Cleared so that the two mute frames below are the only 0x1101 frames counted.
        Amp.ClearReceived();
        PhoneHost.Tap(Find<ImageButton>("btn_Mute"));
        Assert.Equal("ismute", ImageOf(Find<ImageButton>("btn_Mute")));
        // Muting resends the same level with the mute byte set to 1, within 1000 ms and without
        // the drag's debounce.
        Assert.Equal(Hex(Frame(0x1101, 0xE6, 0xFB, 1, 0)), Hex(WaitFor(0x1101, 1000)));
        PhoneHost.Tap(Find<ImageButton>("btn_Mute"));
        Assert.Equal("mute", ImageOf(Find<ImageButton>("btn_Mute")));
        PhoneHost.WaitUntil(() => Received(0x1101).Length == 2);
        // Unmuting sends the level again with the mute byte back at 0.
        Assert.Equal(Hex(Frame(0x1101, 0xE6, 0xFB, 0, 0)), Hex(Received(0x1101)[1]));
    }

    [Fact]
    public void NoiseGateThresholdIsSentAfterTheDebounceAndBypassAtOnce()
    {
        Connect();
        // The amplifier reported 0 dB, above the -120..-60 range: the first move stops at -60.
        Drag(Bar("bar_Ng"), 60, -1, -10.5f);
        // -60 then -10.5 reaches -70.5, which the model keeps as -70; the frame carries it as
        // 0xFFBA.
        Assert.Equal(-70, CSysMess.Dm.NoiseGate.Thd);
        Assert.Equal(Hex(Frame(0x1501, 0xBA, 0xFF, 0)), Hex(WaitFor(0x1501)));
        Assert.Single(Received(0x1501));

        PhoneHost.Tap(Find<SwtTextBtn>("stb_NgBp"));
        Assert.Equal(1, CSysMess.Dm.NoiseGate.Bypass);
        // The bypass tap adds a second 0x1501 frame with the same threshold and the bypass byte at
        // 1.
        PhoneHost.WaitUntil(() => Received(0x1501).Length == 2, 1000);
        Assert.Equal(Hex(Frame(0x1501, 0xBA, 0xFF, 1)), Hex(Received(0x1501)[1]));
    }

    [Fact]
    public void AnInputEqPresetSetsTheGraphAndIsSentOnlyOnline()
    {
        // The preset is first chosen while offline.
        var main = Home();
        Amp.ClearReceived();
        Assert.Equal(new[] { "FLAT", "POP", "ROCK", "JAZZ", "CLASSIC", "VOCAL", "DANCE", "BASS", "TREBLE", "LIVE", "SOFT", "METAL", "CUSTOM" },
            Choose("btn_EqPar", 2));
        PhoneHost.WaitUntil(() => PhoneHost.Screen is MainPage);
        // ROCK's 31 band gains in dB; the model stores hundredths, the graph shows dB as floats.
        var rock = new short[] { 4, 4, 4, 3, 3, 2, 1, 0, -1, -1, -2, -2, -2, -1, -1, 0, 0, 1, 1, 2, 2, 3, 3, 3, 3, 3, 3, 3, 2, 2, 2 };
        Assert.Equal(rock.Select(g => (short)(g * 100)), CSysMess.Dm.EqList["In"].Values.Select(eq => eq.Gain));
        Assert.Equal(rock.Select(g => (float)g), PhoneHost.Run(() => Find<EqShow>("eqs").MainPeqList.Select(eq => eq.Gain)));
        Assert.Equal("ROCK", PhoneHost.Run(() => Find<Button>("btn_EqPar").Text));
        Assert.Equal(2, CSysMess.Dm.InEqEff.EffId);
        // Offline, choosing a preset updates the model and graph but sends nothing.
        Assert.Empty(Amp.Received);

        Connect();
        // Online, index 1 picks POP.
        Choose("btn_EqPar", 1); // POP
        PhoneHost.WaitUntil(() => Received(0x0709).Length > 0);
        // Each band is serialised as BitConverter's bytes of Fc, Gain and Q, then its Type and
        // Bypass bytes.
        var eqs = CSysMess.Dm.EqList["In"].Values.SelectMany(eq => BitConverter.GetBytes(eq.Fc).Concat(BitConverter.GetBytes(eq.Gain))
            .Concat(BitConverter.GetBytes(eq.Q)).Append(eq.Type).Append(eq.Bypass));
        // POP's first band is -1 dB, stored as -100.
        Assert.Equal(-100, CSysMess.Dm.EqList["In"][0].Gain);
        // Exactly two frames, in order: the 0x0706 band write with its 0,0,31,0 lead bytes for 31
        // bands, then 0x0709 with 0,1 naming preset 1.
        Assert.Equal(new[] { Hex(Frame(0x0706, new byte[] { 0, 0, 31, 0 }.Concat(eqs).ToArray())), Hex(Frame(0x0709, 0, 1)) }, Sent);
        Assert.Equal("POP", PhoneHost.Run(() => Find<Button>("btn_EqPar", main).Text));
    }

    [Fact]
    public void MemoryRecallReadsThePresetAfterTheConfirmOnlyOnline()
    {
        var main = ConnectAfterAnOfflineTap("btn_Memory");
        var bar = Bar("bar_Main");
        Drag(bar, 66, -10.5f);
        // The level frame is awaited and cleared so that only the recall's frames are counted.
        WaitFor(0x1101);
        Amp.ClearReceived();
        // Index 3 is "memory 4", which stands for slot 5; with no answer queued, the confirm is
        // cancelled.
        Assert.Equal(Enumerable.Range(1, 6).Select(i => "memory " + i), Choose("btn_Memory", 3)); // slot 5, cancelled
        PhoneHost.WaitUntil(() => PhoneHost.Alerts.Count == 1);
        Wait();
        Assert.Empty(Sent);

        // The next alert is answered yes, so the recall goes ahead.
        PhoneHost.Answers.Enqueue(true);
        Choose("btn_Memory", 3);
        // While it reads, the master bar springs back to the level it had.
        PhoneHost.WaitUntil(() => Find<ActivityIndicator>("pbar", main).IsVisible);
        // A +3 move during the read is undone: the bar stays at -10.5.
        Drag(bar, 66, 3);
        Assert.Equal(-10.5f, PhoneHost.Run(() => bar.Value));
        // The expected sequence is every read of preset 5, then the 0x0106 frame selecting slot 5.
        var expected = AppCommon.GetDevPresetData(5).Select(Hex).Append(Hex(Frame(0x0106, 5))).ToArray();
        PhoneHost.WaitUntil(() => Sent.Length == expected.Length && !Find<ActivityIndicator>("pbar", main).IsVisible, 10000);
        Assert.Equal(expected, Sent);
        Assert.Equal(5, CSysMess.Dm.PstInfo.Current);
        // Slot 5 is shown as "memory 4", the same one-off offset as in the menu.
        Assert.Equal("memory 4", PhoneHost.Run(() => Find<Button>("btn_Memory", main).Text));
    }

    [Fact]
    public void FactoryResetReadsEverythingAgainAfterTheConfirmOnlyOnline()
    {
        var main = ConnectAfterAnOfflineTap("btn_Rset");
        // Connected now, the reset tap shows a confirm, which is cancelled.
        PhoneHost.Tap(Find<ImageButton>("btn_Rset"));
        PhoneHost.WaitUntil(() => PhoneHost.Alerts.Count == 1);
        Wait();
        Assert.Empty(Sent);

        // Muted, with the ROCK preset before: the amplifier's values are shown after the reset. The
        // reset is tapped once the app has had the answer to the preset's last frame.
        var answered = false;
        // Bytes 4 and 5 of a written frame hold its command, little-endian; the flag is set once
        // the 0x0709 frame's reply arrives.
        BleOpt.IoEvents preset = (write, recdata, comId) => answered |= BitConverter.ToUInt16(write, 4) == 0x0709;
        BleOpt.DataReceived += preset;
        PhoneHost.Tap(Find<ImageButton>("btn_Mute"));
        Choose("btn_EqPar", 2);
        PhoneHost.WaitUntil(() => answered);
        // The handler is removed so it outlives neither this wait nor this test.
        BleOpt.DataReceived -= preset;
        Amp.ClearReceived();
        PhoneHost.Answers.Enqueue(true);
        PhoneHost.Tap(Find<ImageButton>("btn_Rset"));
        // The reset sends 0x0007 first and then reads all the amplifier's data again.
        var expected = AppCommon.GetDevAllData(0).Select(Hex).Prepend(Hex(Frame(0x0007))).ToArray();
        PhoneHost.WaitUntil(() => Sent.Length == expected.Length && !Find<ActivityIndicator>("pbar", main).IsVisible, 10000);
        Wait();
        Assert.Equal(expected, Sent);
        // Afterwards the page shows the amplifier's values: not muted and the FLAT preset,
        // replacing the mute and ROCK set before.
        Assert.Equal("mute", ImageOf(Find<ImageButton>("btn_Mute", main)));
        Assert.Equal("FLAT", PhoneHost.Run(() => Find<Button>("btn_EqPar", main).Text));
    }

    [Fact]
    public void AProductChosenOfflineSetsTheModelAndARefusedPasswordLeavesTheAmplifiers()
    {
        var main = Home();
        // A second product is made by copying the first row and changing its id, name and output
        // count to 4.
        var row = AppCommon.DeviceDt.Rows[0];
        var other = AppCommon.DeviceDt.NewRow();
        other.ItemArray = row.ItemArray;
        other["proid"] = "61828";
        other["devname"] = "TR-44";
        other["outnum"] = "4";
        AppCommon.DeviceDt.Rows.Add(other);
        try
        {
            PhoneHost.Tap(Find<Label>("lbl_Dev"));
            PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is PopDevList);
            PhoneHost.Pick(Find<ListView>("lv"), 1);
            PhoneHost.WaitUntil(() => PhoneHost.CurrentPage == main);
            // Picking row 1 offline rebuilds the model for that product: 4 channel gains instead
            // of 8.
            Assert.Equal(61828, CSysMess.Dm.DevInfo.ProId);
            Assert.Equal("TR-44", CSysMess.Dm.DevName);
            Assert.Equal(4, CSysMess.Dm.ChGainList.Count);
            PhoneHost.Run(() =>
            {
                Assert.Equal("TR-44", Find<Label>("lbl_Dev").Text);
                Assert.True(Find<SwtBtn>("sbtn_Out3").IsVisible);
                // Only the first four output lamps stay visible.
                Assert.False(Find<SwtBtn>("sbtn_Out4").IsVisible);
            });

            // The amplifier is the default product: refusing its password leaves that product's offline model.
            PhoneHost.Tap(Find<ImageButton>("btn_Cnnt"));
            PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is PgBle && BleOpt.Ble.Devices.Count > 0);
            PhoneHost.Pick(Find<ListView>("DevicesListView"), 0);
            PhoneHost.WaitUntil(() => PhoneHost.CurrentPage is PgPwSet, 10000);
            // Back on the password page refuses it; the app disconnects and restores the default
            // product's model.
            PhoneHost.Tap(Find<Button>("btn_Back"));
            PhoneHost.WaitUntil(() => PhoneHost.CurrentPage == main && !BleOpt.Ble.IsConnected);
            Assert.Equal("TR-48", PhoneHost.Run(() => Find<Label>("lbl_Dev").Text));
            Assert.Equal(8, CSysMess.Dm.ChGainList.Count);
            Assert.Equal(61827, CSysMess.Dm.DevInfo.ProId);

            // Online, the product name does not open the choice.
            Connect();
            PhoneHost.Tap(Find<Label>("lbl_Dev"));
            Wait();
            // Online, tapping the product name leaves MainPage as the current page.
            Assert.Same(main, PhoneHost.CurrentPage);
        }
        finally { AppCommon.DeviceDt.Rows.Remove(other); }
    }
}
