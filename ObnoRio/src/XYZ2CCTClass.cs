using System;
using System.Linq;

/// <summary>
/// ported conversion from XYZ space to and from correlated color temperature space
/// ported from python colSciPy
/// </summary>
namespace ObnoRio
{
    class XYZ2CCTClass
    {
       

        /// <summary>
        /// A single ColorConversion is shared by all instances only for the XYZ to u,v step.
        /// </summary>
        static ColorConversion s_ColorConversion      =   new ColorConversion();
        double[,] m_Temp2kukvTab;
        int      m_iTemp2kukvTabSize;

        public XYZ2CCTClass()
        {
            this.SetObserver(ObserverType.CIE1931_2deg);
        }

        public void SetObserver(ObserverType observer)
        {
            m_Temp2kukvTab      = Intern.Temp2kukvArray(observer);
            m_iTemp2kukvTabSize = m_Temp2kukvTab.GetLength(0);
        }

        public void XYZtoCorColorTemp(  double X, 
                                        double Y, 
                                        double Z, 
                                        out double temp)
        {
            double ku, kv;

            s_ColorConversion.XYZ_uv(X, Y, Z, out ku, out kv);
            
            double duv;             // vor interne fehlerausgabe

            kukvtoCorColorTemp(ku, kv, out temp, out duv);
        }

        public void XYZtoCorColorTemp(  double X, 
                                        double Y, 
                                        double Z, 
                                        out double temp,        /* color temp in kelvin */
                                        out double duv)         /* delta uv, signed distance from the blackbody locus:
                                                                        >0 along (above) locus
                                                                        <0 across (below) locus
                                                                        >0.05:  1931-determinations are untrustworthy !!
                                                                        computed either by (du,dv) vector in ucs space
                                                                        or by interpolation of nearest color temperature-kui-kvi=0.001 triplets:
                                                                         e.g.: map_table=[ 2.4000e02, 9.2931e-01, 2.3683e-01]
                                                                        */
        {
            double ku, kv;

            s_ColorConversion.XYZ_uv(X, Y, Z, out ku, out kv);

            kukvtoCorColorTemp(ku, kv, out temp, out duv);    
        }

        static double LERP(     double a,  
                                double b,  
                                double c        /* float, unitless (interpolation factor)*/
                                ) 
        { 
            return (b - a) * c + a; 
        }

        /// <summary>
        /// Returns the table row nearest to (ku, kv), or -1 when no row lies within 0.2 on both
        /// axes. endIdx is clamped but the loop stops at the table end, so each later pass searches
        /// from startIdx to the end.
        /// </summary>
        private int findIdx(int startIdx, 
                            int endIdx, 
                            int steps,
                            double  ku,
                            double  kv
                            )
        {
            int    rvIdx    = -1;
            double dist     = 1.0;  // max dist = 0.05 * sqrt(2.0) ...

            if (startIdx < 0)
                startIdx = 0;

            if (endIdx >= this.m_iTemp2kukvTabSize)
                endIdx = this.m_iTemp2kukvTabSize;

            for (int i = startIdx; i < this.m_iTemp2kukvTabSize; i+=steps)
            {
                double d1= m_Temp2kukvTab[i, 1]-ku;

                if (Math.Abs(d1) > 0.2)      // if the ku is too far away then continue
                    continue;

                double d2= m_Temp2kukvTab[i, 2]-kv;

                if (Math.Abs(d2) > 0.2)      // if the kv is too far away then continue
                    continue;

                double d3= Math.Sqrt(d1*d1+d2*d2);

                if (d3 >= dist)      // if the dist is not lesser than the best dist then continue
                    continue;

                dist        = d3;
                rvIdx       = i;
            }

            return rvIdx;
        }


