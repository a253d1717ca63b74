/*
 * Tests the spectrum classes. Most tests use five samples of t³ or t² from 400 to 440 nm, so the
 * expected value at any wavelength can be worked out by hand. Each check runs both on evenly
 * spaced samples and on the same samples with listed wavelengths, and the two must agree. Mode
 * setters take plain ints, and a refused setting or evaluation is checked through its ErrCode.
 */
using ObnoRio;
using Xunit;

namespace ObnoRio.Tests
{
    public class SpectrumTests
    {
        // t³ with t = (wavelength - 400) / 10.
        static readonly double[] s_Cubic = { 0.0, 1.0, 8.0, 27.0, 64.0 };

        [Fact]
        public void ValuesStringsAndListedWavelengthsGiveOneSpectrum()
        {
            ChartSpectrum byValues = new ChartSpectrum(s_Cubic, 400.0, 10.0, "values");
            // "8,0" is read as 8, so these strings equal s_Cubic.
            ChartSpectrum byStrings = new ChartSpectrum(new[] { "0", "1.0", "8,0", "27", "64.0" }, 400.0, 10.0, "strings");
            ChartSpectrum byListed = new ChartSpectrum(s_Cubic, new[] { 400.0, 410.0, 420.0, 430.0, 440.0 }, "listed");
            // 400 is a sample, while 415 and 437.5 lie between samples, so the default
            // interpolation is compared as well.
            foreach (double wl in new[] { 400.0, 415.0, 437.5 })
            {
                Assert.Equal(byValues.Value(wl), byStrings.Value(wl), 9);
                Assert.Equal(byValues.Value(wl), byListed.Value(wl), 9);
            }
            Assert.Equal("strings", byStrings.Name());
        }

        [Fact]
        public void StringsReadDotAndCommaAsDecimalSeparator()
        {
            // Four values are accepted here and three are refused below, so four is the smallest
            // count for evenly spaced values.
            ChartSpectrum cs = new ChartSpectrum(new[] { "1.5", "1,5", "2", "3" }, 400.0, 10.0, "s");
            Assert.Equal(1.5, cs.Value(400.0), 12);
            Assert.Equal(1.5, cs.Value(410.0), 12);
            Check.Throws(ErrCode.StringIsNotADouble, () => new ChartSpectrum(new[] { "1", "x", "2", "3" }, 400.0, 10.0, "s"));
        }

        [Fact]
        public void TooFewOrMismatchedValuesAreRejected()
        {
            Check.Throws(ErrCode.SpectrumArrayTooSmall, () => new ChartSpectrum(new[] { 1.0, 2.0, 3.0 }, 400.0, 10.0, "v"));
            Check.Throws(ErrCode.SpectrumArrayTooSmall, () => new ChartSpectrum(new[] { 1.0 }, new[] { 400.0 }, "l"));
            // Different lengths are reported as DifferentArraySizes rather than as too small, even
            // though one array holds a single value.
            Check.Throws(ErrCode.DifferentArraySizes, () => new ChartSpectrum(new[] { 1.0, 2.0 }, new[] { 400.0 }, "l"));
        }

        [Fact]
        public void InterpolationModes()
        {
            foreach (ChartSpectrum cs in new[] { new ChartSpectrum(s_Cubic, 400.0, 10.0, "even"),
                                                 new ChartSpectrum(s_Cubic, new[] { 400.0, 410.0, 420.0, 430.0, 440.0 }, "listed") })
            {
                cs.SetInterpolation((int)interExtraModes.Zero);
                // Zero takes the nearest sample: 414 is nearer 410 (value 1), and 416 is nearer
                // 420 (value 8).
                Assert.Equal(1.0, cs.Value(414.0));
                Assert.Equal(8.0, cs.Value(416.0));
                cs.SetInterpolation((int)interExtraModes.Linear);
                // Halfway between 1 and 8.
                Assert.Equal(4.5, cs.Value(415.0), 12);
                // A cubic spline through the values of a cubic gives the cubic back.
                cs.SetInterpolation((int)interExtraModes.Cubic);
                // t = 1.5 gives 1.5³ = 3.375, and t = 3.5 gives 42.875.
                Assert.Equal(3.375, cs.Value(415.0), 9);
                Assert.Equal(42.875, cs.Value(435.0), 9);
                // Constant holds the value of the point at or below the position.
                cs.SetInterpolation((int)interExtraModes.Constant);
                // 416 keeps the value 1 from 410, and 420 is a sample itself.
                Assert.Equal(1.0, cs.Value(416.0));
                Assert.Equal(8.0, cs.Value(420.0));
                Check.Throws(ErrCode.IllegalInterpolation, () => cs.SetInterpolation(4));
            }
        }

