/*
 * Builds a piecewise cubic curve through sample points and evaluates it. Init checks the input,
 * solves a tridiagonal system with trdiag for the c coefficients, then derives b and d for each
 * interval. value finds the interval containing x, starting from the interval used last time, and
 * evaluates that interval's cubic. Init must succeed before value is called, and reset only clears
 * the initialized flag.
 */
using System;

namespace ObnoRio
{
    internal class CubicSplineInterpolation
    {
        private double[] m_a;
        private double[] m_b;
        private double[] m_c;
        private double[] m_d;
        private double[] m_x;
        /// <summary>
        /// Interval used by the previous value call, so increasing queries usually find their
        /// interval in one or two checks.
        /// </summary>
        private int m_iLastIdx;
        private bool m_bIsInitialized = false;
        private enum ErrNum { Err1 = 1, Err2, Err3, Err4, Err5, Err6, Err7, Err8 }
        private static void error(ErrNum err)
        {
            throw new ErrException(ErrCode.CubicSplineInterpolation, err.ToString());
        }
        public void Init(double[] x, double[] y)
        {
            m_bIsInitialized = false;
            if (!(x.GetLength(0) == y.GetLength(0))) error(ErrNum.Err1);
            int n = x.GetLength(0);
            if (n < 4) error(ErrNum.Err2);
            int i = n - 1;
            double[] dx = new double[i];
            double[] low = new double[i];
            double[] diag = new double[i];
            double[] up = new double[i];
            m_b = new double[i];
            m_c = new double[i + 1];
            m_d = new double[i];
            // The caller's arrays are kept by reference, so later changes to x or y alter the
            // results of value.
            m_a = y;
            m_x = x;
            for (int k = 0; k < i; k++)
            {
                dx[k] = x[k + 1] - x[k];
                if (dx[k] <= 0) error(ErrNum.Err3);
            }
            // Builds one row per interior knot, so n = 4 points give 2 rows and 2 unknowns.
            for (int k = 0; k < i - 1; k++)
            {
                m_c[k] = 3 * ((y[k + 2] - y[k + 1]) / dx[k + 1] - (y[k + 1] - y[k]) / dx[k]);
                diag[k] = 2 * (dx[k] + dx[k + 1]);
                low[k + 1] = up[k] = dx[k + 1];
            }
            // The first and last rows are adjusted so the third derivative stays continuous at the
            // second and second-to-last knots.
            m_c[0] *= dx[1] / (dx[0] + dx[1]);
            m_c[i - 2] *= dx[i - 2] / (dx[i - 1] + dx[i - 2]);
            diag[0] -= dx[0];
            diag[i - 2] -= dx[i - 1];
            up[0] -= dx[0];
            low[i - 2] -= dx[i - 1];
            trdiag(i - 1, low, diag, up, m_c, 0);
            // Moves the interior solution up one slot so c[0] can hold the first knot's value.
            for (int k = i; k != 0; k--) m_c[k] = m_c[k - 1];
            // Extrapolates c[0] from c[1] and c[2] so that d[0] equals d[1]; the next line does
            // the same at the right end.
            m_c[0] = m_c[1] + dx[0] * (m_c[1] - m_c[2]) / dx[1];
            m_c[i] = m_c[i - 1] + dx[i - 1] * (m_c[i - 1] - m_c[i - 2]) / dx[i - 2];
            for (int k = 0; k < i; k++)
            {
                // b makes each cubic reach y[k+1] at the end of its interval, and d makes c
                // continuous across knots.
                m_b[k] = ((y[k + 1] - y[k]) / dx[k]) - dx[k] * (m_c[k + 1] + 2 * m_c[k]) / 3;
                m_d[k] = (m_c[k + 1] - m_c[k]) / (3 * dx[k]);
            }
            m_iLastIdx = 0;
            m_bIsInitialized = true;
        }
        public double value(double x)
        {
            if (!m_bIsInitialized) error(ErrNum.Err8);
            // Checks the cached interval, then the next one, then scans every interval from the
            // start; an x outside [x[0], x[n-1]] raises Err7.
            if (!checkLastIdx(x))
            {
                m_iLastIdx++;
                if (!checkLastIdx(x))
                {
                    bool find = false;
                    for (m_iLastIdx = 0; m_iLastIdx < m_b.GetLength(0); m_iLastIdx++)
                    {
                        if (checkLastIdx(x))
                        {
                            find = true;
                            break;
                        }
                    }
                    if (!find) error(ErrNum.Err7);
                }
            }
            // The polynomial is evaluated relative to the interval's left knot.
            x -= m_x[m_iLastIdx];
            return m_a[m_iLastIdx] + x * m_b[m_iLastIdx] + x * x * m_c[m_iLastIdx] + x * x * x * m_d[m_iLastIdx];
        }
        public void reset()
        {
            m_bIsInitialized = false;
        }
        public bool isInitialized()
        {
            return m_bIsInitialized;
        }
        /// <summary>
        /// Solves the tridiagonal system in place with no pivoting. With rep 0 it first overwrites
        /// lower and diag with the factorization, then forward and back substitution leave the
        /// solution in b. Pivots below 1e-30 raise Err4 or Err5.
        /// </summary>
        private static void trdiag(int n, double[] lower, double[] diag, double[] upper, double[] b, int rep)
        {
            int j;
            if (rep == 0)
            {
                for (j = 1; j < n; j++)
                {
                    if (Math.Abs(diag[j - 1]) < 1.0e-30) error(ErrNum.Err4);
                    lower[j] /= diag[j - 1];
                    diag[j] -= lower[j] * upper[j - 1];
                }
            }
            if (Math.Abs(diag[n - 1]) < 1.0e-30) error(ErrNum.Err5);
            for (j = 1; j < n; j++) b[j] -= lower[j] * b[j - 1];
            b[n - 1] /= diag[n - 1];
            for (j = n - 2; j >= 0; j--) b[j] = (b[j] - upper[j] * b[j + 1]) / diag[j];
        }
        /// <summary>
        /// Both interval bounds are inclusive, so a scan from 0 assigns an x equal to an interior
        /// knot to the earlier interval.
        /// </summary>
        private bool checkLastIdx(double x)
        {
            if (m_iLastIdx >= m_b.GetLength(0)) return false;
            if (x < m_x[m_iLastIdx]) return false;
            if (x > m_x[m_iLastIdx + 1]) return false;
            return true;
        }
    }
}
