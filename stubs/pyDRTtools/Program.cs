// Stand-in for the outside DRT tool pyDRTtools.exe that CyvaLix starts: a small ridge-regularized, non-negative DRT fit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace pyDRTtools
{
    /// <summary>
    /// Usage: pyDRTtools "input.txt" [lambda]. The input has one "f Z_re Z_im" line per
    /// frequency. Z(f) is fitted as R + i·2πf·L + Σ gamma_k·Δln(tau) / (1 + i·2πf·tau_k) with R,
    /// L and gamma_k not negative, on ten tau_k a decade over 1/(2πf) of the input, with the ridge
    /// term lambda·Σ gamma_k². Writes input_EIS.csv (data, fit, residual) and input_DRT.csv
    /// (L, R, then tau,gamma) beside the input.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            if (args.Length == 0 || !File.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: pyDRTtools <input file> [lambda]");
                return 1;
            }
            double lambda = 1e-3;
            foreach (string arg in args.Skip(1))
            {
                if (double.TryParse(arg.Split('=').Last(), NumberStyles.Float, inv, out double value))
                {
                    lambda = value;
                    break;
                }
            }

            var data = new List<double[]>();
            foreach (string line in File.ReadAllLines(args[0]))
            {
                string[] items = line.Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (items.Length >= 3 && double.TryParse(items[0], NumberStyles.Float, inv, out double f) && f > 0)
                {
                    data.Add(new[] { f, double.Parse(items[1], NumberStyles.Float, inv), double.Parse(items[2], NumberStyles.Float, inv) });
                }
            }

            // tau grid: ten points a decade from 1/(2π f_max) to 1/(2π f_min).
            double tauMin = 1 / (2 * Math.PI * data.Max(d => d[0])), tauMax = 1 / (2 * Math.PI * data.Min(d => d[0]));
            double step = Math.Log(10) / 10;
            double[] tau = Enumerable.Range(0, (int)Math.Floor(Math.Log(tauMax / tauMin) / step + 1e-9) + 1).Select(k => tauMin * Math.Exp(k * step)).ToArray();
            int n = tau.Length + 2; // R, L, gamma_1..gamma_n

            // Rows: the real part, then the imaginary part of each frequency.
            var rows = new List<double[]>();
            var target = new List<double>();
            foreach (double[] d in data)
            {
                double w = 2 * Math.PI * d[0];
                double[] re = new double[n], im = new double[n];
                re[0] = 1;
                im[1] = w;
                for (int k = 0; k < tau.Length; k++)
                {
                    double wt = w * tau[k];
                    re[k + 2] = step / (1 + wt * wt);
                    im[k + 2] = -wt * step / (1 + wt * wt);
                }
                rows.Add(re); target.Add(d[1]);
                rows.Add(im); target.Add(d[2]);
            }

            // Normal equations with the ridge term, solved by projected coordinate descent.
            double[,] m = new double[n, n];
            double[] c = new double[n];
            for (int r = 0; r < rows.Count; r++)
            {
                for (int i = 0; i < n; i++)
                {
                    c[i] += rows[r][i] * target[r];
                    for (int j = 0; j < n; j++)
                        m[i, j] += rows[r][i] * rows[r][j];
                }
            }
            for (int i = 2; i < n; i++)
                m[i, i] += lambda;
            double[] x = new double[n];
            for (int sweep = 0; sweep < 20000; sweep++)
            {
                double change = 0;
                for (int i = 0; i < n; i++)
                {
                    if (m[i, i] <= 0)
                        continue;
                    double sum = c[i];
                    for (int j = 0; j < n; j++)
                        if (j != i)
                            sum -= m[i, j] * x[j];
                    double next = Math.Max(0, sum / m[i, i]);
                    change = Math.Max(change, Math.Abs(next - x[i]));
                    x[i] = next;
                }
                if (change < 1e-14)
                    break;
            }

            string baseName = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(args[0])), Path.GetFileNameWithoutExtension(args[0]));
            using (StreamWriter eis = new StreamWriter(baseName + "_EIS.csv"))
            {
                eis.WriteLine("f,Z_re,Z_im,mu_Z_re,mu_Z_im,Z_re_res,Z_im_res");
                for (int p = 0; p < data.Count; p++)
                {
                    double muRe = rows[2 * p].Zip(x, (a, b) => a * b).Sum();
                    double muIm = rows[2 * p + 1].Zip(x, (a, b) => a * b).Sum();
                    double[] d = data[p];
                    eis.WriteLine(string.Join(",", new[] { d[0], d[1], d[2], muRe, muIm, d[1] - muRe, d[2] - muIm }.Select(v => v.ToString("R", inv))));
                }
            }
            using (StreamWriter drt = new StreamWriter(baseName + "_DRT.csv"))
            {
                drt.WriteLine("L," + x[1].ToString("R", inv));
                drt.WriteLine("R," + x[0].ToString("R", inv));
                drt.WriteLine("tau,gamma_Re");
                for (int k = 0; k < tau.Length; k++)
                    drt.WriteLine(tau[k].ToString("R", inv) + "," + x[k + 2].ToString("R", inv));
            }
            return 0;
        }
    }
}
