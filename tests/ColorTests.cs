/*
 * Checks ColorConversion, ColorSpace, Horseshoe and MacAdamEllipse. Most tests convert a colour
 * one way and back and expect the input again, or compare results with chromaticities of standard
 * whites worked out by hand. Error cases go through Check.Throws, which asserts the ErrCode
 * carried by the ErrException. State lives only inside each converter object, such as the
 * reference colour set with SetRefColor or the destination set on a ColorSpace.
 */
using System;
using ObnoRio;
using Xunit;

namespace ObnoRio.Tests
{
    public class ColorTests
    {
        /// <summary>
        /// Shape shared by every three-in, three-out conversion, so method groups such as
        /// cc.XYZ_Luv can be passed straight to AssertRoundTrip.
        /// </summary>
        delegate void Conversion(double a, double b, double c, out double x, out double y, out double z);

        /// <summary>
        /// The tolerance per component is 1e-4 relative plus 1e-9 absolute. For an input of 40 the
        /// result may stray by 0.004, and for an input of 0 only the absolute term remains.
        /// </summary>
        static void AssertRoundTrip(Conversion forward, Conversion back, double a, double b, double c)
        {
            double x, y, z, a2, b2, c2;
            forward(a, b, c, out x, out y, out z);
            back(x, y, z, out a2, out b2, out c2);
            // L* below 8 is inverted with 903.3, which the forward branch gives as 116 · 7.787.
            Assert.True(Math.Abs(a2 - a) < 1e-4 * Math.Abs(a) + 1e-9, a + " -> " + a2);
            Assert.True(Math.Abs(b2 - b) < 1e-4 * Math.Abs(b) + 1e-9, b + " -> " + b2);
            Assert.True(Math.Abs(c2 - c) < 1e-4 * Math.Abs(c) + 1e-9, c + " -> " + c2);
        }

        [Fact]
        public void EachConversionWithAnInverseBringsItsInputBack()
        {
            ColorConversion cc = new ColorConversion();
            // Each triple is used as XYZ for the colorimetric pairs and as RGB for the HSV and HSI
            // pairs; the third is far smaller than the others.
            foreach (double[] xyz in new[] { new[] { 30.0, 40.0, 20.0 }, new[] { 40.0, 20.0, 50.0 }, new[] { 0.5, 0.6, 0.7 } })
            {
                double X = xyz[0], Y = xyz[1], Z = xyz[2];
                AssertRoundTrip(cc.XYZ_Lxy, cc.Lxy_XYZ, X, Y, Z);
                AssertRoundTrip(cc.XYZ_Luv, cc.Luv_XYZ, X, Y, Z);
                AssertRoundTrip(cc.XYZ_Lu_v_, cc.Lu_v__XYZ, X, Y, Z);
                AssertRoundTrip(cc.XYZ_Lsusvs, cc.Lsusvs_XYZ, X, Y, Z);
                AssertRoundTrip(cc.XYZ_Lsasbs, cc.Lsasbs_XYZ, X, Y, Z);
                AssertRoundTrip(cc.XYZ_RGB, cc.RGB_XYZ, X, Y, Z);
                AssertRoundTrip(cc.XYZ_SRGB, cc.SRGB_XYZ, X, Y, Z);
                AssertRoundTrip(cc.XYZ_EBURGB, cc.EBURGB_XYZ, X, Y, Z);
                AssertRoundTrip(cc.XYZ_UserRGB, cc.UserRGB_XYZ, X, Y, Z);
                AssertRoundTrip(cc.XYZ_Lrg, cc.Lrg_XYZ, X, Y, Z);
                AssertRoundTrip(cc.XYZ_LWS, cc.LWS_XYZ, X, Y, Z);
                AssertRoundTrip(cc.RGB_HSV, cc.HSV_RGB, X, Y, Z);
                AssertRoundTrip(cc.RGB_HSI, cc.HSI_RGB, X, Y, Z);
            }
            // Near the Planckian locus, where CCT and DUV are defined.
            AssertRoundTrip(cc.XYZ_LCCTDUV, cc.LCCTDUV_XYZ, 85.0, 90.0, 100.0);
            // x = 110/240 ≈ 0.458 and y = 100/240 ≈ 0.417 is a warm white close to illuminant A,
            // while the first triple gives x ≈ 0.309, y ≈ 0.327, near daylight.
            AssertRoundTrip(cc.XYZ_LCCTDUV, cc.LCCTDUV_XYZ, 110.0, 100.0, 30.0);
        }

