/*
 * Three two-dimensional splines are fitted over the 25 chromaticity points of a fixed table,
 * giving the major axis, minor axis and tilt angle of an ellipse at any (x, y). SetType, called by
 * both constructors, picks which set of table columns feeds the splines and rebuilds all three.
 * RadiusA, RadiusB and Angle each evaluate one spline at the test point and refuse to answer
 * unless the last SetType finished without error. The initialised flag is the only state the setup
 * and the queries share.
 */
using System;
using System.Runtime.InteropServices;

namespace ObnoRio
{
    /// <summary>
    /// Diese Klasse kapselt die Berechnung von MacAdam-Ellipsen. Neben den von Mac Adam ursprünglich ermittelten Ellipsen ist es auch möglich, die
    /// Verhältnisse in den geschätzen Regionen zu berechnen.<br/>
    /// </summary>

    [ClassInterface(ClassInterfaceType.AutoDual)]

    public class MacAdamEllipse
    {
        /// <summary>
        /// True only after SetType has built all three splines. A failed or rejected SetType leaves
        /// it false, so every later query throws until a SetType call succeeds.
        /// </summary>
        private bool m_bIsInitialised;
        /// <summary>
        /// The three splines share the same x/y support points from table columns 0 and 1 and
        /// differ only in the value column they carry.
        /// </summary>
        private Spline2D m_RadiusASpline = new Spline2D();
        private Spline2D m_RadiusBSpline = new Spline2D();
        private Spline2D m_AngleSpline = new Spline2D();

        /// <summary>
        /// Konstruktor. Es wird ein Objekt erzeugt, welches die ursprünglichen Ellipsen berechnet
        /// </summary>

