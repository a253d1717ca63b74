/*
 * Base class for spectra evaluated at a wavelength position: subclasses supply OriginalValue and
 * Name, and this class adds a wavelength shift, sampling, trapezoid integration and colorimetric
 * results. Colour quantities are found by chaining this spectrum with observer, weighting or
 * test-colour spectra in a ChainOfSpectren and integrating the product. XYZ feeds CCT,
 * DistributionTemperature and CRI_Ri, and CRI_Ra averages CRI_Ri. All evaluation goes through
 * Value, so a shift set with SetWlShift affects every result.
 */
using System;
using System.Runtime.InteropServices;

namespace ObnoRio
{
    [ClassInterface(ClassInterfaceType.AutoDual)]

    public class Spectrum
    {
        /// <summary>
        /// Subclasses must override this, because reaching the base version throws
        /// IllegalCallOfBaseClass.
        /// </summary>
        protected virtual double OriginalValue(double pos)
        {
            throw new ErrException(ErrCode.IllegalCallOfBaseClass, "");
        }

        /// <summary>
        /// Bezeichnung des Wellenlängenvektors, mathemtische Ausdruck, der das
        /// Spektrum beschreibt.
        /// </summary>
        /// <returns></returns>
        public virtual string Name()
        {
            throw new ErrException(ErrCode.IllegalCallOfBaseClass, "");
        }

        /// <summary>
        /// Wellenlängenversatz setzen. Dadurch wird der Wellenlängenvektor mit zusätzlicher
        /// Wellenlänge beaufschlagt. Dies kann z.B. verwendet werden, um Doppler-Verschiebungen
        /// zu modellieren.
        /// </summary>
        /// <param name="wlShift">Wellenlängenversatz</param>
        public void SetWlShift(double wlShift)
        {
            m_dWlShift = wlShift;
        }

        /// <summary>
        /// Spektrum auswerten
        /// </summary>
        /// <param name="pos">Stelle</param>
        /// <returns></returns>
        public double Value(double pos)
        {
            // The shift is subtracted before evaluation, so with a shift of 2, Value(552) returns
            // OriginalValue(550) and every feature appears 2 units higher.
            return OriginalValue(pos - m_dWlShift);
        }

        /// <summary>
        /// Spektrumsintegral von einer Startstellungn bis zu einer Endstellung
        /// </summary>
        /// <param name="begin">Anfang</param>
        /// <param name="end">Ende</param>
        /// <param name="step">Schrittweite</param>
        /// <returns></returns>
        public double Integral(double begin, double end, double step)
        {
            // Applies the trapezoid rule over samples begin, begin+step and so on, up to the last
            // one not beyond end; 380 to 780 with step 1 sums 400 trapezoids from 401 samples. A
            // remainder shorter than step is left out, and begin equal to or above end gives 0.
            // step must be positive, or the loop never ends.
            double integral = 0.0;

            double lastVal = Value(begin);
            begin += step;
            while (begin <= end)
            {
                double val = Value(begin);
                integral += step * 0.5 * (lastVal + val);
                begin += step;
                lastVal = val;
            }
            return integral;
        }

        /// <summary>
        /// Vektor aus dem Spektrum erzeugen
        /// </summary>
        /// <param name="startWavelen">Startwellenlänge</param>
        /// <param name="stepWavelen">Schrittweite</param>
        /// <param name="size">Anzahl Elemente</param>
        /// <returns></returns>
        public double[] Vector(double startWavelen, double stepWavelen, int size)
        {
            // Each position is computed from the index rather than by repeated addition, so
            // element i is Value(startWavelen + i*stepWavelen); size 0 gives an empty array.
            double[] v = new double[size];
            for (int i = 0; i < size; i++)
                v[i] = Value(startWavelen + (i * stepWavelen));
            return v;
        }

