/*
 * Extension for finding the element attached at one end of a duct, pipe or other MEPCurve.
 */
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;

namespace ZenneDex.Methods
{
    public static class MEP
    {
        /// <summary>
        /// endpoint is 0 or 1 as in Line.GetEndPoint, and the location must be a straight Line; the
        /// connector nearest that end is followed, returning null if it is unconnected or links
        /// only back to this element or to element types.
        /// </summary>
        public static Element GetConnectedElement(this MEPCurve mc, int endpoint)
        {
            Line line = (mc.Location as LocationCurve).Curve as Line;

            XYZ endPoint = line.GetEndPoint(endpoint);

            Connector connector = mc.ConnectorManager.Connectors.OfType<Connector>().OrderBy(a => a.Origin.DistanceTo(endPoint)).FirstOrDefault();

            if (connector == null)
            {
                return null;
            }

            if (!connector.IsConnected)
            {
                return null;
            }

            Connector connectorConn = connector.AllRefs.OfType<Connector>().Where(a => a.Owner.Id.IntegerValue != mc.Id.IntegerValue && a.Owner as ElementType == null).FirstOrDefault();

            if (connectorConn == null)
            {
                return null;
            }

            return connectorConn.Owner;

        }
    }

}