        public MacAdamEllipse()
        {
            // With no argument the Observed columns are used.
            this.SetType(MacAdamEllipseType.Observed);
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="type">(enum) Berechnungstypus (ursprüngliche Mac Adam Ellipsen oder Verhältnis in den abgeänderten Regionen)</param>
        public MacAdamEllipse( MacAdamEllipseType type )
        {
            this.SetType( type );
        }

        /// <summary>
        /// Festlegen des Berechnungstyps.
        /// </summary>
        /// <param name="type">(enum) Berechnungstypus (ursprüngliche Mac Adam Ellipsen oder Verhältnis in den abgeänderten Regionen)</param>

        public void SetType( MacAdamEllipseType type )
        {
            int step;
            // Cleared before the type check, so even an unknown type leaves the object unusable
            // rather than answering from splines of an earlier type.
            this.m_bIsInitialised = false;
            // The step is the first value column of the chosen set. Observed uses columns 2, 3 and
            // 4, and Calculated uses columns 5, 6 and 7. Columns 0 and 1 hold the point's x and y
            // for both sets.
            switch( type )
            {
            case MacAdamEllipseType.Calculated:
                step = 5;
                break;
            case MacAdamEllipseType.Observed:
                step = 2;
                break;
            default:
                throw new ErrException( ErrCode.IllegalMacAdamEllipseType, type.ToString() );
            }

            // Each table row becomes one support point, so all arrays have exactly the table's row
            // count.
            double[] x = new double[25];
            double[] y = new double[25];
            double[] rx = new double[25];
            double[] ry = new double[25];
            double[] angle = new double[25];

            for( int index = 0; index < 25; index++ )
            {
                // For the first row, Observed gives rx 0.00085, ry 0.00035 and angle 62.5 at
                // (0.160, 0.057). Calculated gives 0.00094, 0.00030 and 62.3 at the same point.
                x[index] = MacAdamEllipse.s_Table[index, 0];
                y[index] = MacAdamEllipse.s_Table[index, 1];
                rx[index] = MacAdamEllipse.s_Table[index, step];
                ry[index] = MacAdamEllipse.s_Table[index, 1 + step];
                angle[index] = MacAdamEllipse.s_Table[index, 2 + step];
            }

            // Any failure inside a spline's Init is rethrown as an ErrException carrying the
            // original exception text, so callers see one error code for all three splines.
            try
            {
                this.m_RadiusASpline.Init(x, y, rx);
            }
            catch(Exception ex)
            {
                throw new ErrException( ErrCode.ErrorOnMacAdamEllipseSpline, ex.ToString() );
            }

            try
            {
                this.m_RadiusBSpline.Init(x, y, ry);
            }
            catch(Exception ex)
            {
                throw new ErrException( ErrCode.ErrorOnMacAdamEllipseSpline, ex.ToString() );
            }

            try
            {
                this.m_AngleSpline.Init(x, y, angle);
            }
            catch(Exception ex)
            {
                throw new ErrException( ErrCode.ErrorOnMacAdamEllipseSpline, ex.ToString() );
            }

            // Reached only if all three Init calls returned, so a throw from any of them leaves
            // the flag false.
            this.m_bIsInitialised = true;
        }

        /// <summary>
        /// Funktion liefert die Länge der Hauptachse.
        /// </summary>
        /// <param name="kx">x-Koordinate des Testpunktes</param>
        /// <param name="ky">y-Koordinate des Testpunktes</param>
        /// <returns>r0</returns>

        public double RadiusA( double kx, double ky )
        {
            // Guards against use after a failed SetType. The spline would otherwise be queried in
            // whatever state the failure left it.
            if (!this.m_bIsInitialised)
            {
                throw new ErrException( ErrCode.MacAdamEllipseNotInitialized, "" );
            }

            // The value comes from the spline built from the chosen set's first value column, at
            // the given x and y.
            return this.m_RadiusASpline.valueAt( kx, ky );
        }

        /// <summary>
        /// Liefert die Länge der Nebenachse
        /// </summary>
        /// <param name="kx">x-Koordinate des Testpunktes</param>
        /// <param name="ky">y-Koordinate des Testpunktes</param>
        /// <returns>r0</returns>

        public double RadiusB( double kx, double ky )
        {
            if (!this.m_bIsInitialised)
            {
                throw new ErrException( ErrCode.MacAdamEllipseNotInitialized, "" );
            }

            // The value comes from the spline over the set's second value column.
            return this.m_RadiusBSpline.valueAt( kx, ky );
        }

        /// <summary>
        /// Berechnung des Winkels, um den die Hauptachse geneigt ist.
        /// </summary>
        /// <param name="kx">x-Koordinate des Testpunktes</param>
        /// <param name="ky">y-Koordinate des Testpunktes</param>
        /// <returns>Neigungswinkel der Hauptachse</returns>

        public double Angle( double kx, double ky )
        {
            if (!this.m_bIsInitialised)
            {
                throw new ErrException( ErrCode.MacAdamEllipseNotInitialized, "" );
            }

            // The value comes from the spline over the set's third value column, in the same units
            // as the table.
            return this.m_AngleSpline.valueAt( kx, ky );
        }

        // TABELLE
        private static readonly double[,] s_Table = new double[25, 8] 
        { 
            {   0.160 ,  0.057 , 0.00085 , 0.00035 ,   62.5 , 0.00094 , 0.00030 ,   62.3 },
            {   0.187 ,  0.118 , 0.00220 , 0.00055 ,   77.0 , 0.00231 , 0.00044 ,   74.8 },
            {   0.253 ,  0.125 , 0.00250 , 0.00050 ,   55.5 , 0.00249 , 0.00049 ,   54.8 },
            {   0.150 ,  0.680 , 0.00960 , 0.00230 ,  105.0 , 0.00909 , 0.00221 ,  102.9 },
            {   0.131 ,  0.521 , 0.00470 , 0.00200 ,  112.5 , 0.00467 , 0.00210 ,  110.5 },
            {   0.212 ,  0.550 , 0.00580 , 0.00230 ,  100.0 , 0.00563 , 0.00230 ,  100.0 },
            {   0.258 ,  0.450 , 0.00500 , 0.00200 ,   92.0 , 0.00454 , 0.00208 ,   88.5 },
            {   0.152 ,  0.365 , 0.00380 , 0.00190 ,  110.0 , 0.00381 , 0.00186 ,  111.0 },
            {   0.280 ,  0.385 , 0.00400 , 0.00150 ,   75.5 , 0.00426 , 0.00146 ,   74.6 },
            {   0.380 ,  0.498 , 0.00440 , 0.00120 ,   70.0 , 0.00423 , 0.00132 ,   69.4 },
            {   0.160 ,  0.200 , 0.00210 , 0.00095 ,  104.0 , 0.00208 , 0.00094 ,   95.4 },
            {   0.228 ,  0.250 , 0.00310 , 0.00090 ,   72.0 , 0.00309 , 0.00082 ,   70.9 },
            {   0.305 ,  0.323 , 0.00230 , 0.00090 ,   58.0 , 0.00255 , 0.00068 ,   57.2 },
            {   0.385 ,  0.393 , 0.00380 , 0.00160 ,   65.5 , 0.00370 , 0.00148 ,   65.5 },
            {   0.472 ,  0.399 , 0.00320 , 0.00140 ,   51.0 , 0.00321 , 0.00130 ,   54.0 },
            {   0.527 ,  0.350 , 0.00260 , 0.00130 ,   20.0 , 0.00256 , 0.00127 ,   22.8 },
            {   0.475 ,  0.300 , 0.00290 , 0.00110 ,   28.5 , 0.00289 , 0.00099 ,   29.1 },
            {   0.510 ,  0.236 , 0.00240 , 0.00120 ,   29.5 , 0.00240 , 0.00115 ,   30.7 },
            {   0.596 ,  0.283 , 0.00260 , 0.00130 ,   13.0 , 0.00249 , 0.00115 ,   11.1 },
            {   0.344 ,  0.284 , 0.00230 , 0.00090 ,   60.0 , 0.00224 , 0.00097 ,   65.7 },
            {   0.390 ,  0.237 , 0.00250 , 0.00100 ,   47.0 , 0.00243 , 0.00098 ,   44.2 },
            {   0.441 ,  0.198 , 0.00280 , 0.00095 ,   34.5 , 0.00273 , 0.00090 ,   33.7 },
            {   0.278 ,  0.223 , 0.00240 , 0.00055 ,   57.5 , 0.00234 , 0.00061 ,   60.3 },
            {   0.300 ,  0.163 , 0.00290 , 0.00060 ,   54.0 , 0.00301 , 0.00060 ,   53.4 },
            {   0.365 ,  0.153 , 0.00360 , 0.00095 ,   40.0 , 0.00412 , 0.00090 ,   38.6 } 
        };
    }
}
