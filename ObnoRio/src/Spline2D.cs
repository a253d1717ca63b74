/*
 * Fits a smooth surface z(x, y) through scattered points and evaluates it. Init drops points that
 * nearly repeat an earlier one. prob2 then shifts and scales the points, assembles a symmetric
 * system of radial-kernel and polynomial columns in packed upper-triangular storage, and factors
 * it with Bunch–Kaufman pivoting (sspfa inside sspco). It rejects the system when the condition
 * estimate is negligible and solves for the coefficients with sspsl. valueAt maps a query through
 * the same shift and scale and sums the terms in apprx2; m_iCount stays 0 until a fit succeeds,
 * and valueAt checks exactly that.
 */
using System;

namespace ObnoRio
{
    /// <summary>
    /// Thrown for every failure in this file: mismatched input lengths, use before a successful
    /// Init, a singular system, a non-positive weight or an unsupported M.
    /// </summary>
    class Spline2DException : Exception
    {
        public Spline2DException()
            : base() { }
        public Spline2DException(string message)
            : base(message) { }
        public Spline2DException(string message, System.Exception inner)
            : base(message, inner) { }
    }

    /// <summary>
    /// 2-Dimensionale Preferred-Space Interpolation – conversion of algol procedures
    /// to c# with member functions 
    /// see http://dx.doi.org/10.2312/LocalChapterEvents/TrendsEG/EG2011Short/009-012_full.pdf
    /// </summary>
    class Spline2D
    {
        /// <summary>
        /// Defaults: M = 2 selects the kernel q·log q of the squared distance q together with the
        /// linear polynomial 1, x, y. rho = 0 puts zeros on the kernel diagonal, so the fit passes
        /// through the data points.
        /// </summary>
        public Spline2D()
        {
            m_iCount = 0;
            m_iSplineM = 2; // 1 oder 2 wegen Definitheit; sonst 3 
            m_dRho = 0.0;  // Glaettungsfaktor
            // Holds mean x, mean y and the scale written by ekreistrafo and read by apprx2.
            m_EKreis = new double[3];
        }

        /// <summary>
        /// Kept points go to 1-based slots 1..nCount of m_XRef, m_YRef and z, with slot 0 a zero
        /// filler, because every routine below indexes from 1.
        /// </summary>
        public void Init(double[] xcoords, double[] ycoords, double[] zcoords)
        {
            m_iCount = 0;
            int i;

            if(!( xcoords.Length == ycoords.Length )) throw new Spline2DException("xcoord != ycoord");
            if(!( xcoords.Length == zcoords.Length )) throw new Spline2DException("xcoord != zcoord");
            int count =  xcoords.Length;
            m_iCount = count;

            m_XRef = new double[m_iCount + 1];
            m_YRef = new double[m_iCount + 1];

            double[] w = new double[m_iCount + 1];
            double[] z = new double[m_iCount + 1];
            // Sized from the input count before duplicates are dropped, so it is at least as long
            // as needed. Slot 0 is unused, slots 1..NX hold kernel weights, and M(M+1)/2
            // polynomial coefficients follow (3 for M = 2).
            m_Coeff = new double[m_iCount + 1 + m_iSplineM * (m_iSplineM + 1) / 2];

            m_XRef[0] = 0.0;
            m_YRef[0] = 0.0;
            z[0] = 0.0;
            w[0] = 1.0;
            int nCount = 0;
            // A point is skipped when both x and y are tooSimilar to a stored entry, so the first
            // of near-duplicate points keeps its z. Identical (x, y) pairs would make two kernel
            // rows equal and the matrix singular.
            for (i = 0; i < m_iCount; i++)
            {
                bool same = false;
                for (int L = 0; L < i; L++)
                {
                    if (tooSimilar(xcoords[i], m_XRef[L + 1]))
                        if (tooSimilar(ycoords[i], m_YRef[L + 1])) same = true;
                    if (same) break;
                }
                if (same) continue;
                w[nCount + 1] = 1.0;
                z[nCount + 1] = zcoords[i];
                m_XRef[nCount + 1] = xcoords[i];
                m_YRef[nCount + 1] = ycoords[i];
                nCount++;
            }

            // m_iCount is held at 0 while prob2 runs, so if prob2 throws, valueAt still reports
            // "not initialized". prob2 also rewrites m_XRef and m_YRef in place into normalized
            // coordinates.
            m_iCount = 0;
            prob2(nCount, m_XRef, m_YRef, z, m_iSplineM, m_dRho, w, m_Coeff, m_EKreis);
            m_iCount =nCount;

        }

