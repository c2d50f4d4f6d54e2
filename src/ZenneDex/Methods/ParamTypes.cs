namespace ZenneDex.Methods
{
    /// <summary>
    /// Parameter groups that LabelUtils2.GetGroup maps onto Revit's group ids.
    /// </summary>
    public enum GroupParamType
    {
        Geometry,
        Electrical,
        Text,
        IdentityData,
        Data,
        AnalysisResults,
        Graphics,
        General
    }

    /// <summary>
    /// Parameter specs that LabelUtils2.GetSpec maps onto Revit's spec ids.
    /// </summary>
    public enum SpecParamType
    {
        Length,
        Area,
        Text,
        Volume,
        YesNo
    }
}
