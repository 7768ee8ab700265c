/*
 * Simulates a Gaussian wave packet in the potential x² by stepping the one-dimensional
 * time-dependent Schrödinger equation. tdse normalizes the initial packet, then each later step
 * builds a tridiagonal Crank–Nicolson system from the current Psi, and rozw3p overwrites Psi with
 * the next time level. Every step, step 0 included, records its norm and mean position as a text
 * line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;

namespace Web
{
    public class PDE
    {
        const double h = 1.0;
        const double m = 1.0;
        int Nx = 0;
        double xmin = 0.0;
        double xmax = 0.0;
        double Nt = 0.0;
        double dt = 0.0;
        double a = 0.0;
        double x0 = 0.0;
        double k = 0.0;

        public PDE(Web.Models.ViewModel model)
        {
            Nx = model.Nx;
            xmin = model.Xmin;
            xmax = model.Xmax;
            Nt = model.Nt;
            dt = model.dt;
            a = model.A;
            x0 = model.X0;
            k = model.F;
            // An out-of-range grid size or step count, or a zero time step, stops construction
            // with an ArgumentException.
            if (Nx < 2 || Nx > 10001 || Nt > 100000 || dt == 0)
                throw (new ArgumentException("Niepoprawne parametry: Nx od 2 do 10001, nt najwyzej 100000, dt rozne od zera"));
        }




        /// <summary>
        /// Spacing over Nx points including both ends: the defaults -10..10 with 1001 points give
        /// 0.02, so x(500) = 0.
        /// </summary>
        private double dx()
        {
            return (xmax - xmin) / (Nx - 1);
        }
        private double x(int i)
        {
            return xmin + i * dx();
        }
        private double t(int k)
        {
            return k * dt;
        }
        private Complex gauss(double x)
        {
            // Gaussian envelope times e^{ikx}; the sign of a cancels in f², and at x = x0 the
            // magnitude is 1.
            double f = (x - x0) / (2.0 * a);
            return Complex.Exp(-f * f + Complex.ImaginaryOne * k * x);
        }
        private static Complex V(double x) { return x * x; }
        /// <summary>
        /// S2 = -1/(2ih) = 0.5i and S0(x) = V(x)/(ih) = -ix² for h = 1, the coefficients in dψ/dt =
        /// S2ψ'' + S0ψ.
        /// </summary>
        private Complex S2() { return new Complex(-1.0 / 2.0, 0) / (Complex.ImaginaryOne * h); }
        private Complex S0(double x) { return V(x) / (Complex.ImaginaryOne * h); }

        /// <summary>
        /// Writes one snapshot to Psi&lt;k&gt;.dat in the working directory, with x, real part,
        /// imaginary part and |ψ|² for each grid point.
        /// </summary>
        private void zapiszPsi(Complex[] Psi, int k)
        {
            List<string> list = new List<string>();
            for (int i = 0; i < Nx; i++)
            {
                string s = x(i).ToString(formatProvider)
                    + "\t"
                    + Psi[i].Real.ToString(formatProvider)
                    + "\t"
                    + Psi[i].Imaginary.ToString(formatProvider)
                    + "\t"
                    + (Psi[i].Magnitude * Psi[i].Magnitude).ToString(formatProvider);
                list.Add(s);
            }
            File.WriteAllLines("Psi" + k + ".dat", list);
        }

        private static readonly IFormatProvider formatProvider = System.Globalization.CultureInfo.InvariantCulture;

        public List<string> tdse()
        {
            Complex[] A = new Complex[Nx];
            Complex[] B = new Complex[Nx];
            Complex[] C = new Complex[Nx];
            Complex[] D = new Complex[Nx];
            Complex[] Psi = new Complex[Nx];
            double nrm = 0;
            for (int n = 0; n < Nx; n++)
            {
                Psi[n] = gauss(x(n));
                nrm += Psi[n].Magnitude * Psi[n].Magnitude;
            }
            nrm *= dx();
            nrm = Math.Sqrt(nrm);
            for (int n = 0; n < Nx; n++) Psi[n] /= nrm;
            List<string> result= new List<string>();
            // Nt is a double, so the default 10000 runs steps 0..9999; step 0 only records the
            // initial packet.
            for (int kk = 0; kk < Nt; kk++)
            {
                if (kk > 0)
                {
                    for (int n = 0; n < Nx; n++)
                    {
                        // Each row is the Crank–Nicolson equation times 2dx: new-level terms on
                        // the left, old-level terms with flipped signs in D; neighbours past the
                        // ends count as zero.
                        A[n] = -S2() / dx();
                        B[n] = 2.0 * dx() / dt + 2 * S2() / dx() - dx() * S0(x(n));
                        C[n] = -S2() / dx();
                        D[n] = Psi[n] * (2.0 * dx() / dt - 2 * S2() / dx() + dx() * S0(x(n)));
                        if (n < Nx - 1) D[n] += Psi[n + 1] * S2() / dx();
                        if (n > 0) D[n] += Psi[n - 1] * S2() / dx();
                    }

                    // Clears the entries that would couple past the grid ends, matching rozw3p's
                    // expectation that A[N-1] and C[0] are zero.
                    A[Nx - 1] = 0;
                    C[0] = 0;
                    try
                    {
                        UkladTrojprzekatniowy.rozw3p(Nx, A, B, C, D, Psi);
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine("*** Blad ****\t" + ex.Message);
                        throw;
                    }
                }
                nrm = 0;
                double sr = 0;
                // Norm and mean position <x> = Σ x|ψ|²dx by the rectangle rule, recomputed from
                // the current Psi each step.
                for (int n = 0; n < Nx; n++)
                {
                    double prob = Psi[n].Magnitude * Psi[n].Magnitude;
                    nrm += prob;
                    sr += x(n) * prob;
                }
                nrm *= dx();
                sr *= dx();
                Console.WriteLine(kk + "\t" + t(kk).ToString(formatProvider) + "\t" + nrm.ToString(formatProvider) + "\t" + sr.ToString(formatProvider));
                result.Add(kk + "\t" + t(kk).ToString(formatProvider) + "\t" + nrm.ToString(formatProvider) + "\t" + sr.ToString(formatProvider));
            } // for kk
            return result;
        }
    }

    public static class UkladTrojprzekatniowy
    {

        /// <summary>
        /// Solves C[i]f[i-1] + B[i]f[i] + A[i]f[i+1] = D[i]: a backward sweep finds f[i+1] =
        /// alpha[i]f[i] + gamma[i], then substitution runs forward from f[0]; an all-zero D returns
        /// 1 with f untouched, otherwise it returns 0.
        /// </summary>
        public static int rozw3p(int N, Complex[] A, Complex[] B, Complex[] C, Complex[] D, Complex[] f)
        {
            if ((A[N - 1].Magnitude != 0) || (C[0].Magnitude != 0))
                Console.Error.WriteLine("*** Uwaga! Wartosci przekatnej A lub C poza zakresem sa niezerowe!");
            Complex[] alpha = new Complex[N];
            Complex[] gamma = new Complex[N];
            double Dnorm = 0;
            for (int i = 0; i < N; i++) Dnorm += D[i].Magnitude * D[i].Magnitude;
            if (Dnorm == 0)
            {
                Console.Error.WriteLine("*** Ostrzezenie: Rownanie jednorodne => Rozwiazanie trywialne");
                return 1;
            }
            alpha[N - 1] = -C[N - 1] / B[N - 1];
            gamma[N - 1] = D[N - 1] / B[N - 1];
            for (int i = N - 1; i > 0; i--)
            {
                Complex Denominator = A[i] * alpha[i] + B[i];
                // An exactly zero pivot makes the system unsolvable by this sweep, so it throws.
                if (Denominator == new Complex(0, 0))
                {
                    Console.Error.WriteLine("*** Dzielenie przez zero => Uklad sprzeczny");
                    throw (new Exception("Uklad sprzeczny"));
                }
                alpha[i - 1] = -C[i] / Denominator;
                gamma[i - 1] = (D[i] - A[i] * gamma[i]) / Denominator;
            }
            // Row 0 has no f[-1] term because C[0] is zero, so f[0] follows from alpha[0] and
            // gamma[0] alone.
            f[0] = (D[0] - A[0] * gamma[0]) / (A[0] * alpha[0] + B[0]);
            for (int i = 0; i < N - 1; i++) f[i + 1] = alpha[i] * f[i] + gamma[i];
            return 0;
        }


    }
}
