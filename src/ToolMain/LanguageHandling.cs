/*
 * Picks the resource culture from the host's product language and assigns it to Res.Culture. Any
 * culture name starting with DE, such as de-AT, maps to de-DE, and all others map to en-US.
 */
using System;
using System.Globalization;



using Autodesk.AutoCAD.Runtime;
using Export3dSolids.Resources;




namespace Export3dSolids.ToolMain
{
    class LanguageHandling
    {
        internal static void SetCurrentLanguageRessources()
        {

            CultureInfo ci = new CultureInfo(SystemObjects.DynamicLinker.ProductLcid);
            if (ci.Name.ToUpper().StartsWith("DE"))
            {
                Res.Culture = CultureInfo.CreateSpecificCulture("de-DE");
            }
            else
            {
                Res.Culture = CultureInfo.CreateSpecificCulture("en-US");
            }
        }
    }
}
