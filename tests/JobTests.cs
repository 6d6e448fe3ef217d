using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Microsoft.Win32;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

// The jobs share the host's static state, the registry and the working directory.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Export3dSolids.Tests
{
    /// <summary>
    /// Each job as the host runs it: acad.exe's Main with the plug-in, a drawing and the typed commands.
    /// </summary>
    public class JobTests : IDisposable
    {
        private static readonly string Plugin = typeof(ToolMain.mInitialize).Assembly.Location;
        private static readonly string ApplicationKey = HostApplicationServices.Current.MachineRegistryProductRootKey + @"\Applications\Export3dSolids";
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string _oldFolder = Environment.CurrentDirectory;
        private readonly CultureInfo _oldCulture = CultureInfo.CurrentUICulture;

        public JobTests()
        {
            Directory.CreateDirectory(_folder);
            Environment.CurrentDirectory = _folder;
            // A product language that is neither German nor English.
            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _oldFolder;
            CultureInfo.CurrentUICulture = _oldCulture;
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Starts the host on the drawing, or with none when it is null, and returns what it printed.
        /// </summary>
        private static string Run(string drawing, params string[] commands)
        {
            File.WriteAllText("drawing.dwg", drawing);
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Autodesk.AutoCAD.Program.Main(drawing == null ? new[] { Plugin } : new[] { Plugin, "drawing.dwg" }.Concat(commands).ToArray());
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        /// <summary>
        /// Sets or clears the immutable flag of a file, which keeps even root from deleting it.
        /// </summary>
        private static void SetImmutable(string file, string flag)
        {
            using (Process chattr = Process.Start("chattr", flag + " \"" + Path.GetFullPath(file) + "\""))
            {
                chattr.WaitForExit();
                Assert.Equal(0, chattr.ExitCode);
            }
        }

        [Fact]
        public void LoadPicksTheLanguageRegistersAndTrustsTheFolderOnce()
        {
            // Loaded at the host's start, before any drawing is open: no banner, but the folder is trusted.
            Application.SetSystemVariable("TRUSTEDPATHS", "");
            Assert.DoesNotContain("Fabrikam", Run(null));
            Assert.Contains(Path.GetDirectoryName(Plugin) + "\\", Application.GetSystemVariable("TRUSTEDPATHS").ToString(), StringComparison.OrdinalIgnoreCase);

            string english = Run("");
            Assert.Contains("Export3dSolids -> Writes every 3D solid", english);
            Assert.DoesNotContain("Volumenkoerper", english);

            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            string german = Run("");
            Assert.Contains("\nFabrikam Engineering Ltd\n", german);
            Assert.Contains("\nExport3dVolumenkoerper -> Schreibt alle 3D-Volumenkörper", german);
            Assert.Contains("\nAbmelden-Export3dVolumenkoerper -> Entfernt die Registry-Einträge", german);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ApplicationKey))
            {
                Assert.Equal("Export3dSolids", key.GetValue("DESCRIPTION"));
                Assert.Equal(2, key.GetValue("LOADCTRLS"));
                Assert.Equal(Path.GetDirectoryName(Plugin) + @"\Export3dSolids.dll", key.GetValue("LOADER"));
                Assert.Equal(1, key.GetValue("MANAGED"));
                Assert.Equal("Export3dVolumenkoerper", key.OpenSubKey("Commands").GetValue("_Export3dSolids"));
                Assert.Equal("Abmelden-Export3dVolumenkoerper", key.OpenSubKey("Commands").GetValue("_Unregister-Export3dSolids"));
                Assert.Equal("Export3dSolids", key.OpenSubKey("Groups").GetValue("Export3dSolids"));
            }
            string[] trusted = Application.GetSystemVariable("TRUSTEDPATHS").ToString().Split(';');
            Assert.Single(trusted, path => string.Equals(path, Path.GetDirectoryName(Plugin) + "\\", StringComparison.OrdinalIgnoreCase));
        }

        [Fact]
        public void UnregisterRemovesTheEntriesAndThrowsNothingWhenNoneAreLeft()
        {
            Run("", "_Unregister-Export3dSolids", "_Unregister-Export3dSolids");

            Assert.Null(Registry.CurrentUser.OpenSubKey(ApplicationKey));
        }

        [Fact]
        public void ExportCarriesBlockSolidsOnLayer0IntoModelSpaceAndKeepsTheOldResult()
        {
            string drawing = string.Join("\n",
                "BLOCK *Model_Space", "SOLID 0 1 1 1", "INSERT Frame 100 0 0 90", "INSERT Frame 0 50 0 0",
                "BLOCK Frame", "SOLID 0 10 0 0", "SOLID Walls 20 0 0", "LINE 0 5 0 0", "INSERT Bolt 0 10 0 90",
                "BLOCK Bolt", "SOLID 0 1 0 2");
            string[] expected = { "BLOCK *Model_Space", "SOLID 0 1 1 1", "SOLID 0 100 10 0", "SOLID 0 10 50 0", "SOLID 0 89 0 2", "SOLID 0 0 61 2" };

            // The second export runs on the same open drawing, which the first must leave as it was.
            Run(drawing, "_Export3dSolids", "_Export3dSolids");

            Assert.Equal(expected, File.ReadAllLines(@"c:\Temp\result.dwg"));
            Assert.Equal(expected, File.ReadAllLines(@"c:\Temp\result.bak"));

            // A backup that can't be deleted gives way to the old result: the new one is still written.
            File.WriteAllText(@"c:\Temp\result.dwg", "old");
            SetImmutable(@"c:\Temp\result.bak", "+i");
            try
            {
                Run(drawing, "_Export3dSolids");
            }
            finally
            {
                SetImmutable(@"c:\Temp\result.bak", "-i");
            }
            Assert.Equal(expected, File.ReadAllLines(@"c:\Temp\result.dwg"));
        }
    }
}
