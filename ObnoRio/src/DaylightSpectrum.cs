/*
 * Produces a CIE daylight spectrum for a correlated colour temperature. SetTemperature validates
 * the temperature, derives the daylight chromaticity xd, yd, and from them computes the two
 * weights M1 and M2. OriginalValue then returns S0 + M1·S1 + M2·S2 at any position. The three
 * basis curves are tabulated arrays wrapped in ChartSpectrum objects, built on the first
 * SetTemperature call and shared by all instances. Both constructors go through SetTemperature, so
 * an instance always holds weights for an accepted temperature.
 */
using System.Linq;
using System.Runtime.InteropServices;

namespace ObnoRio
{
    /// <summary>
    /// DaylightSpectrum builds a Spectrum out of its Temperature
    /// The formulars are from CIE.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class DaylightSpectrum : Spectrum
    {
        public DaylightSpectrum()
        {
            // 6504 K falls in the lower branch of SetTemperature; it gives xd ≈ 0.3127 and yd ≈
            // 0.3291.
            SetTemperature(6504.0);
        }

        public DaylightSpectrum(double temperature)
        {
            SetTemperature(temperature);
        }

        public void SetTemperature(double temperature)
        {
            // The accepted range is 4000 to 25000 K inclusive. Anything outside throws
            // ErrException with the temperature followed by " K" before any state changes, so a
            // rejected call leaves the previous temperature and weights in place.
            if (temperature < 4000) throw new ErrException(ErrCode.IllegalColorTemperature, temperature.ToString()+" K");
            if (temperature > 25000) throw new ErrException(ErrCode.IllegalColorTemperature, temperature.ToString() + " K");

            // The basis spectra are static and created lazily. The null check on s_S0Spectrum
            // stands for all three because they are assigned together in this block. Each is built
            // with the arguments 300.0 and 5.0 and switched to cubic interpolation.
            if (s_S0Spectrum == null)
            {
                s_S0Spectrum = new ChartSpectrum(s_Spectrum_S0, 300.0, 5.0,"S0-Spectrum");
                s_S0Spectrum.SetInterpolation((int)interExtraModes.Cubic);
                s_S1Spectrum = new ChartSpectrum(s_Spectrum_S1, 300.0, 5.0,"S1-Spectrum");
                s_S1Spectrum.SetInterpolation((int)interExtraModes.Cubic);
                s_S2Spectrum = new ChartSpectrum(s_Spectrum_S2, 300.0, 5.0, "S2-Spectrum");
                s_S2Spectrum.SetInterpolation((int)interExtraModes.Cubic);
            }

            double xd, yd;
            // Two cubic polynomials in 1/T give xd: the first below 7000 K, the second at 7000 K
            // and above. For T = 6504: -4.6070e9/T³ ≈ -0.0167, 2.9678e6/T² ≈ 0.0702, 99.11/T ≈
            // 0.0152, so xd ≈ 0.3127.
            if (temperature < 7000.0)
            {
                xd = -4.6070e9 / (temperature * temperature * temperature) + 2.9678e6 / (temperature * temperature) + 0.09911e3 / temperature + 0.244063;
            }
            else
            {
                xd = -2.0064e9 / (temperature * temperature * temperature) + 1.9018e6 / (temperature * temperature) + 0.24748e3 / temperature + 0.237040;
            }
            // yd follows from xd alone. With xd ≈ 0.3127: yd ≈ -0.2934 + 0.8975 - 0.275 ≈ 0.3291.
            yd = -3.0 * xd * xd + 2.870 * xd - 0.275;
            // M1 and M2 share the denominator 0.0241 + 0.2562·xd - 0.7341·yd. For 6504 K it is
            // about -0.1374, giving M1 ≈ -0.29 and M2 ≈ -0.69. The temperature is stored last and
            // is read only by Name.
            m_dM1 = (-1.3515 - 1.7703 * xd + 5.9114 * yd) / (0.0241 + 0.2562 * xd - 0.7341 * yd);
            m_dM2 = (0.0300 - 31.4424 * xd + 30.0717 * yd) / (0.0241 + 0.2562 * xd - 0.7341 * yd);
            m_dTemperature = temperature;
        }

        protected override double OriginalValue(double pos)
        {
            // Relies on the static basis spectra created in SetTemperature, which every
            // constructor calls first.
            return s_S0Spectrum.Value(pos) + m_dM1 * s_S1Spectrum.Value(pos) + m_dM2 * s_S2Spectrum.Value(pos);
        }

        public override string Name()
        {
            return "Daylight ("+m_dTemperature.ToString()+"°K)";
        }

        /// <summary>
        /// Tabulated basis curves, read only through the ChartSpectrum objects created in
        /// SetTemperature.
        /// </summary>
        private static readonly double[] s_Spectrum_S0 = 
        { 
            0.04, 3.02, 6.0, 17.8, 29.6, 42.45, 55.3, 56.3, 57.3, 59.55, 61.8, 61.65, 61.5, 65.15, 68.8, 66.10, 63.4, 64.6, 65.8, 80.3,
	        94.8, 99.8, 104.8, 105.35, 105.9, 101.35, 96.8, 105.35, 113.9, 119.75, 125.6, 125.55, 125.5, 123.4, 121.3, 121.3,
	        121.3, 117.4, 113.5, 113.3, 113.1, 111.95, 110.80, 108.65, 106.50, 107.65, 108.80, 107.05, 105.3, 104.85, 104.4,
	        102.20, 100.0, 98.0, 96.0, 95.55, 95.1, 92.1, 89.1, 89.8, 90.5, 90.4, 90.3, 89.35, 88.4, 86.2, 84.0, 84.55, 85.10,
	        83.50, 81.9, 82.25, 82.6, 83.75, 84.9, 83.1, 81.3, 76.6, 71.9, 73.10, 74.30, 75.35, 76.40, 69.85, 63.3, 67.5, 71.7,
	        74.35, 77.0, 71.1, 65.2, 56.45, 47.7, 58.15, 68.6, 66.8, 65.0, 65.50, 66.0, 63.5, 61.0, 57.15, 53.3, 56.1, 58.9,
	        60.40, 61.9 
        };

        private static readonly double[] s_Spectrum_S1 =
        {
	        0.02, 2.26, 4.5, 13.45, 22.4, 32.2, 42.00, 41.30, 40.6, 41.1, 41.6, 39.8, 38.00, 40.20, 42.4, 40.45, 38.50, 36.75,
	        35.00, 39.20, 43.40, 44.85, 46.30, 45.10, 43.90, 40.50, 37.1, 36.9, 36.7, 36.30, 35.9, 34.25, 32.6, 30.25, 27.9,
	        26.1, 24.3, 22.20, 20.1, 18.15, 16.2, 14.7, 13.2, 10.9, 8.6, 7.35, 6.1, 5.15, 4.2, 3.05, 1.9, 0.95, 0.0, -0.8,
	        -1.6, -2.55, -3.5, -3.5, -3.5, -4.65, -5.8, -6.5, -7.2, -7.9, -8.60, -9.05, -9.5, -10.2, -10.90, -10.8, -10.7,
	        -11.35, -12.0, -13.0, -14.0, -13.8, -13.6, -12.8, -12.0, -12.65, -13.3, -13.1, -12.9, -11.75, -10.6, -11.1, -11.6,
	        -11.9, -12.2, -11.2, -10.2, -9.00, -7.8, -9.50, -11.2, -10.8, -10.4, -10.5, -10.6, -10.15, -9.7, -9.00, -8.3,
	        -8.80, -9.3, -9.55, -9.80
        };

        private static readonly double[] s_Spectrum_S2 =
        {
	        0.00, 1.00, 2.0, 3.00, 4.00, 6.25, 8.50, 8.15, 7.80, 7.25, 6.70, 6.0, 5.30, 5.70, 6.10, 4.55, 3.0, 2.10, 1.20, 0.05,
	        -1.10, -0.8, -0.5, -0.6, -0.7, -0.95, -1.2, -1.90, -2.6, -2.75, -2.9, -2.85, -2.8, -2.70, -2.6, -2.6, -2.6, -2.2,
	        -1.8, -1.65, -1.5, -1.40, -1.30, -1.25, -1.2, -1.10, -1.00, -0.75, -0.5, -0.40, -0.3, -0.15, 0.00, 0.1, 0.20, 0.35,
	        0.5, 1.3, 2.1, 2.65, 3.20, 3.65, 4.10, 4.40, 4.70, 4.90, 5.10, 5.9, 6.70, 7.00, 7.30, 7.95, 8.60, 9.20, 9.80, 10.00,
	        10.20, 9.25, 8.30, 8.95, 9.6, 9.05, 8.50, 7.75, 7.00, 7.30, 7.60, 7.80, 8.00, 7.35, 6.7, 5.95, 5.20, 6.30, 7.4,
	        7.10, 6.80, 6.9, 7.00, 6.70, 6.4, 5.95, 5.5, 5.80, 6.10, 6.30, 6.50 
        };

        /// <summary>
        /// Shared by every DaylightSpectrum; null until the first SetTemperature call.
        /// </summary>
        private static ChartSpectrum s_S0Spectrum;
        private static ChartSpectrum s_S1Spectrum;
        private static ChartSpectrum s_S2Spectrum;


        double m_dTemperature;
        /// <summary>
        /// Weights for S1 and S2, recomputed on every accepted SetTemperature call.
        /// </summary>
        double m_dM1;
        double m_dM2;

    }
}
