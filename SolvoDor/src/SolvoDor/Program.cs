/*
 * Registers or unregisters a .NET assembly for COM by running the newest regasm.exe found under
 * the framework folder. Main takes the assembly path and an optional /u or /x switch, and returns
 * negative codes for usage, folder, lookup or launch failures. With /x it first scans HKCR for a
 * key starting with the assembly's base name and returns 0 on a match; if none is found it goes on
 * to register. Otherwise it finds the framework root from the runtime directory, picks the first
 * version folder holding regasm.exe, runs it hidden with output captured, and returns regasm's
 * exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace SolvoDor
{
    class Program
    {
        static int Main(string[] args)
        {
            int N = args.Length;
            if (N < 1) 
            {
                Console.WriteLine("Aufruf: SolvoDor Assembly [/u] [/x]\n" +
                                  "Beispiel: SolvoDor irgendwas.dll\noder: SolvoDor irgendwas.dll /u");
                    return -1;
            }

            bool Unregister = false;
            bool TestExist = false;
            // Only args[1] is looked at, so any further arguments are ignored.
            if (N >= 2)
            {
                switch (args[1])
                {
                    case "/u":
                        Unregister = true;
                        break;
                    case "/x":
                        TestExist = true;
                        break;
                    default:
                        Console.WriteLine("Aufruf: SolvoDor Assembly [/u] [/x]\n" +
                                  "Beispiel: SolvoDor irgendwas.dll\noder: SolvoDor irgendwas.dll /u");
                        return -1;
                }
            }

            if (TestExist)
            {
                char[] punkt = {'.', '/', '\\'};
                string[] s = args[0].Split(punkt);
                // The base name is the piece before the extension, so "C:\libs\Foo.dll" splits
                // into "C:", "libs", "Foo" and "dll" and gives "Foo". A path with no separators
                // stays as one piece.
                string NetName = s.Length >= 2 ? s[s.Length - 2] : s[0];
                RegistryKey rk = Registry.ClassesRoot;
                string[] ActReg = rk.GetSubKeyNames();
                for (int i = 0, Nr = ActReg.Length; i < Nr; i++)
                {
                    // This is a prefix match against HKCR key names. Any key starting with the
                    // name and a dot counts as registered, and the tool returns 0 without running
                    // regasm.
                    if (ActReg[i].StartsWith(NetName + ".", StringComparison.OrdinalIgnoreCase))
                    {
                        Console.WriteLine(args[0] + " ist schon registriert");
                        return 0;
                    }
                }
            }
            
            string MicRaw = "c:\\Windows\\Microsoft.NET\\Framework";
            try
            {
                string rtimedir = RuntimeEnvironment.GetRuntimeDirectory(); // Pfad..\\v3.5
                // A runtime folder such as ...\Framework\v4.0.30319 gives ...\Framework here. If
                // Parent is null, the exception is caught and the fixed default is used.
                MicRaw = (new DirectoryInfo(rtimedir)).Parent.FullName; //ohne die Version
            }
            catch (Exception)
            {
                MicRaw = "c:\\Windows\\Microsoft.NET\\Framework";
            }
            
            DirectoryInfo dirMic = new DirectoryInfo(MicRaw);
            if (!dirMic.Exists)
            {
                Console.WriteLine("Verzeichnis " + MicRaw + " existiert nicht !");
                return -2;
            }

            DirectoryInfo[] dir2 = dirMic.GetDirectories("v*");
            //absteigend sortieren
            for (int i = 0; i < dir2.Length - 1; i++)
            {
                for (int j = i + 1; j < dir2.Length; j++)
                {
                    // Swapping whenever the earlier name is smaller leaves the array sorted by
                    // descending string order, so v4.0.30319 comes before v2.0.50727.
                    if (String.Compare(dir2[i].FullName, dir2[j].FullName) < 0)
                    {
                        //tauschen
                        DirectoryInfo temp = dir2[i];
                        dir2[i] = dir2[j];
                        dir2[j] = temp;
                    }
                }
            }

            string DirNet = "";
            // The first folder in that order that holds regasm.exe wins.
            for (int i = 0; i < dir2.Length; i++)
            {
                if (File.Exists(dir2[i].FullName + "\\regasm.exe"))
                {
                    DirNet = dir2[i].FullName;
                    break;
                }
            }
            Console.WriteLine(DirNet);
            if (DirNet == "")
            {
                Console.WriteLine("Es wurde kein .NET-Framework mit einer regasm.exe gefunden !");
                return -3;
            }
            String regasmlocation =  DirNet + "\\regasm.exe";

            // Quoting keeps a path with spaces as a single argument to regasm.
            String command = "\"" + args[0] + "\"";
            if (Unregister)
            {
                command += " /u";
            }
            else
            {
                // /codebase records the file's location in the registry, and /tlb exports and
                // registers a type library.
                command += " /codebase /tlb";
            }

            int ExitCode = 0;
            try
            {
                // UseShellExecute must be false for the redirected streams to work.
                ProcessStartInfo p = new ProcessStartInfo(regasmlocation, command);
                p.RedirectStandardOutput = true;
                p.RedirectStandardError = true;
                p.UseShellExecute = false;
                p.CreateNoWindow = true;
                Process process = new Process();
                process.StartInfo = p;
                process.Start();

                // Standard error is read alongside, so neither pipe can fill up and stop regasm.
                var errTask = process.StandardError.ReadToEndAsync();
                string res = process.StandardOutput.ReadToEnd();
                string err = errTask.Result;
                process.WaitForExit();
                Console.WriteLine(res);
                Console.WriteLine(err);
                // regasm's exit code is passed on unchanged, so 0 means success.
                ExitCode = process.ExitCode;
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.ToString());
                // -4 marks a failure to start or read regasm, kept apart from the earlier negative
                // codes.
                ExitCode = -4;
            }

            return ExitCode;
        } //end main
    }
}
