// Stand-in for the host program: opens a drawing, loads a plug-in as NETLOAD does, runs the typed commands.
using System;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Microsoft.Win32;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD
{
    public static class Program
    {
        /// <summary>
        /// acad.exe PLUGIN.dll [DRAWING COMMAND...]; without a drawing the plug-in loads as at the host's
        /// start, before any document is open.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: acad.exe PLUGIN.dll [DRAWING COMMAND...]");
                return 2;
            }
            // The host's command line shows every character: where the locale's charset can't, it writes UTF-8.
            if (Console.Out.Encoding is ASCIIEncoding)
            {
                Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
            }
            // An installed host has its product root key under the current user.
            Registry.CurrentUser.CreateSubKey(HostApplicationServices.Current.MachineRegistryProductRootKey).Dispose();
            HostApplicationServices.WorkingDatabase = args.Length > 1 ? Database.Open(args[1]) : null;
            Application.DocumentManager.MdiActiveDocument = args.Length > 1 ? new Document() : null;

            Assembly plugin = Assembly.LoadFrom(args[0]);
            IExtensionApplication app = (IExtensionApplication)Activator.CreateInstance(plugin.GetCustomAttribute<ExtensionApplicationAttribute>().Type);
            app.Initialize();
            foreach (string command in args.Skip(2))
            {
                MethodInfo method = plugin.GetCustomAttributes<CommandClassAttribute>().SelectMany(c => c.Type.GetMethods())
                    .FirstOrDefault(m => m.GetCustomAttributes<CommandMethodAttribute>().Any(a => string.Equals(a.GlobalName, command, StringComparison.OrdinalIgnoreCase)));
                if (method == null)
                {
                    Console.WriteLine("\nUnknown command \"" + command + "\".");
                    continue;
                }
                method.Invoke(Activator.CreateInstance(method.DeclaringType), null);
            }
            app.Terminate();
            Console.WriteLine();
            return 0;
        }
    }
}