        [Fact]
        public void ExtrapolationModes()
        {
            foreach (ChartSpectrum cs in new[] { new ChartSpectrum(s_Cubic, 400.0, 10.0, "even"),
                                                 new ChartSpectrum(s_Cubic, new[] { 400.0, 410.0, 420.0, 430.0, 440.0 }, "listed") })
            {
                // Outside the samples the default gives 0.
                Assert.Equal(0.0, cs.Value(450.0));
                cs.SetExtrapolation((int)interExtraModes.Linear);
                // The last segment rises 37 per 10 nm, so 450 gives 64 + 37 = 101. The first
                // segment rises 1, so 390 gives 0 − 1 = −1.
                Assert.Equal(101.0, cs.Value(450.0), 12);
                Assert.Equal(-1.0, cs.Value(390.0), 12);
                cs.SetExtrapolation((int)interExtraModes.Constant);
                // The last sample, 64, is held.
                Assert.Equal(64.0, cs.Value(450.0));
                Check.Throws(ErrCode.IllegalExtrapolation, () => cs.SetExtrapolation(-1));
            }
        }

        [Fact]
        public void LowPassModes()
        {
            // A single peak under a Gaussian of width 10 on a 10 nm grid: 1 / (1 + 2/e + 2/e⁴).
            double[] peak = { 0, 0, 0, 1, 0, 0, 0 };
            double[] wls = { 400.0, 410.0, 420.0, 430.0, 440.0, 450.0, 460.0 };
            double[] square = { 0, 1, 4, 9, 16, 25, 36 };
            foreach (bool listed in new[] { false, true })
            {
                ChartSpectrum gauss = listed ? new ChartSpectrum(peak, wls, "g") : new ChartSpectrum(peak, 400.0, 10.0, "g");
                gauss.SetLowPass((int)lowPassModes.InfiniteGaussian);
                gauss.SetLowPassWidth(10.0);
                // 1 + 2/e + 2/e⁴ ≈ 1 + 0.7358 + 0.0366 = 1.7724, and 1/1.7724 ≈ 0.56421.
                Assert.Equal(0.5642099, gauss.Value(430.0), 6);
                // Narrow: only the peak, 1 nm above, carries weight.
                gauss.SetLowPassWidth(3.0);
                Assert.Equal(1.0, gauss.Value(429.0), 12);

                // A parabola fitted to the values of a parabola gives the parabola back.
                ChartSpectrum parabolic = listed ? new ChartSpectrum(square, wls, "p") : new ChartSpectrum(square, 400.0, 10.0, "p");
                parabolic.SetLowPass((int)lowPassModes.TruncatedParabolic);
                parabolic.SetLowPassWidth(30.0);
                // t = 2.5 gives 2.5² = 6.25.
                Assert.Equal(6.25, parabolic.Value(425.0), 6);
                parabolic.SetLowPassWidth(15.0);
                // SetLowPassWidth accepts a width of 15, which only fails once a value is asked
                // for.
                Check.Throws(ErrCode.LowPassWitdhTooSmall, () => parabolic.Value(425.0));
            }
            ChartSpectrum cs = new ChartSpectrum(peak, 400.0, 10.0, "g");
            Check.Throws(ErrCode.IllegalLowPassParam, () => cs.SetLowPass(3));
            // A wrong mode and a zero width, by contrast, are refused as soon as they are set.
            Check.Throws(ErrCode.IllegalLowPassParam, () => cs.SetLowPassWidth(0.0));
        }

        [Fact]
        public void ExponentAndIntegral()
        {
            ChartSpectrum cs = new ChartSpectrum(new[] { 1.0, 2.0, 4.0, 8.0 }, 400.0, 10.0, "v");
            cs.SetExponent(2.0);
            // The value at 420, which is 4, is squared.
            Assert.Equal(16.0, cs.Value(420.0), 9);
            // The integral is the trapezoid rule over the stored values, without the exponent.
            Assert.Equal(105.0, cs.Integral(), 12);
            // With the 20 nm gap: 10 · 1.5 + 20 · 3 + 10 · 6 = 15 + 60 + 60 = 135.
            Assert.Equal(135.0, new ChartSpectrum(new[] { 1.0, 2.0, 4.0, 8.0 }, new[] { 400.0, 410.0, 430.0, 440.0 }, "l").Integral(), 12);
        }

