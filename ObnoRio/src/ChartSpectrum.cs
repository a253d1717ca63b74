/*
 * Models a spectrum sampled at grid points and evaluates it at any wavelength. The grid is either
 * equidistant, given by a first wavelength and a step, or an explicit wavelength array. The Init
 * methods and setters fill the samples and choose the modes, and every change to samples or
 * wavelengths resets the cached cubic spline, which is rebuilt on the next cubic evaluation.
 * OriginalValue handles positions outside the grid by extrapolation, then applies a low-pass
 * filter if one is set, which takes precedence over interpolation, otherwise interpolates, and
 * finally applies the exponent. ProtectedChartSpectrum makes the same setup reachable only from
 * derived classes.
 */
using System;

namespace ObnoRio
{
    /// <summary>
    /// Diese Klasse implementiert ein exakt definiertes Spektrum,
    /// das durch die Werte an den Messpunkten und die Stuetzstellen
    /// gegeben ist. Zwischen den Stuetzstellen und außerhalb des
    /// Stuetzstellengitters wird interpoliert bzw extrapoliert.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class ChartSpectrum : Spectrum
    {
        private String m_strName = "ChartSpectrum";
        /// <summary>
        /// Start and step of the grid, read only while m_bIsEquidistantWL is true; sample i lies at
        /// m_dFirstWL + i * m_dIncWL.
        /// </summary>
        private double m_dFirstWL;
        private double m_dIncWL;
        private double[] m_vdValues;
        /// <summary>
        /// Explicit wavelength per sample, used only while m_bIsEquidistantWL is false; it has the
        /// same length as m_vdValues.
        /// </summary>
        private double[] m_vdWaveLengths;
        /// <summary>
        /// The mode fields hold interExtraModes or lowPassModes values as ints, range-checked by
        /// their setters.
        /// </summary>
        private int m_iExtrapolation;
        private int m_iInterpolation;
        private int m_iLowPass;
        private double m_dLowPassWidth;
        private double m_dExponent;
        /// <summary>
        /// Cached result of SetExponent, so evaluation skips Math.Pow when the exponent is
        /// effectively 1.
        /// </summary>
        private bool m_bUseExponent;
        private bool m_bIsEquidistantWL;
        /// <summary>
        /// Lazily built spline over the current grid; any method that changes samples or
        /// wavelengths calls reset so a stale spline is never evaluated.
        /// </summary>
        private CubicSplineInterpolation m_CubicSplineInterpolation
            = new CubicSplineInterpolation();

        /// <summary>
        /// Defaults are zero outside the grid, cubic interpolation, no low-pass filter, width 1 and
        /// exponent 1, which leaves values unchanged.
        /// </summary>
        private void setDefault()
        {
            m_iExtrapolation = (int)interExtraModes.Zero;
            m_iInterpolation = (int)interExtraModes.Cubic;
            m_iLowPass = (int)lowPassModes.none;
            m_dLowPassWidth = 1.0;
            SetExponent(1.0);
            m_bIsEquidistantWL = true;
        }

        public ChartSpectrum()
        {
            setDefault();
        }

        /// <summary>
        /// Each constructor applies the defaults before initialising, so the Init call only
        /// replaces samples, grid and name and keeps the default modes.
        /// </summary>
        public ChartSpectrum(double[] values, double firstWL, double incWL, string name)
        {
            setDefault();
            InitByDoubleVector(values, firstWL, incWL, name);
        }

        public ChartSpectrum(string[] values, double firstWL, double incWL, string name)
        {
            setDefault();
            InitByStringVector(values, firstWL, incWL, name);
        }

        public ChartSpectrum(int length, double firstWL, double incWL, string name)
        {
            setDefault();
            Init(length, firstWL, incWL, name);
        }

        public ChartSpectrum(double[] values, double[] wavelengths, string name)
        {
            setDefault();
            InitByDoubleVectorAndWaveLengths(values, wavelengths, name);
        }

        public void InitByDoubleVector(double[] values, double firstWL, double incWL, string name)
        {
            if (values.Length < 4) throw new ErrException(ErrCode.SpectrumArrayTooSmall, "");
            // The caller's array is stored as a reference, not copied, so later writes to it
            // bypass the spline reset that SetValue performs.
            m_vdValues = values;
            m_dFirstWL = firstWL;
            m_dIncWL = incWL;
            m_strName = name;
            m_bIsEquidistantWL = true;
            m_CubicSplineInterpolation.reset();
        }

        public void InitByStringVector(string[] values, double firstWL, double incWL, string name)
        {
            if (values.Length < 4) throw new ErrException(ErrCode.SpectrumArrayTooSmall, "");
            // m_vdValues is replaced before parsing, so if an entry fails, the array stays partly
            // filled while grid and name keep their earlier values.
            m_vdValues = new double[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                // Dots are turned into commas and parsed with a comma-decimal culture, so "1.5" and
                // "1,5" both give 1.5; any entry that fails to parse aborts the whole initialisation.
                if (!Double.TryParse(values[i].Replace('.',','), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.GetCultureInfo("de-DE"), out m_vdValues[i])) throw new ErrException(ErrCode.StringIsNotADouble, "");
            }
            m_dFirstWL = firstWL;
            m_dIncWL = incWL;
            m_strName = name;
            m_bIsEquidistantWL = true;
            m_CubicSplineInterpolation.reset();
        }

        public void Init(int length, double firstWL, double incWL, string name)
        {
            if (length < 4) throw new ErrException(ErrCode.SpectrumArrayTooSmall, "");
            // All samples start at zero; SetValue fills them one by one.
            m_vdValues = new double[length];
            m_dFirstWL = firstWL;
            m_dIncWL = incWL;
            m_strName = name;
            m_bIsEquidistantWL = true;
            m_CubicSplineInterpolation.reset();
        }

        public void InitWithWaveLengths(int length, string name)
        {
            // Explicit-wavelength grids accept two samples, while the equidistant Init methods
            // require four. Both arrays start at zero, and the lookups in NonEquidistantWLValue
            // expect ascending wavelengths, so SetWaveLen must fill them before evaluation.
            if (length < 2) throw new ErrException(ErrCode.SpectrumArrayTooSmall, "");
            m_vdValues = new double[length];
            m_vdWaveLengths = new double[length];
            m_strName = name;
            m_bIsEquidistantWL = false;
            m_CubicSplineInterpolation.reset();
        }

        public void InitByDoubleVectorAndWaveLengths(double[] values, double[] wavelengths, string name)
        {
            if (values.Length < 2) throw new ErrException(ErrCode.SpectrumArrayTooSmall, "");
            // Equal lengths matter because samples and wavelengths are paired by index everywhere
            // below.
            if (wavelengths.Length != values.Length) throw new ErrException(ErrCode.DifferentArraySizes, "");
            m_vdWaveLengths = wavelengths;
            m_vdValues = values;
            m_strName = name;
            m_bIsEquidistantWL = false;
            m_CubicSplineInterpolation.reset();
        }

        public void SetValue(int idx, double value)
        {
            // Only the upper bound is checked here; a negative index fails at the array access
            // itself.
            if (idx >= m_vdValues.Length) throw new ErrException(ErrCode.IllegalIndex, "");
            m_vdValues[idx] = value;
            m_CubicSplineInterpolation.reset();
        }

        public void SetWaveLen(int idx, double wl)
        {
            // An equidistant grid has no wavelength array to change, so this call is rejected in
            // that mode.
            if (m_bIsEquidistantWL) throw new ErrException(ErrCode.IllegalUse, "");
            if (idx >= m_vdWaveLengths.Length) throw new ErrException(ErrCode.IllegalIndex, "");
            m_vdWaveLengths[idx] = wl;
            m_CubicSplineInterpolation.reset();
        }

        /// <summary>
        /// Trapezoidal rule over the raw samples, ignoring interpolation, low-pass and exponent.
        /// For example, values 1, 3, 5, 7 with step 2 give 2 * 0.5 * (4 + 8 + 12) = 24.
        /// </summary>
        public double Integral()
        {
            if (m_vdValues.Length < 2) return 0.0;

            double res = 0.0;
            if (m_bIsEquidistantWL)
            {
                for (int i = 1; i < m_vdValues.Length; i++)
                    res += m_dIncWL * 0.5 * (m_vdValues[i - 1] + m_vdValues[i]);
            }
            else
            {
                for (int i = 1; i < m_vdValues.Length; i++)
                    res += (m_vdWaveLengths[i] - m_vdWaveLengths[i - 1]) * 0.5 * (m_vdValues[i - 1] + m_vdValues[i]);
            }
            return res;
        }

        /// <summary>
        /// The exponent counts as active only if (e - 1)^2 exceeds 1e-10, that is |e - 1| &gt;
        /// 1e-5. So 1.00001 still leaves values unchanged, while 1.0001 applies Math.Pow.
        /// </summary>
        public void SetExponent(double exponent)
        {
            m_dExponent = exponent;
            m_bUseExponent = false;
            exponent -= 1.0;
            exponent *= exponent;
            if (exponent > 1e-10) m_bUseExponent = true;
        }

        public void SetExtrapolation(int mode)
        {
            // Valid modes run from 0 up to the integer value of interExtraModes.Constant.
            if (mode < 0) throw new ErrException(ErrCode.IllegalExtrapolation, "");
            if (mode > (int)interExtraModes.Constant) throw new ErrException(ErrCode.IllegalExtrapolation, "");
            m_iExtrapolation = mode;
        }

        public void SetInterpolation(int mode)
        {
            if (mode < 0) throw new ErrException(ErrCode.IllegalInterpolation, "");
            if (mode > (int)interExtraModes.Constant) throw new ErrException(ErrCode.IllegalInterpolation, "");
            m_iInterpolation = mode;
        }

        public void SetLowPass(int lp)
        {
            if (lp < 0) throw new ErrException(ErrCode.IllegalLowPassParam, "");
            if (lp > (int)lowPassModes.TruncatedParabolic) throw new ErrException(ErrCode.IllegalLowPassParam, "");
            m_iLowPass = lp;
        }

        public void SetLowPassWidth(double width)
        {
            if (width <= 0.0) throw new ErrException(ErrCode.IllegalLowPassParam, "");
            m_dLowPassWidth = width;
        }

        /// <summary>
        /// Math.Pow returns NaN for negative values with a non-integer exponent, and raises zero
        /// results to 0 for positive exponents.
        /// </summary>
        private double UseExponent(double val)
        {
            if (m_bUseExponent) val = Math.Pow(val, m_dExponent);
            return val;
        }

        /// <summary>
        /// Least-squares parabola y = a + b*x + c*x^2 through all given points, evaluated at pos. A
        /// is the symmetric matrix of the normal equations, which is why a Cholesky solve fits, and
        /// at least three points are needed for it to be determined.
        /// </summary>
        private static double DoParabelFitting(double[] waveLengths, double[] values, double pos)
        {
            if (values.Length < 3) throw new ErrException(ErrCode.LowPassWitdhTooSmall, "weniger als 3 Stützstellen");

            double n = 0.0, xPow1 = 0.0, xPow2 = 0.0, xPow3 = 0.0, xPow4 = 0.0;
            double yPow0 = 0.0, xyPow1 = 0.0, xyPow2 = 0.0;
            double x, y;

            for (int i = 0; i < values.Length; i++)
            {
                n += 1.0;
                x = waveLengths[i];
	            xPow1 += x;
	            xPow2 += x*x;
	            xPow3 += x*x*x;
	            xPow4 += x*x*x*x;

                y = values[i];
	            yPow0 += y;
	            xyPow1 += y*x;
	            xyPow2 += y*x*x;
            }
 
            // Rows hold sums of x^0 to x^4 and B holds sums of y, x*y and x^2*y, so val holds a, b
            // and c in that order.
            var A = new double[,] {
                {n, xPow1 ,xPow2},
			    {xPow1, xPow2, xPow3},
			    {xPow2, xPow3, xPow4}};

            var B = new double[] { yPow0, xyPow1, xyPow2 };
            var val = Matrix.Cholesky(A, B);
            
            return (val[0] + pos * val[1] + pos * pos * val[2]);
        }

        private double EquidistantWLValue(double pos)
        {
            // out of bounds?

            if (pos < m_dFirstWL)
            {
                // Mode Zero returns 0 and Constant returns the edge sample; any other mode extends
                // the line through the first two samples. For example, values 2 and 4 at 400 and
                // 410 give 2 + (-5) * 2 / 10 = 1 at 395.
                if (m_iExtrapolation == (int)interExtraModes.Zero) return 0.0;
                else if (m_iExtrapolation == (int)interExtraModes.Constant)
                    return m_vdValues[0];
                else return m_vdValues[0]
                          + (pos - m_dFirstWL) * (m_vdValues[1] - m_vdValues[0]) / m_dIncWL;
            }

            // Same handling past the last grid point, using the last two samples for the slope.
            if (pos > m_dFirstWL + (m_vdValues.Length - 1) * m_dIncWL)
            {
                if (m_iExtrapolation == (int)interExtraModes.Zero) return 0.0;
                else if (m_iExtrapolation == (int)interExtraModes.Constant)
                    return m_vdValues[m_vdValues.Length - 1];
                else
                {
                    double x2 = m_dFirstWL + (m_vdValues.Length - 1) * m_dIncWL;
                    return m_vdValues[m_vdValues.Length - 1]
                        + (pos - x2) * (m_vdValues[m_vdValues.Length - 1] - m_vdValues[m_vdValues.Length - 2]) / m_dIncWL;
                }
            }

            // Fractional grid index of pos; with first 400, step 10 and pos 415, half is 1.5 and
            // hidx is 1, the grid point at or below pos.
            double half = (pos - m_dFirstWL) / m_dIncWL;
            int hidx = (int)half;

            double coeff, sum, sumVal;
            int i;

            double diff;

            if (m_iLowPass == (int)lowPassModes.InfiniteGaussian)
            {
                // The Gaussian weight is exp(-d^2 / w^2), which falls under the 0.001 cutoff once
                // the distance d exceeds about 2.63 times the width w.
                coeff = -1.0 / (m_dLowPassWidth * m_dLowPassWidth);
                sum = 0.0; /* sum of weights */
                sumVal = 0.0; /* sum of weights times values */

                // The walks go outward from the grid points on either side of pos. Weights only
                // shrink with distance, so the first weight under the cutoff ends that direction.
                for (i = hidx + 1; i < m_vdValues.Length; i++)
                {
                    diff = m_dFirstWL + i * m_dIncWL - pos;
                    double h = Math.Exp(diff * diff * coeff);
                    if (h < 0.001) { break; }
                    sum += h;
                    sumVal += h * m_vdValues[i];
                }

                for (i = hidx; i >= 0; i--)
                {
                    diff = m_dFirstWL + i * m_dIncWL - pos;
                    double h = Math.Exp(diff * diff * coeff);
                    if (h < 0.001) { break; }
                    sum += h;
                    sumVal += h * m_vdValues[i];
                }

                // This happens when even the nearest grid points are past the cutoff. For example,
                // width 1 with step 10 at pos 415 leaves both neighbours 5 away and weights near
                // exp(-25).
                if (sum < 0.001) throw new ErrException(ErrCode.LowPassWitdhTooSmall,"");

                return sumVal / sum;
            }
            else if (m_iLowPass == (int)lowPassModes.TruncatedParabolic)
            {
                // The fit window is pos plus or minus half the width. Grid point hidx is always
                // included, since its wavelength is at or below pos and so under highWL.
                double lowWL = pos - 0.5 * m_dLowPassWidth;
                double highWL = pos + 0.5 * m_dLowPassWidth;

                int lowIdx = hidx;
                int highIdx = hidx;

                double currentWL;

                // Extends upward while grid points stay within highWL. With first 400, step 10,
                // width 30 and pos 415, the window is 400 to 430 and highIdx reaches 3.
                for (i = hidx; i < m_vdValues.Length; i++)
                {
                    currentWL = m_dFirstWL + i * m_dIncWL;
                    if (currentWL > highWL) { break; }
                    highIdx = i;
                }

                // Extends downward while grid points stay at or above lowWL; in that example
                // lowIdx reaches 0, giving four points.
                for (i = hidx - 1; i >= 0; i--)
                {
                    currentWL = m_dFirstWL + i * m_dIncWL;
                    if (currentWL < lowWL) { break; }
                    lowIdx = i;
                }

                int numPoints = highIdx - lowIdx + 1;

                // Fewer than three points cannot determine a parabola, so a too narrow width
                // relative to the step is rejected.
                if (numPoints < 3) throw new ErrException(ErrCode.LowPassWitdhTooSmall, "zuwenig Stützstellen");

                double[] ww = new double[numPoints];
                double[] ii = new double[numPoints];

                for (i = 0; i < numPoints; i++)
                {
                    ww[i] = m_dFirstWL + (i + lowIdx) * m_dIncWL;
                    ii[i] = m_vdValues[i + lowIdx];
                }

                return DoParabelFitting(ww, ii, pos);
            }

            if (m_iInterpolation == (int)interExtraModes.Cubic)
            {
                // The spline is built only once after each reset, over the full grid generated
                // from start and step.
                if (!m_CubicSplineInterpolation.isInitialized())
                {
                    var wl = new double[m_vdValues.Length];
                    for (i = 0; i < m_vdValues.Length; i++)
                        wl[i] = m_dFirstWL + i * m_dIncWL;
                    m_CubicSplineInterpolation.Init(wl, m_vdValues);
                }
                return m_CubicSplineInterpolation.value(pos);
            }

            // Reached only when pos sits exactly on the last grid point; returning here keeps the
            // code below from reading past the array.
            if (hidx == m_vdValues.Length - 1)
            {
                return m_vdValues[m_vdValues.Length - 1];
            }

            if (m_iInterpolation == (int)interExtraModes.Zero)
            {
                // Nearest sample, with ties going up: at half = 1.5 the sample at index 2 is
                // returned.
                if (half - hidx < 0.5) return m_vdValues[hidx];
                return m_vdValues[hidx + 1];
            }

            if (m_iInterpolation == (int)interExtraModes.Linear)
            {
                // Linear blend; at half = 1.5 both neighbours weigh 0.5.
                double diffxx = half - hidx;
                return (1.0 - diffxx) * m_vdValues[hidx] + diffxx * m_vdValues[hidx + 1];
            }

            // Constant holds the value of the grid point at or below pos.
            if (m_iInterpolation == (int)interExtraModes.Constant) return m_vdValues[hidx];

            return 0.0;
        }

        private double NonEquidistantWLValue(double pos)
        {
            // out of bounds?

            if (pos < m_vdWaveLengths[0])
            {
                if (m_iExtrapolation == (int)interExtraModes.Zero) return 0.0;
                else if (m_iExtrapolation == (int)interExtraModes.Constant)
                    return m_vdValues[0];
                else return m_vdValues[0]
                          + (pos - m_vdWaveLengths[0]) * (m_vdValues[1] - m_vdValues[0]) / (m_vdWaveLengths[1] - m_vdWaveLengths[0]);
            }

            if (pos > m_vdWaveLengths[m_vdWaveLengths.Length - 1])
            {
                if (m_iExtrapolation == (int)interExtraModes.Zero) return 0.0;
                else if (m_iExtrapolation == (int)interExtraModes.Constant)
                    return m_vdValues[m_vdValues.Length - 1];
                else return m_vdValues[m_vdValues.Length - 1]
                          + (pos - m_vdWaveLengths[m_vdWaveLengths.Length - 1])
                             * (m_vdValues[m_vdValues.Length - 1] - m_vdValues[m_vdValues.Length - 2])
                             / (m_vdWaveLengths[m_vdWaveLengths.Length - 1] - m_vdWaveLengths[m_vdWaveLengths.Length - 2]);
            }

            int left;
            int i;

            if (m_iLowPass == (int)lowPassModes.InfiniteGaussian)
            {
                // left becomes the index just below the first wavelength at or above pos. With
                // ascending wavelengths this brackets pos, because pos is already known to lie
                // within the range.
                left = 0;
                for (i = 1; i < m_vdWaveLengths.Length; i++)
                    if (pos <= m_vdWaveLengths[i])
                    {
                        left = i - 1;
                        break;
                    }

                double coeff = -1.0 / (m_dLowPassWidth * m_dLowPassWidth);
                double sum = 0.0; /* sum of weights */
                double sumVal = 0.0; /* sum of weights times values */

                // Same Gaussian walks as on the equidistant grid, outward from the bracketing
                // pair; stopping at the first small weight relies on the wavelengths being sorted.
                for (i = left + 1; i < m_vdWaveLengths.Length; i++)
                {
                    double diff = m_vdWaveLengths[i] - pos;
                    double h = Math.Exp(diff * diff * coeff);
                    if (h < 0.001) { break; }
                    sum += h;
                    sumVal += h * m_vdValues[i];
                }

                for (i = left; i >= 0; i--)
                {
                    double diff = m_vdWaveLengths[i] - pos;
                    double h = Math.Exp(diff * diff * coeff);
                    if (h < 0.001) { break; }
                    sum += h;
                    sumVal += h * m_vdValues[i];
                }

                if (sum < 0.001) throw new ErrException(ErrCode.LowPassWitdhTooSmall,"");

                return sumVal / sum;
            }
            if (m_iLowPass == (int)lowPassModes.TruncatedParabolic)
            {
                left = 0;
                for (i = 1; i < m_vdWaveLengths.Length; i++)
                    if (pos <= m_vdWaveLengths[i])
                    {
                        left = i - 1;
                        break;
                    }

                // The window and point count work as on the equidistant grid, but indices walk the
                // explicit wavelength array starting from the bracket's left index.
                double lowWL = pos - 0.5 * m_dLowPassWidth;
                double highWL = pos + 0.5 * m_dLowPassWidth;

                int lowIdx = left;
                int highIdx = left;

                for (i = left; i < m_vdValues.Length; i++)
                {
                    if (m_vdWaveLengths[i] > highWL) { break; }
                    highIdx = i;
                }

                for (i = left - 1; i >= 0; i--)
                {
                    if (m_vdWaveLengths[i] < lowWL) { break; }
                    lowIdx = i;
                }

                int numPoints = highIdx - lowIdx + 1;

                if (numPoints < 3) throw new ErrException(ErrCode.LowPassWitdhTooSmall, "zuwenig Stützstellen");

                double[] ww = new double[numPoints];
                double[] ii = new double[numPoints];

                for (i = 0; i < numPoints; i++)
                {
                    ww[i] = m_vdWaveLengths[i + lowIdx];
                    ii[i] = m_vdValues[i + lowIdx];
                }

                return DoParabelFitting(ww, ii, pos);
            }

            if (m_iInterpolation == (int)interExtraModes.Cubic)
            {
                if (!m_CubicSplineInterpolation.isInitialized())
                {
                    // The spline is built directly on the stored wavelength and value arrays.
                    m_CubicSplineInterpolation.Init(m_vdWaveLengths, m_vdValues);
                }
                return m_CubicSplineInterpolation.value(pos);
            }

            // Bracket search for the plain interpolation modes, as in the low-pass branches.
            left = 0;
            for (i = 1; i < m_vdWaveLengths.Length; i++)
                if (pos <= m_vdWaveLengths[i])
                {
                    left = i - 1;
                    break;
                }

            if (left == m_vdValues.Length - 1)
            {
                return m_vdValues[m_vdValues.Length - 1];
            }

            if (m_iInterpolation == (int)interExtraModes.Zero)
            {
                // Nearest sample, with ties going down: at 410 between 400 and 420 the left sample
                // wins, unlike the equidistant path.
                if (pos - m_vdWaveLengths[left] > m_vdWaveLengths[left + 1] - pos)
                    return m_vdValues[left + 1];
                return m_vdValues[left];
            }

            if (m_iInterpolation == (int)interExtraModes.Linear)
            {
                // Fractional position inside the bracket; 405 between 400 and 420 gives 0.25.
                double half = (pos - m_vdWaveLengths[left]) / (m_vdWaveLengths[left + 1] - m_vdWaveLengths[left]);
                return (1.0 - half) * m_vdValues[left] + half * m_vdValues[left + 1];
            }

            if (m_iInterpolation == (int)interExtraModes.Constant)
                return pos < m_vdWaveLengths[left + 1] ? m_vdValues[left] : m_vdValues[left + 1];

            return 0.0;
        }

        /// <summary>
        /// Evaluation entry point: the grid kind selects the path, and the exponent is applied
        /// last, after extrapolation, filtering or interpolation, so it shapes every returned
        /// value.
        /// </summary>
        protected override double OriginalValue(double pos)
        {
            if (m_vdValues.Length == 0) throw new ErrException(ErrCode.EmptySpectrumArray, "");

            double retVal;

            if (m_bIsEquidistantWL) retVal = EquidistantWLValue(pos);
            else retVal = NonEquidistantWLValue(pos);

            return UseExponent(retVal);
        }

        public override String Name()
        {
            if (m_vdValues.Length == 0) throw new ErrException(ErrCode.EmptySpectrumArray, "");
            return m_strName;
        }
    }