        /// <summary>
        /// The stored points are already normalized, so apprx2 receives the raw query plus the
        /// transform in m_EKreis.
        /// </summary>
        public double valueAt(double xpos, double ypos)
        {
            if (m_iCount == 0) throw new Spline2DException("not initialized");

            return apprx2(xpos, ypos,
             m_iCount, //NX, 
             m_iSplineM, //M, 
             m_XRef,  //x, 
             m_YRef, // y, 
             m_Coeff, //c, 
             m_EKreis //ektrf
            );
        }

        /// <summary>
        /// Reference points in normalized coordinates after Init, 1-based like m_YRef.
        /// </summary>
        double[] m_XRef;
        double[] m_YRef;
        double[] m_Coeff;
        int m_iCount; // number of XYZs in the XYZ arrays

        // Eingabeparamater
        int m_iSplineM;
            /*
              1  cs_SPhi 
              2  cs_STPS
              3  cs_SQuad
            */


        double m_dRho;

        // für Kreistrafo
        double[] m_EKreis;



        /// <summary>
        /// Returns c[NX+1] plus the polynomial terms plus Σ c[I]·log(q)·q^(M-1), where q is the
        /// squared distance in normalized units. Coefficients after NX are ordered 1, x, y, x², xy,
        /// y², matching the columns alpha2 builds.
        /// </summary>
        static double apprx2(double x0, double y0,
          int NX, 
          int M, 
          double[] x, 
          double[] y, 
          double[] c, 
          double[] ektrf
        )
        {

            bool bEk = false;
            double wert;
            int I;
            double dx, dy, quadr, term;

            // Applies the same shift and scale that ekreistrafo gave the data. With mean (2, 0)
            // and scale 0.5, a query (3, 0) becomes (0.5, 0).
            x0 = x0 - ektrf[0];
            x0 = x0 * ektrf[2];
            y0 = y0 - ektrf[1];
            y0 = y0 * ektrf[2];

            wert = c[NX + 1];

            // M = 1 uses only the constant, M = 2 adds x and y, and M = 3 adds x², xy and y². Any
            // other M throws.
            switch (M)
            {
                case 1:
                    break;
                case 2:
                    wert = wert + c[NX + 2] * x0 + c[NX + 3] * y0;
                    break;
                case 3:
                    wert = wert + (
                        c[NX + 2] + c[NX + 4] * x0 + c[NX + 5] * y0
                        ) * x0
                        + (c[NX + 3] + c[NX + 6] * y0) * y0;
                    break;
                default:
                    throw new Spline2DException("M > 3");
            }

            for (I = 1; I <= NX; I++)
            {
                dx = x[I] - x0;
                dy = y[I] - y0;

                quadr = dx * dx + dy * dy;
                term = 0.0;
                // Squared distances at or below 1e-6 (distance 0.001 after scaling) add nothing,
                // which avoids log(0) at a data point.
                if (quadr > 0.000001)
                    term = Math.Log(quadr) * Math.Pow(quadr, M - 1);
                wert = wert + c[I] * term;
            }

            return wert;
        }

        /// <summary>
        /// Builds and solves the (NX + P)-square system, where P = M(M+1)/2. The upper left holds
        /// the kernel block plus diagonal smoothing, the polynomial columns sit beside it, and a
        /// zero block fills the lower right. That zero block makes the matrix indefinite, hence the
        /// symmetric pivoting factorization rather than Cholesky.
        /// </summary>
        static void prob2(
        int NX, double[] x, double[] y, double[] z,
        int M,
        double rho, double[] w,
        double[]/*a*/ c,
        double[] ektrf
        )
        {

            // This must run before assembly, since gamma2 and alpha2 read x and y after they are
            // normalized in place.
            ekreistrafo(x, y, NX, ektrf);

            int NLgs;
            NLgs = NX + M * (M + 1) / 2;

            // Packed upper triangle, column by column and 1-based: column j occupies a[j(j-1)/2 +
            // 1 .. j(j+1)/2] with its diagonal last. For NLgs = 6 that is 21 entries after slot 0.
            double[] a = new double[1 + NLgs * (NLgs + 1) / 2];
            int[] ip = new int[1 + NLgs];
            int I;

            a[0] = -2345;
            ip[0] = -2345;

            alpha2(NX, M, x, y, a);

            gamma2(NX, M, x, y, rho, w, a);

            double cond = sspco(a, NLgs, ip);

            double rcond;

            rcond = 1.0 + cond;
            // If adding cond to 1.0 leaves exactly 1.0 in double precision (cond below about
            // 1.1e-16), the system counts as singular.
            if (rcond == 1.0)
                throw new Spline2DException("Matrix ist singulär");


            // The right-hand side holds the data values for kernel rows and zeros for polynomial
            // rows, which constrains the kernel weights against every polynomial column. sspsl
            // overwrites c with the solution.
            for (I = 1; I <= NX; I++)
                c[I] = z[I];
            for (I = NX + 1; I <= NLgs; I++)
                c[I] = 0.0;

            sspsl(a, NLgs, ip, c);

        }

