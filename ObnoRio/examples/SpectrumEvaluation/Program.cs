// Example: plays the part of ObnoRio's COM client. It reads a measured spectrum from the text
// file named on the command line, one "wavelength value" pair a line, and prints what
// SpectrumEvaluationWrapper gives for it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ObnoRio;

namespace SpectrumEvaluation
{
    /// <summary>
    /// Parses a text file of whitespace-separated wavelength and value pairs into two parallel
    /// lists and hands them to SpectrumEvaluationWrapper.ProcessSpectrum. It then reads XYZ, x y,
    /// CCT with DUV and Ra back from the same wrapper. Each wrapper call returns an error code,
    /// which Failed turns into a printed message. The || chain stops at the first failure, so the
    /// getters run only after ProcessSpectrum has succeeded. The exit code is -1 for a wrong call,
    /// 1 for an evaluation error and 0 on success.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("Aufruf: SpectrumEvaluation Spektrum.txt");
                return -1;
            }

            List<double> wavelengths = new List<double>();
            List<double> values = new List<double>();
            foreach (string line in File.ReadAllLines(args[0]))
            {
                // Lines with fewer than two fields, such as blank ones, are skipped, and any
                // fields after the second are ignored.
                string[] pair = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (pair.Length < 2)
                    continue;
                // With InvariantCulture the decimal separator is a dot, whatever the system
                // locale.
                wavelengths.Add(double.Parse(pair[0], CultureInfo.InvariantCulture));
                values.Add(double.Parse(pair[1], CultureInfo.InvariantCulture));
            }

            SpectrumEvaluationWrapper w = new SpectrumEvaluationWrapper();
            double X, Y, Z, x, y, cct, duv, ra;
            if (Failed(w, w.ProcessSpectrum(values.ToArray(), wavelengths.ToArray()))
                || Failed(w, w.GetXYZ(out X, out Y, out Z))
                || Failed(w, w.GetkXkY(out x, out y))
                || Failed(w, w.GetCCTDUV(out cct, out duv))
                || Failed(w, w.GetRa(out ra)))
                return 1;

            Console.WriteLine("X Y Z:   {0:F4} {1:F4} {2:F4}", X, Y, Z);
            Console.WriteLine("x y:     {0:F5} {1:F5}", x, y);
            Console.WriteLine("CCT DUV: {0:F1} K {1:F5}", cct, duv);
            Console.WriteLine("Ra:      {0:F1}", ra);
            return 0;
        }

        static bool Failed(SpectrumEvaluationWrapper w, int errCode)
        {
            if (errCode == 0)
                return false;
            Console.WriteLine("Fehler: " + w.ErrCodeToString(errCode));
            return true;
        }
    }
}
