/*
 * Adapters that turn parameter group and spec choices into Revit ForgeTypeId values and localized
 * group labels. The GroupParamType and SpecParamType overloads translate through the switch tables
 * below, and the label methods hand the resulting group id to LabelUtils.GetLabelForGroup.
 */
using Autodesk.Revit.DB;
using System;

namespace ZenneDex.Methods
{
    public static class LabelUtils2
    {
        public static string GetLabelForGroup(ForgeTypeId a)
        {
            return LabelUtils.GetLabelForGroup(a);
        }
        /// <summary>
        /// Reads the group id from a parameter definition, so the label matches the group the
        /// definition is already in.
        /// </summary>
        public static string GetLabelForGroup(Definition a)
        {
            return LabelUtils.GetLabelForGroup(a.GetGroupTypeId());
        }
        public static string GetLabelForGroup(GroupParamType groupType)
        {
            return LabelUtils.GetLabelForGroup(GetGroup(groupType));
        }
        /// <summary>
        /// Maps eight enum values to their GroupTypeId; any other value returns null.
        /// </summary>
        public static ForgeTypeId GetGroup(GroupParamType groupType)
        {
            switch (groupType)
            {
                case GroupParamType.Geometry:
                    return GroupTypeId.Geometry;
                case GroupParamType.Electrical:
                    return GroupTypeId.Electrical;
                case GroupParamType.Text:
                    return GroupTypeId.Text;
                case GroupParamType.IdentityData:
                    return GroupTypeId.IdentityData;
                case GroupParamType.Data:
                    return GroupTypeId.Data;
                case GroupParamType.AnalysisResults:
                    return GroupTypeId.AnalysisResults;
                case GroupParamType.Graphics:
                    return GroupTypeId.Graphics;
                case GroupParamType.General:
                    return GroupTypeId.General;

                default:
                    break;
            }
            return null;
        }
        /// <summary>
        /// Maps five enum values; text and yes/no resolve to the nested SpecTypeId.String.Text and
        /// SpecTypeId.Boolean.YesNo, and any other value returns null.
        /// </summary>
        public static ForgeTypeId GetSpec(SpecParamType spec)
        {
            switch (spec)
            {
                case SpecParamType.Length:
                    return SpecTypeId.Length;
                case SpecParamType.Area:
                    return SpecTypeId.Area;
                case SpecParamType.Text:
                    return SpecTypeId.String.Text;
                case SpecParamType.Volume:
                    return SpecTypeId.Volume;
                case SpecParamType.YesNo:
                    return SpecTypeId.Boolean.YesNo;

                default:
                    break;
            }
            return null;
        }
    }
}
