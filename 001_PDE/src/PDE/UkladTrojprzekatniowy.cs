/*
 * Solves a complex tridiagonal linear system: a backward elimination sweep builds recurrence
 * coefficients, then forward substitution writes the solution into f.
 */
using System;
using System.Numerics;

namespace PDE
{
    public static class UkladTrojprzekatniowy
    {
        /// <summary>
        /// Row i reads C[i]*f[i-1] + B[i]*f[i] + A[i]*f[i+1] = D[i], so A is the upper diagonal and
        /// C the lower one. Returns 1 and leaves f untouched when every D is zero, returns 0 on
        /// success, and throws on a zero pivot.
        /// </summary>
        public static int rozw3p(int N, Complex[] A, Complex[] B, Complex[] C, Complex[] D, Complex[] f)
        {
            if ((A[N - 1].Magnitude != 0) || (C[0].Magnitude != 0)) Console.Error.WriteLine("*** Uwaga! Wartosci przekatnej A lub C poza zakresem sa niezerowe!");
            Complex[]
                a = new Complex[N],
                b = new Complex[N];
            double D2 = 0.0;
            for (int i = 0; i < N; ++i) D2 += D[i].Magnitude * D[i].Magnitude;
            if (D2 == 0)
            {
                Console.Error.WriteLine("*** Ostrzezenie: Rownanie jednorodne => Rozwiazanie trywialne");
                return 1;
            }
            // The coefficients keep f[i+1] = a[i]*f[i] + b[i], and the sweep runs downward from
            // the last row.
            a[N - 1] = -C[N - 1] / B[N - 1];
            b[N - 1] = D[N - 1] / B[N - 1];
            for (int i = N - 1; i > 0; --i)
            {
                Complex c = A[i] * a[i] + B[i];
                if (c == 0)
                {
                    Console.Error.WriteLine("*** Dzielenie przez zero => Uklad sprzeczny");
                    throw new Exception("Uklad sprzeczny");
                }
                a[i - 1] = -C[i] / c;
                b[i - 1] = (D[i] - A[i] * b[i]) / c;
            }
            // Row 0 has no lower term, so substituting f[1] = a[0]*f[0] + b[0] gives f[0]
            // directly.
            f[0] = (D[0] - A[0] * b[0]) / (A[0] * a[0] + B[0]);
            for (int i = 0; i < N - 1; ++i) f[i + 1] = a[i] * f[i] + b[i];
            return 0;
        }
    }
}