    /// <summary>
    /// Same behaviour as ChartSpectrum, but the constructor and all setup methods are protected, so
    /// only derived classes can create and configure it. Hiding with new only takes effect for
    /// calls made through this type; a reference typed as ChartSpectrum still reaches the public
    /// base methods.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class ProtectedChartSpectrum : ChartSpectrum
    {
        protected ProtectedChartSpectrum()
            : base() { }

        protected new void InitByDoubleVector(double[] values, double firstWL, double incWL, string name)
        {
            base.InitByDoubleVector(values, firstWL, incWL, name);
        }

        protected new void InitByStringVector(string[] values, double firstWL, double incWL, string name)
        {
            base.InitByStringVector(values, firstWL, incWL, name);
        }

        protected new void Init(int length, double firstWL, double incWL, string name)
        {
            base.Init(length, firstWL, incWL, name);
        }

        protected new void InitWithWaveLengths(int length, string name)
        {
            base.InitWithWaveLengths(length, name);
        }

        protected new void InitByDoubleVectorAndWaveLengths(double[] values, double[] wavelengths, string name)
        {
            base.InitByDoubleVectorAndWaveLengths(values, wavelengths, name);
        }

        protected new void SetValue(int idx, double value)
        {
            base.SetValue(idx, value);
        }

        protected new void SetWaveLen(int idx, double wl)
        {
            base.SetWaveLen(idx, wl);
        }

        protected new void SetExponent(double exponent)
        {
            base.SetExponent(exponent);
        }

        protected new void SetExtrapolation(int mode)
        {
            base.SetExtrapolation(mode);
        }

        protected new void SetInterpolation(int mode)
        {
            base.SetInterpolation(mode);
        }

        protected new void SetLowPass(int lp)
        {
            base.SetLowPass(lp);
        }

        protected new void SetLowPassWidth(double width)
        {
            base.SetLowPassWidth(width);
        }
    }
}