        [Fact]
        public void KnownValues()
        {
            ColorConversion cc = new ColorConversion();
            double a, b, c;
            // D65 white point: x = 95.04 / (95.04 + 100 + 108.88) = 95.04 / 303.92 ≈ 0.3127 and y
            // = 100 / 303.92 ≈ 0.3290.
            cc.XYZ_xy(95.04, 100.0, 108.88, out a, out b);
            Assert.Equal(0.3127, a, 4);
            Assert.Equal(0.3290, b, 4);
            // The denominator is X + 15Y + 3Z = 1921.68, so u = 4X / 1921.68 ≈ 0.1978 and v = 6Y /
            // 1921.68 ≈ 0.3122.
            cc.XYZ_uv(95.04, 100.0, 108.88, out a, out b);
            Assert.Equal(0.1978, a, 4);
            Assert.Equal(0.3122, b, 4);
            cc.XYZ_u_v_(95.04, 100.0, 108.88, out a, out b);
            Assert.Equal(0.4683, b, 4);
            // The reference white (D65) is L* = 100 and achromatic; Y/Yn = 0.18 gives L* 49.5.
            cc.XYZ_Lsasbs(95.04, 100.0, 108.88, out a, out b, out c);
            Assert.Equal(new[] { 100.0, 0.0, 0.0 }, new[] { Math.Round(a, 6), Math.Round(b, 6), Math.Round(c, 6) });
            cc.XYZ_Lsusvs(95.04 * 0.18, 18.0, 108.88 * 0.18, out a, out b, out c);
            // 116 · 0.18^(1/3) − 16 = 116 · 0.5646 − 16 ≈ 49.5.
            Assert.Equal(49.5, a, 1);
            // D65 is white in sRGB and EBU RGB.
            cc.XYZ_SRGB(0.9505, 1.0, 1.089, out a, out b, out c);
            Assert.Equal(new[] { 1.0, 1.0, 1.0 }, new[] { Math.Round(a, 2), Math.Round(b, 2), Math.Round(c, 2) });
            cc.XYZ_EBURGB(0.9505, 1.0, 1.089, out a, out b, out c);
            Assert.Equal(new[] { 1.0, 1.0, 1.0 }, new[] { Math.Round(a, 2), Math.Round(b, 2), Math.Round(c, 2) });
            // Equal-energy white has r = g = 1/3.
            cc.XYZ_rg(1.0, 1.0, 1.0, out a, out b);
            Assert.Equal(1.0 / 3.0, a, 4);
            Assert.Equal(1.0 / 3.0, b, 4);
            // Hue = 60° · (G − B) / (max − min) = 60 · 0.5 / 1 = 30° when red is the largest
            // component.
            cc.RGB_HSV(1.0, 0.5, 0.0, out a, out b, out c);
            Assert.Equal(30.0, a, 9);
            cc.RGB_HSI(0.0, 0.0, 1.0, out a, out b, out c);
            Assert.Equal(240.0, a, 9);
            cc.XYZ_CCTDUV(95.04, 100.0, 108.88, out a, out b);
            // About 6504 K; D65 lies slightly above the Planckian locus, so its DUV is positive.
            Assert.InRange(a, 6499.0, 6509.0);
            Assert.InRange(b, 0.002, 0.004);
            // These are illuminant A's tristimulus values, whose CCT is close to 2856 K.
            cc.XYZ_CCT(109.85, 100.0, 35.58, out a);
            Assert.InRange(a, 2854.0, 2858.0);
        }

