/*
 * Recomputes the "Distribution" parameter of ducts from the air terminals joined to them. Both
 * Execute overloads end in Distribuce on the active document, passing it the shared App.changedIds
 * list, which IxvelixUpdater fills; the list is read here but not cleared. Distribuce first
 * gathers the ducts that are in the list or are joined through a connector to an element in it.
 * Then, in one transaction, it writes to each distinct duct the summed Flow of the terminal
 * connectors it touches.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;

namespace ValroRia
{
    [Transaction(TransactionMode.Manual)]
    public class Command_Distribuce : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return Execute(commandData.Application);
        }

        public Result Execute(UIApplication uiapp)
        {
            return Distribuce(uiapp.ActiveUIDocument.Document, App.changedIds);
        }

        /// <summary>
        /// Sets "Distribution" of each duct among changedIds, or joined to a changed element, to
        /// the air it hands out: the sum of the Flow of the air terminals joined to its
        /// connectors. Ducts without the parameter are skipped.
        /// </summary>
        public Result Distribuce(Document doc, List<ElementId> changedIds)
        {
            List<Duct> ducts = new List<Duct>();
            // GetElement gives null for an id whose element is gone, for example one deleted after
            // it was recorded, and such ids are skipped.
            foreach (Element e in changedIds.Select(a => doc.GetElement(a)).Where(a => a != null))
            {
                if (e is Duct)
                {
                    ducts.Add(e as Duct);
                }
                // A terminal's Flow change alters the total of the duct it hangs on, so the ducts
                // joined to each changed element are gathered too; for a changed duct this also
                // adds its neighbouring ducts.
                ducts.AddRange(Connectors(e).SelectMany(a => a.AllRefs.Cast<Connector>()).Select(a => a.Owner).OfType<Duct>());
            }

            using (Transaction t = new Transaction(doc, "Distribuce"))
            {
                t.Start();
                // A duct can be reached both as a changed element and through a neighbour's
                // connector, so grouping by id keeps one of each.
                foreach (Duct d in ducts.GroupBy(a => a.Id.IntegerValue).Select(a => a.First()))
                {
                    Parameter distribution = d.LookupParameter("Distribution");
                    if (distribution == null)
                    {
                        continue;
                    }
                    // A duct with no joined terminal gets 0. For example, terminals with Flow 100
                    // and 150 on one duct give 250.
                    distribution.Set(Connectors(d).SelectMany(a => a.AllRefs.Cast<Connector>())
                        .Where(a => a.Owner.Category != null && a.Owner.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctTerminal)
                        .Sum(a => a.Flow));
                }
                t.Commit();
            }
            return Result.Succeeded;
        }

        private static IEnumerable<Connector> Connectors(Element e)
        {
            // An element that is neither an MEPCurve nor a family instance with an MEPModel has no
            // manager, and Connectors then yields nothing.
            ConnectorManager cm = e is MEPCurve ? (e as MEPCurve).ConnectorManager : (e as FamilyInstance)?.MEPModel?.ConnectorManager;
            return cm == null ? new List<Connector>() : cm.Connectors.Cast<Connector>();
        }
    }
}
