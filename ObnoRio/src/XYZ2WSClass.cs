/*
 * Converts colours between chromaticity and a pair W, S defined against a reference colour and the
 * locus built from the observer's colour-matching tables. W is the table wavelength where a ray
 * from the reference through the colour meets the locus. It is negated when the ray has to be
 * reversed out of the gap between the locus ends. S is 100 times the colour's offset relative to
 * the boundary point on that ray. The locus is stored as offsets from the reference, built lazily
 * by Init and rebuilt after SetObserver or SetRefColor changes an input.
 */
namespace ObnoRio
{
    class XYZ2WSClass
    {
        public XYZ2WSClass()
        {
            SetObserver(ObserverType.CIE1931_2deg);
            SetRefColor(100.0, 100.0, 100.0);
        }

        /// <summary>
        /// Betrachtungswinkel festlegen
        /// </summary>
        /// <param name="observer">Winkel</param>
        public void SetObserver(ObserverType observer)
        {
            // An unchanged observer keeps the tables, and a new one only marks them stale. The
            // flag is false by default, so the first conversion builds them either way.
            if (m_Observer == observer)
                return;

            m_Observer = observer;
            m_bTabIsReady = false;
        }

        /// <summary>
        /// Referenzfarbe festlegen
        /// </summary>
        /// <param name="X">X-Koordinate</param>
        /// <param name="Y">Y-Koordinate</param>
        /// <param name="Z">Z-Koordinate</param>
        public void SetRefColor(double X, double Y, double Z)
        {
            s_ColorConversion.XYZ_xy(X, Y, Z, out m_dRefCol_x,
                              out m_dRefCol_y);
            m_bTabIsReady = false;
        }

        /// <summary>
        /// Wenn nötig Tabellen initialisieren
        /// </summary>
        private void Init()
        {
            if (m_bTabIsReady)
                return;


            // The three tables fetched with indices 0, 1 and 2 are combined per entry into a
            // chromaticity, which is stored as an offset from the reference colour.
            double[] vdTabxBar = Intern.XYZArray(0, m_Observer);
            double[] vdTabyBar = Intern.XYZArray(1, m_Observer);
            double[] vdTabzBar = Intern.XYZArray(2, m_Observer);

            int n = 1 + vdTabxBar.GetUpperBound(0);

            m_vdTabdx = new double[n];
            m_vdTabdy = new double[n];
            for (int i = 0; i < n; i++)
            {
                double x, y;
                s_ColorConversion.XYZ_xy(vdTabxBar[i], vdTabyBar[i],
                    vdTabzBar[i],
                  out x, out y);
                m_vdTabdx[i] = x - m_dRefCol_x;
                m_vdTabdy[i] = y - m_dRefCol_y;
            }

            m_bTabIsReady = true;
        }

        /// <summary>
        /// Kreuzprodukt zweier Vektoren
        /// </summary>
        /// <param name="dx1"></param>
        /// <param name="dy1"></param>
        /// <param name="dx2"></param>
        /// <param name="dy2"></param>
        /// <returns></returns>
        private double cross(double dx1, double dy1, double dx2, double dy2)
        {
            return dx1 * dy2 - dx2 * dy1;
        }

        /// <summary>
        /// Skalarprodukt zweier Vektoren
        /// </summary>
        /// <param name="dx1"></param>
        /// <param name="dy1"></param>
        /// <param name="dx2"></param>
        /// <param name="dy2"></param>
        /// <returns></returns>
        private double scalar(double dx1, double dy1, double dx2, double dy2)
        {
            return dx1 * dx2 + dy1 * dy2;
        }

        /// <summary>
        /// Schrittweise Suche des Indexes 
        /// </summary>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        /// <param name="start"></param>
        /// <param name="step"></param>
        /// <returns></returns>
        private int findIdx(double dx, double dy, int start, int step)
        {
            // n is the last index, and probing stops before reaching it, so a start below n yields
            // a result of at most n - 1 and the caller's idx + 1 stays inside the table.
            int n = m_vdTabdy.GetUpperBound(0);

            while (start < n)
            {
                int newstart = start + step;
                if (!(newstart < n))
                    return start;

                // A probe matches when its locus offset points within 90 degrees of (dx, dy) and
                // (dx, dy) lies counterclockwise of it; the previous index is returned. With step
                // 3 and a match at 15 the result is 12, and the step-1 pass from 12 narrows it to
                // 12, 13 or 14.
                if (scalar(m_vdTabdx[newstart], m_vdTabdy[newstart], dx, dy) > 0.0)
                    if (cross(m_vdTabdx[newstart], m_vdTabdy[newstart], dx, dy) > 0.0)
                        return start;
                start = newstart;
            }
            return 0;
        }

