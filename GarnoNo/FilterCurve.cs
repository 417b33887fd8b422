/*
 * Computes the combined magnitude response, in decibels, of a chain of EQ bands and high- or
 * low-pass filters, at pixel points spaced evenly in log frequency between two limits. Filter
 * stores the log10 limits in the static CurveHead.CurveDotStart and CurveDotEnd. PeqCurve and
 * HlpCurve read those fields to rebuild the same frequency grid, so they only work after Filter
 * has set them. Every stage becomes one or more sections of five coefficients: three numerator
 * terms and two denominator terms, with the leading denominator term fixed at 1. Each section's
 * squared magnitude at each point is multiplied into one shared power array, which Filter then
 * converts to dB.
 */
using System;

namespace GarnoNo
{
    public class FilterCurve
    {
        /// <summary>
        /// Hz_Out must hold at least pixel entries, and star_fc and en_fc must be positive for
        /// Log10 to give finite limits. With pixel = 0 the loops do nothing and Hz_Out is left
        /// untouched.
        /// </summary>
        public static void Filter(Eq[] eqs, int peq_size, Hlp[] hlps, int hlp_size, double[] Hz_Out ,int pixel, double star_fc,double en_fc)
        {
            // These statics are the only way the grid limits reach PeqCurve and HlpCurve, so they
            // must be set before either runs. Example: star_fc = 20 and en_fc = 20000 give 1.301
            // and 4.301, a span of three decades.
            CurveHead.CurveDotStart = Math.Log10(star_fc);
            CurveHead.CurveDotEnd = Math.Log10(en_fc);
            double[] Hz = new double[pixel];

            //设置初始值
            for (int j = 0; j < pixel; j++)
            {
                // Each point starts at a power ratio of 1 (0 dB) so that stages can simply
                // multiply in. With no active stage the output stays at 0 dB everywhere.
                Hz[j] = 1.0;
            }

            // Every stage only multiplies into Hz, so applying the EQ bands before the pass
            // filters changes nothing beyond rounding.
            PeqCurve(eqs, peq_size,Hz, pixel);

            HlpCurve(hlps, hlp_size, Hz, pixel);

            for (int j = 0; j < pixel; j++)
            {
                // Hz holds squared magnitude, so 10·log10 gives dB: a power ratio of 4 (amplitude
                // 2) becomes 6.02 dB and 0.5 becomes -3.01 dB. The result is rounded to float
                // precision before it is stored in the double array.
                Hz_Out[j] = (float)(10.0 * Math.Log10(Hz[j]));
            }
        }

        /// <summary>
        /// Multiplies the response of each of the first peq_size bands into Hz, one second-order
        /// section per band; eqs must have at least peq_size elements.
        /// </summary>
        private static void PeqCurve(Eq[] eqs, int peq_size, double[] Hz, int pixel)
        {
            // Shared by all bands. DAPBiquad overwrites all five entries for each type it
            // recognises.
            double[] coef = new double[5];

            for (int hp = 0; hp < peq_size; hp++)
            {
                double a0, a1, a2, b0, b1, b2;

                // A band with Bypass equal to 1 changes no point of Hz. Any other Bypass value
                // counts as active.
                if (eqs[hp].Bypass == 1)
                {
                    a0 = 1.0;
                    b0 = 1.0;
                    b1 = 0;
                    b2 = 0;

                    a1 = 0;
                    a2 = 0;
                }
                else
                {
                    // On return, coef[0..2] are the numerator and coef[3..4] the denominator terms
                    // after DAPBiquad's final sign flip. The leading denominator term is taken as
                    // 1.
                    DAPBiquad(eqs[hp].Fc, eqs[hp].Gain, eqs[hp].Q, eqs[hp].Type, coef);

                    a0 = coef[0];
                    a1 = coef[1];
                    a2 = coef[2];
                    b0 = 1.0;
                    b1 = coef[3];
                    b2 = coef[4];
                    double f;
                    for (int j = 0; j < pixel; j++)
                    {
                        // Point j sits at 10^(start + j·span/pixel). Example with 20 to 20000 and
                        // pixel = 300: j = 0 gives 20, j = 100 gives 200 and j = 299 gives about
                        // 19540, so the last point stops one step short of en_fc. HlpCurve uses
                        // the same formula, and the two must stay identical for their products to
                        // land on the same points.
                        f = Math.Pow(10.0, j * (CurveHead.CurveDotEnd - CurveHead.CurveDotStart) / pixel + CurveHead.CurveDotStart);
                        // Normalised angular frequency: the point on the unit circle where the
                        // section is evaluated, using the same CurveHead.Pi and CurveHead.Fs as
                        // the coefficient builders.
                        double theta = 2.0 * CurveHead.Pi * f / CurveHead.Fs;
                        // These are the real and imaginary parts of a0 + a1·z⁻¹ + a2·z⁻² at z =
                        // e^(j·theta), using e^(-j·n·theta) = cos(n·theta) - j·sin(n·theta).
                        double aa = a0 + a1 * Math.Cos(theta) + a2 * Math.Cos(2 * theta);
                        double ba = -1.0 * a1 * Math.Sin(theta) - a2 * Math.Sin(2.0 * theta);
                        // The denominator is evaluated the same way, with b0 = 1.
                        double ab = b0 + b1 * Math.Cos(theta) + b2 * Math.Cos(2.0 * theta);
                        double bb = -b1 * Math.Sin(theta) - b2 * Math.Sin(2.0 * theta);

                        // |numerator|² / |denominator|² is the section's power gain at this point,
                        // and multiplying accumulates the cascade. A zero denominator gives
                        // infinity or NaN here rather than an exception.
                        Hz[j] *= (aa * aa + ba * ba) / (ab * ab + bb * bb);
                    }
                }
            }
        }

