/*
 * Writes and removes the host's demand-loading registry entries for this assembly. Both paths find
 * the product root key by reflection on the HostApplicationServices.Current type: they use
 * RegistryProductRootKey if it exists, else MachineRegistryProductRootKey. They open that key in
 * the chosen hive for writing and work below its Applications subkey. Creation takes its name,
 * path and lists from the caller. Removal uses the inherited ApplicationName, which is filled only
 * after Initialize has run AssemblyInfo.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Reflection;
using Export3dSolids.ToolMain;

namespace Export3dSolids
{
    class RegistryUpdate : mInitialize
    {

        /// <summary>
        /// Only the current-user entries are removed; errors are swallowed inside.
        /// </summary>
        public static void UnregisterForDemandLoading()
        {
            RemoveDemandLoadingEntries(true);
        }

        public static void CreateDemandLoadingEntries(string name, string path, List<string> globCmds, List<string> locCmds, List<string> groups, int flags, bool currentUser)
        {
            // currentUser picks HKEY_CURRENT_USER, otherwise HKEY_LOCAL_MACHINE.
            RegistryKey hive = currentUser ? Registry.CurrentUser : Registry.LocalMachine;
            string key = "";
            // Reflection lets the same code run whichever of the two properties the host type
            // exposes.
            if (HostApplicationServices.Current.GetType().GetProperty("RegistryProductRootKey") != null)
            {
                key = HostApplicationServices.Current.GetType().GetProperty("RegistryProductRootKey").GetValue(HostApplicationServices.Current, null).ToString();
            }
            else
            {
                key = HostApplicationServices.Current.GetType().GetProperty("MachineRegistryProductRootKey").GetValue(HostApplicationServices.Current, null).ToString();
            }
            RegistryKey rkey = hive.OpenSubKey(key, true);
            using (rkey)
            {
                // CreateSubKey opens an existing key or creates it, so each load overwrites the
                // values in place.
                RegistryKey akey = rkey.CreateSubKey("Applications");
                using (akey)
                {


                    RegistryKey appkey = akey.CreateSubKey(name);
                    using (appkey)
                    {
                        appkey.SetValue("DESCRIPTION", name, RegistryValueKind.String);
                        // flags is stored unchanged as a DWORD next to the loader path.
                        appkey.SetValue("LOADCTRLS", flags, RegistryValueKind.DWord);
                        appkey.SetValue("LOADER", path, RegistryValueKind.String);
                        appkey.SetValue("MANAGED", 1, RegistryValueKind.DWord);
                        // Commands are written only when both lists have the same nonzero length
                        // and are paired by index: the i-th global name becomes the value name,
                        // the i-th localized name its data.
                        if (globCmds.Count == locCmds.Count && globCmds.Count > 0)
                        {
                            RegistryKey cmdkey = appkey.CreateSubKey("Commands");

                            using (cmdkey)
                            {
                                for (int i = 0; i < globCmds.Count; i++)
                                {
                                    cmdkey.SetValue(globCmds[i], locCmds[i], RegistryValueKind.String);
                                }

                            }
                        }
                        if (groups.Count > 0)
                        {
                            RegistryKey grpkey = appkey.CreateSubKey("Groups");
                            using (grpkey)
                            {
                                foreach (string group in groups)
                                {
                                    // Each group is stored with its own name as both value name
                                    // and data.
                                    grpkey.SetValue(group, group, RegistryValueKind.String);
                                }
                            }
                        }
                    }
                }
            }
        }


        private static void RemoveDemandLoadingEntries(bool currentUser)
        {

            // Any failure ends the removal silently, including a missing root or Applications key,
            // or a missing application key, for which DeleteSubKeyTree throws.
            try
            {
                RegistryKey hive = currentUser ? Registry.CurrentUser : Registry.LocalMachine;
                string key = "";
                if (HostApplicationServices.Current.GetType().GetProperty("RegistryProductRootKey") != null)
                {
                    key = HostApplicationServices.Current.GetType().GetProperty("RegistryProductRootKey").GetValue(HostApplicationServices.Current, null).ToString();
                }
                else
                {
                    key = HostApplicationServices.Current.GetType().GetProperty("MachineRegistryProductRootKey").GetValue(HostApplicationServices.Current, null).ToString();
                }
                RegistryKey rkey = hive.OpenSubKey(key, true);
                using (rkey)
                {

                    RegistryKey akey = rkey.OpenSubKey("Applications", true);
                    using (akey)
                    {
                        akey.DeleteSubKeyTree(ApplicationName);
                    }
                }
            }
            catch
            {
            }
        }

    }
}