        /// <summary>
        /// Vektor aus dem Spektrum erzeugen, der zugehörige Vektor gibt die
        /// Wellenlängenstützpunkte an
        /// </summary>
        /// <param name="wlArr">Wellenlängen Stützpunkte</param>
        /// <returns></returns>
        public double[] VectorFromWavelenArray(double[] wlArr)
        {
            int low = wlArr.GetLowerBound(0);
            int up = wlArr.GetUpperBound(0);

            // Cloning gives a result of the same length and bounds, whose entries are then
            // overwritten with the spectrum values at each wavelength.
            double[] res = (double[])wlArr.Clone();

            for (int i = low; i <= up; i++)
                res[i] = Value(wlArr[i]);

            return res;
        }

        /// <summary>
        /// XYZ-Wert des Spektrums, in Abhängigkeit des durch observer
        /// übergebenen Betrachtungswinkel, auslesen. Der Betrachtungswinkel kann
        /// das Verhalten des Auges für verschiedenen Sichtverhältnissen beschreiben.
        /// </summary>
        /// <param name="observer">Betrachtungswinkel</param>
        /// <param name="X"> X-Koordinate</param>
        /// <param name="Y"> Y-Koordinate</param>
        /// <param name="Z"> Z-Koordinate</param>
       
        public void XYZ(ObserverType observer, out double X, out double Y, out double Z)
        {
            // All three integrals use step 1 over the observer's table range from Intern and
            // multiply this spectrum by the matching X, Y or Z spectrum, so this spectrum is
            // evaluated once per position in each of the three passes.
            double step = 1.0;

            {
                ChainOfSpectren s = new ChainOfSpectren();
                s.AddSpectrum(this);
                s.AddSpectrum(new XSpectrum(observer));
                X = s.Integral(Intern.XYZArrayStart(observer),
                                Intern.XYZArrayEnd(observer), step);
            }

            {
                ChainOfSpectren s = new ChainOfSpectren();
                s.AddSpectrum(this);
                s.AddSpectrum(new YSpectrum(observer));
                Y = s.Integral(Intern.XYZArrayStart(observer),
                                Intern.XYZArrayEnd(observer), step);
            }

            {
                ChainOfSpectren s = new ChainOfSpectren();
                s.AddSpectrum(this);
                s.AddSpectrum(new ZSpectrum(observer));
                Z = s.Integral(Intern.XYZArrayStart(observer),
                                Intern.XYZArrayEnd(observer), step);
            }
        }

        /// <summary>
        /// Korrelierte Farbtemperatur des Spektrums in Abhängigkeit des Betrachtungswinkel berechnen
        /// </summary>
        /// <param name="observer">Betrachtungswinkel</param>
        /// <returns></returns>
        public double CCT(ObserverType observer)
        {
            double X, Y, Z;
            // Only the correlated colour temperature is returned; the DUV output is dropped.
            XYZ(observer, out X, out Y, out Z);

            XYZ2CCTClass xyz2cct = new XYZ2CCTClass();
            xyz2cct.SetObserver(observer);
            double CCT, DUV;
            xyz2cct.XYZtoCorColorTemp(X, Y, Z,
           out CCT, out DUV);

            return CCT;
        }

        /// <summary>
        /// Verteilungstemperatur des Spektrums berechnen
        /// </summary>
        /// <returns></returns>
        public double DistributionTemperature()
        {
            double T = 5000.0;
            double X, Y, Z;
            // The start temperature for the search comes from the CIE 1931 2° CCT, and it falls
            // back to 5000 when the second output of XYZtoCorColorTemp exceeds 0.5.
            XYZ(ObserverType.CIE1931_2deg, out X, out Y, out Z);

            XYZ2CCTClass xyz2cct = new XYZ2CCTClass();
            double err;
            xyz2cct.XYZtoCorColorTemp(X, Y, Z,
            out T, out err);

            if (err > 0.5)
                T = 5000.0;

            // Solve with 200 and 100 keeps 4 survivors with 50 items each for 100 generations. It
            // starts from a black body at T paired with this spectrum, and the best item's
            // Temperature() is the result.
            DTParamOptimizeItem item = (DTParamOptimizeItem)ParamOptimizer.Solve(new DTParamOptimizeItem(new BlackBodySpectrum(), this, T), 200, 100);
            return item.Temperature();
        }

