using System.Collections.Generic;
using Autodesk.Revit.UI;

namespace ValroRia
{
    public partial class Command_Import : IExternalCommand
    {
    }

    /// <summary>
    /// Pairs one duct system's exported details with the rows describing its parts.
    /// </summary>
    public class SystemAndParts
    {
        public string[] systemInfo { get; set; }
        /// <summary>
        /// Each array is one part row, in export order.
        /// </summary>
        public List<string[]> partInfo { get; set; }
    }
}