        /// <summary>
        /// K is fc as an angle, V = 10^(gain/40) is the square root of the linear amplitude gain,
        /// and B = sin(K)/(2q) sets the bandwidth. Example: gain = 6 gives V ≈ 1.413, and V² ≈
        /// 1.995 is the amplitude factor for +6 dB.
        /// </summary>
        private static void DAPBiquad(double fc, double gain, double q, byte type, double[] coef)
        {
            double A;
            double V;
            double aa0;
            double B;
            double K;

            V = Math.Pow(10.0, (gain / 40.0));
            K = 2.0 * CurveHead.Pi * fc / CurveHead.Fs;
            // A q of 0 makes B infinite or NaN, because double division does not throw.
            B = Math.Sin(K) / (2 * q);

            // Each case stores coef[3] and coef[4] with their signs reversed, and the flip after
            // the switch turns them into the denominator terms PeqCurve evaluates. A type matching
            // no case writes nothing, so coef keeps its earlier contents and only the flip is
            // applied.
            switch (type)
            {
                case CurveHead.PEQ_TYPE_PEQ:
                    double cnst0;
                    cnst0 = Math.Cos(K);
                    // A = B·V and B/V put V on the numerator bandwidth and 1/V on the
                    // denominator's, so at theta = K the amplitude gain is V², which Filter shows
                    // as the gain in dB. With gain 0, V = 1 and the numerator equals the
                    // denominator, so the band is flat. Example: gain = -6 gives V ≈ 0.708 and
                    // about -6 dB at fc.
                    A = B * V;
                    B = B / V;
                    // Dividing every term by aa0 makes the leading denominator term 1, as PeqCurve
                    // assumes.
                    aa0 = 1.0 + B;
                    coef[0] = (1.0 + A) / aa0;
                    coef[1] = -2 * cnst0 / aa0;
                    coef[2] = (1.0 - A) / aa0;
                    coef[3] = 2 * cnst0 / aa0;
                    coef[4] = -(1.0 - B) / aa0;
                    break;
                case CurveHead.PEQ_TYPE_LOWSLV: //S12dB（-3dB Ch Example)
                    double cnst1;
                    double SQV;
                    double S2AB;
                    double Vm1pc;
                    double Vm1mc;
                    // Low shelf. At theta = 0 the numerator terms sum to 4·V²·(1 - cos K)/aa0 and
                    // the denominator terms to 4·(1 - cos K)/aa0, so the amplitude gain is V² and
                    // Filter shows the full gain there. At theta = Pi both sum to 4·V·(1 + cos
                    // K)/aa0, giving 0 dB. Vm1pc and Vm1mc hold (V - 1)·cos K and (V + 1)·cos K.
                    cnst1 = Math.Cos(K);
                    SQV = Math.Sqrt(V);
                    S2AB = 2 * SQV * B;
                    Vm1pc = (V - 1.0) * cnst1;
                    Vm1mc = (V + 1.0) * cnst1;
                    aa0 = V + 1.0 + Vm1pc + S2AB;
                    coef[0] = V * ((V + 1.0) - Vm1pc + S2AB) / aa0;
                    coef[1] = 2.0 * V * ((V - 1.0) - Vm1mc) / aa0;
                    coef[2] = V * ((V + 1.0) - Vm1pc - S2AB) / aa0;
                    coef[3] = 2.0 * ((V - 1.0) + Vm1mc) / aa0;
                    coef[4] = -((V + 1.0) + Vm1pc - S2AB) / aa0;
                    break;
                case CurveHead.PEQ_TYPE_HIGHSLV: //S12dB
                    double cnst2;
                    double SQV2;
                    double S2AB_2;
                    double Vm1pc2;
                    double Vm1mc2;
                    // High shelf. The cos K terms enter with signs opposite to the low-shelf case,
                    // which mirrors the curve: 0 dB at theta = 0 and the full gain at theta = Pi.
                    // Example: gain = 12 gives about +12 dB at the top of the band.
                    cnst2 = Math.Cos(K);
                    SQV2 = Math.Sqrt(V);
                    S2AB_2 = 2 * SQV2 * B;
                    Vm1pc2 = (V - 1.0) * cnst2;
                    Vm1mc2 = (V + 1.0) * cnst2;
                    aa0 = V + 1.0 - Vm1pc2 + S2AB_2;
                    coef[0] = V * ((V + 1.0) + Vm1pc2 + S2AB_2) / aa0;
                    coef[1] = -2.0 * V * ((V - 1.0) + Vm1mc2) / aa0;
                    coef[2] = V * ((V + 1.0) + Vm1pc2 - S2AB_2) / aa0;
                    coef[3] = -2.0 * ((V - 1.0) - Vm1mc2) / aa0;
                    coef[4] = -((V + 1.0) - Vm1pc2 - S2AB_2) / aa0;
                    break;
                case CurveHead.PEQ_TYPE_ALLPASS1: //L 12dB
                    double cnst3;
                    // After the final flip the section is c + z⁻¹ over 1 + c·z⁻¹, with c =
                    // coef[0]. Both have squared magnitude 1 + 2c·cos(theta) + c², so the power
                    // ratio is 1 at every point and this type leaves the drawn curve unchanged.
                    cnst3 = Math.Cos(K);
                    aa0 = 1.0 + B;
                    coef[0] = -Math.Pow(2.7, -K);
                    coef[1] = 1.0;
                    coef[2] = 0;
                    coef[3] = -coef[0];
                    coef[4] = 0;
                    break;
                case CurveHead.PEQ_TYPE_ALLPASS2: //H 12dB
                    double cnst4;
                    // After the flip, the numerator terms are the denominator terms in reverse
                    // order; coef[2] is exactly 1 because aa0 = 1 + B. So again the magnitude is 1
                    // at every point.
                    cnst4 = Math.Cos(K);
                    aa0 = 1.0 + B;
                    coef[0] = (1.0 - B) / aa0;
                    coef[1] = -2 * cnst4 / aa0;
                    coef[2] = (1.0 + B) / aa0;
                    coef[3] = 2 * cnst4 / aa0;
                    coef[4] = -(1.0 - B) / aa0;
                    break;
            }

            // This flip is applied for every type, so each case above must store these two terms
            // negated.
            coef[3] = -coef[3];
            coef[4] = -coef[4];
        }

