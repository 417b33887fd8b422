/*
 * Holds one high- or low-pass filter setting that HlpCurve reads: cut-off, slope code, bypass flag
 * and type. Clone copies all five fields into a new instance.
 */
namespace GarnoNo
{
    public class Hlp
    {
        public float Fc;
        public int Slope;
        public byte Bypass;
        public byte Type;
        public byte Unuse2;

        public Hlp Clone()
        {
            return new Hlp
            {
                Fc = this.Fc,
                Slope = this.Slope,
                Bypass = this.Bypass,
                Type = this.Type,
                Unuse2 = this.Unuse2
            };
        }
    }
}
