/*
 * Tests SpectrumEvaluationWrapper, whose methods return an int error code and keep the results of
 * the last ProcessSpectrum for the getters. A measured illuminant A provides reference values for
 * XYZ, chromaticity, CCT, Ra and flux. The error test checks that a wrapper keeps working after a
 * failed call. ErrException is checked for the names and messages it builds.
 */
using System;
using ObnoRio;
using Xunit;

namespace ObnoRio.Tests
{
    public class WrapperTests
    {
        // Illuminant A (CIE 15:2004) as a measurement from 380 to 730 nm in 10 nm steps.
        static readonly double[] s_A =
        {
            9.7951, 12.0853, 14.708, 17.6753, 20.995, 24.6709, 28.7027, 33.0859, 37.8121, 42.8693,
            48.2423, 53.9132, 59.8611, 66.0635, 72.4959, 79.1326, 85.947, 92.912, 100.0, 107.184,
            114.436, 121.731, 129.043, 136.346, 143.618, 150.836, 157.979, 165.028, 171.963, 178.769,
            185.429, 191.931, 198.261, 204.409, 210.365, 216.12
        };

        /// <summary>
        /// Gives n wavelengths from 380 nm in 10 nm steps; 36 of them reach 730 nm, matching s_A.
        /// </summary>
        static double[] Wavelengths(int n)
        {
            double[] wl = new double[n];
            for (int i = 0; i < n; i++)
                wl[i] = 380.0 + 10.0 * i;
            return wl;
        }

        [Fact]
        public void EvaluatesAMeasuredSpectrum()
        {
            SpectrumEvaluationWrapper w = new SpectrumEvaluationWrapper();
            Assert.Equal(0, w.ProcessSpectrum(s_A, Wavelengths(36)));
            double X, Y, Z, a, b;
            Assert.Equal(0, w.GetXYZ(out X, out Y, out Z));
            // A's tabulated white point has X/Y = 1.0985 and Z/Y = 0.3558.
            Assert.InRange(X / Y, 1.08, 1.11);
            Assert.InRange(Z / Y, 0.35, 0.36);
            Assert.Equal(0, w.GetRGB(out a, out b, out Y));
            // For this warm light R > G > B; Y is reused here as the blue output.
            Assert.True(a > b && b > Y);
            Assert.Equal(0, w.GetkXkY(out a, out b));
            // Beyond 730 nm the measurement is zero, which moves A's x, y = 0.4476, 0.4074 a little.
            Assert.InRange(a, 0.4456, 0.4496);
            Assert.InRange(b, 0.4054, 0.4094);
            Assert.Equal(0, w.GetkU_kV_(out a, out b));
            // A's u', v' of about 0.2560, 0.5243, with the same ±0.002 margin.
            Assert.InRange(a, 0.2540, 0.2580);
            Assert.InRange(b, 0.5223, 0.5263);
            Assert.Equal(0, w.GetCCTDUV(out a, out b));
            // 2856 K ± 20.
            Assert.InRange(a, 2836.0, 2876.0);
            Assert.InRange(b, -0.001, 0.001);
            Assert.Equal(0, w.GetRi(0, out a));
            Assert.InRange(a, 99.0, 100.0);
            Assert.Equal(0, w.GetRa(out a));
            Assert.InRange(a, 99.0, 100.0);
            Assert.Equal(0, w.GetRadiantFlux(out a));
            // The radiant flux equals the trapezoid integral of the measured values.
            Assert.Equal(new ChartSpectrum(s_A, 380.0, 10.0, "A").Integral(), a, 9);
            // The default reference colour is A itself.
            Assert.Equal(0, w.GetRefColorDUV(out a));
            Assert.InRange(a, 0.0, 0.001);
            // Against the equal-energy white, A is yellow-orange.
            Assert.Equal(0, w.SetRefColorByIndex(5));
            Assert.Equal(0, w.GetWS(out a, out b));
            Assert.InRange(a, 580.0, 587.0);
            Assert.InRange(b, 30.0, 90.0);
            // After a run of successful calls the last error string is empty.
            Assert.Equal("", w.LastErrorString());
        }

