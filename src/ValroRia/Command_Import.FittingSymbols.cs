/*
 * Holds three public Revit family types as instance state of the import command.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;

namespace ValroRia
{
    public partial class Command_Import : IExternalCommand
    {
        /// <summary>
        /// Like its neighbours, this field starts null because it has no initializer.
        /// </summary>
        public FamilySymbol symbolOblouk;
        public FamilySymbol symbolRedukce;
        public FamilySymbol symbolNastavec;
    }
}
