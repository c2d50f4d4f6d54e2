// Stand-in for Revit's parameters and shared parameters (RevitAPI.dll): only the members the
// add-in calls. Values are kept in Revit's internal units (feet, cubic feet per second).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Revit's own parameter numbers for the built-in parameters the add-in reads.
    /// </summary>
    public enum BuiltInParameter
    {
        INVALID = -1,
        CURVE_ELEM_LENGTH = -1004005,
        INSTANCE_FREE_HOST_OFFSET_PARAM = -1001364,
        RBS_CURVE_DIAMETER_PARAM = -1140225,
        RBS_CURVE_HEIGHT_PARAM = -1140224,
        RBS_CURVE_WIDTH_PARAM = -1140223,
        RBS_DUCT_FLOW_PARAM = -1140218,
        RBS_OFFSET_PARAM = -1140212,
        RBS_PIPE_INNER_DIAM_PARAM = -1140236,
        RBS_REFERENCE_OFFSET_BOTTOM = -1140234,
        RBS_REFERENCE_OFFSET_TOP = -1140233,
        RBS_SYSTEM_CLASSIFICATION_PARAM = -1140310
    }

    public enum BuiltInParameterGroup
    {
        INVALID = -1,
        PG_IDENTITY_DATA = -5000100
    }

    internal enum StorageType { None, Integer, Double, String, ElementId }

    public class ForgeTypeId
    {
        internal ForgeTypeId(string typeId) { TypeId = typeId; }
        public string TypeId { get; }
    }

    public static class GroupTypeId
    {
        public static ForgeTypeId Geometry => new ForgeTypeId("autodesk.parameter.group:geometry");
        public static ForgeTypeId Electrical => new ForgeTypeId("autodesk.parameter.group:electrical");
        public static ForgeTypeId Text => new ForgeTypeId("autodesk.parameter.group:text");
        public static ForgeTypeId IdentityData => new ForgeTypeId("autodesk.parameter.group:identityData");
        public static ForgeTypeId Data => new ForgeTypeId("autodesk.parameter.group:data");
        public static ForgeTypeId AnalysisResults => new ForgeTypeId("autodesk.parameter.group:analysisResults");
        public static ForgeTypeId Graphics => new ForgeTypeId("autodesk.parameter.group:graphics");
        public static ForgeTypeId General => new ForgeTypeId("autodesk.parameter.group:general");
    }

    public static class SpecTypeId
    {
        public static ForgeTypeId Length => new ForgeTypeId("autodesk.spec.aec:length");
        public static ForgeTypeId Area => new ForgeTypeId("autodesk.spec.aec:area");
        public static ForgeTypeId Volume => new ForgeTypeId("autodesk.spec.aec:volume");

        public static class String
        {
            public static ForgeTypeId Text => new ForgeTypeId("autodesk.spec:spec.string");
        }

        public static class Boolean
        {
            public static ForgeTypeId YesNo => new ForgeTypeId("autodesk.spec:spec.bool");
        }
    }

    public static class LabelUtils
    {
        /// <summary>
        /// The group's name as a user reads it: "identityData" gives "Identity Data".
        /// </summary>
        public static string GetLabelForGroup(ForgeTypeId groupTypeId)
        {
            string key = groupTypeId.TypeId.Substring(groupTypeId.TypeId.IndexOf(':') + 1);
            return string.Concat(key.Select((c, i) => i == 0 ? char.ToUpperInvariant(c).ToString() : char.IsUpper(c) ? " " + c : c.ToString()));
        }
    }

    public abstract class Definition
    {
        protected Definition(string name, string dataType) { Name = name; this.dataType = dataType; }
        internal readonly string dataType;
        public string Name { get; }
        /// <summary>
        /// Always Data in this stub, whatever the definition was made with, while Revit gives the
        /// definition's own group.
        /// </summary>
        public ForgeTypeId GetGroupTypeId() => GroupTypeId.Data;
    }

    public class InternalDefinition : Definition
    {
        internal InternalDefinition(string name, BuiltInParameter bip, string dataType) : base(name, dataType) { BuiltInParameter = bip; }
        public BuiltInParameter BuiltInParameter { get; }
    }

    public class ExternalDefinition : Definition
    {
        internal ExternalDefinition(string name, string dataType) : base(name, dataType) { }
        /// <summary>
        /// Always INVALID here, unlike Revit, which reports the group the definition belongs to.
        /// </summary>
        public BuiltInParameterGroup ParameterGroup => BuiltInParameterGroup.INVALID;
    }

    public class DefinitionGroup
    {
        internal DefinitionGroup(string name) { Name = name; }
        public string Name { get; }
        public Definitions Definitions { get; } = new Definitions();
    }

    public class Definitions : IEnumerable<Definition>
    {
        internal readonly List<Definition> list = new List<Definition>();
        public IEnumerator<Definition> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DefinitionGroups : IEnumerable<DefinitionGroup>
    {
        internal readonly List<DefinitionGroup> list = new List<DefinitionGroup>();
        public IEnumerator<DefinitionGroup> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// A shared parameter file: tab-separated "*GROUP"/"GROUP" and "*PARAM"/"PARAM" lines, the
    /// starred line naming the columns of the lines after it.
    /// </summary>
    public class DefinitionFile
    {
        public DefinitionGroups Groups { get; } = new DefinitionGroups();

        internal static DefinitionFile Read(string path)
        {
            DefinitionFile file = new DefinitionFile();
            Dictionary<string, DefinitionGroup> groups = new Dictionary<string, DefinitionGroup>();
            Dictionary<string, string[]> headers = new Dictionary<string, string[]>();
            foreach (string line in File.ReadAllLines(path))
            {
                string[] cells = line.Split('\t');
                if (cells[0].StartsWith("*"))
                {
                    headers[cells[0].Substring(1)] = cells;
                    continue;
                }
                if (!headers.TryGetValue(cells[0], out string[] header)) continue;
                Func<string, string> cell = column => cells[Array.IndexOf(header, column)];
                if (cells[0] == "GROUP")
                {
                    groups[cell("ID")] = new DefinitionGroup(cell("NAME"));
                    file.Groups.list.Add(groups[cell("ID")]);
                }
                else if (cells[0] == "PARAM")
                {
                    groups[cell("GROUP")].Definitions.list.Add(new ExternalDefinition(cell("NAME"), cell("DATATYPE")));
                }
            }
            return file;
        }
    }

    public abstract class Binding { }

    public abstract class ElementBinding : Binding
    {
        protected ElementBinding(CategorySet categories) { Categories = categories; }
        public CategorySet Categories { get; }
    }

    public class InstanceBinding : ElementBinding
    {
        internal InstanceBinding(CategorySet categories) : base(categories) { }
    }

    /// <summary>
    /// The document's bound parameters; every element of a bound category has the parameter.
    /// </summary>
    public class BindingMap
    {
        internal readonly Dictionary<Definition, ElementBinding> map = new Dictionary<Definition, ElementBinding>();
        private Document document;

        internal BindingMap(Document document) { this.document = document; }

        /// <summary>
        /// False when a definition of that name is already bound.
        /// </summary>
        public bool Insert(Definition key, Binding item, BuiltInParameterGroup parameterGroup)
        {
            // The parameterGroup argument is ignored here, while Revit lists the bound parameter
            // under that group.
            document.Modifying();
            if (map.Keys.Any(a => a.Name == key.Name)) return false;
            map[key] = (ElementBinding)item;
            return true;
        }
    }

    public class ParameterSet : IEnumerable
    {
        internal readonly List<Parameter> list = new List<Parameter>();
        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }

    public class Parameter
    {
        private readonly Element element;
        private readonly Func<object> computed;
        private object value;

        internal Parameter(Element element, InternalDefinition definition, object value = null, Func<object> computed = null)
        {
            this.element = element;
            Definition = definition;
            this.computed = computed;
            this.value = value ?? DefaultOf(definition.dataType);
        }

        public Definition Definition { get; }
        private StorageType StorageType
        {
            get { return StorageOf(computed != null ? computed() : value); }
        }

        public double AsDouble() => computed != null ? computed() as double? ?? 0 : value as double? ?? 0;
        public int AsInteger() => computed != null ? computed() as int? ?? 0 : value as int? ?? 0;
        public string AsString() => (computed != null ? computed() : value) as string;

        /// <summary>
        /// The value as Revit shows it: air flows in L/s, text as it is.
        /// </summary>
        public string AsValueString()
        {
            // Revit formats by the document's display units. This stub gives air flow in L/s with
            // up to two decimals (1 cubic foot per second gives "28.32 L/s" in an English culture)
            // and prints every other double in internal units, with no unit.
            switch (StorageType)
            {
                case StorageType.Double:
                    if (Definition.dataType == "HVAC_AIR_FLOW") return (AsDouble() * 28.316846592).ToString("0.##", CultureInfo.CurrentCulture) + " L/s";
                    return AsDouble().ToString(CultureInfo.CurrentCulture);
                case StorageType.Integer:
                    return AsInteger().ToString();
                default:
                    return AsString();
            }
        }

        public bool Set(double value) => SetValue(value);
        public bool Set(int value) => SetValue(value);
        public bool Set(string value) => SetValue(value);
        public bool Set(ElementId value) => SetValue(value);

        private bool SetValue(object newValue)
        {
            element.Document.Modifying();
            if (computed != null || StorageType != StorageOf(newValue)) return false;
            value = newValue;
            return true;
        }

        private static StorageType StorageOf(object v)
        {
            return v is double ? StorageType.Double : v is int ? StorageType.Integer : v is string ? StorageType.String : v is ElementId ? StorageType.ElementId : StorageType.None;
        }

        private static object DefaultOf(string dataType)
        {
            switch (dataType)
            {
                case "TEXT": return "";
                case "INTEGER": case "YESNO": return 0;
                default: return 0.0;
            }
        }
    }
}