        [Fact]
        public void BlackBodyPeaksWhereWienSays()
        {
            // λmax = 2.8978e-3 m·K / T, 579.6 nm at 5000 K.
            BlackBodySpectrum bb = new BlackBodySpectrum(5000.0);
            Assert.True(bb.Value(579.0) > bb.Value(570.0) && bb.Value(579.0) > bb.Value(590.0));
            bb.SetTemperature(2500.0);
            // 2.8978e-3 / 2500 = 1.159e-6 m lies beyond the visible range, and the spectrum still
            // gives values there.
            Assert.True(bb.Value(1159.0) > bb.Value(1150.0) && bb.Value(1159.0) > bb.Value(1170.0));
        }

        [Fact]
        public void DaylightFollowsTheCIETableAndItsRange()
        {
            Spectrum d65 = new StandardIlluminant(StandardIlluminantType.StandardIlluminant_D65).Spectrum();
            DaylightSpectrum daylight = new DaylightSpectrum(6504.0);
            foreach (double wl in new[] { 400.0, 460.0, 560.0, 620.0 })
                Assert.Equal(d65.Value(wl), daylight.Value(wl), 1);
            // 25000 K is accepted, while 3999 K and 25001 K are refused by the setter and the
            // constructor alike.
            daylight.SetTemperature(25000.0);
            Check.Throws(ErrCode.IllegalColorTemperature, () => daylight.SetTemperature(3999.0));
            Check.Throws(ErrCode.IllegalColorTemperature, () => new DaylightSpectrum(25001.0));
        }

        [Fact]
        public void ChainShiftAndVectors()
        {
            ChartSpectrum cs = new ChartSpectrum(new[] { 1.0, 2.0, 4.0, 8.0 }, 400.0, 10.0, "v");
            cs.SetInterpolation((int)interExtraModes.Linear);
            ChainOfSpectren chain = new ChainOfSpectren();
            // An empty chain gives 1 everywhere, as an empty product would.
            Assert.Equal(1.0, chain.Value(500.0));
            chain.AddSpectrum(new ConstSpectrum(3.0));
            chain.AddSpectrum(cs);
            // The chain multiplies the constant by the linear value: 3 · 3 = 9, since 415 lies
            // halfway between 2 and 4.
            Assert.Equal(9.0, chain.Value(415.0), 12);
            // Vector(400, 10, 3) samples 400, 410 and 420, giving 3 · 1, 3 · 2 and 3 · 4.
            Assert.Equal(new[] { 3.0, 6.0, 12.0 }, chain.Vector(400.0, 10.0, 3));
            // The listed wavelengths keep their given order: 3 · 8 at 430, then 3 · 1.5 at 405.
            Assert.Equal(new[] { 24.0, 4.5 }, chain.VectorFromWavelenArray(new[] { 430.0, 405.0 }));

            // A positive shift moves the spectrum to longer wavelengths.
            chain.SetWlShift(10.0);
            // Shifted by 10 nm, 420 reads the unshifted value at 410: 3 · 2 = 6.
            Assert.Equal(6.0, chain.Value(420.0), 12);
        }

        [Fact]
        public void DistributionTemperatureOfA()
        {
            Spectrum a = new StandardIlluminant(StandardIlluminantType.StandardIlluminant_A).Spectrum();
            // Illuminant A follows a Planckian radiator near 2856 K.
            Assert.InRange(a.DistributionTemperature(), 2846.0, 2866.0);
        }

        [Fact]
        public void F1PrimeOfTheYCurveIsZero()
        {
            YSpectrum y = new YSpectrum();
            Assert.Equal(0.0, y.F1Prime(ObserverType.CIE1931_2deg, 1, 0), 9);
            Assert.Equal(0.0, y.F1Prime(ObserverType.CIE1931_2deg, 1, 1), 9);
            Assert.True(y.F1Prime(ObserverType.CIE1931_2deg, 0, 1) > 0.0);
            Check.Throws(ErrCode.IllegalIndex, () => y.F1Prime(ObserverType.CIE1931_2deg, 5, 0));

            // A flat spectrum: f1' = sum |K1 - V| / sum V, with K1 the mean of V over 380..780 nm.
            double sumV = 0.0, dev = 0.0;
            for (int i = 380; i <= 780; i++) sumV += y.Value(i);
            for (int i = 380; i <= 780; i++) dev += System.Math.Abs(sumV / 400.0 - y.Value(i));
            Assert.Equal(dev / sumV, new ConstSpectrum(1.0).F1Prime(ObserverType.CIE1931_2deg, 1, 0), 2);
        }
    }
}
