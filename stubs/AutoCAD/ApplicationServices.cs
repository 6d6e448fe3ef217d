// Stand-in for the host's application, document and editor API: only the members that src/ calls.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class Document
    {
        public Editor Editor { get; } = new Editor();
    }

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; internal set; }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        /// <summary>
        /// The host's system variables, kept for the run of the process.
        /// </summary>
        private static readonly Dictionary<string, object> _systemVariables = new Dictionary<string, object> { { "TRUSTEDPATHS", "" } };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        /// <summary>
        /// The stand-in has no window: the alert is printed.
        /// </summary>
        public static void ShowAlertDialog(string message)
        {
            Console.WriteLine("\n" + message);
        }

        public static object GetSystemVariable(string name)
        {
            return _systemVariables[name.ToUpperInvariant()];
        }

        public static void SetSystemVariable(string name, object value)
        {
            _systemVariables[name.ToUpperInvariant()] = value;
        }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>
    /// The command line of a document: the stand-in writes it to standard output.
    /// </summary>
    public class Editor
    {
        public void WriteMessage(string message)
        {
            Console.Write(message);
        }
    }
}
