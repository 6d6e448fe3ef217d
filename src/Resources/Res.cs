using System.Globalization;

namespace Export3dSolids.Resources
{
    /// <summary>
    /// The language chosen from the host; the command resources are read in it.
    /// </summary>
    internal static class Res
    {
        internal static CultureInfo Culture { get; set; }
    }
}
