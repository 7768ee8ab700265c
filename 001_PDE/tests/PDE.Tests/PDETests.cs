/*
 * Runs the built PDE_Int program as a child process and checks its printed rows against the file
 * it writes. It then solves small complex systems with UkladTrojprzekatniowy.rozw3p: one solvable
 * case, one all-zero right-hand side and one zero pivot.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Numerics;
using Xunit;

namespace PDE.Tests
{
    public class PDETests
    {
        [Fact]
        public void PDE_Int_prints_every_step_and_writes_the_same_rows_to_wynik_txt()
        {
            // The fresh temporary directory becomes the child's working directory, so wynik.txt is
            // read back from there.
            string dir = Directory.CreateTempSubdirectory("pde_int").FullName;
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "PDE_Int.dll"))
            {
                WorkingDirectory = dir,
                RedirectStandardOutput = true,
            };
            using Process process = Process.Start(start);
            // Standard output is read to the end before waiting, because a child blocked on a full
            // pipe would never exit.
            string stdout = process.StandardOutput.ReadToEnd();
            process.WaitForExit();

            Assert.Equal(0, process.ExitCode);
            // Dropping the trailing newline stops Split from producing an empty last row. Rows are
            // split on '\n' alone.
            string[] rows = stdout.TrimEnd('\n').Split('\n');
            Assert.Equal(10000, rows.Length);
            Assert.Equal(rows, File.ReadAllLines(Path.Combine(dir, "wynik.txt")));
            string[] first = rows[0].Split('\t');
            Assert.Equal("0", first[0]);
            Assert.Equal(1.0, double.Parse(first[2], CultureInfo.InvariantCulture), 1e-5);
            Assert.Equal(-5.0, double.Parse(first[3], CultureInfo.InvariantCulture), 1e-5);
            string[] last = rows[9999].Split('\t');
            // This is compared as text, so the step index and the second column must be formatted
            // exactly, not just be close.
            Assert.Equal("9999\t9.999", last[0] + "\t" + last[1]);
            Assert.Equal(-0.0975, double.Parse(last[3], CultureInfo.InvariantCulture), 1e-3);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void Rozw3p_solves_a_small_system_into_f()
        {
            // C[i]*f[i-1] + B[i]*f[i] + A[i]*f[i+1] = D[i] with the solution f = (1, i, 2).
            Complex[] A = { 1, 1, 0 };
            Complex[] B = { 2, 2, 2 };
            // Row 1 traced: C[1]*1 + B[1]*i + A[1]*2 = 3 + 2i + 2 = 5+2i = D[1]. C[0] and A[2]
            // would multiply values outside f.
            Complex[] C = { 0, 3, 3 };
            Complex[] D = { new Complex(2, 1), new Complex(5, 2), new Complex(4, 3) };
            Complex[] f = new Complex[3];

            // A return value of 0 marks success, with the solution written into f.
            Assert.Equal(0, UkladTrojprzekatniowy.rozw3p(3, A, B, C, D, f));
            Complex[] expected = { 1, Complex.ImaginaryOne, 2 };
            for (int i = 0; i < 3; ++i) Assert.True((f[i] - expected[i]).Magnitude < 1e-12, $"f[{i}] = {f[i]}");
        }

        [Fact]
        public void Rozw3p_returns_1_and_leaves_f_for_a_zero_right_hand_side()
        {
            Complex[] f = { 7, 8, 9 };

            // new Complex[3] gives an all-zero D, and the sentinel values in f show whether rozw3p
            // writes to it.
            Assert.Equal(1, UkladTrojprzekatniowy.rozw3p(3, new Complex[] { 1, 1, 0 }, new Complex[] { 2, 2, 2 }, new Complex[] { 0, 1, 1 }, new Complex[3], f));
            Assert.Equal(new Complex[] { 7, 8, 9 }, f);
        }

        [Fact]
        public void Rozw3p_throws_on_a_zero_pivot()
        {
            // Row 1 reduces to A[1]*a[1] + B[1] = 1*(-1) + 1 = 0.
            Complex[] A = { 1, 1, 0 };
            Complex[] B = { 2, 1, 1 };
            Complex[] C = { 0, 1, 1 };

            // Assert.Throws matches the exact type, so a subclass of Exception would fail this
            // test.
            var ex = Assert.Throws<Exception>(() => UkladTrojprzekatniowy.rozw3p(3, A, B, C, new Complex[] { 1, 1, 1 }, new Complex[3]));
            Assert.Equal("Uklad sprzeczny", ex.Message);
        }
    }
}
