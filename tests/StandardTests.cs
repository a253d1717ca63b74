/*
 * Holds Check.Throws, which the other test classes use. It also tests the tabulated standard data:
 * illuminant white points, the CCT and Ra of known sources, observers that have data, and the
 * paths that throw where data is absent.
 */
using System;
using ObnoRio;
using Xunit;

namespace ObnoRio.Tests
{
    static class Check
    {
        public static void Throws(ErrCode code, Action action)
        {
            // Assert.Throws passes only for ErrException itself, not for a type derived from it,
            // and the code of the caught exception must then equal the expected one.
            Assert.Equal(code, Assert.Throws<ErrException>(action).GetErrcode());
        }
    }

    public class StandardTests
    {
        [Fact]
        public void IlluminantSpectraGiveTheirWhitePoints()
        {
            for (int i = 0; i < StandardIlluminant.Number(); i++)
            {
                StandardIlluminant si = new StandardIlluminant(StandardIlluminant.TypeByIndex(i));
                // Xe has no spectrum; its Spectrum() throws, as tested below.
                if (si.Name() == "Xe")
                    continue;
                double X, Y, Z, Xn, Yn, Zn;
                si.Spectrum().XYZ(ObserverType.CIE1931_2deg, out X, out Y, out Z);
                si.XYZ(out Xn, out Yn, out Zn);
                // The XYZ of the spectrum is scaled to Y = 100 before it is compared with the
                // tabulated white point, within 0.1.
                Assert.True(Math.Abs(100.0 * X / Y - Xn) < 0.1, si.Name() + " X " + 100.0 * X / Y);
                Assert.True(Math.Abs(100.0 * Z / Y - Zn) < 0.1, si.Name() + " Z " + 100.0 * Z / Y);
            }
        }

        [Fact]
        public void CorrelatedColourTemperatureOfAAndD65()
        {
            Spectrum a = new StandardIlluminant(StandardIlluminantType.StandardIlluminant_A).Spectrum();
            Assert.InRange(a.CCT(ObserverType.CIE1931_2deg), 2854.0, 2858.0);
            Assert.InRange(new DaylightSpectrum(6504).CCT(ObserverType.CIE1931_2deg), 6499.0, 6509.0);
        }

        [Fact]
        public void ColourRenderingIndexOfF2AndA()
        {
            // F2 scores about 64. A scores 100, because its reference for Ra is a Planckian
            // radiator of the same CCT, which A itself is.
            Assert.InRange(new StandardIlluminant(StandardIlluminantType.StandardIlluminant_F2).Spectrum().CRI_Ra(), 63.0, 65.0);
            Assert.InRange(new StandardIlluminant(StandardIlluminantType.StandardIlluminant_A).Spectrum().CRI_Ra(), 99.9, 100.1);
        }

        [Fact]
        public void PathsWithoutDataThrowTheirErrCode()
        {
            Check.Throws(ErrCode.IllegalStandardIlluminant, () => new StandardIlluminant(StandardIlluminantType.StandardIlluminant_Xe).Spectrum());
            double X, Y, Z;
            // These observers have no data, so XYZ throws for them.
            foreach (ObserverType o in new[] { ObserverType.CIE2006_UP_2deg, ObserverType.CIE2006_TUIL_2deg, ObserverType.CIE2006_TUIL_10deg })
                Check.Throws(ErrCode.IllegalObserver, () => new ConstSpectrum(1.0).XYZ(o, out X, out Y, out Z));
            // 14 and -1 lie just outside the test colour indices.
            Check.Throws(ErrCode.IllegalIndex, () => new CRITestColor(14));
            Check.Throws(ErrCode.IllegalIndex, () => new CRITestColor(-1));
        }

        [Fact]
        public void ObserversWithDataHaveTheirWhiteOnTheLocusNearD65()
        {
            // Each observer gets its own Planckian locus: D65 lies within 0.01 of it.
            foreach (ObserverType o in new[] { ObserverType.CIE1964_10deg, ObserverType.CIE2006_2deg, ObserverType.CIE2006_10deg })
            {
                double X, Y, Z, cct, duv;
                new DaylightSpectrum(6504).XYZ(o, out X, out Y, out Z);
                ColorConversion cc = new ColorConversion();
                cc.SetObserver(o);
                cc.XYZ_CCTDUV(X, Y, Z, out cct, out duv);
                Assert.InRange(cct, 6400.0, 6550.0);
                Assert.InRange(duv, -0.01, 0.01);
            }
        }
    }
}