        /// <summary>
        /// Klassifikation in purperfarbenenes System
        /// </summary>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        /// <returns></returns>
        private bool isPurpleRange(double dx, double dy)
        {
            int n = m_vdTabdy.GetUpperBound(0);

            // True when the direction lies counterclockwise of the first locus offset and
            // clockwise of the last, that is, in the wedge between the two ends.
            if (cross(m_vdTabdx[0], m_vdTabdy[0], dx, dy) > 0.0)
                if (cross(m_vdTabdx[n], m_vdTabdy[n], dx, dy) < 0.0)
                    return true;

            return false;
        }

        /// <summary>
        /// LERP aus der Computergrafik, elementarer Baustein, linear interpolieren
        /// zwischen a und b
        /// </summary>
        /// <param name="a">Wert a</param>
        /// <param name="b">Wert b</param>
        /// <param name="c">individueller Parameter</param>
        /// <returns>a*(1-c)+b*c</returns>
        private static double LERP(double a, double b, double c)
        {
            // c = 0 gives a and c = 1 gives b, so c = 0.25 between 10 and 20 gives 12.5; a c
            // outside 0 to 1 extrapolates.
            return (b - a) * c + a;
        }

        /// <summary>
        /// XYZ nach Weißton und Weiss Sättigung übersetzen
        /// </summary>
        /// <param name="X">X-Koordinate</param>
        /// <param name="Y">Y-Koordinate</param>
        /// <param name="Z">Z-Kordinate</param>
        /// <param name="W">Weißton</param>
        /// <param name="S">Weißsättigung</param>
        public void XYZ2WS(double X, double Y, double Z, out double W, out double S)
        {
            double xp, yp;
            s_ColorConversion.XYZ_xy(X, Y, Z, out xp, out yp);
            xy2WS(xp, yp, out W, out S);
        }

        /// <summary>
        /// xy nach Weißton und Weißsättigung übersetzen
        /// </summary>
        /// <param name="xp">x-Koordinate</param>
        /// <param name="yp">y-Koordinate</param>
        /// <param name="W">Weißton</param>
        /// <param name="S">Weißsättigung</param>
        public void xy2WS(double xp, double yp, out double W, out double S)
        {
            Init();

            double dx = xp - m_dRefCol_x;
            double dy = yp - m_dRefCol_y;
            double dxyPMax;

            // A colour at the reference has no direction, so it gets the table start as W and S =
            // 0.
            if (System.Math.Abs(dx) < 1e-13 && System.Math.Abs(dy) < 1e-13)
            {
                W = Intern.XYZArrayStart(m_Observer);
                S = 0.0;
            }
            else
            {
                // In the end wedge the direction is reversed so the search finds the opposite
                // locus point; W is negated afterwards to mark this case.
                bool bIsPurpleRange = isPurpleRange(dx, dy);
                if (bIsPurpleRange)
                {
                    dx = -dx;
                    dy = -dy;
                }

                // A coarse pass in steps of 3 and a fine pass in steps of 1 find the segment idx
                // to idx + 1 that the direction crosses.
                int idx = findIdx(dx, dy, 0, 3);
                idx = findIdx(dx, dy, idx, 1);

                double px = m_vdTabdx[idx], py = m_vdTabdy[idx];
                double px1 = m_vdTabdx[idx + 1], py1 = m_vdTabdy[idx + 1];

                double px0 = px1 - px, py0 = py1 - py;

                // xRes is the fraction along that segment where the ray through (dx, dy) meets it,
                // found by setting the cross product of (dx, dy) and (px + xRes·px0, py +
                // xRes·py0) to 0.
                double xRes = (dx * py - dy * px) / (dy * px0 - dx * py0);

                // The fractional index becomes a wavelength: with table start s and step 1, idx
                // 120 and xRes 0.25 give s + 120.25.
                W = Intern.XYZArrayStart(m_Observer) + (xRes + idx) *
                    Intern.XYZArrayStep(m_Observer);

                int n = 1 + m_vdTabdy.GetUpperBound(0);
                // In the end-wedge case the boundary point is recomputed on the line from the last
                // locus point to the first, using the original direction.
                if (bIsPurpleRange)
                {
                    W = -W;

                    dx = -dx;
                    dy = -dy;
                    px = m_vdTabdx[n - 1];
                    py = m_vdTabdy[n - 1];
                    px1 = m_vdTabdx[0];
                    py1 = m_vdTabdy[0];
                    px0 = px1 - px;
                    py0 = py1 - py;
                    xRes = (dx * py - dy * px) / (dy * px0 - dx * py0);
                }

                // S is divided along the larger component, which keeps the denominator away from
                // zero. A colour on the boundary gives S = 100.
                if (System.Math.Abs(dx) > System.Math.Abs(dy))
                {
                    dxyPMax = px + xRes * px0;
                    S = 100.0 * dx / dxyPMax;
                }
                else
                {
                    dxyPMax = py + xRes * py0;
                    S = 100.0 * dy / dxyPMax;
                }
            }
        }

