/*
 * Fixed host name and version strings; Initialize copies Version at load.
 */
using System;

namespace Export3dSolids.ToolMain
{
    public static class AutoCADversion
    {
        public const string  CADSystem  = "AutoCAD";
        public const string  Version = "R23.000";
    }
}