        [Fact]
        public void DominantWavelengthAndSaturation()
        {
            ColorConversion cc = new ColorConversion();
            // The equal-energy white, x = y = 1/3, becomes the centre from which wavelength and
            // saturation are measured.
            cc.SetRefColor(StandardIlluminantType.StandardIlluminant_E);
            double w, s, x, y;
            // A point of the spectral locus has its own wavelength and a saturation of 100.
            XSpectrum xs = new XSpectrum();
            YSpectrum ys = new YSpectrum();
            ZSpectrum zs = new ZSpectrum();
            // The colour-matching functions at 520 nm are the tristimulus values of monochromatic
            // 520 nm light, which is a point on the spectral locus.
            cc.XYZ_WS(xs.Value(520.0), ys.Value(520.0), zs.Value(520.0), out w, out s);
            Assert.Equal(520.0, w, 1);
            Assert.Equal(100.0, s, 1);
            // The white itself has no hue.
            cc.kxky_WS(1.0 / 3.0, 1.0 / 3.0, out w, out s);
            Assert.Equal(0.0, s);
            // The purple side is given by the complementary wavelength, negative.
            cc.kxky_WS(0.4, 0.2, out w, out s);
            Assert.InRange(w, -570.0, -480.0);
            // Converting the negative wavelength and the saturation back must land on the same
            // point to 9 decimals.
            cc.WS_kxky(w, s, out x, out y);
            Assert.Equal(0.4, x, 9);
            Assert.Equal(0.2, y, 9);
            Check.Throws(ErrCode.IllegalWaveLength, () => cc.WS_kxky(300.0, 50.0, out x, out y));
        }

        [Fact]
        public void ConversionErrors()
        {
            ColorConversion cc = new ColorConversion();
            double a, b, c;
            // A negative component is refused. All zeros, on the next line, leave no chromaticity,
            // because the denominator is zero.
            Check.Throws(ErrCode.XYZIsOutOfLegalRange, () => cc.XYZ_xy(-1.0, 1.0, 1.0, out a, out b));
            Check.Throws(ErrCode.XYZIsOutOfLegalRange, () => cc.XYZ_uv(0.0, 0.0, 0.0, out a, out b));
            // Going back from x and y needs a division by y, so y = 0 is refused.
            Check.Throws(ErrCode.LittleYIsTooSmall, () => cc.Lxy_XYZ(1.0, 0.3, 0.0, out a, out b, out c));
            Check.Throws(ErrCode.IllegalRefColor, () => cc.SetRefColor_xy(0.0, 0.3));
            Check.Throws(ErrCode.IllegalCountOfCoeffs, () => cc.SetUserRGB_XYZ_Coeffs(new double[8]));
            // 900 K lies outside the temperatures CCTDUV_uv accepts, and pure Z, on the next line,
            // has no CCT.
            Check.Throws(ErrCode.IsNotValidColorTempCoord, () => cc.CCTDUV_uv(900.0, 0.0, out a, out b));
            Check.Throws(ErrCode.IsNotValidColorTempCoord, () => cc.XYZ_CCT(0.0, 0.0, 1.0, out a));
        }