        /// <summary>
        /// Solves A·x = b in place using the factors and pivots from sspfa. The first loop runs k
        /// downward, undoing interchanges, eliminating with the stored multipliers and dividing by
        /// the 1×1 or 2×2 diagonal block. The second loop runs upward with the transposed
        /// multipliers. A negative pvt[k] marks a 2×2 block on rows k-1 and k, and both loops then
        /// step by 2.
        /// </summary>
        static void sspsl(
         double[] ap, //Vierdimensionale symmetrische Matrix (dreieckig gespeichert)
         int n,       // Ordnung der Matrix
         int[] pvt,   // Vektor, der die Pivotingsvorschrift beinhaltet.
         double[] b   // EInheitsvektor und Lösungsvektor
        )
        {
            double ak, akm1, bk, bkm1, denom, km1k, km1km1, t;
            int k;
            int ik;
            int km1;

            // ik is the offset of column k, so ap[ik + 1] is its first entry and ap[ik + k] its
            // diagonal.
            ik = n * (n - 1) / 2;
            k = n;
            int kp; // Verwaltungszeiger
            while (k != 0)
            {
                kp = ik + k;
                if (pvt[k] >= 0)
                {
                    if (k != 1)
                    {
                        int zpos = pvt[k];
                        if (zpos != k)
                        {
                            t = b[zpos];
                            b[zpos] = b[k];
                            b[k] = t;
                        }
                        incmul_vector(k - 1, b[k], ap, ik + 1, b, 1);
                    }

                    // 1×1 block: divide by the diagonal entry, then move ik back by the length of
                    // column k-1.
                    b[k] = b[k] / ap[kp];
                    k = k - 1;
                    ik = ik - k;
                    continue;
                }

                // A 2×2 block on rows k-1 and k; km1 is the offset of column k-1, and both columns
                // are eliminated from the rows above.
                km1 = ik - (k - 1);

                if (k != 2)
                {
                    int zpos = Math.Abs(pvt[k]);
                    if (zpos != k - 1)
                    {
                        t = b[zpos];
                        b[zpos] = b[k - 1];
                        b[k - 1] = t;
                    }
                    incmul_vector(k - 2, b[k], ap, ik + 1, b, 1);
                    incmul_vector(k - 2, b[k - 1], ap, km1 + 1, b, 1);
                }

                // Solves the 2×2 block by Cramer's rule after scaling by the off-diagonal
                // a(k-1,k). With ak = a(k,k)/a(k-1,k) and akm1 = a(k-1,k-1)/a(k-1,k), the scaled
                // determinant is ak·akm1 - 1.
                km1k = ap[ik + k - 1];
                ak = ap[kp] / km1k;
                akm1 = ap[ik] / km1k;
                bk = b[k] / km1k;
                bkm1 = b[k - 1] / km1k;
                denom = ak * akm1 - 1.0;
                b[k] = (akm1 * bk - bkm1) / denom;
                b[k - 1] = (ak * bkm1 - bk) / denom;

                k = k - 2;
                // After k -= 2, subtracting (k + 1) + k moves ik back from column k+2 to column k,
                // removing the lengths of the two columns in between.
                ik = ik - (k + 1 + k);

                continue;
            }

            // Loesen durch rückwaertseinsetzen
            ik = 0;
            // Back substitution with the transposed factor: each row first takes the dot product
            // of its stored column with the entries above it, then its interchange is undone, in
            // the reverse order of the first loop.
            k = 1;
            while (k <= n)
            {
                if (pvt[k] >= 0)
                {
                    if (k != 1)
                    {
                        b[k] = b[k] + skalprod(ap, ik + 1, b, 1, k - 1);
                        int zpos = pvt[k];
                        if (zpos != k)
                        {
                            t = b[zpos];
                            b[zpos] = b[k];
                            b[k] = t;
                        }
                    }
                    ik = ik + k;
                    k = k + 1;
                    continue;
                }
                if (k != 1)
                {
                    b[k] = b[k] + skalprod(ap, ik + 1, b, 1, k - 1);
                    int akposk = ik + k;
                    b[k + 1] = b[k + 1] + skalprod(ap, akposk + 1, b, 1, k - 1);
                    int zpos = Math.Abs(pvt[k]);
                    if (zpos != k)
                    {
                        t = b[zpos];
                        b[zpos] = b[k];
                        b[k] = t;
                    }
                }
                ik = ik + k + k + 1;
                k = k + 2;
                continue;
            }

            return; // ok  
        }

