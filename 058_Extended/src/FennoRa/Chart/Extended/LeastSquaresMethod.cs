/*
 * Fits sample points by linear least squares. Some fit types first map x or y through natural
 * logarithms; a design matrix of basis functions is then built and solved, either through normal
 * equations with pivoted Gaussian elimination or through Gram-Schmidt orthogonalisation.
 * SolveLeastSquares runs the steps in a fixed order: transform, basis, solve, optional residual
 * statistics, then conversion of the coefficients back, so that Aproximate can evaluate the curve
 * straight from the returned array. Arrays are passed in and filled in place, and unusable data
 * surfaces as exceptions.
 */
using System;

namespace FennoRa.Chart.Extended
{
    /// <summary>
    /// Contains the description used in the Data Extensions for Regression tests.
    /// </summary>
    internal class LeastSquaresMethod
    {
        #region Polynomial
        /// <summary>
        /// Fills row i of the np-by-nt design matrix with powers of x[i]. With zero set the row
        /// starts at x^1 (no constant column), otherwise at x^0. For nt 3 and x 2 the row is 2, 4,
        /// 8 with zero and 1, 2, 4 without.
        /// </summary>
        private static void PolyCreateBasisFunctions(int np, int nt, double[] x, double[,] basis, bool zero)
        {
            for (int i = 0; i < np; i++)
            {
                if (zero)
                {
                    basis[i, 0] = x[i];
                    if (nt > 1)
                        basis[i, 1] = x[i] * x[i];
                }
                else
                {
                    // The second column is written only if it exists, so nt may be 1 here too.
                    basis[i, 0] = 1;
                    if (nt > 1)
                        basis[i, 1] = x[i];
                }

                // Each higher power is built from the column to its left, so column j holds x to
                // the power j, or j+1 when zero is set.
                for (int j = 2; j < nt; j++)
                    basis[i, j] = x[i] * basis[i, j - 1];
            }
        }

        #endregion Polynomial

        #region Fourier
        /// <summary>
        /// Columns follow 1, cos x, sin x, cos 2x, sin 2x, cos 3x and so on, so nt 5 gives terms up
        /// to the second harmonic; Aproximate reads coefficients in the same order.
        /// </summary>
        private static void FourierCreateBasisFunctions(int np, int nt, double[] x, double[,] basis)
        {
            for (int i = 0; i < np; i++)
            {
                basis[i, 0] = 1;

                if (nt > 1)
                    basis[i, 1] = Math.Cos(x[i]);

                if (nt > 2)
                    basis[i, 2] = Math.Sin(x[i]);

                for (int j = 3; j < nt; j++)
                {
                    // For j 3 and 4, m is 2; odd j takes the cosine and even j the sine of m*x.
                    int m = (j + 1) / 2;

                    if (j % 2 == 1)
                        basis[i, j] = Math.Cos(m * x[i]);
                    else
                        basis[i, j] = Math.Sin(m * x[i]);
                }
            }
        }

        #endregion Fourier

        #region Power
        /// <summary>
        /// Maps y = a*x^b onto the line ln|y| = ln|a| + b*ln x. The sign of y[0] is required of
        /// every y, and the returned sign becomes the factor that restores a's sign after the fit.
        /// Example: y values -2 and -8 give sign -1 and the logs of 2 and 8.
        /// </summary>
        private static double PowerTransform(int np, double[] x, double[] y, double[] xt, double[] yt)
        {
            double sign = y[0] < 0 ? -1 : 1;

            for (int i = 0; i < np; i++)
            {
                // The logarithm needs x above zero; one non-positive x aborts the whole fit.
                if (x[i] <= 0)
                {
                    throw new Exception("Incompatible data: x values should be positive.");
                }

                // A zero y, or a y whose sign differs from y[0], makes v non-positive and is
                // rejected below.
                double v = sign * y[i];

                //Check to see if we can resolve the signs to positive, then allow either pos or neg Y values
                if (v <= 0)
                {
                    throw new Exception("Incompatible data: y values must all have the same sign.");
                }
                xt[i] = Math.Log(x[i]);   // Log_e
                yt[i] = Math.Log(v);   // Log_e
            }
            return sign;
        }