        [Fact]
        public void ColorSpaceDestinationsRoundTrip()
        {
            ColorSpace cs = new ColorSpace();
            // Every destination type is tried, so a new enum member is covered without changing
            // the test.
            foreach (ColorSpace.COLSPA_TYPE type in Enum.GetValues(typeof(ColorSpace.COLSPA_TYPE)))
            {
                if (type == ColorSpace.COLSPA_TYPE.COLSPA_Cshsss_uv || type == ColorSpace.COLSPA_TYPE.COLSPA_Cshs_ab)
                {
                    // These two types are refused when set, and the loop moves on before any
                    // conversion.
                    Check.Throws(ErrCode.IllegalColorSpace, () => cs.SetDestination((int)type, 17.6965, 17.6965, 17.6965));
                    continue;
                }
                cs.SetDestination((int)type, 17.6965, 17.6965, 17.6965);
                double[] v = { 3.0, 7.0, 5.0, 2.0, 2.0, 9.0 };
                // The arrays are converted in place through ref, so the same arrays carry the
                // results into the way back.
                cs.FromCIERGB_DoubleVector(ref v);
                float[] f = { 3.0f, 7.0f, 5.0f };
                cs.FromCIERGB_FloatVector(ref f);
                // WST still converts from CIE RGB, but its way back throws NotImplemented.
                if (type == ColorSpace.COLSPA_TYPE.COLSPA_WST)
                {
                    Check.Throws(ErrCode.NotImplemented, () => cs.ToCIERGB_DoubleVector(ref v));
                    continue;
                }
                cs.ToCIERGB_DoubleVector(ref v);
                cs.ToCIERGB_FloatVector(ref f);
                for (int i = 0; i < 6; i++)
                    Assert.True(Math.Abs(v[i] - new[] { 3.0, 7.0, 5.0, 2.0, 2.0, 9.0 }[i]) < 1e-6, type + " " + i);
                for (int i = 0; i < 3; i++)
                    Assert.True(Math.Abs(f[i] - new[] { 3.0f, 7.0f, 5.0f }[i]) < 1e-3, type + " float " + i);
            }
            Check.Throws(ErrCode.IllegalColorSpace, () => cs.SetDestination(3, 17.6965, 17.6965, 17.6965));

            // After HSV, an RGB target converts XYZ as a new ColorSpace does.
            double r, g, b, r0, g0, b0;
            new ColorSpace().XYZ_RGB(0.3, 0.4, 0.5, out r0, out g0, out b0);
            cs.SetDestination((int)ColorSpace.COLSPA_TYPE.COLSPA_HSV, 17.6965, 17.6965, 17.6965);
            // Switching from HSV to CIE RGB must leave no trace: the result has to equal that of a
            // new ColorSpace exactly, not just within a tolerance.
            cs.SetDestination((int)ColorSpace.COLSPA_TYPE.COLSPA_CIE_RGB, 17.6965, 17.6965, 17.6965);
            cs.XYZ_RGB(0.3, 0.4, 0.5, out r, out g, out b);
            Assert.Equal(new[] { r0, g0, b0 }, new[] { r, g, b });
        }

        [Fact]
        public void HorseshoeHoldsWhiteAndNotWhatLiesOutside()
        {
            foreach (ObserverType o in new[] { ObserverType.CIE1931_2deg, ObserverType.CIE1964_10deg, ObserverType.CIE2006_2deg, ObserverType.CIE2006_10deg })
            {
                Horseshoe hs = new Horseshoe(o);
                Assert.True(hs.IsInside(0.3127, 0.3290), o.ToString());
                Assert.True(hs.IsInside(0.2, 0.6), o.ToString());
                // (0.1, 0.9) lies above the green part of the locus, (0.5, 0.1) lies below the
                // purple line, and (0.7, 0.4) has x + y = 1.1, so z = 1 − x − y would be negative.
                Assert.False(hs.IsInside(0.1, 0.9), o.ToString());
                Assert.False(hs.IsInside(0.5, 0.1), o.ToString());
                Assert.False(hs.IsInside(0.7, 0.4), o.ToString());
            }
        }

        [Fact]
        public void MacAdamEllipseGivesItsTableRow()
        {
            MacAdamEllipse observed = new MacAdamEllipse();
            // (0.305, 0.323) is a point of the table itself, so each type returns its row's values
            // exactly to 6 decimals.
            Assert.Equal(0.00230, observed.RadiusA(0.305, 0.323), 6);
            Assert.Equal(0.00090, observed.RadiusB(0.305, 0.323), 6);
            Assert.Equal(58.0, observed.Angle(0.305, 0.323), 6);
            MacAdamEllipse calculated = new MacAdamEllipse(MacAdamEllipseType.Calculated);
            Assert.Equal(0.00255, calculated.RadiusA(0.305, 0.323), 6);
            Assert.Equal(0.00068, calculated.RadiusB(0.305, 0.323), 6);
            Assert.Equal(57.2, calculated.Angle(0.305, 0.323), 6);
            // Type 2 is neither of the two types. The failed SetType leaves the ellipse without a
            // type, so the next query throws MacAdamEllipseNotInitialized even though the ellipse
            // was Calculated before.
            Check.Throws(ErrCode.IllegalMacAdamEllipseType, () => calculated.SetType((MacAdamEllipseType)2));
            Check.Throws(ErrCode.MacAdamEllipseNotInitialized, () => calculated.RadiusA(0.305, 0.323));
        }
    }
}