        [Fact]
        public void BadInputGivesItsErrCode()
        {
            SpectrumEvaluationWrapper w = new SpectrumEvaluationWrapper();
            double ra, ri;
            // Before any ProcessSpectrum there is nothing to evaluate, and the failure also fills
            // the last error string.
            Assert.Equal((int)ErrCode.SystemError, w.GetRa(out ra));
            Assert.NotEqual("", w.LastErrorString());
            // 36 values against 35 wavelengths.
            Assert.Equal((int)ErrCode.DifferentArraySizes, w.ProcessSpectrum(s_A, Wavelengths(35)));
            Assert.Contains("DifferentArraySizes", w.LastErrorString());
            Assert.Equal((int)ErrCode.SpectrumArrayTooSmall, w.ProcessSpectrum(new[] { 1.0 }, new[] { 500.0 }));
            // x = 0.1, y = 0.9 is refused; it is the same point that Horseshoe counts as outside.
            Assert.Equal((int)ErrCode.IllegalRefColor, w.SetRefColorByValue(0.1, 0.9, 0.0));
            Assert.Equal((int)ErrCode.IllegalIndex, w.SetRefColorByIndex(13));
            Assert.Equal((int)ErrCode.IllegalIndex, w.SetObserverByIndex(7));
            // The setter accepts observer 4, but the next ProcessSpectrum fails with
            // IllegalObserver. Setting index 0 again lets the same spectrum pass.
            Assert.Equal((int)ErrCode.Ok, w.SetObserverByIndex(4));
            Assert.Equal((int)ErrCode.IllegalObserver, w.ProcessSpectrum(s_A, Wavelengths(36)));
            Assert.Equal((int)ErrCode.Ok, w.SetObserverByIndex(0));
            Assert.Equal((int)ErrCode.Ok, w.ProcessSpectrum(s_A, Wavelengths(36)));
            Assert.Equal((int)ErrCode.IllegalIndex, w.GetRi(14, out ri));
            Assert.Equal("IllegalObserver", w.ErrCodeToString((int)ErrCode.IllegalObserver));
        }

        [Fact]
        public void ErrExceptionNamesItsCodeAndComment()
        {
            Assert.Equal("LowPassWitdhTooSmall", ErrException.ErrCodeToString(ErrCode.LowPassWitdhTooSmall));
            // A code with no name gives "Unknown Error".
            Assert.Equal("Unknown Error", ErrException.ErrCodeToString((ErrCode)999));

            ErrException e = new ErrException(ErrCode.IllegalWaveLength, "300 nm");
            // The message begins with the code name, the comment and a comma; the test fixes only
            // this start.
            Assert.StartsWith("IllegalWaveLength: 300 nm,", e.Message);
            Assert.Equal(ErrCode.IllegalWaveLength, e.GetErrcode());
            Assert.Equal("300 nm", e.GetComment());
            Assert.Equal("IllegalWaveLength", e.CodeStr());
            Assert.Equal("IllegalWaveLength", e.GetErrCodeString());

            Exception inner = new InvalidOperationException();
            ErrException wrapped = new ErrException(ErrCode.SystemError, "io", inner);
            // With an inner exception the message takes the form "code (comment)" instead.
            Assert.Equal("SystemError (io)", wrapped.Message);
            Assert.Same(inner, wrapped.InnerException);
            Assert.Equal(ErrCode.SystemError, wrapped.GetErrcode());
            Assert.Equal("io", wrapped.GetComment());
            Assert.Equal("SystemError", wrapped.CodeStr());
            // A null comment leaves just the code name.
            Assert.Equal("IllegalIndex", ErrException.MessageString((int)ErrCode.IllegalIndex, null));
        }
    }
}