        /// <summary>
        /// Weißton und Weißsättigung nach xy-Werte übersetzen
        /// </summary>
        /// <param name="W">Weißton</param>
        /// <param name="S">Weißsättigung</param>
        /// <param name="xp">x-Koordinate</param>
        /// <param name="yp">y-Koordinate</param>
        public void WS2xy(double W, double S, out double xp, out double yp)
        {
            double xWS1, yWS1, xWS2, yWS2;

            Init();
            xp = m_dRefCol_x;
            yp = m_dRefCol_y;

            // With S near zero the result is the reference colour itself.
            if (System.Math.Abs(S) < 1e-13)
            {

            }
            else
            {
                S *= 0.01;
                double absW = System.Math.Abs(W);
                // The cast truncates toward zero. A |W| a full step or more below the table start,
                // or beyond its end, throws IllegalWaveLength with W as text.
                int idx = (int)((absW - Intern.XYZArrayStart(m_Observer)) /
                Intern.XYZArrayStep(m_Observer));

                if (idx < 0)
                {
                    throw new ErrException(ErrCode.IllegalWaveLength, W.ToString());
                }
                if (idx > m_vdTabdx.GetUpperBound(0))
                {
                    throw new ErrException(ErrCode.IllegalWaveLength, W.ToString());
                }
                double res;

                // At the last entry the final segment is used with res = 1, so idx + 1 stays
                // inside the table.
                if (idx == m_vdTabdx.GetUpperBound(0))
                {
                    res = 1.0;
                    --idx;
                }
                else
                {
                    res = absW - (idx * Intern.XYZArrayStep(m_Observer) + Intern.XYZArrayStart(m_Observer));
                    res /= Intern.XYZArrayStep(m_Observer);
                }

                xWS1 = LERP(m_vdTabdx[idx], m_vdTabdx[idx + 1], res);
                yWS1 = LERP(m_vdTabdy[idx], m_vdTabdy[idx + 1], res);

                // A positive W scales the interpolated locus offset by S from the reference, so S
                // = 100 lands on the locus.
                if (W > 0)
                {
                    xp = m_dRefCol_x + S * xWS1;
                    yp = m_dRefCol_y + S * yWS1;
                }
                else
                {
                    // Otherwise res is recomputed so that the scaled locus offset meets the line
                    // through the first and last locus points, and S scales that intersection. A W
                    // of 0 also takes this branch.
                    idx = m_vdTabdx.GetUpperBound(0);
                    xWS2 = m_vdTabdx[idx] - m_vdTabdx[0];
                    yWS2 = m_vdTabdy[idx] - m_vdTabdy[0];
                    res = (yWS2 * m_vdTabdx[0] - xWS2 * m_vdTabdy[0]) / (yWS2 * xWS1 - yWS1 * xWS2);
                    double xp1 = res * xWS1;
                    double yp1 = res * yWS1;
                    xp = m_dRefCol_x + S * xp1;
                    yp = m_dRefCol_y + S * yp1;
                }
            }
        }

        #region Private Felder

        /// <summary>
        /// Statische Instanz des ColorConversion Konvertierers
        /// </summary>
        private static ColorConversion s_ColorConversion = new ColorConversion();
        /// <summary>
        /// true falls Tabelle fertig
        /// </summary>
        private bool m_bTabIsReady;
        /// <summary>
        /// Referenzfarbe
        /// </summary>
        private double m_dRefCol_x;
        /// <summary>
        /// Referenzfarbe
        /// </summary>
        private double m_dRefCol_y;
        /// <summary>
        /// These are the locus offsets from the reference colour, one per table entry, valid only
        /// while m_bTabIsReady is true.
        /// </summary>
        private double[] m_vdTabdx;
        private double[] m_vdTabdy;
        /// <summary>
        /// Betrachtungswinkel
        /// </summary>
        private ObserverType m_Observer;

        #endregion
    }
}
