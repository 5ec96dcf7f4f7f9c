namespace Phx.Components.Business
{
    /// <summary>
    /// The setup tables and settings a user template exports and imports (IUserTemplates). Each
    /// member's name is the name of its element in the template file (written by ToString, read
    /// back by Enum.TryParse), so the names must not change.
    /// </summary>
    public enum SetupTemplateItem
    {
        MainTakeDown,
        AuxiliaryTakeDown,
        YDI,
        StitchLength,
        GroupCorrection,
        Speed,
        Cycle,
        ColumnCycle,
        Racking,
        PresserFoot,
        Fournisseur,
        FunctionCall,
        SintralCall,
        SintralFunction,
        StitchDensity,
        Colors,
        NeedleBedDistance,
        ControlDataDefaultValues,
    }
}