        /// <summary>
        /// F1' - Gütezahl des Spektrums berechnen
        /// </summary>
        /// <param name="observer">Betrachtungswinkel</param>
        /// <param name="observerIdx">
        /// Beschreibt die bei der Berechnung zu verwendende, aus dem angegebenen Betrachtungswinkelneingebenden Funktion, eine von:
        ///  0 = x-Funktion des CIE 1931 oder CIE 1964 Standardbeobachters,
        ///  1 = y-Funktion des CIE 1931 oder CIE 1964 Standardbeobachters,
        ///  2 = z-Funktion des CIE 1931 oder CIE 1964 Standardbeobachters,
        ///  3 = X10(λ)-Funktion des CIE 1964 10° Standardbeobachters,
        ///  4 = X2(λ)-Funktion des CIE 1931 2° Standardbeobachters
        /// </param>
        /// <param name="WeightingStdIllA">
        /// Gibt die zu verwendende Beleuchtungsstärke an, mögliche Werte:
        ///   0 (Gleichenergetischer Strahler)
        ///   1 (CIE Standard Illuminanti A)     
        /// </param>
        /// <returns></returns>
        public double F1Prime(ObserverType observer, int observerIdx, int WeightingStdIllA)
        {
            // User-Selectable Parameters
            Spectrum obs_lam_ptr;

            // observerIdx selects the observer function to match; any value outside 0 to 4 throws
            // IllegalIndex carrying the index as text.
            switch (observerIdx)
            {
                case 0:
                    obs_lam_ptr = new XSpectrum(observer);
                    break;

                case 1:
                    obs_lam_ptr = new YSpectrum(observer);
                    break;

                case 2:
                    obs_lam_ptr = new ZSpectrum(observer);
                    break;

                case 3:
                    obs_lam_ptr = new X1Spectrum(observer);
                    break;

                case 4:
                    obs_lam_ptr = new X2Spectrum(observer);
                    break;

                default:
                    throw new ErrException(ErrCode.IllegalIndex, observerIdx.ToString());

            }


            // Only the value 1 selects standard illuminant A; every other value, not just 0,
            // selects a constant weight of 1.
            Spectrum W_ptr;

            // do we use CIE ill. type A or equal-energy spectrum as weighting function?
            if (WeightingStdIllA == 1)
            {
                StandardIlluminant sIll = new StandardIlluminant();
                sIll.SetType(StandardIlluminantType.StandardIlluminant_A);
                W_ptr = sIll.Spectrum();

            }
            else
            {
                W_ptr = new ConstSpectrum(1.0);

            }

            // The range is fixed at 380 to 780 in steps of 1, whatever the observer's table range
            // is.
            int Intstart = 380, Intend = 780;
            double K1;

            {
                ChainOfSpectren s1 = new ChainOfSpectren();
                s1.AddSpectrum(obs_lam_ptr);
                s1.AddSpectrum(W_ptr);

                ChainOfSpectren s2 = new ChainOfSpectren();
                s2.AddSpectrum(this);
                s2.AddSpectrum(W_ptr);

                // K1 scales this spectrum so that its weighted integral equals that of the
                // observer function. If this spectrum equals the observer function, K1 is 1, every
                // difference below is 0 and F1' is 0.
                K1 = s1.Integral(Intstart, Intend, 1) / s2.Integral(Intstart, Intend, 1);
            }

            double sum = 0.0;
            for(int i = Intstart; i <= Intend; i++)
                sum += Math.Abs(K1 * Value(i) - obs_lam_ptr.Value(i));

            // The absolute difference is averaged over the 401 nm points from 380 to 780 and then
            // divided by the observer function's mean over the same points.
            sum /= Intend - Intstart + 1;
            sum /= obs_lam_ptr.Integral(Intstart, Intend, 1) / (Intend - Intstart + 1);
            return sum;
        }

        /// <summary>
        /// The c coefficient of the colour rendering method's von Kries adaptation, taken from
        /// chromaticity u, v; a v of 0 gives an infinite or NaN result.
        /// </summary>
        private static double CRI_c(double u, double v)
        {
            return (4.0 - u - (10.0 * v)) / v;
        }

