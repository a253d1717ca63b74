// Stand-in for the .NET Framework's regasm.exe, which Mono does not ship. It is not the real
// tool: it writes the HKEY_CLASSES_ROOT keys of an assembly's COM classes (ProgId, CLSID,
// InprocServer32) or removes them with /u, and exports no type library.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace RegAsmStub
{
    /// <summary>
    /// Writes the keys for each public, concrete, COM-visible class that has a parameterless
    /// constructor, or deletes them with /u. Options count only after the assembly path, because
    /// IndexOf must be above 0.
    /// </summary>
    class Program
    {
        // Mono implements neither Marshal.IsTypeVisibleFromCom nor Marshal.GenerateGuidForType.
        static bool IsComVisible(Type type)
        {
            ComVisibleAttribute attr = (ComVisibleAttribute)Attribute.GetCustomAttribute(type, typeof(ComVisibleAttribute))
                ?? (ComVisibleAttribute)Attribute.GetCustomAttribute(type.Assembly, typeof(ComVisibleAttribute));
            return attr == null || attr.Value;
        }

        // The class's own GuidAttribute, else a name-based (version 3) GUID of the assembly and type name.
        static Guid ClassId(Type type)
        {
            GuidAttribute attr = (GuidAttribute)Attribute.GetCustomAttribute(type, typeof(GuidAttribute));
            if (attr != null)
                return new Guid(attr.Value);
            byte[] hash;
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
                hash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(type.Assembly.GetName().Name + "," + type.FullName));
            byte[] bytes = new byte[16];
            Array.Copy(hash, bytes, 16);
            bytes[7] = (byte)((bytes[7] & 0x0F) | 0x30);
            bytes[8] = (byte)((bytes[8] & 0x3F) | 0x80);
            return new Guid(bytes);
        }

        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Aufruf: regasm Assembly [/u] [/codebase] [/tlb]");
                return 100;
            }

            bool unregister = Array.IndexOf(args, "/u") > 0;
            bool codebase = Array.IndexOf(args, "/codebase") > 0;
            try
            {
                Assembly asm = Assembly.LoadFrom(args[0]);
                int count = 0;
                foreach (Type type in asm.GetExportedTypes())
                {
                    if (!type.IsClass || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null || !IsComVisible(type))
                        continue;

                    string progId = Marshal.GenerateProgIdForType(type);
                    string clsid = "CLSID\\" + ClassId(type).ToString("B").ToUpperInvariant();
                    if (unregister)
                    {
                        Registry.ClassesRoot.DeleteSubKeyTree(progId, false);
                        Registry.ClassesRoot.DeleteSubKeyTree(clsid, false);
                    }
                    else
                    {
                        using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(progId))
                        {
                            key.SetValue("", type.FullName);
                            using (RegistryKey sub = key.CreateSubKey("CLSID"))
                                sub.SetValue("", clsid.Substring(6));
                        }
                        // Real regasm also writes ThreadingModel = Both here and a ProgId subkey
                        // under the CLSID key; this stub writes neither.
                        using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(clsid + "\\InprocServer32"))
                        {
                            key.SetValue("", "mscoree.dll");
                            key.SetValue("Class", type.FullName);
                            key.SetValue("Assembly", asm.FullName);
                            key.SetValue("RuntimeVersion", asm.ImageRuntimeVersion);
                            if (codebase)
                                key.SetValue("CodeBase", new Uri(asm.Location).AbsoluteUri);
                        }
                    }
                    count++;
                }

                if (Array.IndexOf(args, "/tlb") > 0)
                    Console.WriteLine("Diese regasm-Attrappe exportiert keine Typbibliothek.");
                Console.WriteLine("{0} Klassen {1}.", count, unregister ? "abgemeldet" : "registriert");
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("RegAsm : error : " + e.Message);
                return 100;
            }
        }
    }
}