        /// <summary>
        /// Factors ap in place with sspfa and returns ek / norm, the value prob2 tests against 1.0.
        /// It first takes the 1-norm of the full symmetric matrix. It then solves two systems whose
        /// entries are ±ek, signed by sign to make the solution grow, and rescales as it goes; ek
        /// accumulates that scaling.
        /// </summary>
        static double sspco(double[] ap/*[*]*/, int n, int[] pvt)
        {
            double cond;
            double ak, akm1, bk, bkm1, denom, km1k, t;
            int k;
            int kp;
            double s;
            int ik;
            int km1;
            int ll, jp1f, lobild;
            int zpos;
            double[] anorm = new double[n + 1];
            double ek;

            ll = 1;
            // Computes column sums of absolute values. einsnorm sums the stored upper part of
            // column J, and incabs_vector adds the same entries to rows 1..J-1 for their mirrored
            // lower part. The largest sum is the 1-norm.
            for (int J = 1; J <= n; J++)
            {
                double lastAnorm = einsnorm(ap, ll, J);
                anorm[J] = lastAnorm;
                if (2 <= J)
                    incabs_vector(anorm, 1, ap, ll, J - 1);
                ll = ll + J;
            }

            // calculate norm of a

            double norm = 0.0;
            for (int jj2 = 1; jj2 <= n; jj2++)
            {
                if (anorm[jj2] > norm)
                    norm = anorm[jj2];
            }

            // From here on ap holds the factors rather than the matrix, and anorm is reused as the
            // work vector.
            sspfa(ap, n, pvt);

            init0_vector(anorm, 1, n);
            ek = 1.0;

            ik = n * (n - 1) / 2;
            k = n;
            while (k != 0)
            {
                kp = ik + k;
                km1 = ik - (k - 1);
                // lobild is 1 at a 2×2 block, which shifts the column steps, interchanges and
                // offsets by one.
                if (pvt[k] < 0)
                    lobild = 1;
                else
                    lobild = 0;
                jp1f = Math.Abs(pvt[k]);

                zpos = k - lobild;
                if (zpos != jp1f)
                {
                    t = anorm[jp1f];
                    anorm[jp1f] = anorm[zpos];
                    anorm[zpos] = t;
                }
                // Each new entry is ±ek with the sign of the partial solution so far, so the
                // solution tends to grow. A zero entry keeps the current sign of ek.
                if (anorm[k] != 0.0)
                {
                    ek = sign(ek, anorm[k]);
                }

                anorm[k] = anorm[k] + ek;

                incmul_vector(k - 1 - lobild, anorm[k], ap, ik + 1, anorm, 1);
                if (lobild != 0)
                {
                    if (anorm[k - 1] != 0.0d)
                        ek = sign(ek, anorm[k - 1]);
                    anorm[k - 1] = anorm[k - 1] + ek;
                    incmul_vector(k - 1 - lobild, anorm[k - 1], ap, km1 + 1, anorm, 1);

                    km1k = ap[ik + k - 1];
                    ak = ap[kp] / km1k;
                    akm1 = ap[ik] / km1k;
                    bk = anorm[k] / km1k;
                    bkm1 = anorm[k - 1] / km1k;
                    denom = ak * akm1 - 1.0;
                    anorm[k] = (akm1 * bk - bkm1) / denom;
                    anorm[k - 1] = (ak * bkm1 - bk) / denom;
                }
                else
                {
                    // When an entry would exceed the diagonal, the whole vector and ek are scaled
                    // down first. A zero diagonal yields 1 instead of a division.
                    if (Math.Abs(anorm[k]) > Math.Abs(ap[kp]))
                    {
                        s = Math.Abs(ap[kp]) / Math.Abs(anorm[k]);
                        mul_vector(anorm, 1, n, s);
                        ek = s * ek;
                    }
                    if (ap[kp] == 0.0)
                    {
                        anorm[k] = 1.0;
                    }
                    else
                    {
                        anorm[k] = anorm[k] / ap[kp];
                    }
                }

                k = k - (1 + lobild);
                ik = ik - k;
                if (lobild != 0)
                    ik = ik - k - 1;
            }

            // Each pass is normalized to unit 1-norm so the values stay bounded.
            s = 1.0 / einsnorm(anorm, 1, n);

            mul_vector(anorm, 1, n, s);

            ux_b_loesen(ap, n, pvt, anorm);

            s = 1.0 / einsnorm(anorm, 1, n); // DNRM2

            mul_vector(anorm, 1, n, s);

            ek = 1;

            ik = n * (n - 1) / 2;
            k = n;
            while (k != 0)
            {
                kp = ik + k;
                km1 = ik - (k - 1);
                if (pvt[k] < 0)
                    lobild = 1;
                else
                    lobild = 0;

                if (k != 1 + lobild) // Abschluss
                {
                    jp1f = Math.Abs(pvt[k]);
                    if (jp1f != k - lobild)
                    {
                        t = anorm[jp1f];
                        anorm[jp1f] = anorm[k - lobild];
                        anorm[k - lobild] = t;
                    }
                    incmul_vector(k - 1 - lobild, anorm[k], ap, ik + 1, anorm, 1);
                    if (lobild != 0)
                    {
                        incmul_vector(k - 1 - lobild, anorm[k - 1], ap, km1 + 1, anorm, 1);
                    }
                }

                if (lobild != 0)
                {
                    km1k = ap[ik + k - 1];
                    ak = ap[kp] / km1k;
                    akm1 = ap[ik] / km1k;
                    bk = anorm[k] / km1k;
                    bkm1 = anorm[k - 1] / km1k;
                    denom = ak * akm1 - 1.0;
                    anorm[k] = (akm1 * bk - bkm1) / denom;
                    anorm[k - 1] = (ak * bkm1 - bk) / denom;
                }
                else
                {
                    if (Math.Abs(anorm[k]) > Math.Abs(ap[kp]))
                    {
                        s = Math.Abs(ap[kp]) / Math.Abs(anorm[k]);
                        mul_vector(anorm, 1, n, s);
                        ek = s * ek;
                    }
                    if (ap[kp] == 0.0)
                    {
                        anorm[k] = 1.0;
                    }
                    else
                    {
                        anorm[k] = anorm[k] / ap[kp];
                    }
                }
                k = k - (1 + lobild);
                ik = ik - k;
                if (lobild != 0)
                    ik = ik - k - 1;
            }
            s = 1.0 / einsnorm(anorm, 1, n);

            mul_vector(anorm, 1, n, s);
            ek = s * ek;

            ux_b_loesen(ap, n, pvt, anorm);

            s = 1.0 / einsnorm(anorm, 1, n);

            mul_vector(anorm, 1, n, s);
            ek *= s;


            // A zero matrix norm gives 0, which prob2 then reports as singular.
            if (norm == 0.0)
                cond = 0.0;
            else
                cond = ek / norm;

            return cond;
        }