        /// <summary>
        /// The companion d coefficient. CRI_Ri computes both for the test colour, the test source
        /// and the reference source.
        /// </summary>
        private static double CRI_d(double u, double v)
        {
            return (1.708 * v + 0.404 - 1.481 * u) / v;
        }

        /// <summary>
        /// Ascending lookup tables searched by CRI_NearestCCT: this one holds 2300 to 5000, the
        /// next one 5000 to 25000.
        /// </summary>
        private static readonly double[] CRI_CCT_PTab =
        {
          2300.0,    2350.0,   2400.0,   2450.0,   2500.0,
          2550.0,    2600.0,   2650.0,   2700.0,   2750.0,
          2800.0,    2850.0,   2900.0,   2950.0,   3000.0,
          3050.0,    3100.0,   3150.0,   3200.0,   3250.0,
          3300.0,    3350.0,   3400.0,   3450.0,   3500.0,
          3550.0,    3600.0,   3700.0,   3800.0,   3900.0,
          4000.0,    4100.0,   4200.0,   4300.0,   4500.0,
          4500.0,    4600.0,   4700.0,   4800.0,   4900.0,   5000.0

        };

        private static readonly double[] CRI_CCT_DTab =
        {
          5000.0,    5100.0,   5200.0,   5300.0,   5400.0,
          5500.0,    5600.0,   5700.0,   5800.0,   5900.0,
          6000.0,    6100.0,   6250.0,   6500.0,   6750.0,
          7000.0,    7250.0,   7500.0,   7750.0,   8000.0,
          8250.0,    8500.0,   9000.0,   9500.0,  10000.0,
         10500.0,   11000.0,  12000.0,  13000.0,  14000.0,
         15000.0,   17000.0,  20000.0,  25000.0
        };

        /// <summary>
        /// Values outside the table clamp to its first or last entry. Inside, the entry with the
        /// smallest absolute difference wins, and a tie keeps the earlier one, so 2375 in the first
        /// table returns 2350.
        /// </summary>
        private static double CRI_NearestCCT(double[] tab, double val)
        {
            if (val < tab[tab.GetLowerBound(0)])
                return tab[tab.GetLowerBound(0)];
            else
                if (val > tab[tab.GetUpperBound(0)])
                    return tab[tab.GetUpperBound(0)];
                else
                {
                    int idx = 0;
                    double dl2Diff = Math.Abs(tab[0] - val);
                    for (int i = tab.GetLowerBound(0); i <= tab.GetUpperBound(0); i++)
                    {
                        double dh2Diff = Math.Abs(tab[i] - val);
                        if (dh2Diff < dl2Diff)
                        {
                            dl2Diff = dh2Diff;
                            idx = i;
                        }
                    }
                    return tab[idx];
                }
        }