        public void kukvtoCorColorTemp(   double ku,          
                                          double kv,          
                                          out double temp,    // color temp in kelvin 
                                          out double duv      // Delta uv, signed distance from the blackbody locus. computed either by of nearest color
                                                              // Unsigned error is: sqrt((ku-ku0)^2 + (kv-kv0)^2)
                                        )
        {
            temp            = -100.0;
            duv             = 0.0;

            // first search the coarse index (steps = 40 of 2^N)

            int ci          = findIdx(  0, 
                                        m_iTemp2kukvTabSize, 
                                        40, 
                                        ku, 
                                        kv);            // CoarseIndex

            if (ci < 0)
                throw new ErrException(ErrCode.IsNotValidColorTempCoord, "");
            
            // serch in region of ci-20...ci+20 with steps = 5 of N^2
            
            ci              = findIdx(  ci-20, 
                                        ci+20, 
                                        5, 
                                        ku, 
                                        kv);
            if (ci < 0)
                throw new ErrException(ErrCode.IsNotValidColorTempCoord, "");


            // then search in search in region of ci-5...ci+5 for distance as minimal as possible with high rez of 1

            ci              = findIdx(  ci-5, 
                                        ci+5, 
                                        1, 
                                        ku, 
                                        kv);
            if (ci < 0)
                throw new ErrException(ErrCode.IsNotValidColorTempCoord, "");

            // The index is kept within 1 to size-2 so that the rows ci-1 and ci+1 exist.
            if (ci == 0)
                ci = 1;

            if (ci > (m_iTemp2kukvTabSize-2))
                ci = m_iTemp2kukvTabSize-2;
            
            // calculate unit vectors dik, dij

            double dik  = m_Temp2kukvTab[ci+1, 1]-m_Temp2kukvTab[ci-1, 1];
            double dij  = m_Temp2kukvTab[ci+1, 2]-m_Temp2kukvTab[ci-1, 2];
            double dT   = ku*dik+kv*dij;
            double dT1  = m_Temp2kukvTab[ci, 1]*dik + m_Temp2kukvTab[ci, 2]*dij;

            // The projection onto the local locus direction decides whether the point lies before
            // row ci; if so the interval moves one row back, so (ku, kv) lies between rows ci and
            // ci+1.
            if (dT < dT1)
                ci--;

            dik         = m_Temp2kukvTab[ci+1, 1]-m_Temp2kukvTab[ci, 1];
            dij         = m_Temp2kukvTab[ci+1, 2]-m_Temp2kukvTab[ci, 2];
            dT          = ku*dik+kv*dij;
            dT1         = m_Temp2kukvTab[ci, 1]*dik + m_Temp2kukvTab[ci, 2]*dij;

            if (ci == 0)
                if ((dT + 0.01) < dT1)              // dT unsigned error is: sqrt((lku-ku0)^2 + (lkv-kv0)^2)
                    throw new ErrException(ErrCode.IsNotValidColorTempCoord, "");

            double dT2  = m_Temp2kukvTab[ci+1, 1]*dik + m_Temp2kukvTab[ci+1, 2]*dij;

            if (ci == (m_iTemp2kukvTabSize-2))
                if ((dT2 + 0.01) < dT)                 // dT unsigned error is: sqrt((lku-ku0)^2 + (lkv-kv0)^2)
                    throw new ErrException(ErrCode.IsNotValidColorTempCoord, "");

            // find inverse duv:

            double u,v;

            // Normal to the segment, with a divide by the larger component as in Side. The sign of
            // duv follows from the choice of u, v here.
            if (Math.Abs(dik) > Math.Abs(dij))
            {
                u   = dij/dik;
                v   = -1.0;
            }
            else
            {
                u   = +1.0;
                v   = -dik/dij;
            }

            double lenf= Math.Sqrt(u*u+v*v);

            u           /= lenf;
            v           /= lenf;

            double w    = -1.0*(u*m_Temp2kukvTab[ci, 1]+v*m_Temp2kukvTab[ci, 2]);
    
            duv         = -1.0* (u*ku+v*kv+w);        // duv unsigned error is: us/vs

            // Only large negative offsets are rejected; positive duv is not limited.
            if (duv < -0.05)                          // duv: Inf , NaN, 1.00000000001; <0 for Ti only slightly negative ?
                throw new ErrException(ErrCode.IsNotValidColorTempDUV, "");

            // calculate temperature:

            dT     -= dT1;
            dT2    -= dT1;
            // dT is now the fraction along the segment, about 0 at row ci and 1 at row ci+1.
            dT      = dT/dT2;

            // Interpolates in reciprocal temperature (mired-like); example: 2000 K and 2500 K at
            // fraction 0.5 gives 1/((0.0005+0.0004)/2) = 2222 K.
            temp    = 1.0/(LERP(1.0/m_Temp2kukvTab[ci, 0], 1.0/(m_Temp2kukvTab[ci+1, 0]), dT));

        }