        /// <summary>
        /// Upward pass with the transposed factor, the same as the second loop of sspsl. Row k, and
        /// row k+1 in a 2×2 block, take the dot product of their stored columns with the entries
        /// above, then the interchange from pvt is undone.
        /// </summary>
        static void ux_b_loesen(double[] ap, int n, int[] pvt, double[] b)
        {
            int ik;
            int k;
            int lo;
            double t;

            // loesen durch rueckwaertseinsetzen

            ik = 0;
            k = 1;
            while (k <= n)
            {
                if (pvt[k] < 0)
                    lo = 1;
                else
                    lo = 0;

                if (k != 1)
                {
                    b[k] = b[k] + skalprod(ap, ik + 1, b, 1, k - 1);
                    if (lo != 0)
                    {
                        int kp = ik + k;
                        b[k + 1] = b[k + 1] + skalprod(ap, (kp + 1), b, 1, k - 1);
                    }
                    int jp1f = Math.Abs(pvt[k]);
                    if (jp1f != k)
                    {
                        t = b[jp1f];
                        b[jp1f] = b[k];
                        b[k] = t;
                    }
                }
                ik = ik + k;
                if (lo != 0)
                    ik = ik + k + 1;
                k = k + (1 + lo);
            }
        }

        static double skalprod(double[] v, int vidx, double[] w, int widx, int n)
        {
            double d = 0;
            for (int j = 0; j < n; j++)
                d += v[j + vidx] * w[j + widx];
            return d;
        }

        static void mul_vector(double[] v, int vidx, int n, double f)
        {
            for (int j = 0; j < n; j++)
                v[vidx + j] *= f;
        }

        /// <summary>
        /// Returns the magnitude of x with the sign of y; y = 0 gives +|x|.
        /// </summary>
        static double sign(double x, double y)
        {
            if (y < 0)
                return -Math.Abs(x);
            return Math.Abs(x);
        }

        static void init0_vector(double[] v, int vidx, int n)
        {
            for (int j = 0; j < n; j++)
                v[j + vidx] = 0.0;
        }