        /// <summary>
        /// Computes one rendering index. Test colour idx is rendered under this spectrum and under
        /// a reference source of the same CCT. The first result is adapted towards the reference,
        /// both are converted to lightness and chroma coordinates, and their distance becomes 100
        /// minus 4.6 times that distance.
        /// </summary>
        public double CRI_Ri(int idx)
        {
            ColorConversion col_conv = new ColorConversion();
            double k, wall_u, wall_v, testX, testY, testZ;

            XYZ(ObserverType.CIE1931_2deg, out testX, out testY, out testZ);
            // k normalises the source to Y = 100, and the sample's XYZ below is scaled by the same
            // k, so its Y is relative to the source.
            k = 100.0 / testY;
            testY = 100.0;
            testX *= k;
            testZ *= k;
            col_conv.XYZ_uv(testX, testY, testZ, out wall_u, out wall_v);

            double tmp_cct;

            XYZ2CCTClass xyz2cct = new XYZ2CCTClass();
            double errCCT;
            // Only the CCT is used; it chooses the kind and temperature of the reference source.
            xyz2cct.XYZtoCorColorTemp(testX, testY, testZ,
            out tmp_cct, out errCCT);

            Spectrum CRI_instance = new CRITestColor(idx);
            double test_u, test_v, test_Y;

            {
                ChainOfSpectren s = new ChainOfSpectren();
                s.AddSpectrum(this);
                s.AddSpectrum(CRI_instance);

                double x, z;
                // The chain multiplies the test colour by this source, so the integrated values
                // belong to the colour seen under it.
                s.XYZ(ObserverType.CIE1931_2deg, out x, out test_Y, out z);
                x *= k;
                test_Y *= k;
                z *= k;
                col_conv.XYZ_uv(x, test_Y, z, out test_u, out test_v);
            }

            Spectrum Reference_instance;

            // Below 5000 a black body serves as the reference; at 5000 and above a daylight
            // spectrum of the same temperature does.
            if (tmp_cct < 5000.0)
            {
                Reference_instance = new BlackBodySpectrum(tmp_cct);
            }
            else
            {
                Reference_instance = new DaylightSpectrum(tmp_cct);
            }

            double refK, ref_u, ref_v, refX, refY, refZ;

            Reference_instance.XYZ(ObserverType.CIE1931_2deg, out refX, out refY, out refZ);

            // The reference is normalised to Y = 100 by its own factor refK, which also scales the
            // sample under the reference.
            refK = 100.0 / refY;
            refY = 100.0;
            refX *= refK;
            refZ *= refK;
            col_conv.XYZ_uv(refX, refY, refZ, out ref_u, out ref_v);

            double comp_u, comp_v, comp_Y;

            {
                ChainOfSpectren s = new ChainOfSpectren();
                s.AddSpectrum(Reference_instance);
                s.AddSpectrum(CRI_instance);
                double x, z;

                s.XYZ(ObserverType.CIE1931_2deg, out x, out comp_Y, out z);
                x *= refK;
                comp_Y *= refK;
                z *= refK;

                col_conv.XYZ_uv(x, comp_Y, z, out comp_u, out comp_v);
            }

            double sFtest = CRI_c(test_u, test_v);
            double tFtest = CRI_d(test_u, test_v);
            double sB = CRI_c(wall_u, wall_v);
            double tB = CRI_d(wall_u, wall_v);

            double sFref = CRI_c(ref_u, ref_v);
            double tFref = CRI_d(ref_u, ref_v);

            // The sample's c and d under the test source are scaled by the ratio of reference to
            // test-source coefficients, which adapts them towards the reference white.
            double flsT = sFtest * sFref / sB;
            double fltT = tFtest * tFref / tB;

            double psi = 16.518 + 1.481 * flsT - fltT;

            // u_0 and v_0 are the adapted chromaticity of the sample under the test source.
            double u_0 = (10.872 + 0.404 * flsT - 4.0 * fltT) / psi;
            double v_0 = 5.520 / psi;

            // Lightness comes from the sample's Y relative to 100; both chroma terms are measured
            // from the reference source's u, v.
            double W_t = 25.0 * Math.Pow(test_Y, 0.3333333333) - 17.0;
            double c_t = 13.0 * W_t * (u_0 - ref_u);
            double dr_t = 13.0 * W_t * (v_0 - ref_v);

            double W_r = 25.0 * Math.Pow(comp_Y, 0.3333333333) - 17.0;
            double c_r = 13.0 * W_r * (comp_u - ref_u);
            double dr_r = 13.0 * W_r * (comp_v - ref_v);

            // These are the differences between the sample under the test source and under the
            // reference; a distance of 5 gives 100 - 23 = 77.
            double c_rt = W_t - W_r;
            double d_rt = c_t - c_r;
            double e_rt = dr_t - dr_r;

            return 100.0 - 4.6 * Math.Sqrt(c_rt * c_rt + d_rt * d_rt + e_rt * e_rt);

        }

        public double CRI_Ra()
        {
            double sum = 0;

            // The average covers test colours 0 to 7, and each CRI_Ri call recomputes the source
            // XYZ, its CCT and the reference.
            for (int i = 0; i < 8; i++)
                sum += CRI_Ri(i);

            return sum / 8.0;

        }
        /// <summary>
        /// Versatz in der Wellenlänge, kann z.B. für Dopplershift benutzt werden
        /// </summary>
        private double m_dWlShift = 0;
    }
}
