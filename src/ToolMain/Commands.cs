/*
 * Registers two modal commands in one group, found by the host through the CommandClass attribute.
 * One removes the registry entries, the other runs the export.
 */
using Autodesk.AutoCAD.Runtime;


[assembly: CommandClass(typeof(Export3dSolids.ToolMain.Commands))]
namespace Export3dSolids.ToolMain
{
    public class Commands
    {
        [CommandMethod("Export3dSolids", "_Unregister-Export3dSolids", "cmdExport3dSolidsUnregister", CommandFlags.Modal)]
        public void UNREGISTER()
        {
            RegistryUpdate.UnregisterForDemandLoading();
        }



        [CommandMethod("Export3dSolids", "_Export3dSolids", "cmdExport3dSolids", CommandFlags.Modal)]
        public void EXPORT3DSOLIDS()
        {
            Tool.RunTool();
        }

    }
}
