/*
 * Tests EqList, a graph of EQ bands and high- and low-pass points, by arranging it at a fixed size
 * and feeding screen points to its IGraphicsView start, drag and end interactions. Graph fixes the
 * table geometry so that pixel positions map to frequency and gain. Record turns the pressed,
 * changed and clicked events into strings, so each test can assert which events were raised and in
 * what order.
 */
using GarnoNo;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using Xunit;

public class GarnoNoTests
{
    // Table 300 x 360 px: 100 px per decade from 20 Hz, 10 px per dB, 0 dB at y = 186.
    static EqList Graph(int peqCount, bool drawBands)
    {
        // These margins leave a 300 x 360 table inside the 347 x 382 rectangle passed to Arrange:
        // 347 - 30 - 17 = 300 and 382 - 6 - 16 = 360.
        var eq = new EqList { TableLeft = 30, TableRight = 17, TableTop = 6, TableBottom = 16, PeqCount = peqCount, IsDrawItem = drawBands };
        ((IView)eq).Arrange(new Rect(0, 0, 347, 382));
        return eq;
    }

    static List<string> Record(EqList eq)
    {
        // Each entry holds the event's Type and Index, so a band, a pass point and a tap on no
        // point can be told apart.
        var log = new List<string>();
        eq.PressedCallback += (s, e) => log.Add($"pressed {e.Type} {e.Index}");
        eq.ValueChanged += (s, e) => log.Add($"changed {e.Type} {e.Index}");
        eq.ClickedCallback += (s, e) => log.Add($"clicked {e.Type} {e.Index}");
        return log;
    }

    [Fact]
    public void DraggingABandMovesItsFcAndGain()
    {
        var eq = Graph(4, true);   // bands at x = 30, 130, 230, 330
        var log = Record(eq);
        IGraphicsView gv = eq;

        // This point is 3 px right of band 1 at x = 130 and 4 px below 0 dB at y = 186, so band 1
        // is picked.
        gv.StartInteraction(new[] { new PointF(133, 190) });
        // x 230 is two decades above 20 Hz, so 2000 Hz; y 126 is 60 px above 186, so +6 dB.
        gv.DragInteraction(new[] { new PointF(230, 126) });
        gv.EndInteraction(new[] { new PointF(230, 126) }, true);

        Assert.Equal(1, eq.CurrEqIndex);
        Assert.InRange(eq.MainPeqList[1].Fc, 1999, 2000);
        Assert.Equal(6f, eq.MainPeqList[1].Gain, 3);
        // The press landed on a point, so no clicked entry follows.
        Assert.Equal(new[] { "pressed 0 1", "changed 0 1" }, log);

        // A tap on no point is a click on the graph.
        gv.StartInteraction(new[] { new PointF(80, 300) });
        gv.EndInteraction(new[] { new PointF(80, 300) }, true);
        Assert.Equal("clicked -1 -1", log.Last());
    }

    [Fact]
    public void FixedFrequencyGraphMovesGainOnly()
    {
        var eq = Graph(4, true);
        eq.OprateType = 1;
        double fc = eq.MainPeqList[2].Fc;
        IGraphicsView gv = eq;
        gv.StartInteraction(new[] { new PointF(230, 186) });
        // y 336 is 150 px below 0 dB, which is -15 dB, while the x move is ignored because
        // OprateType 1 keeps Fc.
        gv.DragInteraction(new[] { new PointF(300, 336) });
        Assert.Equal(fc, eq.MainPeqList[2].Fc);
        Assert.Equal(-15f, eq.MainPeqList[2].Gain);   // -15 dB is the lowest gain allowed
    }

    [Fact]
    public void DraggingTheHighPassPointMovesItsFc()
    {
        var eq = Graph(0, false);   // as Pg003: the H point at (30, 196), L at (330, 206)
        var log = Record(eq);
        IGraphicsView gv = eq;
        gv.StartInteraction(new[] { new PointF(30, 196) });
        // x 130 is one decade above the 20 Hz edge, so 200 Hz.
        gv.DragInteraction(new[] { new PointF(130, 50) });
        gv.EndInteraction(new[] { new PointF(130, 50) }, true);

        Assert.Equal(200f, eq.MainHLpList[0].Fc, 1);
        Assert.Equal(20000f, eq.MainHLpList[1].Fc);
        Assert.Equal(130f, eq.GetOffsetX(200), 1);   // where Pg005 puts the 200 Hz label
        Assert.Equal(new[] { "pressed 1 0", "changed 1 0" }, log);
    }

    [Fact]
    public void AnotherCurvesBandCanBeSetOnceTheCurveCountIsSet()
    {
        var eq = Graph(4, true);
        eq.CurveCount = 2;
        // The test passes as long as the call does not throw once CurveCount is set.
        eq.SetOtherEq(1, 3, 0, 1000, 6, 1, 0);   // threw: the curve had no bands
    }

    [Fact]
    public void InitiCallbackComesOnceWhenTheGraphHasItsSize()
    {
        var eq = new EqList();
        int n = 0;
        eq.InitiCallback += (s, e) => n++;
        ((IView)eq).Arrange(new Rect(0, 0, 300, 200));
        ((IView)eq).Arrange(new Rect(0, 0, 400, 200));
        // Two arranges of different sizes still raise InitiCallback only once.
        Assert.Equal(1, n);
    }
}