        /// <summary>
        /// Called with the transformed xt, so the second column already holds ln x.
        /// </summary>
        private static void PowerCreateBasisFunctions(int np, double[] x, double[,] basis)
        {
            for (int i = 0; i < np; i++)
            {
                basis[i, 0] = 1;
                basis[i, 1] = x[i];
            }
        }

        #endregion Power

        #region Exponential
        /// <summary>
        /// Like PowerTransform but keeps x as is, turning y = a*e^(b*x) into ln|y| = ln|a| + b*x.
        /// </summary>
        private static double ExpoTransform(int np, double[] x, double[] y, double[] xt, double[] yt)
        {
            for (int i = 0; i < np; i++)
            {
                xt[i] = x[i];
            }

            double sign = y[0] < 0 ? -1 : 1;
            for (int i = 0; i < np; i++)
            {
                //check to see if we can resolve the signs to positive, then allow either pos or neg Y values
                double v = sign * y[i];

                if (v <= 0)
                {
                    throw new Exception("Incompatible data: for expo fit all Y values must have the same sign");
                }

                yt[i] = Math.Log(v);   // Log_e
            }

            return sign;
        }

        private static void ExpoCreateBasisFunctions(int np, double[] x, double[,] Basis)
        {
            for (int i = 0; i < np; i++)
            {
                Basis[i, 0] = 1;
                Basis[i, 1] = x[i];
            }
        }

        #endregion Exponential

        #region Logarithmic
        /// <summary>
        /// Moves the logarithm to x: y = a*ln(b*x) is fitted as y = a*ln(sign*x) + c, and c is
        /// later turned into b. Every x must share the sign of x[0], and a zero x is rejected.
        /// </summary>
        private static double LogTransform(int np, double[] x, double[] y, double[] xt, double[] yt)
        {
            for (int i = 0; i < np; i++)
                yt[i] = y[i];

            double sign = x[0] < 0 ? -1 : 1;
            for (int i = 0; i < np; i++)
            {
                double v = sign * x[i];

                //Check to see if we can resolve the signs to positive, then allow either pos or neg X values
                if (v <= 0)
                {
                    throw new Exception("Incompatible data: for log fit all Y values must have the same sign");
                }

                xt[i] = Math.Log(v);   // Log_e 
            }

            return sign;
        }

        /// <summary>
        /// Column order is reversed from the other two-term fits: the slope lands in solution[0]
        /// and the intercept in solution[1], which is what the back-conversion in SolveLeastSquares
        /// and Aproximate expect.
        /// </summary>
        private static void LogCreateBasisFunctions(int np, double[] x, double[,] basis)
        {
            for (int i = 0; i < np; i++)
            {
                basis[i, 0] = x[i];
                basis[i, 1] = 1;
            }
        }

        #endregion Logarithmic

