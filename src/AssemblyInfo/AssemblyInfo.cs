using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using Autodesk.AutoCAD.Runtime;
using Export3dSolids.ToolMain;


namespace Export3dSolids.AssemblyInfo
{
    class AssemblyInfo : mInitialize
    {
        public AssemblyInfo()
        {
            Assembly mAssembly = Assembly.GetExecutingAssembly();
            ApplicationName = mAssembly.GetName().Name;
            FileInfo fi = new FileInfo(mAssembly.Location);
            ApplicationLocation = fi.DirectoryName;
            if (!ApplicationLocation.EndsWith("\\"))
            {
                ApplicationLocation += "\\";
            }
            ApplicationFileBaseName = fi.Name.Substring(0, fi.Name.Length - fi.Extension.Length);

            CommandsGlobal = new List<string>();
            CommandsLocal = new List<string>();
            CommandGroups = new List<string>();

            foreach (Module m in mAssembly.GetModules(true))
            {
                Type[] mTypes = m.GetTypes();
                foreach (Type mType in mTypes)
                {
                    ResourceManager resManager = new ResourceManager(mType.FullName, mAssembly);
                    resManager.IgnoreCase = true;
                    MethodInfo[] methods = mType.GetMethods();
                    foreach (MethodInfo mMethod in methods)
                    {
                        object[] attrs = mMethod.GetCustomAttributes(typeof(CommandMethodAttribute), true);
                        foreach (object attr in attrs)
                        {

                            CommandMethodAttribute cmAttribute = attr as CommandMethodAttribute;
                            if (cmAttribute != null)
                            {

                                string cmGlobal = cmAttribute.GlobalName;
                                string cmLocal = cmGlobal;

                                string localNameIdentifier = cmAttribute.LocalizedNameId;
                                if (localNameIdentifier != null)
                                {
                                    try
                                    {
                                        cmLocal = resManager.GetString(localNameIdentifier);
                                    }
                                    catch { }
                                }

                                if (!CommandsGlobal.Contains(cmGlobal))
                                {
                                    CommandsGlobal.Add(cmGlobal);
                                }
                                if (!CommandsLocal.Contains(cmLocal))
                                {
                                    CommandsLocal.Add(cmLocal);
                                }

                                if (cmAttribute.GroupName != null)
                                {
                                    if (!CommandGroups.Contains(cmAttribute.GroupName))
                                    {
                                        CommandGroups.Add(cmAttribute.GroupName);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
