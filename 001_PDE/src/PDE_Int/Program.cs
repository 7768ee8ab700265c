/*
 * Evolves a normalized Gaussian wave packet in the potential x² with a Crank–Nicolson scheme on a
 * fixed grid, solving one tridiagonal system per time step through rozw3p. Each step overwrites f
 * in place, then reports the norm and mean position to the console and to wynik.txt.
 */
using System;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using static PDE.UkladTrojprzekatniowy;
using System.Numerics;

namespace PDE_Int
{
    class Program
    {
        const int Nx = 1001;
        const double xmin = -10.0;
        const double xmax = 10.0;
        /// <summary>
        /// With 1001 points over [-10, 10], the spacing is 0.02.
        /// </summary>
        const double dx = (xmax - xmin) / (Nx - 1);
        const double Nt = 10.0 * 1000;
        const double dt = 0.001;
        const double h = 1.0;
        const double m = 1.0;
        static readonly IFormatProvider formatProvider = CultureInfo.InvariantCulture;
        static double x(int i) { return xmin + i * dx; }
        static double t(int k) { return k * dt; }

        /// <summary>
        /// The packet is centered at -5 with width 2. Its phase term is multiplied by 0.0, so the
        /// packet starts real and at rest.
        /// </summary>
        static Complex gauss(double x)
        {
            double a = (x - (-5.0)) / 2.0;
            return Complex.Exp(-a * a + Complex.ImaginaryOne * 0.0 * x);
        }

        static Complex V(double x) { return x * x; }
        /// <summary>
        /// With these terms the equation reads dPsi/dt = S2*Psi'' + S0(x)*Psi.
        /// </summary>
        static readonly Complex S2 = -0.5 / (Complex.ImaginaryOne * h);
        static Complex S0(double x) { return V(x) / (Complex.ImaginaryOne * h); }

        /// <summary>
        /// Writes x, the real part, the imaginary part and |Psi|² for each grid point,
        /// tab-separated in invariant culture, to Psi{k}.dat.
        /// </summary>
        static void zapiszPsi(Complex[] Psi, int k)
        {
            List<string> wierszePliku = new List<string>();
            for (int i = 0; i < Nx; i++)
            {
                string wiersz = x(i).ToString(formatProvider) + "\t" + Psi[i].Real.ToString(formatProvider) + "\t" + Psi[i].Imaginary.ToString(formatProvider) + "\t" + (Psi[i].Magnitude * Psi[i].Magnitude).ToString(formatProvider);
                wierszePliku.Add(wiersz);
            }
            File.WriteAllLines("Psi" + k + ".dat", wierszePliku);
        }

        static void tdse()
        {
            Complex[] a = new Complex[Nx];
            Complex[] b = new Complex[Nx];
            Complex[] c = new Complex[Nx];
            Complex[] d = new Complex[Nx];
            Complex[] f = new Complex[Nx];
            double norm = 0.0;

            for (int i = 0; i < Nx; i++)
            {
                f[i] = gauss(x(i));
                norm += f[i].Magnitude * f[i].Magnitude;
            }
            // Scaling by dx makes the sum approximate the integral of |Psi|², so after the
            // division that integral is 1.
            norm *= dx;
            norm = Math.Sqrt(norm);
            for (int i = 0; i < Nx; ++i) f[i] /= norm;

            StreamWriter wy = new StreamWriter("wynik.txt");
            for (int n = 0; n < Nt; ++n)
            {
                // Step 0 only reports the initial state, and later steps first advance f by dt.
                if (n > 0)
                {
                    for (int i = 0; i < Nx; ++i)
                    {
                        a[i] = -S2 / dx;
                        // The scheme is multiplied through by 2*dx, so 40.0 equals 2*dx/dt
                        // (2*0.02/0.001) and must change together with dx or dt.
                        b[i] = 40.0 + 2.0 * S2 / dx - dx * S0(x(i));
                        c[i] = -S2 / dx;
                        d[i] = f[i] * (40.0 - 2.0 * S2 / dx + dx * S0(x(i)));
                        if (i < Nx - 1) d[i] += f[i + 1] * S2 / dx;
                        // Neighbors outside the grid are skipped, which holds Psi at zero beyond
                        // both ends.
                        if (i > 0) d[i] += f[i - 1] * S2 / dx;
                    }
                    // These entries lie outside the matrix and are cleared so rozw3p sees no
                    // coupling past the edges.
                    a[Nx - 1] = 0;
                    c[0] = 0;
                    try { rozw3p(Nx, a, b, c, d, f); }
                    catch (Exception ex) { Console.Error.WriteLine("*** Blad ****\t" + ex.Message); Environment.Exit(1); }
                }

                norm = 0.0;
                double sr = 0.0;
                for (int i = 0; i < Nx; ++i)
                {
                    double f2 = f[i].Magnitude * f[i].Magnitude;
                    norm += f2;
                    sr += x(i) * f2;
                }
                norm *= dx;
                // After this scaling, sr is the expectation value of x.
                sr *= dx;
                Console.WriteLine(n + "\t" + t(n).ToString(formatProvider) + "\t" + norm.ToString(formatProvider) + "\t" + sr.ToString(formatProvider));
                string wiersz = n + "\t" + t(n).ToString(formatProvider) + "\t" + norm.ToString(formatProvider) + "\t" + sr.ToString(formatProvider);
                wy.WriteLine(wiersz);
            }
            wy.Close();
        }

        static void Main(string[] args)
        {
            tdse();
        }
    }
}
