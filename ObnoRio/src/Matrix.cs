/*
 * Static helpers on rectangular double[,] arrays: zeroing and adding in place, adding and
 * multiplying into a new array, and solving a symmetric positive-definite system. Cholesky first
 * runs chodec, which overwrites the input matrix's lower triangle with its factor L. It then runs
 * chosol, which solves with that L by forward and back substitution. Size mismatches and failed
 * factorisation throw ErrException with IllegalMatrixOperation.
 */
using System;

namespace ObnoRio
{
    internal class Matrix
    {
        /// <summary>
        /// Works for any shape, including empty, because both loop bounds come from the array
        /// itself.
        /// </summary>
        public static void SetNull( double[,] mat )
        {
            for( int row = 0; row < mat.GetLength( 0 ); row++ )
            {
                for( int col = 0; col < mat.GetLength( 1 ); col++ ) mat[row,col] = 0.0;
            }
        }

        /// <summary>
        /// Adds mat2 into mat1 element by element. It checks both dimensions so a shape mismatch
        /// throws before any element of mat1 changes.
        /// </summary>
        public static void AddToMat1( double[,] mat1, double[,] mat2 )
        {
            if( mat1.GetLength( 0 ) != mat2.GetLength( 0 ) )
                throw new ErrException( ErrCode.IllegalMatrixOperation, "ungleiche Zeilenzahl" );

            if( mat1.GetLength( 1 ) != mat2.GetLength( 1 ) )
                throw new ErrException( ErrCode.IllegalMatrixOperation, "ungleiche Spaltenzahl" );

            for( int row = 0; row < mat1.GetLength( 0 ); row++ )
            {
                for( int col = 0; col < mat1.GetLength( 1 ); col++ )
                {
                    mat1[row,col] += mat2[row,col];
                }
            }
        }

        public static double[,] Add( double[,] mat1, double[,] mat2 )
        {
            // Only mat1 is tested for emptiness. An empty mat2 against a non-empty mat1 is caught
            // by the dimension checks below.
            if (mat1.Length==0)
                throw new ErrException(ErrCode.IllegalMatrixOperation, "leere Matrix");

            if( mat1.GetLength( 0 ) != mat2.GetLength( 0 ) )
                throw new ErrException( ErrCode.IllegalMatrixOperation, "ungleiche Zeilenzahl" );

            if( mat1.GetLength( 1 ) != mat2.GetLength( 1 ) )
                throw new ErrException( ErrCode.IllegalMatrixOperation, "ungleiche Spaltenzahl" );

            double[,] mat = new double[mat1.GetLength( 0 ), mat1.GetLength( 1 )];

            for( int row = 0; row < mat1.GetLength( 0 ); row++ )
                for( int col = 0; col < mat1.GetLength( 1 ); col++ )
                    mat[row, col] = mat1[row, col] + mat2[row, col];

            return mat;
        }

        /// <summary>
        /// Row-by-column product. For example, a 2x3 times a 3x2 gives a new 2x2 array, and neither
        /// input is changed.
        /// </summary>
        public static double[,] Mult( double[,] mat1, double[,] mat2 )
        {
            if (mat1.Length == 0)
                throw new ErrException(ErrCode.IllegalMatrixOperation, "leere Matrix");

            if( mat1.GetLength( 1 ) != mat2.GetLength( 0 ) )
                throw new ErrException( ErrCode.IllegalMatrixOperation, "Spaltenzahl1 != Zeilenzahl2" );

            double[,] mat = new double[mat1.GetLength( 0 ), mat2.GetLength( 1 )];

            for( int row = 0; row < mat.GetLength( 0 ); row++ )
            {
                for( int col = 0; col < mat.GetLength( 1 ); col++ )
                {
                    double sum = 0;
                    for( int index = 0; index < mat1.GetLength( 1 ); index++ ) sum = sum + ( mat1[row, index] * mat2[index, col] );
                    mat[row, col] = sum;
                }
            }

            return mat;
        }

        /// <summary>
        /// Solves mat·x = b and returns x in a new array. Mat is overwritten: its lower triangle
        /// and diagonal end up holding L, while the upper triangle is never read or written.
        /// Example: [[4,2],[2,3]] with b = [2,1] gives L = [[2,·],[1,√2]] and x = [0.5, 0].
        /// </summary>
        public static double[] Cholesky( double[,] mat, double[] b )
        {
            if( mat.GetLength( 0 ) != mat.GetLength( 1 ) )
                throw new ErrException( ErrCode.IllegalMatrixOperation, "Matrix ist nicht quadratisch" );
            if( mat.GetLength( 0 ) != b.Length )
                throw new ErrException( ErrCode.IllegalMatrixOperation, "Größe von Matrix und b sind unterschiedlich" );

            // Factorisation must come first because chosol reads only L from the overwritten
            // matrix. Chodec's n < 1 check also keeps chosol from indexing an empty b.
            Matrix.chodec( mat );
            double[] x = new double[b.Length];
            Matrix.chosol( mat, b, x );

            return x;
        }

        private static void chodec( double[,] mat )
        { int n = mat.GetLength( 0 );

            if( n < 1 )
                throw new ErrException( ErrCode.IllegalMatrixOperation, "leere Matrix" );

            // Pivots below 1e-10 are rejected, so zero, negative or near-zero diagonals throw
            // before the square root.
            if( mat[0,0] < 1e-10 )
                throw new ErrException( ErrCode.IllegalMatrixOperation, "nicht positiv definit" );

            mat[0,0] = Math.Sqrt( mat[0,0] );

            for( int i = 1; i < n; i++ )
                mat[i,0] /= mat[0,0];

            // Column by column, the diagonal of L is the square root of the original diagonal
            // minus the squares of the row's earlier L entries.
            for( int j = 1; j < n; j++ )
            {
                double sum = mat[j,j];

                for( int i = 0; i < j; i++ )
                    sum -= mat[j,i] * mat[j,i];

                if( sum < 1e-10 )
                    throw new ErrException( ErrCode.IllegalMatrixOperation, "nicht positiv definit" );

                mat[j,j] = Math.Sqrt( sum );

                // Entries below the diagonal use row j of L already computed and the row-i entries
                // from earlier columns, then divide by the new pivot.
                for( int i = j + 1; i < n; i++ )
                {
                    sum = mat[i,j];

                    for( int k = 0; k < j; k++ )
                        sum -= mat[j,k] * mat[i,k];

                    mat[i,j] = sum / mat[j,j];
                }
            }
        }

        /// <summary>
        /// Forward substitution solves L·y = b into x. Back substitution with L transposed (read as
        /// lmat[k,i]) then turns y into the solution in place.
        /// </summary>
        private static void chosol( double[,] lmat, double[] b, double[] x )
        {
            int n = b.Length;

            x[0] = b[0] / lmat[0,0];

            for( int i = 1; i < n; i++ )
            {
                double sum = 0;
                for( int k = 0; k < i; k++ )
                    sum += lmat[i,k] * x[k];
                x[i] = ( b[i] - sum ) / lmat[i,i];
            }

            // First step of the back substitution. The last unknown needs no sum, so the loop
            // below starts at n-2.
            x[n - 1] /= lmat[n - 1,n - 1];

            for( int i = n - 2; i >= 0; i-- )
            {
                double sum = 0;
                for( int k = i + 1; k < n; k++ )
                    sum += lmat[k,i] * x[k];

                x[i] = ( x[i] - sum ) / lmat[i,i];
            }
        }
    }
}