        /// <summary>
        /// Returns the row one step before the first row hotter than temp, or the last row
        /// visited when none is. The result can be negative when temp is below row startIdx.
        /// </summary>
        private int findInvIdx( int startIdx, 
                                int endIdx, 
                                int steps,
                                double temp
                                )
        {
            if (startIdx < 0)
                startIdx = 0;

            if (endIdx >= this.m_iTemp2kukvTabSize)
                endIdx = this.m_iTemp2kukvTabSize;

            int i;
            for (i = startIdx; i < this.m_iTemp2kukvTabSize; i+=steps)
            {
                if (temp < m_Temp2kukvTab[i, 0]) 
                    return i - steps;
            }

            return i - steps;
        }

        public void CorColorTemp2kukv(double temp, double duv, out double ku, out double kv)
        {
            ku = kv         = 0;

            const double minScale   = 1000.0;                            // minimum color temp in kelvin
            
            if (temp < minScale)
                throw new ErrException(ErrCode.IsNotValidColorTempCoord, "");

            const double maxScale   = 20000.0;                           // maximum color temp in kelvin

            if (temp > maxScale)
                throw new ErrException(ErrCode.IsNotValidColorTempCoord, "");


            int ci  = findInvIdx(0, this.m_iTemp2kukvTabSize, 40, temp);

            if (ci < 0)
                throw new ErrException(ErrCode.IsNotValidColorTempCoord, "");


            // serch in region of ci-20...ci+20 with steps = 5 

            int ci2 = findInvIdx(ci, ci+20, 5, temp);

            if (ci2 < 0)
                throw new ErrException(ErrCode.IsNotValidColorTempCoord, "");


            // then search in search in region of ci-5...ci+5 for distance as minimal as possible with high rez of 1

            ci  = findInvIdx(ci2, ci2+5, 1, temp);
            
            if (ci < 0)
                throw new ErrException(ErrCode.IsNotValidColorTempCoord, "");

            if (ci > (m_iTemp2kukvTabSize - 2))
                ci = m_iTemp2kukvTabSize - 2;

            /* fraction of the way between min and max */

            double factor= (1.0/temp - 1.0/m_Temp2kukvTab[ci, 0]) 
                           / ((1.0/m_Temp2kukvTab[ci+1, 0]) - (1.0/m_Temp2kukvTab[ci, 0]));

            /*   Calculate relative difference between both points, and scale factor for                
		         Duv.
             */
            double du   = m_Temp2kukvTab[ci+1, 1] - m_Temp2kukvTab[ci, 1];
            double dv   = m_Temp2kukvTab[ci+1, 2] - m_Temp2kukvTab[ci, 2];
            
            ku          = m_Temp2kukvTab[ci, 1] + (factor * du);
            kv          = m_Temp2kukvTab[ci, 2] + (factor * dv);

            /* unit vector */

            double lenf = Math.Sqrt(du*du+dv*dv);       

            du         /= lenf;
            dv         /= lenf;

            /* move parallel to isotemperature line */

            ku         += duv*dv;
            kv         -= duv*du;
        }

    }
}
