/*
 * Load-time entry point the host calls through IExtensionApplication. Initialize sets the version
 * string and resource culture, then lets AssemblyInfo fill the shared static fields with the
 * assembly name, folder and command names. Only then does it write demand-loading registry entries
 * from those fields. It then prints a banner listing the localized commands to the active editor,
 * if any, and adds the assembly folder to TRUSTEDPATHS. RegistryUpdate and AssemblyInfo derive
 * from this class to reach the static fields.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Export3dSolids.ToolMain;


[assembly: CommandClass(typeof(mInitialize))]
[assembly: ExtensionApplication(typeof(mInitialize))]

namespace Export3dSolids.ToolMain
{
    public class mInitialize: IExtensionApplication
    {
        #region Variables
        protected const string _Company = "Fabrikam Engineering Ltd";
        protected const string _ApplicationNameDisplayed = "Export3dSolids - ... ";
        /// <summary>
        /// Filled by the AssemblyInfo constructor; empty until Initialize has run.
        /// </summary>
        protected static string ApplicationName = "";
        /// <summary>
        /// Assembly folder, ending in a backslash as set by AssemblyInfo.
        /// </summary>
        protected static string ApplicationLocation = "";
        protected static string ApplicationFileBaseName = "";

        protected static List<string> CommandsGlobal = new List<string>();
        protected static List<string> CommandsLocal = new List<string>();
        protected static List<string> CommandGroups = new List<string>();
        private static List<string> _CommandsDisplayed = new List<string>();
        #endregion

        #region Autodesk.AutoCAD.Runtime.IExtensionApplication Members
        public void Initialize()
        {
            if (_AutoCADVersion == "")
            {
                _AutoCADVersion = AutoCADversion.Version;
            }

            LanguageHandling.SetCurrentLanguageRessources();
            new Export3dSolids.AssemblyInfo.AssemblyInfo();
            // This call must come after AssemblyInfo is built, because it reads the fields that
            // constructor fills. The loader path is folder plus base name plus .dll, written to
            // the current-user hive.
            RegistryUpdate.CreateDemandLoadingEntries(ApplicationName, ApplicationLocation + ApplicationFileBaseName + ".dll", CommandsGlobal, CommandsLocal, CommandGroups, 2, true);

            Dictionary<string, string> _CommandCollection = new Dictionary<string, string>();
            // Each entry pairs a localized command name with its description for the banner.
            _CommandCollection.Add(commands.cmdExport3dSolids, commands.cmdExport3dSolids_Description);
            _CommandCollection.Add(commands.cmdExport3dSolidsUnregister, commands.cmdExport3dSolidsUnregister_Description);
            foreach (KeyValuePair<string, string> _Command in _CommandCollection)
            {
                _CommandsDisplayed.Add(_Command.Key + " -> " + _Command.Value);
            }
            _CommandsDisplayed.Add("-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+");

            // No document is open yet when the assembly loads at the host's start: the banner is then skipped.
            var _ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Editor;

            _ed?.WriteMessage("\n" + "-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+");
            _ed?.WriteMessage("\n" + _Company);
            _ed?.WriteMessage("\n" + _ApplicationNameDisplayed);
            foreach (string _sCommand in _CommandsDisplayed)
            {
                _ed?.WriteMessage("\n" + _sCommand);
            }
            _ed?.WriteMessage("\n" + "-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+");

            try
            {
                // A null TRUSTEDPATHS skips the step.
                if (Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("TRUSTEDPATHS") != null)
                {
                    string sModulePath = ApplicationLocation;
                    sModulePath += sModulePath.EndsWith("\\") ? "" : "\\";
                    // Upper case on both sides and a trailing backslash on each entry make the
                    // check ignore case and the final separator. Example: entries C:\A;D:\Tools
                    // and folder D:\Tools\ compare as D:\TOOLS\ on both sides, so nothing is
                    // added.
                    string sTrustedPaths = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("TRUSTEDPATHS").ToString().ToUpper();
                    string[] asTrustedPaths = sTrustedPaths.Split(new char[] { ';' });
                    bool bFoundEntry = false;
                    foreach (string sTrustedPath in asTrustedPaths)
                    {
                        string s = sTrustedPath.EndsWith("\\") ? sTrustedPath : sTrustedPath + "\\";
                        if (s == sModulePath.ToUpper())
                        {
                            bFoundEntry = true;
                            break;
                        }
                    }
                    if (!bFoundEntry)
                    {
                        // The variable is written back in upper case, with the folder appended
                        // after a semicolon.
                        sTrustedPaths += sTrustedPaths.EndsWith(";") ? "" : ";";
                        sTrustedPaths += sModulePath;
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("TRUSTEDPATHS", sTrustedPaths);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Set once from AutoCADversion.Version in Initialize; volatile makes the write visible to
        /// other threads.
        /// </summary>
        public static volatile string _AutoCADVersion = "";

        public void Terminate()
        {

        }

        #endregion
    }
}
