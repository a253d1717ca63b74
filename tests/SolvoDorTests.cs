/*
 * Starts SolvoDor.exe under mono as a separate process and judges it by its exit code, its
 * combined console output and the HKEY_CLASSES_ROOT keys it leaves behind. The registration test
 * first unregisters to start from a clean registry, then registers, checks and unregisters again,
 * so the order of runs inside it matters.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace ObnoRio.Tests
{
    // Runs SolvoDor.exe as its users do under Mono, on the ObnoRio.dll that the build made; it
    // needs the regasm stand-in in /usr/lib/mono/v4.0.30319 (README, .ci/run).
    public class SolvoDorTests
    {
        /// <summary>
        /// SolvoDor.exe and the DLLs passed to it are looked for in this folder, the one holding
        /// the test assembly.
        /// </summary>
        static readonly string s_Dir = Path.GetDirectoryName(new Uri(typeof(SolvoDorTests).Assembly.CodeBase).LocalPath);

        static int Run(string args, out string output)
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(s_Dir, "SolvoDor.exe") + "\" " + args);
            // MONO_IOMAP=all lets Mono map Windows-style paths, backslashes and letter case onto
            // the file system.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            using (Process process = Process.Start(psi))
            {
                output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        static bool ObnoRioIsRegistered()
        {
            // A ProgId starts with the class's namespace, so any key beginning with "ObnoRio.", in
            // any letter case, counts as registered.
            return Registry.ClassesRoot.GetSubKeyNames().Any(k => k.StartsWith("ObnoRio.", StringComparison.OrdinalIgnoreCase));
        }

        [Fact]
        public void WrongCallsPrintTheUsage()
        {
            string output;
            // An exit code of -1 arrives here as 255, because only its low 8 bits are kept on
            // Unix.
            Assert.Equal(255, Run("", out output));
            Assert.Contains("Aufruf: SolvoDor Assembly", output);
            Assert.Equal(255, Run("ObnoRio.dll /q", out output));
            Assert.Contains("Aufruf: SolvoDor Assembly", output);
        }

        [Fact]
        public void RegistersChecksAndUnregistersObnoRio()
        {
            string dll = "\"" + Path.Combine(s_Dir, "ObnoRio.dll") + "\"";
            string output;
            // Its exit code is ignored, since this run only clears keys left over from an earlier
            // run.
            Run(dll + " /u", out output);
            Assert.False(ObnoRioIsRegistered());

            Assert.Equal(0, Run(dll, out output));
            Assert.True(ObnoRioIsRegistered(), output);

            Assert.Equal(0, Run(dll + " /x", out output));
            Assert.Contains("ist schon registriert", output);
            // A name that only begins another assembly's class names is not registered.
            Run("\"" + Path.Combine(s_Dir, "Obno.dll") + "\" /x", out output);
            Assert.DoesNotContain("ist schon registriert", output);

            Assert.Equal(0, Run(dll + " /u", out output));
            Assert.False(ObnoRioIsRegistered(), output);
        }
    }
}