        /// <summary>
        /// Factors the packed matrix in place as U·D·Uᵀ from the last column down; D has 1×1 and
        /// 2×2 blocks, and U's multipliers overwrite the matrix entries. pvt[k] is k for an
        /// unswapped 1×1 block and jmax when row k was swapped with jmax. A 2×2 block sets both
        /// pvt[k] and pvt[k-1] to 1 - k unswapped, or to -jmax when swapped, so the absolute value
        /// names the row at k-1. Example: an unswapped 2×2 block at k = 5 stores -4.
        /// </summary>
        static void sspfa(
            double[] ap/*[*]*/, // Matrix
            int n,              // ersetzte Null durch ein minimum in einem SymPositivenMatrix
            int[] pvt              // constructed fuer interne Benutzung
        )
        /*
         * Zerlegung LDLt der Matrix
        */
        {
            double temp, max, axe, t;
            double ak, akm1, bk, bkm1, denom, km1k, x, y;
            double alpha;
            int ik;
            int km1;
            int jmax, jmaxcol, jj, j, jcol, k, kp;

            // alpha ≈ 0.6404 is the Bunch–Kaufman threshold that bounds element growth when a 1×1
            // pivot is tested against the largest off-diagonal entry.
            alpha = (1.0 + Math.Sqrt(17.0)) / 8.0;

            jmaxcol = 0;
            ik = n * (n - 1) / 2;
            k = n;

            while (k != 0)
            {
                // Column 1 needs no elimination and is taken as a 1×1 block whatever its value.
                if (k <= 1)
                {
                    pvt[1] = 1;
                    return;
                }

                kp = ik + k;
                // temp is |a(k,k)|; jmax is the row of the largest off-diagonal entry in column k,
                // and axe is its size.
                temp = Math.Abs(ap[kp]);
                jmax = indmax(ap, ik + 1, k - 1);
                axe = Math.Abs(ap[ik + jmax]);

                bool kspecial;

                int blobild;

                if (temp >= alpha * axe)
                {
                    blobild = 1;
                    kspecial = false;
                }
                else
                {
                    // max becomes the largest off-diagonal in row/column jmax. It first covers
                    // a(jmax, col) for col = jmax+1..k, with tmpAPPos stepping by each column
                    // length, then the entries above the diagonal in column jmax.
                    max = 0.0;
                    jmaxcol = jmax * (jmax - 1) / 2;
                    int tmpAPPos = jmaxcol + 2 * jmax;

                    for (int col = jmax + 1;
                         col <= k;
                         tmpAPPos += col, col++)
                        if (Math.Abs(ap[tmpAPPos]) > max)
                        {
                            max = Math.Abs(ap[tmpAPPos]);
                        }

                    if (jmax != 1)
                    {
                        int imax = indmax(ap, jmaxcol + 1, jmax - 1);
                        int tmpPos = imax + jmaxcol;

                        if (Math.Abs(ap[tmpPos]) > max)
                        {
                            max = Math.Abs(ap[tmpPos]);
                        }
                    }

                    int jmaxDiag = jmax + jmaxcol;

                    // Choose a pivot: swap jmax into k as a 1×1 block if a(jmax,jmax) is large
                    // enough; keep a(k,k) if it passes the sharper test; otherwise take a 2×2
                    // block on rows k-1 and k, swapping jmax into k-1 unless it is already there.
                    if (Math.Abs(ap[jmaxDiag]) >= alpha * max)
                    {
                        blobild = 1;
                        kspecial = true;
                    }
                    else if (temp >= alpha * axe * (axe / max))
                    {
                        blobild = 1;
                        kspecial = false;
                    }
                    else
                    {
                        blobild = 2;
                        kspecial = (jmax != k - 1);
                    }
                }

                // An all-zero column needs no elimination and is recorded as an unswapped 1×1
                // step.
                if (temp == 0.0 && axe == 0.0)
                {
                    pvt[k] = k;
                }
                else
                {
                    if (blobild == 2)
                    {
                        // Swap auf der Haupdiagonalen
                        int km1k1 = ik + k - 1;
                        km1 = ik - (k - 1);
                        // Symmetric interchange of rows and columns jmax and k-1 in packed form:
                        // first the leading parts of both columns, then the entries between them
                        // crosswise, then the pair in column k.
                        if (kspecial)
                        {
                            swap_vector(jmax,
                                ap, jmaxcol + 1,
                                ap, km1 + 1
                            );
                            jj = km1 + jmax;
                            for (j = jmax; j < k; j++)
                            {
                                jcol = k - 1 + jmax - j;
                                int kk = km1 + jcol;
                                t = ap[jj];
                                ap[jj] = ap[kk];
                                ap[kk] = t;
                                jj -= (jcol - 1);
                            }

                            t = ap[ik + jmax];
                            ap[ik + jmax] = ap[km1k1];
                            ap[km1k1] = t;
                        }
                        // For k = 2 nothing lies above the block. Otherwise each earlier column
                        // jcol gets a rank-two update from columns k-1 and k. The multipliers x
                        // and y solve the 2×2 block by Cramer's rule and replace a(jcol,k) and
                        // a(jcol,k-1).
                        if (k != 2)
                        {
                            km1k = ap[km1k1];
                            ak = ap[kp] / km1k;
                            akm1 = ap[ik] / km1k;
                            denom = 1.0 - ak * akm1;

                            int jcolOffset = ik
                                - (k - 1) - (k - 2);
                            for (int i = 1; i < k - 1; i++)
                            {
                                jcol = k - 1 - i;
                                int km1kjj = ik + jcol;
                                bk = ap[km1kjj] / km1k;
                                int dkkm1jj = km1 + jcol;
                                bkm1 = ap[dkkm1jj] / km1k;
                                x = (akm1 * bk - bkm1) / denom;
                                y = (ak * bkm1 - bk) / denom;
                                incmul_vector(jcol, x, ap, ik + 1, ap, jcolOffset + 1);
                                incmul_vector(jcol, y, ap, km1 + 1, ap, jcolOffset + 1);

                                ap[km1kjj] = x;
                                ap[dkkm1jj] = y;
                                jcolOffset -= (jcol - 1);
                            }
                        }

                        pvt[k] = kspecial ? (-jmax) : (1 - k);
                        pvt[k - 1] = pvt[k];
                    }
                    else
                    {
                        // Swap auf der Haupdiagonalen
                        if (kspecial)
                        {
                            // Symmetric interchange of rows and columns jmax and k: the leading
                            // parts of both columns, then the entries from jmax to k crosswise,
                            // including both diagonals.
                            swap_vector(jmax,
                                ap, jmaxcol + 1,
                                ap, ik + 1
                            );
                            jj = ik + jmax;
                            for (j = jmax; j <= k; j++)
                            {
                                jcol = k + jmax - j;
                                int kk = ik + jcol;
                                t = ap[jj];
                                ap[jj] = ap[kk];
                                ap[kk] = t;
                                jj -= (jcol - 1);
                            }
                        }

                        // 1×1 elimination: for each column jcol above k, x = -a(jcol,k)/a(k,k)
                        // adds x·(column k) to column jcol's upper part, and x is stored in place
                        // of a(jcol,k). jcolOffset starts at column k-1 and steps back by each
                        // column length.
                        int jcolOffset = ik
                            - (k - 1);
                        for (int i = 1; i < k; i++)
                        {
                            jcol = k - i;
                            int dd = ik + jcol;
                            x = -ap[dd] / ap[kp];
                            incmul_vector(jcol, x, ap, ik + 1, ap, jcolOffset + 1);
                            ap[dd] = x;
                            jcolOffset -= (jcol - 1);
                        }

                        pvt[k] = kspecial ? jmax : k;
                    }
                }


                // Moves ik to the offset of the next column to process: one column back after a
                // 1×1 block, two after a 2×2 block.
                ik = ik - (k - 1);
                if (blobild == 2)
                    ik = ik - (k - 2);
                k = k - blobild;
            }
        }

