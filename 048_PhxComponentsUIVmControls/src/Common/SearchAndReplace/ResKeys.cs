namespace Phx.Components.UI.VmControls.Common.SearchAndReplace;

// The translation keys the search and replace view models take by nameof from key holders no file
// declares (ResKeys, Properties.MgPpMa10Tag); each constant is its own key, as the other key holders.

/// <summary>Translation keys of the search areas and the system modification repository.</summary>
internal static class ResKeys
{
    public const string AllNeedleKeMirror_ToolwinKe = nameof(AllNeedleKeMirror_ToolwinKe);
    public const string AllNeedle_ToolwinKe = nameof(AllNeedle_ToolwinKe);
    public const string OneByOneLeftKeMirror_ToolwinKe = nameof(OneByOneLeftKeMirror_ToolwinKe);
    public const string OneByOneRightKeMirror_ToolwinKe = nameof(OneByOneRightKeMirror_ToolwinKe);
    public const string SearchAndReplace_SearchInDesignPattern = nameof(SearchAndReplace_SearchInDesignPattern);
    public const string SearchAndReplace_SearchInExpandedState = nameof(SearchAndReplace_SearchInExpandedState);
    public const string SearchAndReplace_SearchInKnittingElement = nameof(SearchAndReplace_SearchInKnittingElement);
    public const string SearchAndReplace_SearchInPatternElement = nameof(SearchAndReplace_SearchInPatternElement);
    public const string SearchAndReplace_SearchInSelection = nameof(SearchAndReplace_SearchInSelection);
    public const string SearchAndReplace_SearchInTechnicState = nameof(SearchAndReplace_SearchInTechnicState);
    public const string SystemModification_NeedleDataFindReplaceDialog = nameof(SystemModification_NeedleDataFindReplaceDialog);
}

/// <summary>Holds the key holder of the remove entry's text.</summary>
internal static class Properties
{
    /// <summary>Translation key of the remove entry.</summary>
    internal static class MgPpMa10Tag
    {
        public const string SearchAndReplace_Remove = nameof(SearchAndReplace_Remove);
    }
}