        /// <summary>
        /// For each active filter, a builder fills coef with up to four sections at offsets 0, 5,
        /// 10 and 15, and order is set to how many to evaluate. Each section's power gain is then
        /// multiplied into Hz on PeqCurve's grid. The General* helpers store the denominator terms
        /// with their final signs, so no flip is done here.
        /// </summary>
        private static void HlpCurve(Hlp[] hlp, int hlp_size, double[] Hz, int pixel)
        {
            double a0, b0, a1, a2, b1, b2;
            // order counts sections, not filter order. For the Bessel and Butterworth codes it is
            // the filter order halved and rounded up: 5 gives two 2nd-order sections plus a
            // 1st-order one, so 3. For the Linkwitz codes it also counts copied sections: LK_12
            // gives two identical 1st-order sections, so 2.
            int order = 0;
            // Twenty entries hold up to four five-value sections. The builders overwrite only the
            // sections they create, and 1st-order sections also zero their z⁻² terms.
            double[] coef = new double[20];

            for (int hp = 0; hp < hlp_size; hp++)
            {
                // Only Bypass equal to 1 skips a filter; any other value counts as active.
                if (hlp[hp].Bypass != 1)
                {
                    // Slope picks the family and the filter order passed as the first argument.
                    // The last argument selects the damping table: 0 for the BW_ codes, 1 for the
                    // BL_ codes.
                    if (hlp[hp].Type == CurveHead.HLP_TYPE_H) //HPF
                    {
                        switch (hlp[hp].Slope)
                        {
                            case CurveHead.BW_06: DAPBesAndButHPF(1, hlp[hp].Fc, coef, 0); order = 1; break;
                            case CurveHead.BW_12: DAPBesAndButHPF(2, hlp[hp].Fc, coef, 0); order = 1; break;
                            case CurveHead.BW_18: DAPBesAndButHPF(3, hlp[hp].Fc, coef, 0); order = 2; break;
                            case CurveHead.BW_24: DAPBesAndButHPF(4, hlp[hp].Fc, coef, 0); order = 2; break;
                            case CurveHead.BW_30: DAPBesAndButHPF(5, hlp[hp].Fc, coef, 0); order = 3; break;
                            case CurveHead.BW_36: DAPBesAndButHPF(6, hlp[hp].Fc, coef, 0); order = 3; break;
                            case CurveHead.BW_42: DAPBesAndButHPF(7, hlp[hp].Fc, coef, 0); order = 4; break;
                            case CurveHead.BW_48: DAPBesAndButHPF(8, hlp[hp].Fc, coef, 0); order = 4; break;

                            case CurveHead.BL_06: DAPBesAndButHPF(1, hlp[hp].Fc, coef, 1); order = 1; break;
                            case CurveHead.BL_12: DAPBesAndButHPF(2, hlp[hp].Fc, coef, 1); order = 1; break;
                            case CurveHead.BL_18: DAPBesAndButHPF(3, hlp[hp].Fc, coef, 1); order = 2; break;
                            case CurveHead.BL_24: DAPBesAndButHPF(4, hlp[hp].Fc, coef, 1); order = 2; break;
                            case CurveHead.BL_30: DAPBesAndButHPF(5, hlp[hp].Fc, coef, 1); order = 3; break;
                            case CurveHead.BL_36: DAPBesAndButHPF(6, hlp[hp].Fc, coef, 1); order = 3; break;
                            case CurveHead.BL_42: DAPBesAndButHPF(7, hlp[hp].Fc, coef, 1); order = 4; break;
                            case CurveHead.BL_48: DAPBesAndButHPF(8, hlp[hp].Fc, coef, 1); order = 4; break;

                            case CurveHead.LK_12: DAPLinkwitzHPF(2, hlp[hp].Fc, coef); order = 2; break;
                            case CurveHead.LK_18: DAPLinkwitzHPF(3, hlp[hp].Fc, coef); order = 2; break;
                            case CurveHead.LK_24: DAPLinkwitzHPF(4, hlp[hp].Fc, coef); order = 2; break;
                            case CurveHead.LK_30: DAPLinkwitzHPF(5, hlp[hp].Fc, coef); order = 3; break;
                            case CurveHead.LK_36: DAPLinkwitzHPF(6, hlp[hp].Fc, coef); order = 3; break;
                            case CurveHead.LK_42: DAPLinkwitzHPF(7, hlp[hp].Fc, coef); order = 4; break;
                            case CurveHead.LK_48: DAPLinkwitzHPF(8, hlp[hp].Fc, coef); order = 4; break;
                        }
                    }

                    // Same mapping as the high-pass switch, using the low-pass builders.
                    if (hlp[hp].Type == CurveHead.HLP_TYPE_L) //LPF
                    {
                        switch (hlp[hp].Slope)
                        {
                            case CurveHead.BW_06: DAPBesAndButLPF(1, hlp[hp].Fc, coef, 0); order = 1; break;
                            case CurveHead.BW_12: DAPBesAndButLPF(2, hlp[hp].Fc, coef, 0); order = 1; break;
                            case CurveHead.BW_18: DAPBesAndButLPF(3, hlp[hp].Fc, coef, 0); order = 2; break;
                            case CurveHead.BW_24: DAPBesAndButLPF(4, hlp[hp].Fc, coef, 0); order = 2; break;
                            case CurveHead.BW_30: DAPBesAndButLPF(5, hlp[hp].Fc, coef, 0); order = 3; break;
                            case CurveHead.BW_36: DAPBesAndButLPF(6, hlp[hp].Fc, coef, 0); order = 3; break;
                            case CurveHead.BW_42: DAPBesAndButLPF(7, hlp[hp].Fc, coef, 0); order = 4; break;
                            case CurveHead.BW_48: DAPBesAndButLPF(8, hlp[hp].Fc, coef, 0); order = 4; break;

                            case CurveHead.BL_06: DAPBesAndButLPF(1, hlp[hp].Fc, coef, 1); order = 1; break;
                            case CurveHead.BL_12: DAPBesAndButLPF(2, hlp[hp].Fc, coef, 1); order = 1; break;
                            case CurveHead.BL_18: DAPBesAndButLPF(3, hlp[hp].Fc, coef, 1); order = 2; break;
                            case CurveHead.BL_24: DAPBesAndButLPF(4, hlp[hp].Fc, coef, 1); order = 2; break;
                            case CurveHead.BL_30: DAPBesAndButLPF(5, hlp[hp].Fc, coef, 1); order = 3; break;
                            case CurveHead.BL_36: DAPBesAndButLPF(6, hlp[hp].Fc, coef, 1); order = 3; break;
                            case CurveHead.BL_42: DAPBesAndButLPF(7, hlp[hp].Fc, coef, 1); order = 4; break;
                            case CurveHead.BL_48: DAPBesAndButLPF(8, hlp[hp].Fc, coef, 1); order = 4; break;

                            case CurveHead.LK_12: DAPLinkwitzLPF(2, hlp[hp].Fc, coef); order = 2; break;
                            case CurveHead.LK_18: DAPLinkwitzLPF(3, hlp[hp].Fc, coef); order = 2; break;
                            case CurveHead.LK_24: DAPLinkwitzLPF(4, hlp[hp].Fc, coef); order = 2; break;
                            case CurveHead.LK_30: DAPLinkwitzLPF(5, hlp[hp].Fc, coef); order = 3; break;
                            case CurveHead.LK_36: DAPLinkwitzLPF(6, hlp[hp].Fc, coef); order = 3; break;
                            case CurveHead.LK_42: DAPLinkwitzLPF(7, hlp[hp].Fc, coef); order = 4; break;
                            case CurveHead.LK_48: DAPLinkwitzLPF(8, hlp[hp].Fc, coef); order = 4; break;
                        }
                    }

                    // Section bq is read from its five-value slot; for example, bq = 2 reads
                    // coef[10..14].
                    for (int bq = 0; bq < order; bq++)
                    {
                        a0 = coef[(bq * 5) + 0];
                        a1 = coef[(bq * 5) + 1];
                        a2 = coef[(bq * 5) + 2];
                        b0 = 1.0;
                        b1 = coef[(bq * 5) + 3];
                        b2 = coef[(bq * 5) + 4];
                        double f;
                        double aa, ba, ab, bb;

                        for (int j = 0; j < pixel; j++)
                        {
                            // Must match PeqCurve's grid so that both stages multiply into the
                            // same frequencies.
                            f = Math.Pow(10.0, j * (CurveHead.CurveDotEnd - CurveHead.CurveDotStart) / pixel + CurveHead.CurveDotStart);
                            double theta = 2.0 * CurveHead.Pi * f / CurveHead.Fs;
                            aa = a0 + a1 * Math.Cos(theta) + a2 * Math.Cos(2 * theta);
                            ba = -1.0 * a1 * Math.Sin(theta) - a2 * Math.Sin(2.0 * theta);
                            ab = b0 + b1 * Math.Cos(theta) + b2 * Math.Cos(2.0 * theta);
                            bb = -b1 * Math.Sin(theta) - b2 * Math.Sin(2.0 * theta);
                            // A cascade of n sections multiplies n ratios. At fc, a Butterworth
                            // 2nd-order section contributes 0.5, so two of them give 0.25, or -6
                            // dB.
                            Hz[j] *= (aa * aa + ba * ba) / (ab * ab + bb * bb);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Generate general 1st Order LPF
        /// </summary>
        /// <param name="oc">Cut-off angular frequency in bilinear transform domain.</param>
        /// <param name="p">Pass band gain. p=1.0</param>
        /// <param name="coef"></param>
        private static void GeneralLPF1stOrder(double oc, double p, double[] coef, int offset)
        {
            // Bilinear form of p·oc/(s + p·oc) with s = 2(1 - z⁻¹)/(1 + z⁻¹): the numerator is
            // p·oc·(1 + z⁻¹), the denominator (2 + p·oc) + (p·oc - 2)·z⁻¹, all divided by 2 +
            // p·oc. At theta = 0 the numerator and denominator sums are equal, so the gain there
            // is 1 for any p, and p moves the corner.
            double a0p1;

            a0p1 = p * oc;
            double a0;
            a0 = 2 + a0p1;

            coef[0 + offset] = a0p1 / a0;
            coef[1 + offset] = coef[0 + offset];
            coef[2 + offset] = 0;

            // Example: p·oc = 2 makes this 0 and coef[0] = coef[1] = 0.5. At theta = Pi/2 the
            // power ratio is then 0.5, or -3 dB.
            coef[3 + offset] = (a0p1 - 2) / a0;
            coef[4 + offset] = 0;
        }

        /// <summary>
        /// Generate general 2nd Order LPF
        /// </summary>
        /// <param name="oc">Cut-off angular frequency in bilinear transform domain.</param>
        /// <param name="p">Pass band gain.p= 1.00000E+00 </param>
        /// <param name="coef"></param>
        private static void GeneralLPF2ndOrder(double oc, double p, double[] coef, int offset)
        {
            // Bilinear form of oc²/(s² + p·oc·s + oc²). Expanding 4(1 - z⁻¹)² + 2p·oc(1 - z⁻¹)(1 +
            // z⁻¹) + oc²(1 + z⁻¹)² gives 4 + 2p·oc + oc², 2(oc² - 4) and 4 - 2p·oc + oc², all
            // divided by the first. p sets the damping, and the gain at theta = 0 is 1 for any p.
            double oc2;
            double poc2;
            oc2 = oc * oc;
            poc2 = 2.0 * p * oc;

            double divide;
            divide = 4.0 + poc2 + oc2;

            // Example: oc = 2 and p = √2 give divide = 13.657 and coefficients 0.2929, 0.5858,
            // 0.2929, 0 and 0.1716. At theta = Pi/2 the power ratio is 0.3431/0.6863 = 0.5, or -3
            // dB.
            coef[0 + offset] = oc2 / divide;
            coef[1 + offset] = 2.0 * coef[0 + offset];
            coef[2 + offset] = coef[0 + offset];
            coef[3 + offset] = 2.0 * (oc2 - 4.0) / divide;
            coef[4 + offset] = (4.0 - poc2 + oc2) / divide;
        }

        /// <summary>
        /// Generate general 1st Order HPF
        /// </summary>
        /// <param name="oc">Cut-off angular frequency in bilinear transform domain.</param>
        /// <param name="p">Pass band gain.</param>
        /// <param name="coef"></param>
        private static void GeneralHPF1stOrder(double oc, double c1, double p, double[] coef, int offset)
        {
            // Callers pass their k as oc, and c1 = k·tan(oc/2), which equals k·k/2 because k =
            // 2·tan(oc/2). The numerator p·oc·(1 - z⁻¹) is zero at theta = 0. At theta = Pi the
            // numerator and denominator both equal 2·p·oc/divide, so the pass-band gain is 1.
            double pocc;
            pocc = p * oc;

            double divide;
            divide = c1 + pocc;

            coef[0 + offset] = pocc / divide;
            coef[1 + offset] = coef[0 + offset] * (-1);
            coef[2 + offset] = 0;
            // Example: p = 1 and oc = c1 = 2 give divide = 4, coef[0] = 0.5, coef[1] = -0.5 and
            // this term 0. At theta = Pi/2 the power ratio is 0.5, or -3 dB.
            coef[3 + offset] = -(pocc - c1) / divide;
            coef[4 + offset] = 0;
        }

        /// <summary>
        /// Generate general 2nd Order HPF
        /// </summary>
        /// <param name="oc">Cut-off angular frequency in bilinear transform domain.</param>
        /// <param name="p">Pass band gain.p= 1.00000E+00 </param>
        /// <param name="coef"></param>
        private static void GeneralHPF2ndOrder(double oc, double c1, double p, double[] coef, int offset)
        {
            // The numerator oc²·(1 - 2z⁻¹ + z⁻²) is zero at theta = 0. At theta = Pi the numerator
            // and denominator both sum to 4·oc²/divide, so the pass-band gain is 1.
            double ococ;
            double c1c1;
            double c1poc;
            ococ = oc * oc;
            c1c1 = c1 * c1;
            c1poc = c1 * p * oc;

            double divide;
            divide = c1c1 + c1poc + ococ;

            // Example: oc = c1 = 2 and p = √2 give divide = 13.657 and coefficients 0.2929,
            // -0.5858, 0.2929, 0 and 0.1716. At theta = Pi/2 the power ratio is 0.5, or -3 dB.
            coef[0 + offset] = ococ / divide;
            coef[1 + offset] = coef[0 + offset] * (-2.0);
            coef[2 + offset] = coef[0 + offset];
            coef[3 + offset] = -2.0 * (ococ - c1c1) / divide;
            coef[4 + offset] = (c1c1 - c1poc + ococ) / divide;
        }

        /// <summary>
        /// Generate Bessel/Butterworth LPF
        /// </summary>
        /// <param name="order">Filter Order.1 to 8</param>
        /// <param name="fc">Cut-off frequency. 20 to 20000</param>
        /// <param name="coef"></param>
        /// <param name="sel">Butterworth is 0,Bessel is 1</param>
        private static void DAPBesAndButLPF(int order, double fc, double[] coef, int sel)
        {
            // oc is the cut-off angle and k = 2·tan(oc/2) the prewarped analog frequency. Because
            // s = j·k at theta = oc, each section's corner falls exactly at fc. Example: fc/Fs =
            // 0.25 gives oc = Pi/2 and k = 2.
            double oc;
            double k;
            // One damping value per section, up to four.
            double[] potant = new double[4];
            oc = 2.0 * CurveHead.Pi * fc / CurveHead.Fs;
            k = 2.0 * Math.Tan(oc / 2.0);

            // Even orders become order/2 second-order sections at offsets 0, 5, 10 and 15. Odd
            // orders add one 1st-order section last. An order outside 1 to 8 writes nothing.
            switch (order)
            {
                case 1:
                    GeneralLPF1stOrder(k, 1.0, coef, 0);
                    break;
                case 2:
                    if (sel == 0)
                        potant[0] = 1.41421356237309;//=√2
                    else
                        potant[0] = 1.73205080756888;//=√3

                    // A single section, which HlpCurve evaluates with order = 1.
                    GeneralLPF2ndOrder(k, potant[0], coef, 0);
                    break;
                case 3:
                    if (sel == 0)
                    {
                        potant[0] = 1.0;//1st stage
                        potant[1] = 1.0;//2nd stage
                    }
                    else
                    {
                        potant[0] = 1.49128077169616;//1st stage
                        potant[1] = 0.94160002653321;//2nd stage
                    }
                    GeneralLPF2ndOrder(k, potant[0], coef, 0);
                    // The odd order's 1st-order section always goes last: offset 5 here, 10 for
                    // order 5 and 15 for order 7.
                    GeneralLPF1stOrder(k, potant[1], coef, 5);
                    break;
                case 4:
                    if (sel == 0)
                    {
                        potant[0] = 0.76536686473018;//=√((2 - (√2))
                        potant[1] = 1.84775906502257;//=√((2 + (√2))
                    }
                    else
                    {
                        potant[0] = 1.31442234334377;
                        potant[1] = 1.80951759357649;
                    }
                    GeneralLPF2ndOrder(k, potant[0], coef, 0);
                    GeneralLPF2ndOrder(k, potant[1], coef, 5);
                    break;
                case 5:
                    if (sel == 0)
                    {
                        potant[0] = 0.618033988749893;//=(√5 - 1)/2
                        potant[1] = 1.61803398874989;//=(√5 + 1)/2
                        potant[2] = 1.0;
                    }
                    else
                    {
                        potant[0] = 1.7031072387376;

                        potant[1] = 1.18115188922384;

                        potant[2] = 0.92644207738776;

                    }
                    GeneralLPF2ndOrder(k, potant[0], coef, 0);
                    GeneralLPF2ndOrder(k, potant[1], coef, 5);
                    GeneralLPF1stOrder(k, potant[2], coef, 10);
                    break;
                case 6:
                    if (sel == 0)
                    {
                        potant[0] = 0.51763809020504;// = 2 * sin(  π/ (2*6) )

                        potant[1] = 1.41421356237309;// = 2 * sin(3π/ (2*6))

                        potant[2] = 1.93185165257814;// = 2 * sin(5π/ (2*6)) 
                    }
                    else
                    {
                        potant[0] = 1.81878136609445;

                        potant[1] = 1.59930837166566;

                        potant[2] = 1.07710536333862;

                    }
                    GeneralLPF2ndOrder(k, potant[0], coef, 0);
                    GeneralLPF2ndOrder(k, potant[1], coef, 5);
                    GeneralLPF2ndOrder(k, potant[2], coef, 10);
                    break;
                case 7:
                    if (sel == 0)
                    {
                        potant[0] = 0.44504186791263;// = 2 * sin(  π/ (2*7) )
                        potant[1] = 1.24697960371747;// = 2 * sin(3π/ (2*7)) 
                        potant[2] = 1.80193773580484;// = 2 * sin(5π/ (2*7)) 
                        potant[3] = 1.0;
                    }
                    else
                    {
                        potant[0] = 1.76000586830467;

                        potant[1] = 1.50547108681864;

                        potant[2] = 0.993383451334464;

                        potant[3] = 0.919487155649029;
                    }
                    GeneralLPF2ndOrder(k, potant[0], coef, 0);
                    GeneralLPF2ndOrder(k, potant[1], coef, 5);
                    GeneralLPF2ndOrder(k, potant[2], coef, 10);
                    GeneralLPF1stOrder(k, potant[3], coef, 15);
                    break;
                case 8:
                    if (sel == 0)
                    {

                        potant[0] = 0.39018064403226;// = 2 * sin(  π/ (2*8) )

                        potant[1] = 1.1111404660392;// = 2 * sin(3π/ (2*8)) 

                        potant[2] = 1.66293922460509;// = 2 * sin(5π/ (2*8))

                        potant[3] = 1.96157056080646;// = 2 * sin(7π/ (2*8)) 

                    }
                    else
                    {
                        potant[0] = 1.81936630933058;

                        potant[1] = 1.69465016047187;

                        potant[2] = 1.42227636169708;

                        potant[3] = 0.92434808250642;
                    }
                    GeneralLPF2ndOrder(k, potant[0], coef, 0);
                    GeneralLPF2ndOrder(k, potant[1], coef, 5);
                    GeneralLPF2ndOrder(k, potant[2], coef, 10);
                    GeneralLPF2ndOrder(k, potant[3], coef, 15);
                    break;
            }
        }

        /// <summary>
        /// Generate Bessel/Butterworth HPF
        /// </summary>
        /// <param name="order">Filter Order.1 to 8</param>
        /// <param name="fc">Cut-off frequency. 20 to 20000</param>
        /// <param name="coef"></param>
        private static void DAPBesAndButHPF(int order, double fc, double[] coef, int sel)
        {
            // Same section layout and damping tables as the low-pass builder, using the high-pass
            // helpers. c1 = k·tan(oc/2), that is k²/2, is passed to each. Example: fc/Fs = 0.25
            // gives k = 2 and c1 = 2.
            double oc, k, c1;
            double[] potant = new double[4];
            oc = 2.0 * CurveHead.Pi * fc / CurveHead.Fs;
            k = 2.0 * Math.Tan(oc / 2.0);
            c1 = k * Math.Tan(oc / 2.0);

            switch (order)
            {
                case 1:
                    GeneralHPF1stOrder(k, c1, 1.0, coef, 0);
                    break;
                case 2:
                    if (sel == 0)
                        potant[0] = 1.41421356237309;//=√2
                    else
                        potant[0] = 1.73205080756888;//=√3

                    GeneralHPF2ndOrder(k, c1, potant[0], coef, 0);
                    break;
                case 3:
                    if (sel == 0)
                    {
                        potant[0] = 1.0;//1st stage
                        potant[1] = 1.0;//2nd stage
                    }
                    else
                    {
                        potant[0] = 1.49128077169616;//1st stage
                        potant[1] = 0.94160002653321;//2nd stage
                    }
                    GeneralHPF2ndOrder(k, c1, potant[0], coef, 0);
                    GeneralHPF1stOrder(k, c1, potant[1], coef, 5);
                    break;
                case 4:
                    if (sel == 0)
                    {
                        potant[0] = 0.76536686473018;//=√((2 - (√2))
                        potant[1] = 1.84775906502257;//=√((2 + (√2))
                    }
                    else
                    {
                        potant[0] = 1.31442234334377;
                        potant[1] = 1.80951759357649;
                    }
                    GeneralHPF2ndOrder(k, c1, potant[0], coef, 0);
                    GeneralHPF2ndOrder(k, c1, potant[1], coef, 5);
                    break;
                case 5:
                    if (sel == 0)
                    {
                        potant[0] = 0.618033988749893;//=(√5 - 1)/2
                        potant[1] = 1.61803398874989;//=(√5 + 1)/2
                        potant[2] = 1.0;
                    }
                    else
                    {
                        potant[0] = 1.7031072387376;

                        potant[1] = 1.18115188922384;

                        potant[2] = 0.92644207738776;

                    }
                    GeneralHPF2ndOrder(k, c1, potant[0], coef, 0);
                    GeneralHPF2ndOrder(k, c1, potant[1], coef, 5);
                    GeneralHPF1stOrder(k, c1, potant[2], coef, 10);
                    break;
                case 6:
                    if (sel == 0)
                    {
                        potant[0] = 0.51763809020504;// = 2 * sin(  π/ (2*6) )

                        potant[1] = 1.41421356237309;// = 2 * sin(3π/ (2*6))

                        potant[2] = 1.93185165257814;// = 2 * sin(5π/ (2*6)) 
                    }
                    else
                    {
                        potant[0] = 1.81878136609445;

                        potant[1] = 1.59930837166566;

                        potant[2] = 1.07710536333862;

                    }
                    GeneralHPF2ndOrder(k, c1, potant[0], coef, 0);
                    GeneralHPF2ndOrder(k, c1, potant[1], coef, 5);
                    GeneralHPF2ndOrder(k, c1, potant[2], coef, 10);
                    break;
                case 7:
                    if (sel == 0)
                    {
                        potant[0] = 0.44504186791263;// = 2 * sin(  π/ (2*7) )
                        potant[1] = 1.24697960371747;// = 2 * sin(3π/ (2*7)) 
                        potant[2] = 1.80193773580484;// = 2 * sin(5π/ (2*7)) 
                        potant[3] = 1.0;
                    }
                    else
                    {
                        potant[0] = 1.76000586830467;

                        potant[1] = 1.50547108681864;

                        potant[2] = 0.993383451334464;

                        potant[3] = 0.919487155649029;
                    }
                    GeneralHPF2ndOrder(k, c1, potant[0], coef, 0);
                    GeneralHPF2ndOrder(k, c1, potant[1], coef, 5);
                    GeneralHPF2ndOrder(k, c1, potant[2], coef, 10);
                    GeneralHPF1stOrder(k, c1, potant[3], coef, 15);
                    break;
                case 8:
                    if (sel == 0)
                    {

                        potant[0] = 0.39018064403226;// = 2 * sin(  π/ (2*8) )

                        potant[1] = 1.1111404660392;// = 2 * sin(3π/ (2*8)) 

                        potant[2] = 1.66293922460509;// = 2 * sin(5π/ (2*8))

                        potant[3] = 1.96157056080646;// = 2 * sin(7π/ (2*8)) 

                    }
                    else
                    {
                        potant[0] = 1.81936630933058;

                        potant[1] = 1.69465016047187;

                        potant[2] = 1.42227636169708;

                        potant[3] = 0.92434808250642;
                    }
                    GeneralHPF2ndOrder(k, c1, potant[0], coef, 0);
                    GeneralHPF2ndOrder(k, c1, potant[1], coef, 5);
                    GeneralHPF2ndOrder(k, c1, potant[2], coef, 10);
                    GeneralHPF2ndOrder(k, c1, potant[3], coef, 15);
                    break;
            }
        }

        /// <summary>
        /// Generate Linkwitz/Riley LPF
        /// </summary>
        /// <param name="fc">Cut-off frequency. 20 to 20000</param>
        /// <param name="coef"></param>
        private static void DAPLinkwitzLPF(int order, double fc, double[] coef)
        {
            // Orders 2, 4 and 8 build a set of sections and copy it, so each section appears twice
            // and the power gain is the square of the single set's. Orders 3, 5, 6 and 7 build
            // distinct sections without copying. Only orders 2 to 8 write anything.
            double oc, k;
            double[] potant = new double[4];
            oc = 2.0 * CurveHead.Pi * fc / CurveHead.Fs;
            k = 2.0 * Math.Tan(oc / 2.0);

            switch (order)
            {
                case 2:
                    GeneralLPF1stOrder(k, 1.0, coef, 0);

                    // Copies section 0 into slot 1, so HlpCurve's order = 2 evaluates the same
                    // 1st-order section twice: -3 dB each, -6 dB at fc.
                    for (int i = 0; i < 5; i++)
                        coef[i + 5] = coef[i + 0];

                    break;
                case 3:

                    potant[0] = 1.41421356237309;//order2,Linkwitz
                    potant[1] = 1.0;//order1
                    GeneralLPF2ndOrder(k, potant[0], coef, 0);
                    GeneralLPF1stOrder(k, potant[1], coef, 5);
                    break;
                case 4:
                    potant[0] = 1.41421356237309;//order2,Linkwitz

                    GeneralLPF2ndOrder(k, potant[0], coef, 0);
                    // Repeats the √2 section. Its 0.5 power ratio at fc becomes 0.25, or -6 dB.
                    for (int i = 0; i < 5; i++)
                        coef[i + 5] = coef[i + 0];

                    break;
                case 5:
                    potant[0] = 0.76536686473018;//order2,Linkwitz
                    potant[1] = 1.84775906502257;//order2,Linkwitz
                    potant[2] = 1.0;//order1
                    GeneralLPF2ndOrder(k, potant[0], coef, 0);
                    GeneralLPF2ndOrder(k, potant[1], coef, 5);
                    GeneralLPF1stOrder(k, potant[2], coef, 10);
                    break;
                case 6:
                    potant[0] = 0.76536686473018;//order2,Linkwitz
                    potant[1] = 1.84775906502257;//order2,Linkwitz
                    potant[2] = 1.41421356237309;//order2,Linkwitz
                    GeneralLPF2ndOrder(k, potant[0], coef, 0);
                    GeneralLPF2ndOrder(k, potant[1], coef, 5);
                    GeneralLPF2ndOrder(k, potant[2], coef, 10);
                    break;
                case 7:
                    potant[0] = 0.51763809020504;// = 2 * sin(  π/ (2*6) )
                    potant[1] = 1.41421356237309;// = 2 * sin(3π/ (2*6))
                    potant[2] = 1.93185165257814;// = 2 * sin(5π/ (2*6)) 
                    potant[3] = 1.0;
                    GeneralLPF2ndOrder(k, potant[0], coef, 0);
                    GeneralLPF2ndOrder(k, potant[1], coef, 5);
                    GeneralLPF2ndOrder(k, potant[2], coef, 10);
                    GeneralLPF1stOrder(k, potant[3], coef, 15);
                    break;
                case 8:
                    potant[0] = 0.76536686473018;//order2,Linkwitz
                    potant[1] = 1.84775906502257;//order2,Linkwitz

                    GeneralLPF2ndOrder(k, potant[0], coef, 0);
                    GeneralLPF2ndOrder(k, potant[1], coef, 5);
                    for (int i = 0; i < 5; i++)
                    {
                        // Slots 0 and 1 are copied into 2 and 3, squaring the two-section set
                        // built from the two damping values above.
                        coef[i + 10] = coef[i + 0];
                        coef[i + 15] = coef[i + 5];
                    }
                    break;
            }
        }

        /// <summary>
        /// Generate Linkwitz/Riley HPF
        /// </summary>
        /// <param name="fc">Cut-off frequency. 20 to 20000</param>
        /// <param name="coef"></param>
        private static void DAPLinkwitzHPF(int order, double fc, double[] coef)
        {
            // Mirrors the Linkwitz low-pass builder with the high-pass helpers and c1 =
            // k·tan(oc/2); the same orders copy sections.
            double oc, k, c1;
            double[] potant = new double[4];
            oc = 2.0 * CurveHead.Pi * fc / CurveHead.Fs;
            k = 2.0 * Math.Tan(oc / 2.0);
            c1 = k * Math.Tan(oc / 2.0);

            switch (order)
            {
                case 2:
                    GeneralHPF1stOrder(k, c1, 1.0, coef, 0);
                    // Two identical 1st-order high-pass sections, which HlpCurve evaluates with
                    // order = 2.
                    for (int i = 0; i < 5; i++)
                        coef[i + 5] = coef[i + 0];

                    break;
                case 3:
                    potant[0] = 1.41421356237309;//order2,Linkwitz
                    potant[1] = 1.0;//order1

                    GeneralHPF2ndOrder(k, c1, potant[0], coef, 0);
                    GeneralHPF1stOrder(k, c1, potant[1], coef, 5);
                    break;
                case 4:
                    potant[0] = 1.41421356237309;//order2,Linkwitz

                    GeneralHPF2ndOrder(k, c1, potant[0], coef, 0);

                    for (int i = 0; i < 5; i++)
                        coef[i + 5] = coef[i + 0];

                    break;
                case 5:
                    potant[0] = 0.76536686473018;//order2,Linkwitz
                    potant[1] = 1.84775906502257;//order2,Linkwitz
                    potant[2] = 1.0;//order1

                    GeneralHPF2ndOrder(k, c1, potant[0], coef, 0);
                    GeneralHPF2ndOrder(k, c1, potant[1], coef, 5);
                    GeneralHPF1stOrder(k, c1, potant[2], coef, 10);
                    break;
                case 6:
                    potant[0] = 0.76536686473018;//order2,Linkwitz
                    potant[1] = 1.84775906502257;//order2,Linkwitz
                    potant[2] = 1.41421356237309;//order2,Linkwitz

                    GeneralHPF2ndOrder(k, c1, potant[0], coef, 0);
                    GeneralHPF2ndOrder(k, c1, potant[1], coef, 5);
                    GeneralHPF2ndOrder(k, c1, potant[2], coef, 10);
                    break;
                case 7:
                    potant[0] = 0.51763809020504;// = 2 * sin(  π/ (2*6) )
                    potant[1] = 1.41421356237309;// = 2 * sin(3π/ (2*6))
                    potant[2] = 1.93185165257814;// = 2 * sin(5π/ (2*6)) 
                    potant[3] = 1.0;
                    GeneralHPF2ndOrder(k, c1, potant[0], coef, 0);
                    GeneralHPF2ndOrder(k, c1, potant[1], coef, 5);
                    GeneralHPF2ndOrder(k, c1, potant[2], coef, 10);
                    GeneralHPF1stOrder(k, c1, potant[3], coef, 15);
                    break;
                case 8:
                    potant[0] = 0.76536686473018;//order2,Linkwitz
                    potant[1] = 1.84775906502257;//order2,Linkwitz

                    GeneralHPF2ndOrder(k, c1, potant[0], coef, 0);
                    GeneralHPF2ndOrder(k, c1, potant[1], coef, 5);
                    for (int i = 0; i < 5; i++)
                    {
                        // Repeats slots 0 and 1 into 2 and 3, so all four sections HlpCurve
                        // evaluates are filled.
                        coef[i + 10] = coef[i + 0];
                        coef[i + 15] = coef[i + 5];
                    }
                    break;
            }
        }
    }
}