        static void swap_vector(int n, double[] v, int vidx, double[] w, int widx)
        {
            for (int i = 0; i < n; i++)
            {
                double tmp = v[i + vidx];
                v[i + vidx] = w[i + widx];
                w[i + widx] = tmp;
            }
        }

        /// <summary>
        /// dst[dstIdx..] += factor · src[srcIdx..] over n entries. Source and destination may lie
        /// in the same array.
        /// </summary>
        static void incmul_vector(int n, double factor, double[] src, int srcIdx, double[] dst, int dstIdx)
        {
            for (int i = 0; i < n; i++)
                dst[i + dstIdx] += factor * src[i + srcIdx];
        }

        /// <summary>
        /// Returns the 1-based position of the largest absolute value among n entries from vidx,
        /// the first one on ties, or 0 when n &lt; 1.
        /// </summary>
        static int indmax(double[] v, int vidx, int n)
        {
            if (n < 1) return 0;
            else
            {
                int i;
                int res = 1;
                double max = Math.Abs(v[vidx]);
                for (i = 1; i < n; i++)
                {
                    double axe = Math.Abs(v[i + vidx]);
                    if (max < axe)
                    {
                        max = axe;
                        res = i + 1;
                    }
                }
                return res;
            }
        }


        static void incabs_vector(double[] v, int vidx, double[] w, int widx, int n)
        {
            for (int i = 0; i < n; i++)
                v[vidx + i] = v[vidx + i] + Math.Abs(w[widx + i]);
        }

        /// <summary>
        /// Sum of absolute values of n entries, i.e. the 1-norm.
        /// </summary>
        static double einsnorm(double[] v, int vidx, int n)
        {
            double sum = 0;
            for (int i = 0; i < n; i++)
                sum += Math.Abs(v[i + vidx]);
            return sum;
        }

        /// <summary>
        /// Fills the kernel block in packed column order. For each column kk, rows L &lt; kk get
        /// log(q)·q^(M-1) of the squared distance q between points L and kk, then the diagonal gets
        /// rho/w[kk]. With NX = 2, a[1] is diagonal 1, a[2] the pair (1,2) and a[3] diagonal 2.
        /// Pairs with q below 1e-6 get 0.
        /// </summary>
        static void gamma2(int NX, int M, double[] x, double[] y, double rho, double[] w, double[] a)
        {
            int k = 1;
            for (int kk = 1; kk <= NX; kk = kk + 1)
            {
                for (int L = 1; L < kk; L = L + 1)
                {
                    double dx = x[L] - x[kk];
                    double dy = y[L] - y[kk];
                    double quadr = dx * dx + dy * dy;
                    if ((quadr >= 0.000001))
                        a[k] = Math.Log(quadr) * Math.Pow(quadr, M - 1.0);
                    else
                        a[k] = 0.0;
                    k++;
                }
                // Weights are checked only when smoothing is on; with rho below 1e-6 the diagonal
                // is 0.
                if ((rho >= 0.000001))
                {
                    if ((w[kk] <= 0.0)) throw new Spline2DException("negatives Gewicht");
                    a[k] = rho / w[kk];
                }
                else a[k] = 0.0;
                k++;
            }

        }


