/*
 * Fits a polynomial by least squares: it accumulates the normal equations into an augmented
 * matrix, scales each row, solves by Gaussian elimination with partial pivoting, and
 * back-substitutes into coefs. It returns 0 on success and 1, 2 or 3 when the system proves
 * singular at scaling, at pivoting or at the final diagonal.
 */
using System;
using System.Windows.Forms;

namespace CybeZo
{

//============================================================================
// Performs the specified least-squares polynomial fit. 
//
//     nfit   = number of data points to fit
//     x[]      = x-value of the data (length = NFIT)
//    y[]    = y-value of the data (length = NFIT)
//     ncoefs = number of coefficients to solve for (= order + 1)
//
//    coefs  = array of coefficient:  Y = coefs[0] + COEFS[1]*x + coefs[2]*x^2 + ...
//
//----------------------------------------------------------------------------

    public class LeastSq
    {
        const long MAXCOEFS = 30;

        /// <summary>
        /// Augmented matrix reused across calls; only its top-left ncoefs by ncoefs+1 block is
        /// cleared and used, so ncoefs may not exceed MAXCOEFS.
        /// </summary>
        double[,] ab = new double[MAXCOEFS, MAXCOEFS+1];

        public long Calc(long nfit, float[] x, float[] y, long ncoefs, ref double[] coefs)
        {
            long i, j, k;
            long irow = 0;
            double q, r, z;
            // Per-point weights, all 1.0, so every point counts equally.
            double[] sumx = new double[nfit];

            for (i = 0; i < nfit; i++) sumx[i] = 1.0;

            for (i = 0; i < ncoefs; i++)
            {
                for (j = 0; j <= ncoefs; j++) ab[i, j] = 0.0;
            }

            // Cell [j,k] gathers the sum of x^(j+k) and column ncoefs the sum of y*x^j; e.g.
            // points (0,1),(1,3),(2,5) with ncoefs 2 give rows [3,3,9] and [3,5,13].
            for (i = 0; i < nfit; i++)
            {
                q = y[i];
                for (j = 0; j < ncoefs; j++)
                {
                    ab[j, ncoefs] = ab[j, ncoefs] + (sumx[i] * q);
                    q = q * x[i];
                }

                z = 1;
                for (j = 0; j < ncoefs; j++)
                {
                    q = z;
                    for (k = 0; k < ncoefs; k++)
                    {
                        ab[j, k] = ab[j, k] + (sumx[i] * q);
                        q = q * x[i];
                    }
                    z = z * x[i];
                }
            }

            // Dividing each row by its largest coefficient evens out the magnitudes of high
            // powers; an all-zero row, for instance with nfit 0, returns 1. The example becomes
            // [1,1,3] and [0.6,1,2.6].
            for (i = 0; i < ncoefs; i++)
            {
                r = 0.0;
                for (j = 0; j < ncoefs; j++)
                {
                    z = Math.Abs(ab[i, j]);
                    if (z > r) r = z;
                }

                if (r == 0.0)
                {
                    return (1);
                }

                for (j = 0; j < ncoefs + 1; j++)
                {
                    ab[i, j] = ab[i, j] / r;
                }
            }

            // Swapping in the row with the largest entry in column i limits rounding error; the
            // example keeps row 0 and reduces row 1 to [0.4,0.8].
            for (i = 0; i < ncoefs - 1; i++)
            {
                r = 0.0;
                for (j = i; j < ncoefs; j++)
                {
                    z = Math.Abs(ab[j, i]);
                    if (r < z)
                    {
                        r = z;
                        irow = j;
                    }
                }

                if (r == 0.0)
                {
                    return (2);
                }

                if (irow != i)
                {
                    for (j = i; j < ncoefs + 1; j++)
                    {
                        z = ab[i, j];
                        ab[i, j] = ab[irow, j];
                        ab[irow, j] = z;
                    }
                }

                for (j = i + 1; j < ncoefs; j++)
                {
                    z = ab[j, i] / ab[i, i];
                    for (k = i + 1; k < ncoefs + 1; k++)
                    {
                        ab[j, k] = ab[j, k] - z * ab[i, k];
                    }
                }
            }

            if (ab[ncoefs - 1, ncoefs - 1] == 0.0)
            {
                return (3);
            }

            // Back-substitution from the last row; coefs must hold at least ncoefs entries. The
            // example gives coefs[1]=0.8/0.4=2 and coefs[0]=(3-2)/1=1, so y=1+2x.
            coefs[ncoefs - 1] = ab[ncoefs - 1, ncoefs] / ab[ncoefs - 1, ncoefs - 1];

            for (i = ncoefs - 1; i >= 0; i--)
            {
                z = 0.0;
                for (j = i + 1; j < ncoefs; j++)
                {
                    z = z + ab[i, j] * coefs[j];
                }

                coefs[i] = (ab[i, ncoefs] - z) / ab[i, i];
            }

            return (0);
        }
    }
}
