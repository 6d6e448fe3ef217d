namespace Export3dSolids.ToolMain {
    using Export3dSolids.Resources;
    
    
    /// <summary>
    /// Strongly typed access to the commands resources, read in the language held by Res.
    /// </summary>
    internal class commands {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Export3dSolids.ToolMain.commands", typeof(commands).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static string cmdExport3dSolids {
            get {
                return ResourceManager.GetString("cmdExport3dSolids", Res.Culture);
            }
        }
        
        internal static string cmdExport3dSolids_Description {
            get {
                return ResourceManager.GetString("cmdExport3dSolids_Description", Res.Culture);
            }
        }
        
        internal static string cmdExport3dSolidsUnregister {
            get {
                return ResourceManager.GetString("cmdExport3dSolidsUnregister", Res.Culture);
            }
        }
        
        internal static string cmdExport3dSolidsUnregister_Description {
            get {
                return ResourceManager.GetString("cmdExport3dSolidsUnregister_Description", Res.Culture);
            }
        }
    }
}