        /// <summary>
        /// Writes the polynomial columns after the kernel block, starting at t = NX(NX+1)/2. The
        /// constant column has 1 in each data row and 0 on its diagonal. Each further column is an
        /// earlier one multiplied row-wise by x or y through mach2_p. Example with NX = 3, M = 2: t
        /// = 6, and the constant, x and y columns fill a[7..10], a[11..15] and a[16..21].
        /// </summary>
        static void alpha2(int NX, int M, double[] x, double[] y, double[] a)
        {
            int i;

            int t = NX * (NX + 1) / 2;
            for (i = 0; i < NX; i++)
                a[t + i + 1] = 1.0;
            a[t + NX + 1] = 0.0;
            int l2 = 2;
            int jj = NX + 1;
            int l1 = 1;
            int jjj = 0;
            // jjj points at the source column and jj at the target. Each target holds NX data rows
            // plus l2 polynomial rows, so jj advances by NX + l2; after each degree the source
            // restarts at the first column written for it.
            for (i = 2; i <= M; i++)
            {
                int l3 = l2;
                int k = jj;
                mach2_p(
                    a, t + jjj, // tmpoldidx
                    t + jj, // tmpnewidx 
                    x, NX, l2);
                jj = jj + NX + l2;
                l2++;
                for (int j = 1; j <= i - 1; j++)
                {
                    mach2_p(
                        a, t + jjj,
                        t + jj,
                        y, NX, l2);
                    jj = jj + NX + l2;
                    l2++;
                    jjj = jjj + NX + l1;
                    l1++;
                }
                l1 = l3;
                jjj = k;
            }
        }

        /// <summary>
        /// The target column is the source column times xyz in each data row 1..NX. It is followed
        /// by l zeros for the polynomial rows down to its diagonal, because the lower-right block
        /// of the system is zero.
        /// </summary>
        static void mach2_p(
            double[] a,
            int idxOld,
            int idxNew,
            double[] xyz,
            int NX,
            int l)
        {
            int i;

            for (i = NX; i > 0; i--)
                a[idxNew + i] = a[idxOld + i] * xyz[i];
            for (i = 0; i < l; i++)
                a[idxNew + NX + 1 + i] = 0.0;
        }

        /// <summary>
        /// Moves the points so their mean is at the origin and the farthest one lies at radius 1.
        /// This keeps the kernel and monomial values well scaled. A single point, or points that
        /// all coincide, gives mm = 0, and dk is then 1.
        /// </summary>
        static void ekreistrafo(double[] x, double[] y, int n, double[] ektrf)
        {
            int i;
            double xm = 0.0;
            double ym = 0.0;

            for (i = 1; i <= n; i++)
            {
                xm = xm + x[i];
                ym = ym + y[i];
            }
            xm = xm / n;
            ym = ym / n;


            double mm = 0.0;
            for (i = 1; i <= n; i++)
            {
                x[i] = x[i] - xm;
                y[i] = y[i] - ym;
                double dm = x[i] * x[i] + y[i] * y[i];
                if (dm > mm)
                    mm = dm;
            }

            double dk = mm > 0.0 ? 1.0 / Math.Sqrt(mm) : 1.0;
            for (i = 1; i <= n; i++)
            {
                x[i] = dk * x[i];
                y[i] = dk * y[i];
            }

            // Kept so apprx2 can map query points the same way.
            ektrf[0] = xm;
            ektrf[1] = ym;
            ektrf[2] = dk;
        }

        /// <summary>
        /// This is a relative comparison; equal values, two zeros included, count as similar.
        /// </summary>
        static bool tooSimilar(double d1, double d2)  // returns if they are nearly equal, relatively
        {
            double sum = Math.Abs(d1) + Math.Abs(d2);
            double diff = Math.Abs(d1 - d2);
            // Checking diff == 0 first avoids 0/0 when both are zero. Example: 1.0 and 1.00005
            // give 5e-5 / 2.00005 ≈ 2.5e-5, so they count as similar. 0 and 1e-9 give a ratio of
            // 1, so they do not; near zero, only exact matches count.
            return (diff == 0.0 || (diff / sum) < 0.0001); // else differences in parts per 10000
        }
    }
}