        /// <summary>
        /// Validates sizes, clears the first nt solution entries and dispatches to the basis
        /// builder for the fit type; x here is already transformed. The Min, Max and Average kinds
        /// have no builder and leave the basis all zero.
        /// </summary>
        private static void CreateBasis(int np, double[] x, double[] y, int nt, double[] solution, double[,] basis, FitType fit, bool zero)
        {
            if (np < 2)
                throw new Exception("Incompatible data: Less than 2 data points.");

            if (nt < 1)
                throw new Exception("Incompatible data: Less than 1 coefficient in the fit");

            // At least as many points as terms are needed; np equal to nt gives an exact fit.
            if (nt > np)
                throw new Exception("Incompatible data: Number of data points less than number of terms");

            for (int i = 0; i < nt; i++)
                solution[i] = 0;

            switch (fit)
            {
                case FitType.Polynom:
                    PolyCreateBasisFunctions(np, nt, x, basis, zero);
                    return;
                case FitType.Power:
                    PowerCreateBasisFunctions(np, x, basis);
                    return;
                case FitType.Exponent:
                    ExpoCreateBasisFunctions(np, x, basis);
                    return;
                case FitType.Logarithmic:
                    LogCreateBasisFunctions(np, x, basis);
                    return;
                case FitType.Fourier:
                    FourierCreateBasisFunctions(np, nt, x, basis);
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Builds the augmented nt-by-(nt+1) normal-equation matrix: B transposed times B, followed
        /// by B transposed times y in the last column. Because the square part is symmetric, only
        /// pairs with i &gt;= k are summed, and each sum is written to both mirrored cells.
        /// </summary>
        private static void ComputeNormalEquations(int np, int nt, double[,] basis, double[] y, double[,] a)
        {

            for (int k = 0; k < nt; k++)
            {
                double temp = 0;
                for (int i = 0; i < np; i++)
                    temp += y[i] * basis[i, k];

                a[k, nt] = temp;

                for (int i = k; i < nt; i++)
                {
                    temp = 0;

                    for (int j = 0; j < np; j++)
                        temp += basis[j, i] * basis[j, k];

                    a[i, k] = temp;
                    a[k, i] = temp;
                }
            }
        }

        private static void NormalizeAndSolveGauss(int np, int nt, double[,] basis, double[] y, double[] solution)
        {
            var a = new double[nt, nt + 1];

            ComputeNormalEquations(np, nt, basis, y, a);

            if (!SolveGauss(a, solution, 0))
            {
                throw new Exception("Incompatible data: No solution");
            }
        }

        /// <summary>
        /// Gaussian elimination with partial pivoting on an n-by-(n+1) augmented matrix, followed
        /// by back substitution into x; the matrix is overwritten. The epsilon of 0 passed from
        /// NormalizeAndSolveGauss means only an exactly zero pivot column aborts, and then x is
        /// left untouched and false is returned.
        /// </summary>
        private static bool SolveGauss(double[,] a, double[] x, double epsilon)
        {
            int n = a.GetLength(0);

            if (x.Length < n || a.GetLength(1) < (n + 1))
                throw new ArgumentException("Dimension of matrix is not correct.");

            bool result = true;

            for (int k = 0; k < n; k++)
            {
                // Picks the row at or below k with the largest magnitude in column k, which keeps
                // every elimination factor at most 1 in size.
                int ind = k;
                double max = Math.Abs(a[k, k]);

                for (int i = k + 1; i < n; i++)
                {
                    if (max < Math.Abs(a[i, k]))
                    {
                        max = Math.Abs(a[i, k]);
                        ind = i;
                    }
                }

                if (Math.Abs(max) > epsilon)
                {
                    // The swap can start at column k because entries to the left are already zero
                    // in both rows.
                    for (int j = k; j <= n; j++)
                    {
                        double temp = a[k, j];
                        a[k, j] = a[ind, j];
                        a[ind, j] = temp;
                    }

                    for (int i = k + 1; i < n; i++)
                    {
                        double factor = a[i, k] / a[k, k];
                        a[i, k] = 0;

                        for (int j = k + 1; j <= n; j++)
                            a[i, j] = a[i, j] - factor * a[k, j];
                    }
                }
                else
                {
                    result = false;
                    break;
                }
            }

            if (result)
            {
                // Back substitution from the last row: x[i] is the right-hand side minus the
                // already known terms, divided by the diagonal.
                for (int i = n - 1; i >= 0; i--)
                {
                    x[i] = a[i, n];

                    for (int j = i + 1; j < n; j++)
                        x[i] = x[i] - a[i, j] * x[j];

                    x[i] = x[i] / a[i, i];
                }
            }

            return result;
        }

        /// <summary>
        /// Least squares by modified Gram-Schmidt on a copy of the n-by-m basis. Each column in
        /// turn is taken as z, and every later column has its component along z removed. c packs
        /// the triangular factor row by row, m(m+1)/2 slots in all: for each k, the squared norm d
        /// of z followed by z's dot products with every later column. A column that becomes exactly
        /// zero, as with linearly dependent basis columns, ends the process with false.
        /// </summary>
        private static bool SolveOrtho(int n, int m, double[,] a, double[] b, double[] x)
        {
            if (n <= 0 || m <= 0)
                return false;

            var z = new double[n];
            var A = new double[n, m];
            var c = new double[m * (m + 1) / 2];

            double q;
            int i, j;

            for (i = 0; i < n; i++)
            {
                for (j = 0; j < m; j++)
                {
                    A[i, j] = a[i, j];
                }
            }

            int cind = -1;
            bool success = true;

            for (int k = 0; k < m; k++)
            {
                double d = 0.0;

                for (i = 0; i < n; i++)
                {
                    q = z[i] = A[i, k];
                    d += q * q;
                }

                if (d == 0.0)
                {
                    success = false;
                    break;
                }

                c[++cind] = d;

                q = 0.0;

                // Using the original b gives the same product as the running residual would,
                // because every earlier z is orthogonal to this one.
                for (i = 0; i < n; i++)
                    q += z[i] * b[i];

                x[k] = q;

                for (j = k + 1; j < m; j++)
                {
                    q = 0.0;

                    for (i = 0; i < n; i++)
                        q += z[i] * A[i, j];

                    c[++cind] = q;
                    q /= d;

                    for (i = 0; i < n; i++)
                        A[i, j] -= z[i] * q;
                }
            }

            if (success)
            {
                int mm = m + 1;
                int row = m;

                // Walks the packed rows from last to first. cind points at the row's diagonal d,
                // ll offsets so that c[i+ll] is the entry for column i, and stepping by row - mm
                // moves to the previous row's diagonal. For m 3 the diagonals sit at indices 0, 3
                // and 5.
                while (--row >= 0)
                {
                    int ll = cind - row;
                    double sum = x[row];

                    for (i = row + 1; i < m; i++)
                        sum -= c[i + ll] * x[i];

                    x[row] = sum / c[cind];

                    cind += row - mm;
                }
            }

            return success;
        }

        /// <summary>
        /// Rebuilds the fitted value at every input x and maps it back to y units. Power and
        /// Exponent undo the logarithm with factor as the sign, a zero polynomial adds back the
        /// fixed intercept held in factor, and Logarithmic and Fourier need nothing. Variance
        /// receives the plain sum of squared residuals.
        /// </summary>
        private static void ComputeStatistics(int np, int nt, double factor, double[] y, double[] solution, double[,] basis, double[] yfit, double[] Residuals, ref double StandardDeviation, ref double Variance, FitType Fit)
        {
            double variancesum = 0;
            for (int i = 0; i < np; i++)
            {
                yfit[i] = 0;

                for (int j = 0; j < nt; j++)
                    yfit[i] += solution[j] * basis[i, j];

                switch (Fit)
                {
                    case FitType.Power:
                        yfit[i] = factor * Math.Exp(yfit[i]);
                        break;
                    case FitType.Exponent:
                        yfit[i] = factor * Math.Exp(yfit[i]);
                        break;
                    case FitType.Polynom:
                        yfit[i] += factor;
                        break;
                }

                Residuals[i] = (y[i] - yfit[i]);

                variancesum += Residuals[i] * Residuals[i];
            }

            Variance = variancesum;

            // With as many points as terms no degrees of freedom remain, so 0 is reported instead
            // of dividing by zero.
            if (np == nt)
            {
                StandardDeviation = 0;
                return;
            }

            // Divides by the np - nt degrees of freedom, where nt has already been reduced by one
            // for a zero polynomial.
            StandardDeviation = Math.Sqrt(variancesum / (np - nt));
        }

        /// <summary>
        /// Convenience form that computes no fitted values or residual statistics and uses the
        /// Gauss solver.
        /// </summary>
        public static void SolveLeastSquares(int np, double[] x, double[] y, int nt, double[] solution, FitType fit, bool zero)
        {
            double StandardDeviation = 0;
            double Variance = 0;

            SolveLeastSquares(np, x, y, nt, solution, fit, null, null, ref StandardDeviation, ref Variance, zero, false);
        }

        /// <summary>
        /// solution receives the coefficients and, for a zero polynomial, also carries the fixed
        /// intercept in solution[0] on input. Statistics are computed only when yfit and residuals
        /// are both supplied, each with np slots. Exponent, Logarithmic and Power always use two
        /// terms whatever nt says.
        /// </summary>
        public static void SolveLeastSquares(int np, double[] x, double[] y, int nt, double[] solution, FitType fit, double[] yfit, double[] residuals, ref double StandardDeviation, ref double Variance, bool zero, bool orto)
        {
            double factor = 0;
            double[] xt = x;
            double[] yt = y;

            if (fit == FitType.Exponent || fit == FitType.Logarithmic || fit == FitType.Power)
            {
                nt = 2;

                xt = new double[np];
                yt = new double[np];

                switch (fit)
                {
                    case FitType.Power:
                        factor = PowerTransform(np, x, y, xt, yt);
                        break;
                    case FitType.Exponent:
                        factor = ExpoTransform(np, x, y, xt, yt);
                        break;
                    case FitType.Logarithmic:
                        factor = LogTransform(np, x, y, xt, yt);
                        break;
                }
            }

            // In zero mode the requested intercept is read from solution[0] before CreateBasis
            // clears it. It is then subtracted from y, and one term is dropped because there is no
            // constant column. Example: solution[0] 5 with nt 3 fits y - 5 against x and x^2.
            if (zero && fit == FitType.Polynom)
            {
                factor = solution[0];
                nt--;
                yt = new double[np];
                for (int i = 0; i < np; i++)
                    yt[i] = y[i] - factor;
            }

            // Sized with the possibly reduced nt, so in zero mode the solver fills only the first
            // nt entries of solution.
            var basis = new double[np, nt];
            CreateBasis(np, xt, yt, nt, solution, basis, fit, zero);

            if (orto)
            {
                if (!SolveOrtho(np, nt, basis, yt, solution))
                {
                    throw new Exception("Incompatible data: No solution.");
                }
            }
            else
            {
                NormalizeAndSolveGauss(np, nt, basis, yt, solution);
            }

            // Statistics need the raw linear coefficients, so they must run before the
            // back-conversion below rewrites solution.
            if (yfit != null && residuals != null)
            {
                ComputeStatistics(np, nt, factor, y, solution, basis, yfit, residuals, ref StandardDeviation, ref Variance, fit);
            }

            // Turns the linear coefficients into the parameters Aproximate expects. For Power and
            // Exponent, a = sign*e^intercept; for Logarithmic, b = sign*e^(c/a), so that a*ln(b*x)
            // equals a*ln(sign*x) + c. Example: an Exponent intercept of ln 3 with sign -1 gives a
            // = -3.
            switch (fit)
            {
                case FitType.Power:
                    solution[0] = factor * Math.Exp(solution[0]); // Solution[0] is intercept
                    break;
                case FitType.Exponent:
                    solution[0] = factor * Math.Exp(solution[0]); // Solution[0] is intercept
                    break;
                case FitType.Logarithmic:
                    solution[1] = factor * Math.Exp(solution[1] / solution[0]); // Solution[1] is intercept
                    break;
                case FitType.Polynom:
                    // Shifts the fitted coefficients for x, x^2 and so on up one slot and puts the
                    // fixed intercept back in front, giving constant-first order.
                    if (zero)
                    {
                        for (int i = solution.Length - 1; i > 0; i--)
                        {
                            solution[i] = solution[i - 1];
                        }
                        solution[0] = factor;
                    }
                    break;
            }
        }

        /// <summary>
        /// Evaluates a fitted curve at xvalue, reading coefficients in the order SolveLeastSquares
        /// returns them; fit types without a formula here return 0.
        /// </summary>
        public static double Aproximate(FitType fit, double[] coeffs, double xvalue)
        {
            double yvalue = 0.0;

            switch (fit)
            {
                case FitType.Polynom:
                    // coeffs[i] multiplies x^i, with the power grown by one multiplication per
                    // term. For coefficients 1, 2, 3 at x 2 the result is 1 + 4 + 12 = 17.
                    double xpower = 1;
                    for (int i = 0; i < coeffs.Length; i++)
                    {
                        if (i > 0)
                        {
                            xpower *= xvalue;
                        }
                        yvalue += coeffs[i] * xpower;
                    }
                    break;
                case FitType.Power:
                    yvalue = coeffs[0] * Math.Pow(xvalue, coeffs[1]);
                    break;
                case FitType.Exponent:
                    yvalue = coeffs[0] * Math.Exp(xvalue * coeffs[1]);
                    break;
                case FitType.Logarithmic:
                    yvalue = coeffs[0] * Math.Log(xvalue * coeffs[1]);
                    break;
                // Uses the same index-to-harmonic mapping as FourierCreateBasisFunctions, with
                // coeffs[0] as the constant term.
                case FitType.Fourier:
                    yvalue = coeffs[0];
                    for (int i = 1; i < coeffs.Length; i++)
                    {
                        int m = (i + 1) / 2;
                        if (i % 2 == 1)
                        {
                            yvalue += coeffs[i] * Math.Cos(m * xvalue);
                        }
                        else
                        {
                            yvalue += coeffs[i] * Math.Sin(m * xvalue);
                        }
                    }
                    break;
            }

            return yvalue;
        }
    }
}
