using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace ObnoRio
{
    /// <summary>
    /// To identify the pure spectral colors, the Munsell hues of red, green and blue are 
    /// assigned to three points on the u', v' chromaticity diagram, and the Munsell values of these colors 
    /// are specified as respectively 5, 6 and 4.5. The chromaticities of these three stimuli can be put 
    /// into a one-to-one correspondence with points on the spectrum locus.  
    /// 
    ///                  The resulting locus is known as the 'horseshoe'. 
    ///                  See also http://en.wikipedia.org/wiki/Spectral_color
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Horseshoe
    {
        class Side
        {
            /// <summary>
            /// Coefficients of the normalized line equation A*x + B*y + C = 0; after scaling, A^2 +
            /// B^2 = 1, so Distance returns the true perpendicular distance.
            /// </summary>
            double m_dA;                // result of a third dimension vector multiplication
            double m_dB;                // result of a third dimension vector multiplication
            double m_dC;

            double m_dX;
            double m_dY;

            /// <summary>
            /// (FX, FY) = (dy, -dx) is the edge direction turned a quarter turn; it is not
            /// normalized because IsInside only uses the sign of the dot product.
            /// </summary>
            double m_dFX;                        // temporary vars. Are used for the inside/outside computation     
            double m_dFY;                        // temporary vars. Are used for the inside/outside computation     

            /// <summary>
            /// Stays false when the two end points are closer than m_sMinLineDist; the line
            /// coefficients are then left at zero and must not be used.
            /// </summary>
            bool m_bIsValid;            // only initialized sides are valid

            public      Side        (
                                            double x1, 
                                            double y1, 
                                            double x2, 
                                            double y2
                                        )
            {
                // Set before the length check so that an early return leaves the side marked
                // invalid.
                m_bIsValid  = false;

                m_dX        = x1;
                m_dY        = y1;

                double dx   = x2-x1;
                double dy   = y2-y1;

                // The orientation vector is filled even for a too-short side, so IsInside still
                // runs on a degenerate side without throwing.
                m_dFX       = dy;
                m_dFY       = -dx;

                double len  = Math.Sqrt(dx*dx+dy*dy);

                if (len < m_sMinLineDist)
                    return;

                m_bIsValid  = true;

                // Dividing by the larger of |dx| and |dy| keeps the slope within [-1, 1] and
                // avoids dividing by a near-zero component. Example: dx = 0.2, dy = 0.1 gives A =
                // 0.5, B = -1, and after scaling A = 0.447, B = -0.894.
                if (Math.Abs(dx) > Math.Abs(dy))
                {
                    m_dA    = dy/dx;
                    m_dB    = -1;
                }
                else
                {
                    m_dA    = -1;
                    m_dB    = dx/dy;
                }

                double f    = (1.0/Math.Sqrt(m_dA*m_dA+m_dB*m_dB));

                m_dA       *= f;
                m_dB       *= f;
                m_dC        = -1.0*(x1*m_dA+y1*m_dB);       // offset with x1 and x2
            }

            public bool IsValid
            {
                get { return m_bIsValid; }
            }

            /// <summary>
            /// Perpendicular distance from (x, y) to the infinite line through the side, not to the
            /// segment; it is valid only when IsValid is true.
            /// </summary>
            public double Distance (double x, double y)
            {
                return Math.Abs(x*m_dA+y*m_dB+m_dC);
            }

            /// <summary>
            /// True for points on the (dy, -dx) half-plane of the directed edge from (x1, y1) to
            /// (x2, y2), and also for points exactly on the line. Which side that is depends on the
            /// order of the end points passed to the constructor.
            /// </summary>
            public bool IsInside    (
                                            double x, 
                                            double y
                                        )
            {
                double s        = (x-m_dX)*m_dFX+(y-m_dY)*m_dFY;
                return (s >= 0.0);
            }
        }


        /// <summary>
        /// Recursive approximation of the locus curve between indices idxA and idxB. The point
        /// farthest from sideC becomes the apex, and each of the two new sides gets its own
        /// sub-triangle, so the convex hull is refined down to m_sTriangleThreshold.
        /// </summary>
        class Triangle
        {
            Triangle    m_TriangleA;            // triangle between the left side and the C-side
            Triangle    m_TriangleB;            // triangle between the right side and the C-side

            Side        m_SideA;            // the left side
            Side        m_SideB;            // the right side

            bool        m_bIsValid;

            public      Triangle    (
                                            CacheEntry ce,
                                            int idxA, 
                                            int idxB, 
                                            Side sideC
                                        )
            {
                this.m_SideA        = null;
                this.m_SideB        = null;
                this.m_TriangleA    = null;
                this.m_TriangleB    = null;
                m_bIsValid          = false;


                double maxDist      = -1;               // max distance to sideC
                int maxDistIdx      = -1;               // index in ce of max dis

                // Only points strictly between the two end indices are apex candidates; when idxB
                // == idxA + 1 the loop is empty, maxDist stays -1 and the triangle is invalid,
                // which ends the recursion.
                for (int i = idxA+1; i < idxB; i++)
                {
                    // Points on the outer side of sideC are skipped, so concave dips of the locus
                    // never become an apex.
                    if (!sideC.IsInside(ce.kXArray[i], ce.kYArray[i]))
                        continue;

                    double dist     = sideC.Distance(ce.kXArray[i], ce.kYArray[i]);

                    if (dist <= maxDist)
                        continue;

                    maxDist     = dist;
                    maxDistIdx  = i;
                }

                // if the max dist is to small , then the index is invalid ...

                if (maxDist < m_sTriangleThreshold)
                    return;

                // Both sides run from one end towards the apex and the reversed sideC for the
                // children is built in the same way; the winding must match sideC's, or IsInside
                // tests the wrong half-planes.
                m_SideA     = new Side(ce.kXArray[idxA], ce.kYArray[idxA], ce.kXArray[maxDistIdx], ce.kYArray[maxDistIdx]);

                if (!m_SideA.IsValid)
                    return;

                m_SideB     = new Side(ce.kXArray[maxDistIdx], ce.kYArray[maxDistIdx], ce.kXArray[idxB], ce.kYArray[idxB]);

                if (!m_SideB.IsValid)      
                    return;


                // Marked valid before the children are built; an invalid child is simply dropped
                // and this triangle still counts as covering its own area.
                m_bIsValid  = true;

                // The child's base runs from the apex back to idxA, the reverse of m_SideA, so the
                // child looks for apex candidates beyond m_SideA, on the far side from this
                // triangle.
                Triangle t  = new Triangle(ce, idxA, maxDistIdx, new Side(ce.kXArray[maxDistIdx], ce.kYArray[maxDistIdx], ce.kXArray[idxA], ce.kYArray[idxA]));

                if (t.IsValid)
                    m_TriangleA  = t;

                t           = new Triangle(ce, maxDistIdx, idxB, new Side(ce.kXArray[idxB], ce.kYArray[idxB], ce.kXArray[maxDistIdx], ce.kYArray[maxDistIdx]));

                if (t.IsValid)
                    m_TriangleB = t;            
                
            }

            public bool IsValid
            {
                get { return m_bIsValid; }
            }

            public bool IsInside    (
                                            double x, 
                                            double y
                                        )
            {
                if (!IsValid)
                    return false;

                bool ia         = m_SideA.IsInside(x,y);
                bool ib         = m_SideB.IsInside(x,y);

                // Inside both sides means inside this triangle, because the parent's sideC has
                // already been tested by the caller.
                if (ia && ib)
                    return true;

                // Outside m_SideA only, so the point can still lie in the bulge beyond m_SideA,
                // which the left child covers.
                if (ib)
                    if (this.m_TriangleA != null)
                       if (m_TriangleA.IsInside(x, y))
                        return true;


                if (ia)
                    if (this.m_TriangleB != null)
                        if (m_TriangleB.IsInside(x, y))
                            return true;

                return false;
            }
        }

        /// <summary>
        /// Holds per-observer color matching data and the triangle tree built from it. Instances
        /// are shared through s_CacheEntryList, so the arrays returned by the getters are shared
        /// between all Horseshoe objects with the same observer.
        /// </summary>
        class CacheEntry
        {
            ObserverType    m_ObserverType;         // copy of observer type           

            double[]        m_XArray = null;        // x(lambda)
            double[]        m_YArray = null;        // y(lambda)
            double[]        m_ZArray = null;        // z(lambda)
            double[]        m_kXArray = null;       // x(lambda)/(x(lambda)+y(lambda)+z(lambda))
            double[]        m_kYArray = null;       // y(lambda)/(x(lambda)+y(lambda)+z(lambda))

            int             m_iMinWavelength = 0;   // start wavelength
            int             m_iMaxWavelength = 0;   // stop wavelength

          
            Triangle        m_Triangle = null;      // triangle that contains the horse shoe except the purpur side
            Side            m_PurpurSide = null;    // the higher order triangle for the purpur side with the both end points of m_Triangle

            public      CacheEntry(ObserverType type)
            {
                m_ObserverType      = type;

                m_iMinWavelength    = (int)Intern.XYZArrayStart(type);
                m_iMaxWavelength    = (int)Intern.XYZArrayEnd(type);
                // One sample per integer wavelength from start to end inclusive.
                int arraySize       = m_iMaxWavelength-m_iMinWavelength+1;

                m_XArray            = new double[arraySize];
                m_YArray            = new double[arraySize];
                m_ZArray            = new double[arraySize];
                m_kXArray           = new double[arraySize];
                m_kYArray           = new double[arraySize];


                XSpectrum xsp       = new XSpectrum(type);
                YSpectrum ysp       = new YSpectrum(type);
                ZSpectrum zsp       = new ZSpectrum(type);

                ColorConversion cc  = new ColorConversion();

                for (int i = 0; i < arraySize; i++)
                {
                    double x        = xsp.Value(i + m_iMinWavelength);
                    double y        = ysp.Value(i + m_iMinWavelength);
                    double z        = zsp.Value(i + m_iMinWavelength);

                    // Negative color matching values are clamped to zero before the chromaticity
                    // is computed, so x, y stay on the non-negative side.
                    if (x < 0.0)
                        x           = 0.0;

                    if (y < 0.0)
                        y           = 0.0;

                    if (z < 0.0)
                        z           = 0.0;

                        
                    m_XArray[i]     = x;
                    m_YArray[i]     = y;
                    m_ZArray[i]     = z;


                    cc.XYZ_xy(  x, 
                                y, 
                                z, 
                                out m_kXArray[i], 
                                out m_kYArray[i]
                                );
                }

                // The closing line joins the last wavelength back to the first; it is the base of
                // the root triangle and also the first test in IsInside.
                m_PurpurSide        = new Side( this.m_kXArray[arraySize-1],
                                                this.m_kYArray[arraySize-1],
                                                this.m_kXArray[0],
                                                this.m_kYArray[0]
                                                );
                                                  

                m_Triangle          = new Triangle( this,                           // CacheEntry
                                                    0,                              // start k index 
                                                    arraySize-1,                    // stop k index 
                                                    m_PurpurSide);
            }

            #region get public Properties ...

                public ObserverType ObserverType
                {
                    get { return m_ObserverType; }
                }
                
                public int MinWavelength
                {
                    get { return m_iMinWavelength; }
                }

                public int MaxWavelength
                {
                    get { return m_iMaxWavelength; }
                }

                public double[]  XArray
                {
                    get { return m_XArray; }
                }

                public double[]  YArray
                {
                    get { return m_YArray; }
                }

                public double[]  ZArray
                {
                    get { return m_ZArray; }
                }

                public double[]  kXArray
                {
                    get { return m_kXArray; }
                }

                public double[]  kYArray
                {
                    get { return m_kYArray; }
                }
            #endregion

            /// <summary>
            /// A point counts as inside when it is on the inner side of the purple line and inside
            /// the triangle tree; points exactly on the lines count as inside.
            /// </summary>
            public bool IsInside(double kx, double ky)
            {
                // first check that the point lies on the inner side of the purpur line
                // if not, then the point is not in the horseshoe ...   
            
                bool bIsPurpur          = m_PurpurSide.IsInside(kx, ky);    
                if (!bIsPurpur)
                    return false;

                // use a triangle to reduce the number of possible v points ...

                return m_Triangle.IsInside(kx, ky);   
            }
        }

        /// <summary>
        /// Shorter sides are marked invalid, which stops a triangle from being built.
        /// </summary>
        private const double    m_sMinLineDist          = 0.0001;   // minimum distance between two points || lines can't be an empty point ..
        /// <summary>
        /// An apex closer to its base than this ends the recursion for that branch.
        /// </summary>
        private const double    m_sTriangleThreshold    = 0.00001; // if the max dist point nearly lies on the line, then the threshold lesser than this value return an invalid point

        CacheEntry              m_CacheEntry            = null;

        /// <summary>
        /// Shared process-wide cache with one entry per observer type; it is never cleared and has
        /// no locking.
        /// </summary>
        static List<CacheEntry> s_CacheEntryList        = new List<CacheEntry>();

        public Horseshoe()
        {
            Init(ObserverType.CIE1931_2deg);
        }

        public Horseshoe(ObserverType type)
        {
            Init(type);
        }

        /// <summary>
        /// Reuses the current entry when the observer is unchanged, otherwise the shared cached
        /// one, and builds a new entry only for an observer not seen before.
        /// </summary>
        private void Init(ObserverType type)
        {
            if (this.m_CacheEntry != null)
            {
                if (m_CacheEntry.ObserverType == type)
                    return;
            }

            for (int i = 0; i < s_CacheEntryList.Count; i++)
            { 
                if (s_CacheEntryList[i].ObserverType == type)
                {
                    m_CacheEntry        = s_CacheEntryList[i];
                    return;
                }
            }

            m_CacheEntry    = new CacheEntry(type);
            s_CacheEntryList.Add(m_CacheEntry);
        }


        #region Get public Properties ...
            public ObserverType Observer
            {
                 get { return m_CacheEntry.ObserverType; }
                 set { Init(value); }
            }

            public int MinWavelength
            {
                get { return m_CacheEntry.MinWavelength; }
            }

            public int MaxWavelength
            {
                get { return m_CacheEntry.MaxWavelength; }
            }

            public double[]  XArray
            {
                get { return m_CacheEntry.XArray; }
            }

            public double[]  YArray
            {
                get { return m_CacheEntry.YArray; }
            }

            public double[]  ZArray
            {
                get { return m_CacheEntry.ZArray; }
            }

            public double[]  kXArray
            {
                get { return m_CacheEntry.kXArray; }
            }

            public double[]  kYArray
            {
                get { return m_CacheEntry.kYArray; }
            }

            public double   [,]  Temp2kukvTab
            {
                get { return Intern.Temp2kukvArray( this.m_CacheEntry.ObserverType); }
            }
        #endregion

        #region Methods ...

            /// <summary>
            /// Point is given as x, y chromaticity, the same space as kXArray and kYArray.
            /// </summary>
            public bool IsInside(double kx, double ky)
            {
                return m_CacheEntry.IsInside(kx,ky);
            }

        #endregion
    }
}
